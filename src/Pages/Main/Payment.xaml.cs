/*
 * Lets the user pay an order with in-app coins, a WeChat QR code drawn from hex bytes the server
 * returns, or an Alipay page opened in the browser. Page_Loaded picks the first method by checking
 * a radio button, and each button's Checked handler calls the matching Show method to lay out the
 * panels. The WeChat and Alipay paths start one shared timer that polls the order result and moves
 * to PayResult once the server reports one. The coin path moves to PayResult only when the buy
 * button is clicked. Unloading stops the timer and clears OrderObj, which stops any poll still
 * running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace pelriLin.Pages.Main
{
    /// <summary>
    /// 支付页
    /// </summary>
    public partial class Payment : Page
    {
        /// <summary>
        /// Single polling timer shared by both QR paths; it is non-null only while polling runs,
        /// and TimerNull resets it.
        /// </summary>
        private DispatcherTimer timer = null;
        private bool isCheckingPay;

        /// <summary>
        /// Navigation trail handed to UINav.Navigate; a "支付结果" entry is appended before moving to
        /// the result page.
        /// </summary>
        public List<Run> NavList { get; set; } = new List<Run>();
        public Payment()
        {
            InitializeComponent();
            Loaded += Page_Loaded;
            Unloaded += Page_Unloaded;
        }
        /// <summary>
        /// 购买类型
        /// </summary>
        public int BuyType { get; set; }
        /// <summary>
        /// 优惠券ID
        /// </summary>
        public string CouponId { get; set; }
        /// <summary>
        /// 购买实体
        /// </summary>
        public OrderObj OrderObj { get; set; }

        /// <summary>
        /// Without an order, nothing is set up and no method is selected. Setting IsChecked to
        /// false first and then to true makes Checked fire even if the button was already checked
        /// in XAML, so the matching Show method runs once the page is loaded.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.OrderObj == null)
            {
                return;
            }
            var xb = rbtnStarCoin.Template.FindName("xb", rbtnStarCoin) as TextBlock;
            xb.Visibility = Visibility.Visible;
            xb.Text = this.OrderObj.totalCoins + "星币";
            rbtnStarCoin.Content = this.OrderObj.totalCoins + "星币";
            // BuyType 2 hides coin payment. Otherwise coins are disabled when the price in coins
            // is below 1 or a coupon ID above 0 is set. For example, priceCoins "0" or CouponId
            // "12" leads to WeChat.
            if (BuyType == 2)
            {
                rbtnStarCoin.IsChecked = false;
                rbtnStarCoin.IsEnabled = false;
                rbtnStarCoin.Visibility = Visibility.Collapsed;
                if (rbtnDiskWeChat.IsChecked == true)
                {
                    rbtnDiskWeChat.IsChecked = false;
                }
                rbtnDiskWeChat.IsChecked = true;
            }
            else if (OrderObj.priceCoins.ToInt32() < 1 || CouponId.ToInt32() > 0)
            {
                rbtnStarCoin.IsChecked = false;
                rbtnStarCoin.IsEnabled = false;
                if (rbtnDiskWeChat.IsChecked == true)
                {
                    rbtnDiskWeChat.IsChecked = false;
                }
                rbtnDiskWeChat.IsChecked = true;
            }
            else
            {
                rbtnStarCoin.IsEnabled = true;
                if (rbtnStarCoin.IsChecked == true)
                {
                    rbtnStarCoin.IsChecked = false;
                }
                rbtnStarCoin.IsChecked = true;
            }
        }

        /// <summary>
        /// Each string is read as one hex byte, so {"FF","D8"} writes 255 and 216. Any string that
        /// fails to parse, or data that can't be decoded, returns null.
        /// </summary>
        public static BitmapImage BytesToBitmapImage(string[] bytes)
        {
            try
            {
                byte vByte = 0;
                MemoryStream ms = new MemoryStream();
                for (int i = 0; i < bytes.Length; i++)
                {
                    vByte = Convert.ToByte(bytes[i], 16);
                    ms.WriteByte(vByte);
                }
                // The stream is rewound so decoding starts at the first byte. OnLoad reads it
                // fully during EndInit.
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                BitmapImage bi = new BitmapImage
                {
                    CacheOption = BitmapCacheOption.OnLoad
                };
                bi.BeginInit();
                bi.StreamSource = ms;
                bi.EndInit();
                return bi;
            }
            catch (Exception e)
            {
                Console.WriteLine("异常:{0}", e.Message);
                return null;
            }
        }

        /// <summary>
        /// The old QR image is cleared and the loading animation shown before the request, so a
        /// code from an earlier order is never left on screen.
        /// </summary>
        private async void ShowDiskWeChatPayWay()
        {
            try
            {
                spleft.Visibility = Visibility.Collapsed;
                spcode.Visibility = Visibility.Visible;
                imgPayIcon.Source = new BitmapImage(new Uri("../../Resource/Images/weixin_zhifu_icon.png", UriKind.Relative));
                lbPayMsg.Content = "微信扫码";
                imgPayQCode.Source = null;
                gBarcode.Visibility = Visibility.Visible;
                codeImgGif.Visibility = Visibility.Visible;
                await Task.Delay(500);
                if (OrderObj != null)
                {
                    lbPayMoney.Content = this.OrderObj.price.ToDouble().ToString("0.00");
                    // The order number goes into the JSON body. The call passes 10000 and the
                    // authorization header; the reply holds the image as an array of hex strings.
                    var i = await Http.PostAsync<ApiResult<string[]>>(ApiUri.MoneyWechatPay, "{\"myOrderNum\":\"" + OrderObj.myOrderNum + "\"}", "application/json", 10000, VContext.AuthorizationHeader);
                    var str = i.As();
                    // The user may have switched methods during the awaits. Returning here keeps
                    // this reply from overwriting the other method's layout.
                    if (rbtnDiskWeChat.IsChecked != true)
                    {
                        return;
                    }
                    if (!i.IsSuccess)
                    {
                        VToastBox.Show(this, i.msg);
                        codeImgGif.Visibility = Visibility.Hidden;
                        return;
                    }
                    imgPayQCode.Source = BytesToBitmapImage(str);
                    CheckPayResult();
                }
                codeImgGif.Visibility = Visibility.Hidden;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                codeImgGif.Visibility = Visibility.Hidden;
                return;
            }
        }
        /// <summary>
        /// Opens the payment page in the browser rather than drawing a QR code. A null order number
        /// is sent as an empty, escaped value. Polling starts right away.
        /// </summary>
        private void ShowDiskAliPayPayWay()
        {
            try
            {
                spleft.Visibility = Visibility.Collapsed;
                spcode.Visibility = Visibility.Visible;
                gBarcode.Visibility = Visibility.Collapsed;
                imgPayIcon.Source = new BitmapImage(new Uri("../../Resource/Images/zhifubao_da_icon.png", UriKind.Relative));
                lbPayMsg.Content = "支付宝扫码";
                if (this.OrderObj != null)
                {
                    lbPayMoney.Content = this.OrderObj.price.ToDouble().ToString("0.00");
                    WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + Uri.EscapeDataString(OrderObj.myOrderNum ?? ""));
                    CheckPayResult();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return;
            }
        }
        /// <summary>
        /// Checked can fire while XAML is still being built; the IsLoaded guard defers the work
        /// until Page_Loaded re-checks the button.
        /// </summary>
        private void ShowStarCoinPayWay()
        {
            if (!IsLoaded)
            {
                return;
            }
            try
            {
                spleft.Visibility = Visibility.Visible;
                spcode.Visibility = Visibility.Collapsed;
                imgPayIcon.Source = new BitmapImage(new Uri("../../Resource/Images/xingbi_icon.png", UriKind.Relative));
                lbPayMsg.Content = "星币支付";
                gBarcode.Visibility = Visibility.Collapsed;
                if (OrderObj != null)
                {
                    lbLeftCoin.Content = OrderObj.priceCoins + "枚";
                    lbDiskPayStarCoin.Content = OrderObj.priceCoins;
                    lbPayMoney.Content = OrderObj.price;
                    // Both values are parsed as integers. With a balance of 100 and a price of
                    // 120, the buy button is disabled and the shortfall label is shown.
                    if (OrderObj.totalCoins.ToInt32() >= OrderObj.priceCoins.ToInt32())
                    {
                        bdBuy.IsEnabled = true;
                        lbPayStarCoinResult.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        bdBuy.IsEnabled = false;
                        lbPayStarCoinResult.Visibility = Visibility.Visible;
                    }
                }
            }
            catch
            {
                return;
            }
        }
        /// <summary>
        /// The null check keeps a single timer, so switching between WeChat and Alipay doesn't
        /// start a second poller. VTimer.Timer is given 2000 and ant as the callback.
        /// </summary>
        private void CheckPayResult()
        {
            if (timer == null)
            {
                timer = VTimer.Timer(2000, t => ant());
            }
        }

        /// <summary>
        /// Runs on each timer tick. A status of "5002" ends this tick without navigating, so the
        /// next tick asks again. Any other reply whose As() is non-null leads to the result page.
        /// </summary>
        private async void ant()
        {
            if (isCheckingPay)
                return;
            isCheckingPay = true;
            try
            {
                if (OrderObj == null) { return; }
                var r = await VLogic.GetOrderResult(OrderObj.myOrderNum);
                if (r.status == "5002")
                {
                    return;
                }
                if (r.As() != null)
                {
                    // Navigation goes through the page's Dispatcher so the UI is changed on its
                    // own thread, whatever thread the tick runs on.
                    this.Dispatcher.Invoke(() =>
                    {
                        NavList.Add(UINav.RunText("支付结果", null));
                        UINav.Navigate(new PayResult
                        {
                            Order = OrderObj,
                            BuyType = BuyType
                        }, NavList);
                    });
                }
            }
            catch (LogoutException e)
            {
                // Clearing the order makes later ticks return at the null check before the
                // exception is rethrown.
                OrderObj = null;
                throw e;
            }
            catch (Exception e)
            {
                OrderObj = null;
                throw e;
            }
            finally
            {
                isCheckingPay = false;
            }
        }

        private void RbtnStarCoin_Checked(object sender, RoutedEventArgs e)
        {
            // Checked may fire during InitializeComponent before bdBuy is assigned, hence the null
            // check here and in the other two handlers.
            if (bdBuy != null)
            {
                bdBuy.Visibility = Visibility.Visible;
            }
            ShowStarCoinPayWay();
        }

        private void rbtnDiskWeChat_Checked(object sender, RoutedEventArgs e)
        {
            if (bdBuy != null)
            {
                bdBuy.Visibility = Visibility.Collapsed;
            }
            ShowDiskWeChatPayWay();
        }

        private void rbtnDiskAliPay_Checked(object sender, RoutedEventArgs e)
        {
            if (bdBuy != null)
            {
                bdBuy.Visibility = Visibility.Collapsed;
            }
            ShowDiskAliPayPayWay();
        }

        /// <summary>
        /// Coin payment makes no server call here; PayResult gets IsPayStarCoin true along with the
        /// order and buy type.
        /// </summary>
        private void btnCoin_Click(object sender, RoutedEventArgs e)
        {
            var pr = new PayResult() { Order = this.OrderObj };
            pr.IsPayStarCoin = true;
            pr.BuyType = BuyType;
            NavList.Add(UINav.RunText("支付结果", null));
            UINav.Navigate(pr, NavList);
        }

        private void TimerNull()
        {
            if (timer != null)
            {
                // Stopping before clearing the field ends polling, and the cleared field lets
                // CheckPayResult create a new timer later.
                timer.StopX();
                timer = null;
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the timer and dropping the order means a poll still in flight returns at
            // its null check instead of navigating away from a page that has closed.
            TimerNull();
            OrderObj = null;
        }
    }
}
