/*
 * Lets the user pick a cloud storage plan and an optional coupon, shows the resulting price, and
 * follows payment by coins, WeChat QR code or an Alipay browser page. Page_Loaded fetches coupons
 * first and then plans, builds one DiskSetmeal tile per plan and selects the first tile, which
 * runs the coupon ranking and then the price calculation. Plan clicks and coupon changes both end
 * in SetDiskMealItem_MouseLeftButtonUp, which stores mealId, couponId and totalPrice and also
 * drops any running order poll. The WeChat and Alipay handlers work only when OrderObj is set;
 * they start the shared timer, whose OrderResult raises ToResultEvent once the order is paid. The
 * buy button creates the order and moves to the Payment page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Pages.Main;
using pelriLin.tools;
using pelriLin.Windows;
using System.Windows.Threading;

namespace pelriLin.Pages.CloudDisk
{
    public partial class BuyDisk : Page
    {
        /// <summary>
        /// 用户订单查询计时器
        /// </summary>
        private DispatcherTimer timer;
        private bool isCheckingPay;

        [DllImport("gdi32", EntryPoint = "DeleteObject")]
        private static extern int DeleteObject(IntPtr o);

        public string SN { get; set; }
        /// <summary>
        /// Read by the pay-way methods, the Alipay retry button and the polling callback. TimerNull
        /// and the exception paths of OrderResult set it back to null; while it is null, the
        /// pay-way methods skip all order work.
        /// </summary>
        public OrderObj OrderObj { get; set; }
        /// <summary>
        /// 购买类型
        /// </summary>
        public int DiskBuyType { get; set; } = 4;
        /// <summary>
        /// 当前套餐对象
        /// </summary>
        public SetDiskMealObj diskMealObj { get; set; }
        /// <summary>
        /// 室（云盘）套餐
        /// </summary>
        private List<SetDiskMealObj> setDiskMealObjs = new List<SetDiskMealObj>();
        /// <summary>
        /// Compared as a number with OrderObj.totalCoins in ShowStarCoinPayWay to enable or disable
        /// the buy button.
        /// </summary>
        private string PayStarCoin = "";
        private bool BackFlag = true;
        /// <summary>
        /// 支付成功回调事件
        /// </summary>
        public delegate void ConnectHandler(object sender, bool isPayStarCoin);
        /// <summary>
        /// Raised on the UI thread with the order number as sender and false for isPayStarCoin.
        /// </summary>
        public event ConnectHandler ToResultEvent;
        /// <summary>
        /// 室（云盘）套餐id
        /// </summary>
        public int mealId
        {
            get;
            set;
        } = 0;
        public int DiskFilter { set; get; }
        public string totalCoin { get; set; }
        public string totalPrice { get; set; }

        /// <summary>
        /// 优惠券ID
        /// </summary>
        public string couponId { set; get; } = "0";

        /// <summary>
        /// This Unloaded handler runs alongside the Page_Unloaded handler set in XAML. Leaving the
        /// page therefore always stops the order poll and drops the current order.
        /// </summary>
        public BuyDisk()
        {
            InitializeComponent();
            this.Unloaded += (s, e) =>
            {
                TimerNull();
            };
        }
        /// <summary>
        /// 清空定时查询订单计时器以及购买订单对象
        /// </summary>
        private void TimerNull()
        {
            // OrderObj is cleared only when a timer exists. With no poll running, the order object
            // is kept.
            if (timer != null)
            {
                timer.StopX(); timer = null;
                OrderObj = null;
            }
        }
        /// <summary>
        /// 设置云盘套餐对象
        /// </summary>
        public SetDiskMealObj DiskChooseSetMeal { get; set; }

        /// <summary>
        /// Asks VLogic for the coupon list with argument 2 and builds a DisplayName for each
        /// coupon. A cash coupon with couponValue 5 and maxValue 50 reads "-5.00元（满50元减5元）"; a
        /// type-4 coupon with value 8 reads "8折券". It then prepends a "no coupon" entry, removes
        /// unusable coupons and binds the list. If the request fails or the list is empty,
        /// DataSource is left unchanged.
        /// </summary>
        private async Task GetCoupons()
        {
            var model = await VLogic.GetCouponList(Convert.ToInt32(2));
            if (model.IsSuccess)
            {
                var data = model.As();
                if (data != null && data.list != null && data.list.Count > 0) {
                    data.list.ForEach(x =>
                    {
                        string str = "无门槛";
                        ////1：现金券 2：折扣券 3：免单券 4：随机折扣券
                        if (x.couponType == 4)  {
                            str = x.couponValue + "折券";
                            x.DisplayName = str;
                        }
                        else {
                            if (x.maxValue > 0)
                                str = string.Format("满{0}元减{1}元", x.maxValue, x.couponValue);
                            x.DisplayName = "-" + x.couponValue.Round("0.00") + "元（" + str + "）";
                        }
                    });
                    // The placeholder has id 0, and the rest of the page treats a selected id of 0
                    // as no coupon. useStatus 1 keeps it from being removed by the filter below.
                    data.list.Insert(0, new Models.CouponModel()
                    {
                        id = 0,
                        couponName = "不使用优惠券",
                        DisplayName = "不使用优惠券",
                        useStatus = 1
                    });
                    this.xCouponsList.DisplayName = "DisplayName";
                    this.xCouponsList.DisplayValue = "id";
                    //不可用优惠券删除
                    for (int i = 0; i < data.list.Count; i++)
                    {
                        // After a Remove, the next item shifts into index i, so i is stepped back.
                        // Without that, two unusable coupons in a row would leave the second one
                        // in the list.
                        if (data.list[i].useStatus==0)
                        {
                            data.list.Remove(data.list[i]);
                            i--;
                        }
                    }
                    xCouponsList.DataSource = data.list;
                }
            }
        }

        /// <summary>
        /// Rewrites the combo box's inline text for the chosen coupon. A real coupon disables coin
        /// payment and switches a checked coin button to WeChat. The price of the checked plan tile
        /// is then recalculated.
        /// </summary>
        private void xCouponsList_Selected(object sender, Controls.VComboBoxSelectedArgs e)
        {
            var view = sender as VComboBox;//优惠券消费下拉列表
            var item = e.Value as Models.CouponModel;
            view.Inlines.Clear();
            if (item.id == 0)
            {
                rbtnStarCoin.IsEnabled = true;
                view.Inlines.Add(new Run(item.couponName) { Foreground = "#333333".Brush() });
            }
            else
            {
                // Strips the expiry prefix and parses the rest. DateTime.Parse throws a
                // FormatException if the remaining text is not a date.
                var expirationTime = DateTime.Parse(item.expirationTime.Replace("有效期至 ",""));
                //验证日期
                var now = DateTime.Now;
                if (expirationTime < now)
                {
                    // Returns before the price is recalculated, so the inline text cleared above
                    // stays empty and the old price remains shown.
                    VDialogBox.Show("您选择的优惠券已过期", "系统消息", MessageBoxButton.OKCancel);
                    return;
                }
                else
                {
                //星币只能单独使用，与优惠券不可以同时使用
                if (rbtnStarCoin.IsEnabled == true)
                {
                    rbtnStarCoin.IsEnabled = false;
                    if (rbtnStarCoin.IsChecked.Value)
                    {
                        rbtnDiskWeChat.IsChecked = true;
                    }
                }

                //总价
                string str = "无门槛";
                //1：现金券 可以使用时 -相应 优惠金额   2：折扣券   3：免单券 ，4：随机折扣券  
                if (item.couponType != 4)
                {
                    if (item.maxValue > 0)
                        str = string.Format("满{0}元减{1}元", item.maxValue, item.couponValue);
                    view.Inlines.Add(new Run("-" + item.couponValue.Round("0.00") + "元") { Foreground = "#F5222D".Brush() });
                    view.Inlines.Add(new Run(" （" + str + "）") { Foreground = "#999999".Brush() });
                }
                if (item.couponType == 4)
                {
                    str = item.couponValue + "折券";
                    view.Inlines.Add(new Run(" " + str) { Foreground = "#333333".Brush() });
                }
            }
            }
            // Calls the pricing handler directly rather than the click handler. This keeps the
            // coupon list from being re-sorted and the user's choice from being replaced.
            foreach (var c in this.spSetDiskMealList.Children)
            {
                var conit = c as DiskSetmeal;
                if (conit.IsDiskCheck)
                {
                    //重新计算优惠后及效能
                    SetDiskMealItem_MouseLeftButtonUp(conit, null);
                }
            }
        }
        /// <summary>
        /// Coupons are awaited first so that DataSource is already bound when the first tile is
        /// selected and the ranking runs. The loading indicator covers only the plan request.
        /// </summary>
        private async void LoadDiskSetmeal()
        {
            await GetCoupons();
            this.spSetDiskMealList.Children.Clear();
            setDiskMealObjs.Clear();
            VLoding.Loading(true);
            var models = await CloudPhoneBLL.GetDiskMealInfo();
            setDiskMealObjs = models;
            VLoding.Loading(false);
            foreach (var model in setDiskMealObjs)
            {
                DiskSetmeal diskSetmeal = new DiskSetmeal()
                {
                    Uid = model.id.ToString(),
                    DiskSize = model.cloudSize.ToString(),
                    DiskCompany = model.cloudCompany,
                    DiskTotalPrice = model.totalPrice,
                    DiskTotalStar = model.totalStar,
                    DiskTimeType = "1" + model.cloudTimeType,
                    IsDiskCheck = false
                };
                diskSetmeal.Margin = new Thickness(0, 0, 15, 0);
                diskSetmeal.MouseLeftButtonUp += SetDiskMealItem_MouseLeftButtonUp2;
                this.spSetDiskMealList.Children.Add(diskSetmeal);
            }
            // Every tile is created unchecked, so the first tile becomes the default selection. It
            // is then passed through the click handler with null event arguments.
            if (this.spSetDiskMealList.Children.Count > 0)
            {
                DiskSetmeal tempElement = (DiskSetmeal)this.spSetDiskMealList.Children[0];
                foreach (var c in this.spSetDiskMealList.Children)
                {
                    var conit = c as DiskSetmeal;
                    if (conit.IsDiskCheck)
                    {
                        tempElement = conit;
                    }

                }
                this.DiskChooseSetMeal = this.setDiskMealObjs.FirstOrDefault(i => i.id == tempElement.Uid.ToInt32());
                tempElement.IsDiskCheck = true;
                SetDiskMealItem_MouseLeftButtonUp2(tempElement, null);
            }
        }

        /// <summary>
        /// Handles a tile click. It marks the tile, re-sorts the coupons by the saving each gives
        /// on this plan's price a1, applies a visibility rule, and either selects a coupon or
        /// recalculates the price directly.
        /// </summary>
        private void SetDiskMealItem_MouseLeftButtonUp2(object sender, MouseButtonEventArgs e)
        {
            foreach (var c in this.spSetDiskMealList.Children)
            {
                var conit = c as DiskSetmeal;
                conit.IsDiskCheck = false;
            }
            var curRdo = (DiskSetmeal)sender;//对应当前点击的Button
            curRdo.IsDiskCheck = true;
            //从服务器返回的数据列表中对应某一个套餐信息保存到变量：SetDiskMealObj
            this.DiskChooseSetMeal = this.setDiskMealObjs.FirstOrDefault(i => i.id == curRdo.Uid.ToInt32());
            double a1 = Convert.ToDouble(DiskChooseSetMeal.totalPrice);
                
            //设定优惠券能够抵消的最高金额
            if (xCouponsList.DataSource!=null)
            {
                var valus = xCouponsList.DataSource.Cast<Models.CouponModel>();
                valus = valus.OrderByDescending(x =>
                 {
                     if (x.id == 0) return double.MaxValue;
                     // With a1 = 100, a type-4 coupon of value 8 saves (1 - 0.8) * 100 = 20 and a
                     // cash coupon of 15 saves 15, so the discount coupon ranks first. The
                     // placeholder returns double.MaxValue and so always stays on top.
                     return x.couponType == 4 ? (1 - x.couponValue.ToDouble() / 10) * a1 : x.couponValue.ToDouble();
                 }).ToList();

                xCouponsList.DataSource = valus;
                // The predicate is true for coupons whose threshold maxValue is above the plan
                // price; for example a1 = 30 and maxValue 50 matches.
                xCouponsList.ItemVisibility<Models.CouponModel>(item => item.maxValue > 0 && a1 < item.maxValue);

                // Forces the placeholder and grey "无可用优惠券" text when the visibility count is one
                // and a real coupon was selected.
                if (xCouponsList.ItemVisibilityCount() == 1 && xCouponsList.SelectedIndex != 0)
                {
                    xCouponsList.SelectedIndex = 0;
                    xCouponsList.ItemVisibility<Models.CouponModel>(item => (item.maxValue > 0 && a1 < item.maxValue) || item.id == 0);
                    xCouponsList.Inlines.Clear();
                    xCouponsList.Inlines.Add(new Run() { Foreground = "#999999".Brush(), FontSize = 12, Text = "无可用优惠券" });
                }
                if (xCouponsList.ItemVisibilityCount() == 1 && xCouponsList.SelectedIndex == 0)
                {
                    xCouponsList.ItemVisibility<Models.CouponModel>(item => (item.maxValue > 0 && a1 < item.maxValue) || item.id == 0);
                }
                else if (xCouponsList.ItemVisibilityCount() >= 2)
                {
                    // Returns without calling the pricing handler. Only with a count of one or
                    // less, or a null DataSource, is the price recomputed at the end of this
                    // method.
                    xCouponsList.SelectVisibility(1);
                    return;
                }
            }
            SetDiskMealItem_MouseLeftButtonUp(sender, e);
        }
        /// <summary>
        /// Computes the payable price for the sender tile with the selected coupon. It also stores
        /// mealId and couponId for order creation, and calls TimerNull so that an order polled for
        /// an older price is dropped.
        /// </summary>
        private void SetDiskMealItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (var c in this.spSetDiskMealList.Children)
            {
                var conit = c as DiskSetmeal;
                conit.IsDiskCheck = false;
            }
            var curRdo = (DiskSetmeal)sender;//对应当前点击的Button
            // A null sender casts to null, and the tile is then left unchecked with no price
            // update.
            if (curRdo != null)
            {
                //从服务器返回的数据列表中对应某一个套餐信息保存到变量：SetDiskMealObj
                this.DiskChooseSetMeal = this.setDiskMealObjs.FirstOrDefault(i => i.id == curRdo.Uid.ToInt32());
                curRdo.IsDiskCheck = true;
                //支付类型
                BackFlag = false;
                TimerNull();
mealId = curRdo.Uid.ToInt32();
                //优惠券id
                couponId = xCouponsList.SelectedValue == null ? "0" : xCouponsList.SelectedValue.ToString();
                //计算金额
                double total = curRdo.DiskTotalPrice.ToDouble();
                if (couponId.ToInt32() > 0)
                {
                    var val = this.xCouponsList.SelectedItem as Models.CouponModel;
                    if (val != null && val.id != 0)
                    {
                        //根据优惠券类型各异，相对应的价格。1：现金券 可以使用时 -相应 优惠金额   2：折扣券   3：免单券 ，4：随机折扣券  
                        double value = 0.0;
                        // Type 4 multiplies by value / 10; every other type subtracts couponValue.
                        // For example, 99 with a type-4 value of 8 gives 79.20, and 99 with a cash
                        // value of 15 gives 84.00.
                        value = (val.couponType == 4) ? (total * (val.couponValue.ToDouble() / 10)) : (total - Convert.ToDouble(val.couponValue));
                        // Results below 0.01 are raised to "0.01"; for example, 10 with a cash
                        // coupon of 15 gives -5, which becomes "0.01".
                        this.totalPrice = value <= 0 || value < 0.01 ? "0.01" : value.Round("0.00");
                    }
                    else
                    {
                        totalPrice = total.ToString("0.00");
                    }
                }
                else
                {
                    totalPrice = total.ToString("0.00");
                }
                this.lbDiskPayStarCoin.Content = "¥ " + this.totalPrice;
            }
        }
        /// <summary>
        /// 加载页面时，上报页面访问并加载云盘套餐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Reports the visit with type 41 to PayPageReport before loading data. The wheel
            // handler is added with handledEventsToo set to true, so it still fires when child
            // tiles have already handled the wheel event.
            await Http.GetAsync(string.Format("{0}?type={1}", ApiUri.PayPageReport, 41), "application/json", VContext.AuthorizationHeader);
            VContext.DataReporting.Report(new VDataReportArgs<string, long, VDRVisitType>(VContext.User.username, CommonEx.MillisecondTimestampUTC1970, VDRVisitType._20), null, true);
            this.sc.RemoveHandler(MouseWheelEvent, new MouseWheelEventHandler(this.WrapPanel_MouseWheel));
            this.sc.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(this.WrapPanel_MouseWheel), true);
            // Not awaited, because LoadDiskSetmeal is async void. Page_Loaded returns while
            // coupons and plans are still loading.
            LoadDiskSetmeal();
        }

        #region 方法
        /// <summary>
        /// Depth-first search that returns the first descendant of type T, checking each child
        /// before that child's own subtree. Returns null for a null obj or when no match exists.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is T)
                        return (T)child;
                    else
                    {
                        T childOfChild = FindVisualChild<T>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Turns vertical wheel motion into horizontal line scrolling of the plan strip: a positive
        /// Delta scrolls left and a negative one scrolls right. ScrollToTop keeps the vertical
        /// offset at zero.
        /// </summary>
        private void WrapPanel_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            int i = e.Delta; //得到滑轮滚动值
            if (i > 0)
            {
                scrollViewer.LineLeft();
            }
            if (i < 0)
            {
                scrollViewer.LineRight();
            }
            scrollViewer.ScrollToTop();
        }
        #endregion

        #region 支付逻辑
        private void ShowStarCoinPayWay()
        {
            BackFlag = false;
            // This early return also skips re-enabling the plan list at the end.
            if (!this.IsLoaded) return;
            try
            {
                this.spleft.Visibility = Visibility.Visible;
                this.spcode.Visibility = Visibility.Collapsed;
                this.imgPayIcon.Source = new BitmapImage(new Uri("../../Resource/Images/xingbi_icon.png", UriKind.Relative));
                this.lbPayMsg.Content = "星币支付";
                this.gBarcode.Visibility = Visibility.Collapsed;
                if (OrderObj != null)
                {
                    this.lbLeftCoin.Content = OrderObj.priceCoins + "枚";
                    this.lbPayMoney.Content = OrderObj.price;
                    //本次支付的星币不超过剩余星币
                    if (PayStarCoin.ToDouble() <= OrderObj.totalCoins.ToDouble())
                    {
                        this.btnBuyDisk.IsEnabled = true;
                        this.lbPayStarCoinResult.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.btnBuyDisk.IsEnabled = false;
                        this.lbPayStarCoinResult.Visibility = Visibility.Visible;
                    }
                }
            }
            catch
            {
            }
            this.spSetDiskMealList.IsEnabled = true;
        }
        /// <summary>
        /// 播放图片流数据（云机购买二维码使用）
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static BitmapImage BytesToBitmapImage(string[] bytes)
        {
            MemoryStream ms = null;
            try
            {
                byte data = 0;
                ms = new MemoryStream();
                for (int i = 0; i < bytes.Length; i++)
                {
                    data = Convert.ToByte(bytes[i], 16);
                    ms.WriteByte(data);
                }
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                var bitmapImage = new BitmapImage { CacheOption = BitmapCacheOption.OnLoad };
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
                return bitmapImage;
            }
            catch (Exception ex)
            {
                Console.WriteLine("异常:{0}", ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Shows the loading animation, waits 500 ms, then requests the QR code for the current
        /// order. On success it shows the image and starts polling; on failure it shows the server
        /// message from Msg.
        /// </summary>
        private async void ShowDiskWeChatPayWay()
        {
            try
            {
                BackFlag = true;
                this.spleft.Visibility = Visibility.Collapsed;
                this.spcode.Visibility = Visibility.Visible;
                this.imgPayIcon.Source = new BitmapImage(new Uri("../../Resource/Images/weixin_zhifu_icon.png", UriKind.Relative));
                this.lbPayMsg.Content = "微信扫码";
                this.imgPayQCode.Source = null;
                this.gBarcode.Visibility = Visibility.Visible;
                this.codeImgGif.Visibility = Visibility.Visible;
                await Task.Delay(500);
                if (OrderObj != null)
                {
                    await Http.GetAsync(ApiUri.AnnounceCountpc, "application/json", VContext.AuthorizationHeader);
                    this.lbPayMoney.Content = OrderObj.price.ToDouble().ToString("0.00");
                    HttpBaseResponse Msg = new HttpBaseResponse();
                    string[] bytes = null;
                    bytes = await CloudPhoneBLL.GetWeChatQRCode(OrderObj.myOrderNum, Msg);
                    // The user may switch payment method while the request is in flight. Returning
                    // here keeps a late QR code from appearing under another method.
                    if (this.rbtnDiskWeChat.IsChecked == false)//支付方式变化时，不再显示请求回来的图片
                    {
                        return;
                    }
                    if (bytes == null)
                    {
                        this.codeImgGif.Visibility = Visibility.Hidden;
                        this.spSetDiskMealList.IsEnabled = true;
                        VToastBox.Show(this, Msg.msg, 60, 170, 2000);
                        return;
                    }
                    else
                    {
                        this.imgPayQCode.Source = BytesToBitmapImage(bytes);
                        CheckDiskPayResult(OrderObj.myOrderNum);
                    }
                }
                this.codeImgGif.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                this.codeImgGif.Visibility = Visibility.Hidden;
                if (this.rbtnDiskWeChat.IsChecked == true)
                    VToastBox.Show(this, ex.Message, 60, 170, 2000);
            }
            this.spSetDiskMealList.IsEnabled = true;
        }
        private async void ShowDiskAliPayPayWay()
        {
            try
            {
                BackFlag = true;
                this.spleft.Visibility = Visibility.Collapsed;
                this.spcode.Visibility = Visibility.Visible;
                this.gBarcode.Visibility = Visibility.Collapsed;
                this.imgPayIcon.Source = new BitmapImage(new Uri("../../Resource/Images/zhifubao_da_icon.png", UriKind.Relative));
                this.lbPayMsg.Content = "支付宝扫码";
                if (OrderObj != null)
                {
                    await Http.GetAsync(ApiUri.AnnounceCountpc, "application/json", VContext.AuthorizationHeader);
                    this.lbPayMoney.Content = OrderObj.price.ToDouble().ToString("0.00");
                    // Opens the Alipay page in the browser with the order number, then starts the
                    // same polling as WeChat.
                    WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + OrderObj.myOrderNum);
                    CheckDiskPayResult(OrderObj.myOrderNum);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            this.spSetDiskMealList.IsEnabled = true;
        }
        /// <summary>
        /// 再次点击支付
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xbtn_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing once OrderObj is cleared; otherwise it reopens the Alipay page for the
            // current order.
            if (OrderObj == null) return;
            WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + OrderObj.myOrderNum);
        }
        /// <summary>
        /// 星币支付方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RbtnStarCoin_Checked(object sender, RoutedEventArgs e)
        {
            // Ignores Checked events raised before the page has loaded.
            if (!this.IsLoaded) return;
            ShowStarCoinPayWay();
        }
        /// <summary>
        /// 切换微信扫码支付方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnDiskWeChat_Checked(object sender, RoutedEventArgs e)
        {
            ShowDiskWeChatPayWay();
        }
        /// <summary>
        /// 切换支付宝支付方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnDiskAliPay_Checked(object sender, RoutedEventArgs e)
        {
            ShowDiskAliPayPayWay();
        }

        /// <summary>
        /// 轮询查询订单结果
        /// </summary>
        /// <param name="myDiskOrderNum"></param>
        private void CheckDiskPayResult(string myDiskOrderNum)
        {
            // The order number argument is not used; OrderResult reads OrderObj.myOrderNum on each
            // tick instead.
            CheckPayResult();
        }
        private void CheckPayResult()
        {
            // A timer is created only when none exists, so repeated method switches never stack
            // more than one poller. TimerNull resets this.
            if (timer == null)
            {
                timer = VTimer.Timer(2000, t => OrderResult());
            }
        }

        /// <summary>
        /// Awaits DiskOrderCreate with mealId, buy type 4 and couponId before building Payment, so
        /// navigation waits for the order to be created. Payment gets a two-entry NavList, while
        /// the three-entry breadcrumb list is passed to Navigate.
        /// </summary>
        private async void btnBuyDisk_Click(object sender, RoutedEventArgs e)
        {
            List<Run> navs = new List<Run>()
            {
                "云盘".RunText(new Disk()),
                "扩容空间".RunText(new BuyDisk()),
                "支付方式".RunText(null)
            };
            UINav.Navigate(new Payment
            {
                CouponId = couponId,
                OrderObj = await CloudPhoneBLL.DiskOrderCreate(mealId, 4, couponId),
                BuyType = 4,
                NavList = new List<Run>() { "云盘".RunText(new Disk()), "扩容空间".RunText(new BuyDisk()) }
            }, navs);
        }

        /// <summary>
        /// 用户离开购买云机页面 不再进行支付相对回调信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only resets BackFlag. The poll is stopped by the Unloaded handler added in the
            // constructor.
            BackFlag = false;
        }
        #endregion

        #region 对外回调查询订单支付结果
        /// <summary>
        /// 轮询查询订单结果
        /// </summary>
        /// <returns></returns>
        private async void OrderResult()
        {
            if (isCheckingPay)
                return;
            isCheckingPay = true;
            try
            {
                //判断当前是否存在订单，页面卸载时OrderObj被清空，不再执行支付结果回调
                if (OrderObj == null)
                { Console.WriteLine("-------------------order break"); return; }
                Console.WriteLine("-------------------order " + OrderObj.myOrderNum);
                var orderResult = await VLogic.GetOrderResult(OrderObj.myOrderNum);
                //没有支付
                if (orderResult.status == "5002")
                    return;
                //支付成功          
                if (orderResult.As() != null)
                {
                    //在主UI线程执行回调函数
                    this.Dispatcher.Invoke(() =>
                    {
                        ToResultEvent?.Invoke(OrderObj.myOrderNum, false);
                    });
                }
            }
            catch (LogoutException e)
            {
                // OrderObj is cleared so that later ticks return early, and then the exception is
                // rethrown.
                OrderObj = null; throw e;
            }
            catch (Exception ex)
            {
                OrderObj = null; throw ex;
            }
            finally
            {
                isCheckingPay = false;
            }
        }
        #endregion

    }
}
