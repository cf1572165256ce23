/*
 * Drives the page that enlarges a cloud phone's storage. On load it fetches coupons and then the
 * user's phones, fills the phone combo and builds one radio button per size package of the selected
 * phone; checking a package reprices it through Rdo_Checked and Rdo_Checked2. curRdo, cmbChoneList
 * and xCouponsList hold the current package, phone and coupon that every pricing and ordering step
 * reads. Choosing a payment type places an order in ZF_Checked: WeChat shows a QR image built from
 * hex strings, Alipay opens a browser page, and both start CheckPayResult polling the order kept
 * in myOrderNum. The pay button places a fresh order and hands it to the Payment page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Threading.Tasks;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Models;
using pelriLin.Pages.Wallet;
using pelriLin.Windows;
using System.Windows.Threading;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// 云手机扩容
    /// </summary>
    public partial class StarDisk : Page
    {
        /// <summary>
        /// Phone name passed to the second constructor; Load preselects it in cmbChoneList, whose
        /// value member is diskName.
        /// </summary>
        string diskName;
        /// <summary>
        /// Phones returned by the server, with entries whose useStatus is 0 removed and diskName2
        /// filled in as each item's display label.
        /// </summary>
        List<StarDiskRuleBuyDetails> ListData;
        int dianji; //鼠标进入  
        /// <summary>
        /// Coin count that the star-pay coin price is compared with in ZF_Checked; a price above it
        /// shows lblNoBuy and disables the pay button.
        /// </summary>
        int StarCount;

        /// <summary>
        /// Set by both price handlers and read by the combo handlers, ZF_Checked and Button_Click;
        /// while it is null, ZF_Checked returns at once.
        /// </summary>
        System.Windows.Controls.RadioButton curRdo; //当前选择的单选按钮
        MoneyOrder MoneyOrder;

        /// <summary>
        /// Single polling timer, created on first use by CheckPayResult and torn down by TimerNull.
        /// </summary>
        DispatcherTimer timer;
        bool isCheckingPay;
        /// <summary>
        /// Order that the timer polls and that xbtn reopens in the browser; setting it empty makes
        /// each tick return early without stopping the timer.
        /// </summary>
        string myOrderNum;

        public StarDisk()
        {
            InitializeComponent();
            this.Loaded += StarDisk_Loaded;
            // Stopping the timer on unload keeps it from polling and navigating after the page has
            // left.
            this.Unloaded += (s, a) => { TimerNull(); };
        }

        public StarDisk(string disk)
            : this()
        {
            diskName = disk;
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it, so it returns the
        /// first descendant of type T in that order; it returns null for a null root or when
        /// nothing matches.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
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

        private void WrapPanel_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer s = (ScrollViewer)sender;
            if (s != null)
            {
                // A positive delta (wheel pushed away) scrolls the package row one line left and a
                // negative one scrolls it right, so the vertical wheel drives horizontal
                // scrolling.
                int delta = e.Delta;
                if (delta > 0)
                    s.LineLeft();
                if (delta < 0)
                    s.LineRight();
                // Resetting the vertical offset keeps the row pinned, since vertical scrolling is
                // disabled for this viewer.
                s.ScrollToTop();
            }
        }

        private void StarDisk_Loaded(object sender, RoutedEventArgs e)
        {
            // handledEventsToo is true, so wheel events already handled by controls inside the
            // scroll viewer still reach WrapPanel_MouseWheel.
            xScrollViewer.RemoveHandler(MouseWheelEvent, new MouseWheelEventHandler(WrapPanel_MouseWheel));
            xScrollViewer.AddHandler(
                 MouseWheelEvent,
                  new MouseWheelEventHandler(WrapPanel_MouseWheel),
                  true);
            Load();
            dianji = 0;

            this.cmbChoneList.SetIsOpenScrollViewer(xScrollViewer);
            this.xCouponsList.SetIsOpenScrollViewer(xScrollViewer);
        }

        async void Load()
        {
            //优惠券
            await LoadCoupons();
            //获取用户云手机数据资料
            var rd = await Http.GetAsync(ApiUri.StarDiskGetBuyRbdDetails, "application/json", VContext.AuthorizationHeader);
            var api = rd.Json<ApiResult<List<StarDiskRuleBuyDetails>>>();
            if (api.IsSuccess)
            {
                //填充列表
                ListData = api.As();
                if (ListData != null && ListData.Count > 0)
                {
                    g0.Visibility = Visibility.Visible;
                    g1.Visibility = Visibility.Collapsed;

                    // Removing an item shifts the next one into index i, so i-- makes the loop
                    // look at that index again; with useStatus [0,0,1], both zeros go and only the
                    // third item gets a label.
                    for (int i = 0; i < ListData.Count; i++)
                    {
                        if (ListData[i].useStatus == 0)
                        {
                            ListData.Remove(ListData[i]);
                            i--;
                            continue;
                        }

                        string day = ListData[i].validTime;
                        // The label joins the name with the remaining days, for example validTime
                        // "30" gives name + "（剩30天）".
                        ListData[i].diskName2 = ListData[i].diskName + "（剩" + day.ToString() + "天）";
                    }

                    // Text comes from diskName2 while the value is diskName, which is what lets
                    // SelectedValue match the name passed to the constructor.
                    cmbChoneList.DisplayName = "diskName2";
                    cmbChoneList.DisplayValue = "diskName";
                    cmbChoneList.DataSource = ListData;

                    if (!string.IsNullOrWhiteSpace(diskName))
                    {
                        cmbChoneList.SelectedValue = diskName;
                    }
                    else
                    {
                        cmbChoneList.SelectedIndex = 0;
                    }

                    // When every phone was filtered out, the list is empty and the buy-phone
                    // view is shown instead; this check keeps LoadData from indexing an empty list.
                    if (ListData.Count > 0)
                    {
                        // Packages are built from the phone the selection above points to, or
                        // from the first phone when nothing is selected.
                        LoadData(cmbChoneList.SelectedItem as StarDiskRuleBuyDetails ?? ListData[0]);
                    }
                    else
                    {
                        g0.Visibility = Visibility.Collapsed;
                        g1.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    g0.Visibility = Visibility.Collapsed;
                    g1.Visibility = Visibility.Visible;
                }
            }
            else
            {
                VToastBox.Show(api.msg, VToastState.Error);
            }
        }

        /// <summary> 加载优惠券 </summary>
        async Task LoadCoupons()
        {
            // On failure or an empty list the DataSource stays null, and Rdo_Checked then skips
            // all coupon handling.
            var api = await VLogic.GetCouponList(3);
            if (api.IsSuccess)
            {
                var coupons = api.As();
                if (coupons != null && coupons.list != null && coupons.list.Count > 0)
                {
                    coupons.list.ForEach(x =>
                    {
                        string maxValue = "无门槛";
                        // Non-type-4 coupons are fixed reductions: couponValue 5 with maxValue 50
                        // displays as "-5.00元（满50元减5元）", and maxValue 0 keeps the "无门槛" text. Type
                        // 4 shows couponValue as a rate, for example 8 becomes "8折券".
                        if (x.couponType != 4)
                        {
                            if (x.maxValue > 0)
                            {
                                maxValue = string.Format("满{0}元减{1}元", x.maxValue, x.couponValue);
                            }
                            x.DisplayName = "-" + CommonEx.Round(x.couponValue, "0.00") + "元（" + maxValue + "）";
                        }
                        else
                        {
                            maxValue = x.couponValue + "折券";
                            x.DisplayName = maxValue;
                        }
                    });
                    // The id 0 entry stands for no coupon; because id is the value member, a
                    // selected value of "0" is what the order calls send when no coupon applies.
                    coupons.list.Insert(0, new CouponModel() { id = 0, couponName = "不使用优惠券", DisplayName = "不使用优惠券", useStatus = 1 });
                    xCouponsList.DisplayName = "DisplayName";
                    xCouponsList.DisplayValue = "id";
                    xCouponsList.DataSource = coupons.list;
                }
            }
        }

        private void cmbChoneList_Selected(object sender, VComboBoxSelectedArgs e)
        {
            // Selection events raised before the page has loaded are ignored.
            if (!this.IsLoaded)
                return;

            var comboBox = sender as VComboBox;
            var item = e.Value as StarDiskRuleBuyDetails;
            // The combo header is rebuilt with the name and the remaining days in two colours
            // instead of the plain diskName2 text.
            comboBox.Inlines.Clear();
            comboBox.Inlines.Add(new Run(item.diskName) { Foreground = CommonEx.Brush("#7E8495"), FontSize = 12 });
            comboBox.Inlines.Add(new Run("（剩" + item.validTime + "天）") { Foreground = CommonEx.Brush("#999999"), FontSize = 12 });

            if (curRdo != null)
            {
                // Rebuilds the packages for the newly selected phone, which checks and prices
                // its first package.
                LoadData(item);
            }
        }

        /// <summary>
        ///优惠券选择
        /// </summary>
        private void xCouponsList_Selected(object sender, VComboBoxSelectedArgs e)
        {
            if (!this.IsLoaded)
                return;

            VComboBox comboBox = sender as VComboBox;
            CouponModel item = e.Value as CouponModel;
            comboBox.Inlines.Clear();
            if (item.id == 0)
            {
                comboBox.Inlines.Add(new Run(item.couponName) { Foreground = CommonEx.Brush("#333333") });
            }
            else
            {
                // expirationTime carries a "有效期至 " prefix that is stripped before parsing; an
                // expired coupon shows a dialog and returns before the price is recomputed,
                // leaving the header cleared.
                if (DateTime.Parse(item.expirationTime.Replace("有效期至 ", "")) < DateTime.Now)
                {
                    VDialogBox.Show("您选择的优惠券已过期",
                    "系统消息", MessageBoxButton.OKCancel);
                    return;
                }

                String maxValue = "无门槛";
                if (item.couponType != 4)
                {
                    if (item.maxValue > 0)
                    {
                        maxValue = string.Format("满{0}元减{1}元", item.maxValue, item.couponValue);
                    }
                    comboBox.Inlines.Add(new Run("-" + CommonEx.Round(item.couponValue, "0.00") + "元") { Foreground = CommonEx.Brush("#F5222D") });
                    comboBox.Inlines.Add(new Run(" （" + maxValue + "）") { Foreground = CommonEx.Brush("#999999") });
                }

                if (item.couponType == 4)
                {
                    maxValue = item.couponValue + "折券";
                    comboBox.Inlines.Add(new Run(" " + maxValue) { Foreground = CommonEx.Brush("#333333") });
                }
            }

            // Without a checked package there is nothing to price, so only the header changes.
            if (curRdo != null)
            {
                Rdo_Checked2(curRdo, null);
            }
        }

        /// <summary> 加载数据 </summary>
        void LoadData(StarDiskRuleBuyDetails disk)
        {
            // Expected completion time of the expansion, shown under the package row.
            xTime.Text = disk.exceptTime;
            rdos.Children.Clear();
            int num = 0;
            foreach (var item2 in disk.mealInfoList)
            {
                // Content shows the size, and Tag holds rmbMoney, the base that coupons are taken
                // off; the whole MealInfoList is attached with UI.SetTag for the order id and
                // totalAmount.
                System.Windows.Controls.RadioButton rdo = new System.Windows.Controls.RadioButton
                {
                    Content = item2.diskSize,
                    Tag = item2.rmbMoney,
                    Style = Resources["rdo1"] as Style
                };
                rdo.Checked += Rdo_Checked;
                UI.SetTag(rdo, item2);
                rdos.Children.Add(rdo);
                num += 1;

                (rdos.Children[0] as RadioButton).IsChecked = true;
            }
        }

        private void Rdo_Checked(object sender, RoutedEventArgs e)
        {
            curRdo = sender as System.Windows.Controls.RadioButton;
            var buyDetails = cmbChoneList.SelectedItem as StarDiskRuleBuyDetails;
            // The base price is the package's rmbMoney stored in Tag, not totalAmount.
            double curMoney = Convert.ToDouble(curRdo.Tag);
            double yue = Convert.ToDouble(buyDetails.validTime);


            if (xCouponsList.DataSource != null)
            {
                var source = (xCouponsList.DataSource as System.Collections.IEnumerable).Cast<CouponModel>();
                // Coupons are sorted by how much they save at this price: a type 4 coupon with
                // couponValue 8 on 50 saves (1 - 0.8) * 50 = 10 and outranks a fixed 5 off. The id
                // 0 entry gets double.MaxValue, so it always stays at index 0.
                source = source.OrderByDescending(x => x.id != 0 ? (x.couponType == 4 ? (1 - x.couponValue.ToDouble() / 10) * curMoney :
                x.couponValue.ToDouble()) : double.MaxValue).ToList();
                xCouponsList.DataSource = source;
                // The predicate picks coupons whose threshold maxValue is above the current price,
                // that is, coupons that cannot be used on this package.
                xCouponsList.ItemVisibility<CouponModel>(x => x.maxValue > 0 && curMoney < x.maxValue);

                // A single counted entry with a coupon still selected moves the selection back to
                // index 0, the no-coupon entry, and the header shows a no-coupons-available text.
                if (xCouponsList.ItemVisibilityCount() == 1 && xCouponsList.SelectedIndex != 0)
                {
                    xCouponsList.SelectedIndex = 0;
                    xCouponsList.ItemVisibility<CouponModel>(x => (x.maxValue > 0 && curMoney < x.maxValue) || x.id == 0);
                    xCouponsList.Inlines.Clear();
                    xCouponsList.Inlines.Add(new Run() { Foreground = CommonEx.Brush("#999999"), FontSize = 12, Text = "无可用优惠券" });
                }
                if (xCouponsList.ItemVisibilityCount() == 1 && xCouponsList.SelectedIndex == 0)
                {
                    xCouponsList.ItemVisibility<CouponModel>(x => (x.maxValue > 0 && curMoney < x.maxValue) || x.id == 0);
                }
                // With no choice left the price is computed directly; otherwise entry 1, the
                // biggest saving after the sort, is selected. Rdo_Checked2 is not called in that
                // branch, and xCouponsList_Selected reprices through curRdo whenever a coupon
                // selection is handled.
                if (xCouponsList.ItemVisibilityCount() <= 1)
                {
                    Rdo_Checked2(sender, e);
                }
                else
                {
                    xCouponsList.SelectVisibility(1);
                }
            }
            else
            {
                Rdo_Checked2(sender, e);
            }
        }

        //选择面值获取价格
        private void Rdo_Checked2(object sender, RoutedEventArgs e)
        {
            curRdo = sender as System.Windows.Controls.RadioButton;
            var item2 = UI.GetTag(curRdo) as MealInfoList;
            double money;
            // With no coupon the shown price is totalAmount; with a coupon the computation starts
            // from rmbMoney in Tag.
            double starMoney = Convert.ToDouble(item2.totalAmount);
            var couponModel = xCouponsList.SelectedItem as CouponModel;
            if (xCouponsList.DataSource != null && couponModel != null && couponModel.id != 0)
            {

                // Fixed coupons subtract couponValue, and type 4 multiplies by couponValue / 10:
                // on 30, a 5 coupon gives 25.00 and an 8 rate gives 24.00.
                if (couponModel.couponType != 4)
                    money = Convert.ToDouble(curRdo.Tag) - Convert.ToDouble(couponModel.couponValue);
                else
                    money = Convert.ToDouble(curRdo.Tag) * (Convert.ToDouble(couponModel.couponValue) / 10);

                // Any result at or below 0.01 is shown as 0.01, so a 40 coupon on a 30 package
                // shows ￥0.01.
                star.Content = "￥" + (money <= 0 || money <= 0.01 ? "0.01" : CommonEx.Round(money, "0.00"));
            }
            else
            {
                star.Content = "￥" + CommonEx.Round(starMoney, "0.00");
            }
        }

        private void rdoStarPay_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;

            bm.Visibility = Visibility.Visible;
            lblCodeText.Content = UI.GetTag(rdoStarPay);
            codeImg1.Source = new BitmapImage(new Uri(rdoStarPay.Tag.ToString(), UriKind.Relative));
            // The smaller height matches star pay, which shows neither the QR image nor the code
            // row; WeChat and Alipay use 182.
            sv.Height = 140;
            ZF_Checked("star");
        }

        private void rdoWechatPay_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;

            RdoChecked(sender);
            sv.Height = 182;
            gGridCode.Visibility = Visibility.Visible;
        }

        private void rdoAliPay_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;

            RdoChecked(sender);
            sv.Height = 182;
            gGridCode.Visibility = Visibility.Visible;
        }

        private void RdoChecked(object sender)
        {
            if (!this.IsLoaded)
                return;

            var rdo = sender as RadioButton;
            lblCodeText.Content = UI.GetTag(rdo);
            codeImg1.Source = new BitmapImage(new Uri(rdo.Tag.ToString(), UriKind.Relative));
            // The payment name comes from whichever radio is checked now, not from sender: "wx",
            // "zfb", or "star" as the fallback.
            ZF_Checked(rdoWechatPay.IsChecked.Value ? "wx" : rdoAliPay.IsChecked.Value ? "zfb" : "star");
        }

        private async void ZF_Checked(string name)
        {
            // Choosing a payment type before any package is checked does nothing.
            if (curRdo == null)
                return;

            btnPay.IsEnabled = true;
            // Packages are locked while the order request is in flight so the package cannot
            // change under it; every exit below except the WeChat-switched return unlocks them
            // again.
            rdos.IsEnabled = false;
            var item2 = UI.GetTag(curRdo) as MealInfoList;
            var buyDetails = cmbChoneList.SelectedItem as StarDiskRuleBuyDetails;
            var api = await VLogic.StarDiskPayOrder(item2.id, buyDetails.diskName,
                xCouponsList.SelectedValue == null ? "0" : xCouponsList.SelectedValue.ToString(), buyDetails.userCardId);  //下单得到支付结果
            // A non-empty backup list for this phone triggers the warning below that existing
            // backups cannot be restored after expansion.
            var ddd = await VLogic.GetBackupStatus(cmbChoneList.SelectedValue.ToString(), VContext.User.username);
            var dd = ddd.As();
            if (api.status.ToInt32() == 3)  //状态为3为无法扩容
            {
                btnPay.IsEnabled = false;
                if (!rdoStarPay.IsChecked.Value)  //支付宝微信付款
                {
                    gGridCode.Visibility = Visibility.Collapsed;
                    xphone.Text = cmbChoneList.SelectedValue.ToString();
                    nosp.Visibility = Visibility.Visible;
                }
                else  //星盘支付
                {
                    nosp.Visibility = Visibility.Collapsed;
                    VDialogBox.Show(new Run[]{
                        new Run(){Text=cmbChoneList.SelectedValue.ToString(),Foreground=CommonEx.Brush("#333333"),FontSize=14},
                        new Run(){Text="云手机不支持星盘扩容",Foreground=CommonEx.Brush("#333333"),FontSize=14},
                    }, "提示", MessageBoxButton.OK, "好的");
                }

                rdos.IsEnabled = true;
                return;
            }

            if (dd != null && dd.list != null && dd.list.Count > 0)
            {
                // Cancelling abandons the order just placed: the pay button is disabled and the
                // packages are unlocked.
                if (!VDialogBox.Show("云手机扩容，原有的备份数据将无法还原，扩容完成后可重新做备份操作，是否确认扩容？", "提示", MessageBoxButton.OKCancel))
                {
                    btnPay.IsEnabled = false;
                    rdos.IsEnabled = true;
                    return;
                }
            }

            if (!api.IsSuccess)
            {
                // A busy-system message is shown as a warning, and any other failure as an error.
                if (api.msg != null && api.msg.Contains("系统繁忙"))
                    VToastBox.Show(this, api.msg, 60, 170, 2000, VToastState.Warning);
                else
                    VToastBox.Show(this, api.msg ?? "", 60, 170, 2000, VToastState.Error);
                rdos.IsEnabled = true;
                btnPay.IsEnabled = false;
                return;
            }

            var order = api.As() as OrderObj;
            if (name == "star")
            {
                bm.Visibility = Visibility.Visible;
                // For star pay the displayed amount is replaced by the coin price and then parsed
                // as an integer, so a non-integer priceCoins would throw here.
                star.Content = order.priceCoins;
                spleft.Visibility = Visibility.Visible;
                spcode.Visibility = Visibility.Collapsed;
                lbLeftCoin.Content = order.priceCoins + "枚";
                StarCount = (int)DataExtend.ToDouble(order.totalCoins);
                if (int.Parse(star.Content.ToString()) > StarCount)
                {
                    lblNoBuy.Visibility = Visibility.Visible;
                    btnPay.IsEnabled = false;
                }
                else
                {
                    lblNoBuy.Visibility = Visibility.Collapsed;
                    btnPay.IsEnabled = true;
                }
            }
            else
            {
                // WeChat and Alipay show the cash price in the code row and hide the bottom pay
                // bar, because payment happens outside this page.
                codeValue.Content = order.price;
                gGridCode.Visibility = Visibility.Visible;
                bm.Visibility = Visibility.Collapsed;
            }
            // The previous QR image is cleared so a stale code is never shown for the new order.
            codeImg2.Source = null;
            gBarcode.Visibility = Visibility.Collapsed;
            codeImgGif.Visibility = Visibility.Collapsed;

            try
            {
                if (name == "wx")  //微信支付生成二维码
                {
                    spleft.Visibility = Visibility.Collapsed;
                    spcode.Visibility = Visibility.Visible;
                    gBarcode.Visibility = Visibility.Visible;
                    codeImgGif.Visibility = Visibility.Visible;
                    //根据订单号获取二维码
                    var apiPay = await Http.PostAsync<ApiResult<string[]>>(ApiUri.MoneyWechatPay, "{\"myOrderNum\":\"" + order.myOrderNum + "\"}", "application/json", 10000, VContext.AuthorizationHeader);
                    if (!apiPay.IsSuccess)
                    {
                        VToastBox.Show(apiPay.msg, 60, 170, 2000, VToastState.None);
                        rdos.IsEnabled = true;
                        return;
                    }

                    // The await leaves time for the user to switch payment type; if WeChat is no
                    // longer checked, this order's QR code is dropped and the later ZF_Checked
                    // call takes over.
                    if (!rdoWechatPay.IsChecked.Value)
                    {
                        //用户选择过了
                        return;
                    }

                    codeImg2.Visibility = Visibility.Visible;
                    //显示二维码
                    var list = apiPay.As();
                    byte tmpByte = 0;
                    MemoryStream streamjpg = new MemoryStream();
                    // Each string is one byte written in base 16, for example "FF" becomes 255;
                    // the bytes are written in order and then decoded as an image.
                    for (int i = 0; i < list.Length; i++)
                    {
                        tmpByte = Convert.ToByte(list[i], 16);
                        streamjpg.WriteByte(tmpByte);
                    }

                    streamjpg.Seek(0, SeekOrigin.Begin);
                    BitmapImage image = new BitmapImage();
                    // OnLoad reads the whole stream during EndInit, so the image no longer needs
                    // the stream afterwards.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.BeginInit();
                    image.StreamSource = streamjpg;
                    image.EndInit();
                    codeImg2.Source = image;

                    // Polling switches to this order; an already running timer is reused.
                    CheckPayResult(order.myOrderNum);
                }
                else if (name == "zfb")
                {
                    spleft.Visibility = Visibility.Collapsed;
                    spcode.Visibility = Visibility.Visible;
                    codeImg2.Visibility = Visibility.Collapsed;
                    //开始支付  
                    WindowsShell.Start(ApiUri.MoneyAlipayPay + "?myOrderNum=" + order.myOrderNum);
                    // The Alipay page opens in the browser, and the same timer polls for its
                    // result.
                    CheckPayResult(order.myOrderNum);
                }
                else
                {
                    // Star pay needs no polling, so the timer is stopped first; the order number
                    // is then stored, because TimerNull clears it.
                    TimerNull();
                    myOrderNum = order.myOrderNum;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            rdos.IsEnabled = true;
        }

        /// <summary>支付宝支付会弹出一个页面需要用户自己点击开始支付后
        /// 本地才能感知原来弹出来的页面支付成功处理,此按钮就是重新弹出支付宝付款的页面</summary>
        private void xbtn_Click(object sender, RoutedEventArgs e)
        {
            // Reopens the Alipay page for whatever order is currently stored in myOrderNum.
            WindowsShell.Start(ApiUri.MoneyAlipayPay + "?myOrderNum=" + myOrderNum);
        }

        void TimerNull()
        {
            if (timer != null)
            {
                // The order number is cleared only when a timer existed, so calling this with no
                // timer leaves myOrderNum unchanged.
                timer.StopX();
                timer = null;
                myOrderNum = null;
            }
        }

        /// <summary>微信支付后检查支付结果</summary>
        void CheckPayResult(string myOrderNum_)
        {
            // The timer closure reads the field rather than this parameter, so a later call just
            // swaps the order it polls.
            myOrderNum = myOrderNum_;
            if (timer == null)
                timer = VTimer.Timer(2000, async t =>
                {
                    if (isCheckingPay)
                        return;
                    isCheckingPay = true;
                    try
                    {
                        //获取定时器检查前的订单ID,防止此时用户点击其他付款方式微信付款才检查到支付成功
                        if (string.IsNullOrWhiteSpace(myOrderNum))
                            return;

                        var api = await VLogic.GetOrderResult(myOrderNum);
                        //没有支付
                        if (api.status == "5002") return;
                        var result = api.As();
                        if (result != null)
                        {
                            // The label is picked by whichever payment radio is checked when the
                            // result arrives.
                            string resultResult = rdoWechatPay.IsChecked.Value ? "微信支付" : "支付宝支付";
                            if (api.IsSuccess == false || result.payResult == 0)//失败
                            {
                                // Result code 1 goes to the failure page; myOrderNum is not
                                // cleared on this path.
                                UINav.Navigate(new StarDiskPayResult(1,
                                    decimal.Parse(result.price), resultResult),
                                    new List<Run> { UINav.RunText("云手机扩容", this), UINav.RunText("支付结果") });
                            }
                            else  //成功
                            {
                                // Clearing the number first stops further ticks from polling the
                                // paid order again.
                                myOrderNum = "";

                                UINav.Navigate(new StarDiskPayResult(0,
                                    decimal.Parse(result.price), resultResult),
                                    new List<Run> { UINav.RunText("云手机扩容", this), UINav.RunText("支付结果") });
                            }
                        }
                    }
                    catch (LogoutException ex)
                    {
                        // Any exception, including a failed decimal.Parse of price, clears the
                        // order number before it is rethrown, which ends polling.
                        myOrderNum = "";
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        myOrderNum = "";
                        throw ex;
                    }
                    finally
                    {
                        isCheckingPay = false;
                    }
                });
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The button stays disabled while the order is placed; each early exit below turns it
            // back on.
            btn.IsEnabled = false;
            //下单
            var item2 = UI.GetTag(curRdo) as MealInfoList;
            var couponId = xCouponsList.SelectedValue == null ? "0" : xCouponsList.SelectedValue.ToString();
            var buyDetails = cmbChoneList.SelectedItem as StarDiskRuleBuyDetails;
            // A fresh order is placed from the current package, phone and coupon; the order made
            // in ZF_Checked is not reused.
            var api = await VLogic.StarDiskPayOrder(item2.id, buyDetails.diskName, couponId, buyDetails.userCardId);  //下单得到支付结果
            var ddd = await VLogic.GetBackupStatus(cmbChoneList.SelectedValue.ToString(), VContext.User.username);
            var dd = ddd.As();
            // Packages are locked only after both requests have returned.
            rdos.IsEnabled = false;
            if (api.status.ToInt32() == 3)
            {
                btnPay.IsEnabled = false;

                if (!rdoStarPay.IsChecked.Value)
                {
                    gGridCode.Visibility = Visibility.Collapsed;
                    xphone.Text = cmbChoneList.SelectedValue.ToString();
                    nosp.Visibility = Visibility.Visible;
                }
                else
                {
                    nosp.Visibility = Visibility.Collapsed;
                    //星盘支付
                    VDialogBox.Show(new Run[]{
                        new Run(){Text = cmbChoneList.SelectedValue.ToString(),Foreground = CommonEx.Brush("#333333"),FontSize = 14},
                        new Run(){Text = "云手机不支持星盘扩容",Foreground = CommonEx.Brush("#333333"),FontSize = 14}
                    }, "提示", MessageBoxButton.OK, "好的");
                }
                btn.IsEnabled = rdos.IsEnabled = true;
                return;
            }

            // Same backup warning as in ZF_Checked; cancelling unlocks both the button and the
            // packages.
            if (dd != null && dd.list != null && dd.list.Count > 0)
            {
                if (!VDialogBox.Show("云手机扩容，原有的备份数据将无法还原，扩容完成后可重新做备份操作，是否确认扩容？", "提示", MessageBoxButton.OKCancel))
                {
                    btn.IsEnabled = rdos.IsEnabled = true;
                    return;
                }
            }

            if (!api.IsSuccess)
            {
                if (api.msg != null && api.msg.Contains("系统繁忙"))
                    VToastBox.Show(this, api.msg, 60, 170, 2000, VToastState.Warning);
                else
                    VToastBox.Show(this, api.msg ?? "", 60, 170, 2000, VToastState.Error);//提示前端下单失败
                btn.IsEnabled = rdos.IsEnabled = true;
                return;
            }

            // The breadcrumbs point to a new StarDisk with no preselected phone, so going back
            // reloads the page from scratch.
            List<Run> navList = new List<Run>() { UINav.RunText("云手机扩容 ", new StarDisk()), UINav.RunText("支付方式") };
            UINav.Navigate(
                new Main.Payment() { CouponId = couponId, OrderObj = api.As(), BuyType = 3, NavList = new List<Run>() { UINav.RunText("云手机扩容", new StarDisk()) } },
                navList);
        }

        private void xPopupScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Marking the event handled stops the scroll change from bubbling up to the page's own
            // scroll handlers.
            e.Handled = true;
        }

        /// <summary>购买新云手机/云手机续费</summary>
        private void btnbuyPhone_Click(object sender, RoutedEventArgs e)
        {
            // Opens the buy and renew menu on the main window, for users with no phone that can be
            // expanded.
            VWindow.MainWindow.SelectedMenuNew(VWindow.MainWindow.bdBuyAndRenew, 2, "");
        }

        private void scrList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scrolling the package row closes the phone dropdown so it does not stay open over
            // the scrolled content.
            cmbChoneList.IsOpen = false;
        }
    }
}
