/*
 * Code-behind for a page that sells coin packages. On load it reports the visit, fetches the
 * user's coupons into xCouponsList and then fetches the package list. Each package becomes a radio
 * button: its Tag holds the price and its UI tag holds the package id. Checking a package reorders
 * and filters the coupons against its price, and Rdo_Checked2 writes the amount to pay into
 * lbDiskPayStarCoin; choosing a coupon reruns that calculation. Paying creates an order through
 * VLogic, and the QR or browser path stores the order number in myOrderNum for a shared timer that
 * calls anl until a result arrives or the page unloads.
 */
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.Models;
using pelriLin.Pages.CloudPhone;
using pelriLin.Pages.Main;
using pelriLin.Windows;
using pelriLin.Business;

namespace pelriLin.Pages.StarCoins
{
    public partial class Buy2 : Page, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Package radio button last checked; its Tag is the price and its UI tag is the package id
        /// used when creating orders.
        /// </summary>
        private RadioButton curRdo;
        /// <summary>
        /// Order number being polled; anl returns early while it is null or blank, so clearing it
        /// stops the queries without stopping the timer.
        /// </summary>
        private string myOrderNum;
        /// <summary>
        /// Single polling timer, created by CheckPayResult and stopped by TimerNull when the page
        /// unloads.
        /// </summary>
        private DispatcherTimer timer;
        private bool isCheckingPay;

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T,
        /// testing each child before descending into it; returns null when obj is null or nothing
        /// matches.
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

        /// <summary>
        /// Turns the vertical wheel into horizontal scrolling of the first ScrollViewer in the
        /// page: positive Delta (wheel up) moves one line left, negative moves one line right, and
        /// ScrollToTop keeps the vertical offset at zero.
        /// </summary>
        private void WrapPanel_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // sender is the page itself, because Buy2_Loaded attaches this handler to the page.
            var x = FindVisualChild<ScrollViewer>(sender as Buy2);
            if (x != null)
            {
                var delta = e.Delta;
                if (delta > 0)
                {
                    x.LineLeft();
                }
                if (delta < 0)
                {
                    x.LineRight();
                }
                x.ScrollToTop();
            }
        }

        public Buy2()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.Buy2_Loaded);
            // Stops payment polling when the page leaves the frame, so the timer does not keep
            // querying an order for a page that is no longer shown.
            this.Unloaded += (object s, RoutedEventArgs e) =>
            {
                this.TimerNull();
            };
        }

        private async void Buy2_Loaded(object sender, RoutedEventArgs e)
        {
            await Http.GetAsync(string.Format("{0}?type={1}", ApiUri.PayPageReport, "31"), "application/json", VContext.AuthorizationHeader);

            VContext.DataReporting.Report(new
            {
                account = VContext.User.username,
                uuid = CommonEx.MillisecondTimestampUTC1970,
                visitType = VDRVisitType._22
            });

            // handledEventsToo is true, so wheel events that inner controls have already handled
            // still reach WrapPanel_MouseWheel.
            this.RemoveHandler(FrameworkElement.MouseWheelEvent, new MouseWheelEventHandler(this.WrapPanel_MouseWheel));
            this.AddHandler(FrameworkElement.MouseWheelEvent, new MouseWheelEventHandler(this.WrapPanel_MouseWheel), true);

            // Coupons must be in place before the packages below. Checking the first package runs
            // Rdo_Checked, which only sorts and filters coupons when DataSource is already set;
            // otherwise it just shows the full price.
            var list = await VLogic.GetCouponList(4);
            if (list.IsSuccess)
            {
                pelriLin.Models.Coupons data = list.As();
                if ((data != null) && (data.list != null) && (data.list.Count > 0))
                {
                    // Builds each coupon's label. Type 4 is a rate coupon shown as "<value>折券".
                    // Other types show "-<amount>元" plus "满X元减Y元" when maxValue is positive, or
                    // "无门槛" otherwise; e.g. maxValue 100 and couponValue 20 give
                    // "-20.00元（满100元减20元）".
                    data.list.ForEach(delegate (CouponModel x)
                    {
                        string str = "无门槛";
                        if (x.couponType != 4)
                        {
                            if (x.maxValue > 0.0)
                            {
                                str = $"满{x.maxValue}元减{x.couponValue}元";
                            }
                            x.DisplayName = "-" + CommonEx.Round(x.couponValue, "0.00") + "元（" + str + "）";
                        }
                        else
                        {
                            str = x.couponValue + "折券";
                            x.DisplayName = str;
                        }
                    });
                    // The entry with id 0 stands for paying without a coupon; every price and
                    // sorting step tests for id 0, and useStatus 1 keeps this entry through the
                    // filter below.
                    CouponModel item = new pelriLin.Models.CouponModel
                    {
                        id = 0,
                        couponName = "不使用优惠券",
                        DisplayName = "不使用优惠券",
                        useStatus = 1
                    };
                    data.list.Insert(0, item);
                    this.xCouponsList.DisplayName = "DisplayName";
                    this.xCouponsList.DisplayValue = "id";
                    // Drops coupons whose useStatus is 0; i-- compensates for the shift after
                    // Remove, so the following element is not skipped.
                    for (int i = 0; i < data.list.Count; i++)
                    {
                        if (data.list[i].useStatus == 0)
                        {
                            data.list.Remove(data.list[i]);
                            i--;
                        }
                    }
                    this.xCouponsList.DataSource = data.list;
                }
            }
            //取星币列表
            var result2 = (await Http.GetAsync(ApiUri.StarcoinBuy2InfoList + "?type=c", "application/json", VContext.AuthorizationHeader)).Json<ApiResult<List<BuyStarCoinsList>>>();

            if (result2.IsSuccess)
            {
                List<BuyStarCoinsList> list2 = result2.As();
                int num2 = 0;
                this.rdos.Children.Clear();
                foreach (var item in list2)
                {
                    item.coinsMoney = item.coinsMoney.Trim('￥');
                    item.coinsNum = item.coinsNum.Replace("星币", "");//这里先去掉数量的单位，免得结算的时候减的不是数字
                    // Only the first button has no left margin, which gives 15-unit gaps between
                    // buttons.
                    Thickness margin = (num2 == 0) ? new Thickness(0.0, 0.0, 0.0, 0.0) : new Thickness(15.0, 0.0, 0.0, 0.0);
                    RadioButton element = new RadioButton
                    {
                        Content = item.coinsNum,
                        Tag = item.coinsMoney,
                        Style = (base.Resources["rdo1"] as Style),
                        Margin = margin
                    };
                    // The Checked handler is attached before IsChecked is set, so checking the
                    // first package immediately runs Rdo_Checked and fills in the amount to pay.
                    element.Checked += new RoutedEventHandler(this.Rdo_Checked);
                    if (num2 == 0)
                    {
                        element.IsChecked = new bool?(true);
                    }
                    // The package id travels in the UI tag because Tag already holds the price;
                    // ZF_Checked and btnPay_Click read it to create the order.
                    UI.SetTag(element, item.id);
                    this.rdos.Children.Add(element);
                    num2++;
                }
                this.rdoWechatPay.IsChecked = new bool?(true);
            }
        }

        /// <summary>
        /// Navigates the main frame to the relative URI that CommonEx.GetRelativeUri reads from the
        /// clicked element.
        /// </summary>
        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Uri uriResult = CommonEx.GetRelativeUri(sender as DependencyObject);
            VWindow.MainFrame.Navigate(uriResult);
        }

        /// <summary>
        /// Runs when a package is chosen. With coupons loaded, it re-sorts them for the new price
        /// and flags threshold coupons that the price does not reach. When at most one entry stays
        /// visible, it computes the price directly without a coupon; otherwise it calls
        /// SelectVisibility(1) and returns without computing the price itself.
        /// </summary>
        private void Rdo_Checked(object sender, RoutedEventArgs e)
        {
            this.curRdo = (sender as RadioButton);
            //实付金额显示
            var alllprice = Convert.ToDouble(curRdo.Tag);
            if (xCouponsList.DataSource != null)
            {
                //可用的优惠券放前面
                var List = xCouponsList.DataSource.Cast<CouponModel>();
                // Sorts by the saving each coupon gives at this price, largest first, with the id
                // 0 row pinned at the top by Double.MaxValue. At price 50, a type 4 coupon of 9
                // saves (1 - 0.9) × 50 = 5 and a 10元 coupon saves 10, so the 10元 coupon comes
                // first.
                List = List.OrderByDescending(x => (x.id != 0) ? ((x.couponType == 4)
                        ? (1 - x.couponValue.ToDouble() / 10) * alllprice
                        : (x.couponValue.ToDouble())) : Double.MaxValue).ToList();
                xCouponsList.DataSource = List;
                //满减需消费指定价格 显示未达标
                xCouponsList.ItemVisibility<CouponModel>(x => x.maxValue > 0 && alllprice < x.maxValue);
                // When ItemVisibilityCount is 1 and a real coupon is selected, the selection
                // returns to the id 0 row, the predicate also covers that row, and the box text
                // becomes the "无可用优惠券" placeholder.
                if (xCouponsList.ItemVisibilityCount() == 1 && xCouponsList.SelectedIndex != 0)
                {
                    xCouponsList.SelectedIndex = 0;
                    xCouponsList.ItemVisibility<CouponModel>(x => (x.maxValue > 0 && alllprice < x.maxValue) || x.id == 0);
                    xCouponsList.Inlines.Clear();
                    xCouponsList.Inlines.Add(new Run()
                    {
                        Foreground = CommonEx.Brush("#999999"),
                    FontSize = 12,
                        Text = "无可用优惠券"
                    });
                }
                if (xCouponsList.ItemVisibilityCount() == 1 && xCouponsList.SelectedIndex == 0)
                {
                    xCouponsList.ItemVisibility<CouponModel>(x => (x.maxValue > 0 && alllprice < x.maxValue)  || x.id == 0);
                }
                if (xCouponsList.ItemVisibilityCount() <= 1)
                {//只有不使用优惠券可选时,隐藏右侧对勾选中的状态
                    this.Rdo_Checked2(sender, e);
                    return;
                }
                xCouponsList.SelectVisibility(1);
                return;
            }
            this.Rdo_Checked2(sender, e);
        }

        /// <summary>
        /// Computes the amount to pay from the checked package's price and the selected coupon.
        /// Type 4 multiplies by couponValue/10, so price 30 with value 8 gives 24.00; other types
        /// subtract couponValue, so 30 − 5 gives 25.00. Results at or below 0.01 show as ￥0.01.
        /// With no coupon, or with the id 0 row, the full price is shown.
        /// </summary>
        private void Rdo_Checked2(object sender, RoutedEventArgs e)
        {
            this.curRdo = (sender as RadioButton);
            //实付金额显示
            var alllprice = Convert.ToDouble(curRdo.Tag);
            Models.CouponModel select = xCouponsList.SelectedItem as CouponModel;
            if ((this.xCouponsList.DataSource != null) && (select != null) && (select.id != 0))
            {
                double num;
                if (select.couponType != 4)
                    num = Convert.ToDouble(this.curRdo.Tag) - Convert.ToDouble(select.couponValue);
                else
                    num = Convert.ToDouble(this.curRdo.Tag) * (Convert.ToDouble(select.couponValue) / 10.0);
                this.lbDiskPayStarCoin.Content = (((num <= 0.0) || (num <= 0.01)) ? "￥0.01" : "￥" + CommonEx.Round(num, "0.00"));
                return;
            }
            this.lbDiskPayStarCoin.Content = "￥" + CommonEx.Round(alllprice, "0.00");
        }

        private void rdoWechatPay_Checked(object sender, RoutedEventArgs e)
        {
            this.RdoChecked(sender);
        }

        private void rdoAliPay_Checked(object sender, RoutedEventArgs e)
        {
            this.RdoChecked(sender);
        }

        private void RdoChecked(object sender)
        {
            if (!this.IsLoaded)
            {
                return;
            }
        }

        /// <summary>
        /// Creates an order for the checked package with the selected coupon id, or "0" when
        /// nothing is selected. For "wx" it requests a QR image for the order and shows it; any
        /// other name opens the browser payment page and shows xbtn so the page can be reopened.
        /// Both paths start polling through CheckPayResult. A failed order only shows a toast and
        /// leaves the UI as it was.
        /// </summary>
        private async void ZF_Checked(string name)
        {
            var LimitValue = this.xCouponsList.SelectedValue == null ? "0" : this.xCouponsList.SelectedValue.ToString();
            var order = await VLogic.StarCoinsPayOrder(UI.GetTag(this.curRdo).ToString(), LimitValue);
            if (!order.IsSuccess)
            {
                VToastBox.Show(this, "订单" + order.msg, 60.0, 170.0);
                return;
            }
            // Package choice is locked while payment starts; the finally block unlocks it and
            // hides the loading gif once the awaited request has finished.
            this.rdos.IsEnabled = false;
            this.xbtn.Visibility = Visibility.Collapsed;
            this.gBarcode.Visibility = Visibility.Collapsed;
            this.codeImg2.Source = null;
            try
            {
                
                if (name == "wx")
                {
                    this.codeImgGif.Visibility = Visibility.Visible;
                    this.gBarcode.Visibility = Visibility.Visible;
                    ApiResult<string[]> info = await Http.PostAsync<ApiResult<string[]>>(ApiUri.MoneyWechatPay, "{\"myOrderNum\":\"" + order.As().myOrderNum + "\"}", "application/json", 10000, VContext.AuthorizationHeader);
                    // The result is dropped if the user switched away from WeChat Pay during the
                    // request.
                    if (!this.rdoWechatPay.IsChecked.Value)
                    {
                    }
                    else if (!info.IsSuccess)
                    {
                        VToastBox.Show(info.msg, 60.0, 170.0);
                    }
                    else
                    {
                        this.codeImg2.Visibility = Visibility.Visible;
                        // The response is an array of hex strings, one byte each (e.g. "89"
                        // becomes 0x89); together the bytes form the image file.
                        string[] array2 = info.As();
                        byte b2 = 0;
                        MemoryStream memoryStream = new MemoryStream();
                        for (int i = 0; i < array2.Length; i++)
                        {
                            b2 = Convert.ToByte(array2[i], 16);
                            memoryStream.WriteByte(b2);
                        }
                        memoryStream.Seek(0L, SeekOrigin.Begin);
                        BitmapImage bitmapImage = new BitmapImage();
                        // OnLoad makes the image read the whole stream during EndInit, so the
                        // image does not depend on the stream afterwards.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = memoryStream;
                        bitmapImage.EndInit();
                        this.codeImg2.Source = bitmapImage;
                        this.CheckPayResult(order.As().myOrderNum);
                    }
                    return;
                }
                this.xbtn.Visibility = Visibility.Visible;
                WindowsShell.Start(ApiUri.MoneyAlipayPay + "?myOrderNum=" + order.As().myOrderNum);
                this.CheckPayResult(order.As().myOrderNum);
                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.codeImgGif.Visibility = Visibility.Collapsed;
                this.rdos.IsEnabled = true;
            }
        }

        /// <summary>
        /// Reopens the browser payment page for the order currently being polled.
        /// </summary>
        private void xbtn_Click(object sender, RoutedEventArgs e)
        {
            WindowsShell.Start(ApiUri.MoneyAlipayPay + "?myOrderNum=" + this.myOrderNum);
        }

        /// <summary>
        /// Stops and discards the timer and forgets the order number; does nothing when no timer
        /// exists.
        /// </summary>
        private void TimerNull()
        {
            if (this.timer != null)
            {
                CommonEx.StopX(this.timer);
                this.timer = null;
                this.myOrderNum = null;
            }
        }

        /// <summary>
        /// Records the order to poll and creates the timer only once, with interval argument 2000.
        /// A later call just swaps the order number that the running timer checks on each tick
        /// through anl.
        /// </summary>
        private void CheckPayResult(string myOrderNum_)
        {
            this.myOrderNum = myOrderNum_;
            if (this.timer != null)
                return;

            this.timer = VTimer.Timer(2000, t =>
            {
                this.anl();
            });
        }

        /// <summary>
        /// Redraws the combo box text for the chosen coupon. The id 0 row shows its name; other
        /// rows show a red amount with gray threshold text, or the rate text for type 4. Afterwards
        /// the amount to pay is recomputed for the checked package.
        /// </summary>
        private void xCouponsList_Selected(object sender, VComboBoxSelectedArgs e)
        {
            VComboBox box = sender as VComboBox;
            Models.CouponModel model = e.Value as CouponModel;
            box.Inlines.Clear();
            if (model.id == 0)
            {
                box.Inlines.Add(new Run()
                {
                    Foreground = CommonEx.Brush("#333333"),
                    Text = model.couponName
                });
            }
            else
            {
                // expirationTime carries a "有效期至 " prefix that must be removed before
                // DateTime.Parse. An expired coupon shows a dialog and returns early, which leaves
                // the box text empty and the price unchanged.
                DateTime end = DateTime.Parse(model.expirationTime.Replace("有效期至 ", ""));
                if (end < DateTime.Now)
                {
                    VDialogBox.Show("您选择的优惠券已过期", "系统消息", MessageBoxButton.OKCancel);
                    return;
                }
                string str = "无门槛";
                if (model.couponType != 4)
                {
                    if (model.maxValue > 0.0)
                    {
                        str = $"满{model.maxValue}元减{model.couponValue}元";
                    }
                    box.Inlines.Add(new Run()
                    {
                        Foreground = CommonEx.Brush("#F5222D"),
                        Text = "-" + CommonEx.Round(model.couponValue, "0.00") + "元"
                    });
                    box.Inlines.Add(new Run()
                    {
                        Foreground = CommonEx.Brush("#999999"),
                        Text = " （" + str + "）"
                    });
                }
                if (model.couponType == 4)
                {
                    str = model.couponValue + "折券";
                    box.Inlines.Add(new Run()
                    {
                        Foreground = CommonEx.Brush("#333333"),
                        Text = " " + str
                    });
                }
            }

            // curRdo stays null until a package has been checked.
            if (curRdo != null)
                Rdo_Checked2(curRdo, null);
        }

        /// <summary>
        /// Creates the order for the checked package and coupon, then navigates to the Payment page
        /// with it, passing breadcrumbs back to srecord and a new Buy2. The button stays disabled
        /// after navigation; a refused order or a caught exception shows a toast and re-enables it.
        /// </summary>
        private async void btnPay_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            btn.IsEnabled = false;
            try
            {
                List<Run> navs1 = new List<Run> {
                    UINav.RunText("星币", new srecord()),
                    UINav.RunText("购买星币", new Buy2()),
                    UINav.RunText("支付方式", null)
                };
                var CouponId = this.xCouponsList.SelectedValue == null ? "0" : this.xCouponsList.SelectedValue.ToString();
                var order = await VLogic.StarCoinsPayOrder(UI.GetTag(this.curRdo).ToString(), CouponId);
                if (!order.IsSuccess)
                {
                    VToastBox.Show(this, "订单" + order.msg, 60.0, 170.0);
                    btn.IsEnabled = true;
                    return;
                }
                UINav.Navigate(new Payment {
                    CouponId = CouponId,
                    OrderObj = order.As(),
                    BuyType = 2,
                    NavList = new List<Run> {
                    UINav.RunText("星币", new srecord()),
                    UINav.RunText("购买星币",new Buy2())}
                }, navs1);

            }
            catch (Exception ex)
            {
                VToastBox.Show(this, ex.Message, 60.0, 170.0);
                btn.IsEnabled = true;
            }


        }

        /// <summary>
        /// Timer tick that queries the result for myOrderNum. Status "5002" returns with the number
        /// kept, so the next tick asks again. Any other answer that has data clears the number,
        /// which stops further queries. The page then goes to StarDiskPayResult when the call
        /// failed or payResult is 0, and to its success form (status 0) otherwise; both receive data.price. Exceptions
        /// also clear the number before being rethrown.
        /// </summary>
        private async void anl()
        {
            if (isCheckingPay)
                return;
            isCheckingPay = true;
            try
            {
                if (string.IsNullOrWhiteSpace(this.myOrderNum))
                {
                    return;
                }
                var result = await VLogic.GetOrderResult(this.myOrderNum);
                if (result.status == "5002")
                {
                    return;
                }
                PayResult data = result.As();
                if (data != null)
                {
                    if ((!result.IsSuccess) || (data.payResult == 0))
                    {
                        this.myOrderNum = "";
                        var navs = new List<Run> {
                                UINav.RunText("星币记录", new srecord()),
                                UINav.RunText("购买星币",this),
                                UINav.RunText("支付结果", null)
                            };
                        // The payment label comes from the WeChat radio button's current state,
                        // not from the path that started the payment.
                        UINav.Navigate(new StarDiskPayResult(1, decimal.Parse(data.price), this.rdoWechatPay.IsChecked.Value ? "微信支付" : "支付宝支付"), navs);
                    }
                    else
                    {
                        this.myOrderNum = "";
                        var navs = new List<Run> {
                                UINav.RunText("星币记录", new srecord()),
                                UINav.RunText("购买星币",this),
                                UINav.RunText("支付结果", null)
                            };
                        UINav.Navigate(new StarDiskPayResult(0, decimal.Parse(data.price), this.rdoWechatPay.IsChecked.Value ? "微信支付" : "支付宝支付"), navs);
                    }
                }
            }
            catch (LogoutException ex)
            {
                this.myOrderNum = "";
                throw ex;
            }
            catch (Exception ex2)
            {
                this.myOrderNum = "";
                throw ex2;
            }
            finally
            {
                isCheckingPay = false;
            }
        }

    }
}
