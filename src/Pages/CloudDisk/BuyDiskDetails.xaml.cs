/*
 * Sets up a storage order and lets the user pay for it with coins, a WeChat QR code or Alipay in
 * the browser. On load it reads the coin balance, creates the order through DiskOrderCreate, then
 * checks one payment radio button. Each radio's Checked handler switches the visible panels and
 * calls the matching Show method. The WeChat and Alipay paths start a single 2-second polling
 * timer, which opens BuyDiskPayResult once the order result comes back. The handlers share
 * OrderObj, StarCount and timer, and Page_Unloaded stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// BuyDiskDetails.xaml 的交互逻辑
    /// </summary>
    public partial class BuyDiskDetails : Page
    {
        #region 定义变量

        /// <summary>
        /// Must be set before the page loads, since Page_Loaded passes mealId and couponId to
        /// DiskOrderCreate; the navigation breadcrumbs rebuild the page with the same two values.
        /// </summary>
        public int mealId { set; get; }

        public string couponId { set; get; }//优惠卷Id

        /// <summary>
        /// Copied from OrderObj.myOrderNum after the order is created, passed to the result page,
        /// and cleared when the timer stops.
        /// </summary>
        public string diskOrderNum { set; get; }
        public OrderObj OrderObj { set; get; }
        /// <summary>
        /// Filled by GetStar; it stays 0 if the balance request fails or the value does not parse,
        /// which disables coin payment.
        /// </summary>
        private int StarCount = 0;//当前可用星币数量

        /// <summary>
        /// Null whenever no poll is running; CheckPayResult creates it at most once and TimerNull
        /// stops it.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer = null;
        private bool isCheckingPay;
        #endregion

        public BuyDiskDetails()
        {
            InitializeComponent();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Awaited first so StarCount already holds the balance when checking the coin radio
            // below runs ShowStarCoinPayWay.
            await GetStar();

            var result = await CloudPhoneBLL.DiskOrderCreate(mealId, 4, couponId);
            this.OrderObj = result;
            this.diskOrderNum = OrderObj?.myOrderNum;

            // If order creation failed, no radio is checked and the panels keep their XAML state.
            if (OrderObj == null)
            {
                return;
            }
            this.rbtnStarCoin.Content = OrderObj.totalCoins + "星币";

            // Coin payment is turned off when the coin price is below 1 or the coupon id parses
            // above 0, e.g. couponId "12" forces WeChat.
            if (OrderObj.priceCoins.ToInt32() < 1 || couponId.ToInt32() > 0)//使用优惠卷的不能用星币支付
            {
                this.rbtnStarCoin.IsChecked = false;
                this.rbtnStarCoin.IsEnabled = false;

                // Checked only fires on an unchecked-to-checked change, so the radio is cleared
                // first to make sure its handler runs and loads the payment view.
                if (this.rbtnDiskWeChat.IsChecked.Value)
                {
                    this.rbtnDiskWeChat.IsChecked = false;
                }
                this.rbtnDiskWeChat.IsChecked = true;

            }
            else
            {
                this.rbtnStarCoin.IsEnabled = true;
                if (this.rbtnStarCoin.IsChecked.Value)
                {
                    this.rbtnStarCoin.IsChecked = false;
                }
                this.rbtnStarCoin.IsChecked = true;
               
            }
        }

        /// <summary>
        /// 设置星币
        /// </summary>
        private async Task GetStar()
        {
            ApiResult<dynamic> api = JsonExtends.Json<ApiResult<dynamic>>(await Http.GetAsync(ApiUri.StarcoinCount, "application/json", VContext.AuthorizationHeader));
            if (!api.IsSuccess)
            {
                VLoggin.Log(new Exception("StarDisk_Loaded->GetStar->api.IsSuccess[false]->" + api.msg));
                return;
            }

            // The balance TextBlock lives inside the radio button's control template, so it is
            // found through Template.FindName rather than a generated field.
            var xb = this.rbtnStarCoin.Template.FindName("xb", this.rbtnStarCoin) as TextBlock;
            xb.Visibility = Visibility.Visible;
            // A value that is not a number leaves StarCount at 0.
            int.TryParse(api.data["starCoin"].Value, out StarCount);
            xb.Text = string.Format("{0}星币", api.data["starCoin"].Value);

        }

        /// <summary>
        /// Each string is one byte in hex, e.g. "FF" becomes 255. OnLoad makes the bitmap read the
        /// whole stream during EndInit. Any unparsable entry or bad image data returns null.
        /// </summary>
        public static BitmapImage BytesToBitmapImage(string[] bytes)
        {
            System.IO.MemoryStream ms = null;
            try
            {
                byte vbyte;
                ms = new System.IO.MemoryStream();
                for (int i = 0; i < bytes.Length; i++)
                {
                    vbyte = Convert.ToByte(bytes[i], 16);
                    ms.WriteByte(vbyte);
                }
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                BitmapImage img = new BitmapImage();
                img.BeginInit();
                img.StreamSource = ms;
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.EndInit();
                return img;
            }
            catch (Exception ex)
            {
                Console.WriteLine("异常:{0}", ex.Message);
                return null;
            }
        }

        //微信充值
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
                // The short delay keeps the loading border visible before the QR code request
                // starts.
                await Task.Delay(500);

                if (OrderObj != null)
                {
                    await Http.GetAsync(ApiUri.AnnounceCountpc, "application/json", VContext.AuthorizationHeader);
                    lbPayMoney.Content = OrderObj.price.ToDouble().ToString("0.00");

                    HttpBaseResponse Msg = new HttpBaseResponse();

                    string[] bytes = null;
                    bytes = await CloudPhoneBLL.GetWeChatQRCode(OrderObj.myOrderNum, Msg);
                    // The user may pick another method during the await; if WeChat is no longer
                    // checked, this result is dropped.
                    if (!rbtnDiskWeChat.IsChecked.Value)//防止点击过快
                        return;
                    // A null result means the QR code request failed, and Msg carries the message
                    // shown in the toast.
                    if (bytes == null)
                    {
                        codeImgGif.Visibility = Visibility.Hidden;
                        VToastBox.Show(this, Msg.msg, 60, 170);
                        return;
                    }
                    imgPayQCode.Source = BytesToBitmapImage(bytes);

                    // Polling starts only once a QR code is shown.
                    CheckDiskPayResult(OrderObj.myOrderNum);
                }
                // Reached only when none of the early returns above were taken.
                codeImgGif.Visibility = Visibility.Hidden;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                codeImgGif.Visibility = Visibility.Hidden;
                if (rbtnDiskWeChat.IsChecked.Value)
                    VToastBox.Show(this, ex.Message, 60, 170);
                return;
            }
        }

        //支付宝
        private async void ShowDiskAliPayPayWay()
        {
            try
            {
                spleft.Visibility = Visibility.Collapsed;
                spcode.Visibility = Visibility.Visible;

                gBarcode.Visibility = Visibility.Collapsed;

                imgPayIcon.Source = new BitmapImage(new Uri("../../Resource/Images/zhifubao_da_icon.png", UriKind.Relative));
                lbPayMsg.Content = "支付宝扫码";

                if (OrderObj != null)
                {
                    await Http.GetAsync(ApiUri.AnnounceCountpc, "application/json", VContext.AuthorizationHeader);
                    lbPayMoney.Content = OrderObj.price.ToDouble().ToString("0.00");
                    // Opens the Alipay page in the browser with the order number as a query
                    // parameter, then starts polling the same way as WeChat.
                    WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + OrderObj.myOrderNum);


                    CheckDiskPayResult(OrderObj.myOrderNum);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return;
            }
        }

        /// <summary>
        /// Passes straight to CheckPayResult; the poll reads the order number from OrderObj.
        /// </summary>
        private void CheckDiskPayResult(string myDiskOrderNum)
        {
            CheckPayResult();
        }

        private void CheckPayResult()
        {
            // The null check keeps one timer alive even when the user switches between WeChat and
            // Alipay repeatedly.
            if (timer == null)
            {
                timer = VTimer.Timer(2000, t =>
                {
                    GetCheckPayResult();
                });
            }
        }

        //星币支付
        private void ShowStarCoinPayWay()
        {
            // Checked events raised before the page has loaded are ignored; Page_Loaded checks the
            // radio again afterwards.
            if (!this.IsLoaded)
                return;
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

                    // Compares the balance with the coin price: with a balance of 30 and a price
                    // of "50", the buy area is disabled and the insufficient label is shown.
                    if (StarCount >= OrderObj.priceCoins.ToInt32())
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
            catch { }
        }

        private void RbtnStarCoin_Checked(object sender, RoutedEventArgs e)
        {
            // The null check covers Checked firing while the XAML is still being built, before
            // bdBuy is assigned.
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

        private void btnCoin_Click(object sender, RoutedEventArgs e)
        {
            // Marks the result page as a coin payment. The breadcrumb holds a new BuyDiskDetails
            // with the same meal and coupon, so going back creates a fresh order.
            UINav.Navigate(new BuyDiskPayResult()
            {
                orderNum = this.diskOrderNum,
                IsPayStarCoin = true
            }, new List<Run>() { UINav.RunText("云盘", new Disk()), UINav.RunText("扩容空间", new BuyDisk()), UINav.RunText("扩容方式", new BuyDiskDetails()
            {
                mealId = this.mealId,
                couponId = this.couponId
            }), UINav.RunText("支付结果") });
        }

        /// <summary>
        /// 停止计时器
        /// </summary>
        private void TimerNull()
        {
            // Stopping the timer also drops the order number.
            if (timer != null)
            {
                timer.StopX();
                timer = null;
                this.diskOrderNum = null;
            }
        }

        /// <summary>
        /// Leaving the page, including by navigating to the result page, ends the polling.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            TimerNull();
        }

        /// <summary>
        /// 检测轮循方法
        /// </summary>
        private async void GetCheckPayResult()
        {
            if (isCheckingPay)
                return;
            isCheckingPay = true;
            try
            {
                // OrderObj is set to null after an error, so later ticks return here without
                // calling the server.
                if (OrderObj == null)
                    return;
                var payResultApi = await VLogic.GetOrderResult(OrderObj.myOrderNum);
                // Status "5002" is treated as not finished yet, so the next tick asks again.
                if (payResultApi.status == "5002")
                {
                    return;
                }
                // A non-null converted result means the order has settled. Dispatcher.Invoke runs
                // the navigation on the UI thread, because the timer callback may not be on it.
                var payResult = payResultApi.As();
                if (payResult != null)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        UINav.Navigate(new BuyDiskPayResult()
                        {
                            orderNum = diskOrderNum,
                        }, new List<Run>() { UINav.RunText("云盘", new Disk()), UINav.RunText("扩容空间", new BuyDisk()), UINav.RunText("扩容方式", new BuyDiskDetails()
                        {
                            mealId = this.mealId,
                            couponId = this.couponId
                        }), UINav.RunText("支付结果") });
                    });

                    return;
                }
            }
            catch (LogoutException ex)
            {
                // Clearing OrderObj before rethrowing stops further requests from later ticks.
                OrderObj = null;
                throw ex;
            }
            catch (Exception ex)
            {
                OrderObj = null;
                throw ex;
            }
            finally
            {
                isCheckingPay = false;
            }
        }
    }
}
