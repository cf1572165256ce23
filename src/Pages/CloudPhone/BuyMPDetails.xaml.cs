/*
 * Shows an order summary for buying or renewing cloud phones and lets the user pay with coins
 * (星币), WeChat or Alipay. Page_Loaded resets the per-visit state and calls LoadOrderObj, which
 * asks CloudPhoneBLL.OrderCreate for an order, fills the labels from it and then runs the handler
 * of the selected payment method. The WeChat and Alipay handlers start CheckPayResult, which polls
 * the order status on a pool thread until the payment shows up. When it does, it raises
 * ToResultEvent on the UI thread. A versioned counter plus BackFlag make sure only the newest poll
 * keeps running and that polling ends when the page unloads.
 */
using System;
using System.IO;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Models;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// BuyMPDetails.xaml 的交互逻辑
    /// </summary>
    public partial class BuyMPDetails : Page
    {
        public delegate void ConnectHandler(object sender, RoutedEventArgs args);
        public event ConnectHandler ToResultEvent;

        /// <summary>
        /// Zero means a new purchase. Any other value shows the renew title, and 1 also relabels
        /// the disk row as a renewal.
        /// </summary>
        public int BuyOrRenew { get; set; }
        public string SN { get; set; }
        public OrderObj OrderObj { get; set; }
        public string diskName { get; set; }
        /// <summary>
        /// Only 1 is sent to OrderCreate as is; every other value is sent as 0. A value of 1 also
        /// shows the disk renewal price and period rows.
        /// </summary>
        public int rbdType { get; set; }
        public SetMealObj mealObj { get; set; }
        public CouponModel CouponModel
        {
            get;
            set;
        }
        public long? userCardId { get; set; }
        public string phoneType;
        /// <summary>
        /// Set to true just before a buy click raises ToResultEvent, so listeners can tell that
        /// call apart from one raised by a completed payment poll.
        /// </summary>
        public bool flag = false;
        /// <summary>
        /// Cleared by Page_Unloaded and set again by Page_Loaded. Every CheckPayResult loop checks
        /// it before each poll.
        /// </summary>
        bool BackFlag = true;
        /// <summary>
        /// Bumped by each CheckPayResult call. A polling loop keeps going only while its captured
        /// version still equals this value, so a newer call retires the older loops.
        /// </summary>
        int checkVersion = 0;
        /// <summary>
        /// Counts buy clicks since the last Page_Loaded. Only the first click gets through.
        /// </summary>
        int dianjicishu = 0;
        internal int PhoneQuantity;

        public BuyMPDetails()
        {
            InitializeComponent();
        }

        private void ShowBuyOrRenew()
        {
            if (BuyOrRenew == 0)
                lbBuyOrRenewParent.Content = "购买云手机";
            else
                lbBuyOrRenewParent.Content = "云手机列表/续费云手机";
        }

        /// <summary>
        /// async void, so callers don't wait for it and the payment handlers run only after the
        /// order request returns. Nothing happens unless mealObj is set. Coupon type 4 is a rate
        /// shown as "折". Any other type is an amount off, shown as a negative value rounded to two
        /// decimals. voucherId stays 0 when there is no coupon.
        /// </summary>
        private async void LoadOrderObj()
        {
            if (mealObj != null)
            {
                int voucherId = 0;
                if (CouponModel != null)
                {
                    if (CouponModel.couponType != 4)
                    {
                        lbtype.Content = "优惠券";
                        xyhj.Content = "-" + CommonEx.Round(CouponModel.couponValue, "0.00") + "元";
                    }
                    else
                    {
                        lbtype.Content = "折扣券";
                        xyhj.Content = CouponModel.couponValue + "折";
                    }
                    voucherId = CouponModel.id;
                }
                // OrderCreate receives Msg and, when it returns no order, the message text in it
                // is shown as a warning.
                HttpBaseResponse Msg = new HttpBaseResponse();
                // The loading overlay covers the await, so it is turned off only after OrderCreate
                // completes.
                pelriLin.Windows.VLoding2.Loading(true);
                OrderObj obj;
                if (rbdType == 1)
                {
                    obj = await CloudPhoneBLL.OrderCreate(mealObj.id, BuyOrRenew, phoneType, Msg, PhoneQuantity, SN, diskName, rbdType, voucherId, userCardId);
                    OrderObj = obj;
                }
                else
                {
                    obj = await CloudPhoneBLL.OrderCreate(mealObj.id, BuyOrRenew, phoneType, Msg, PhoneQuantity, SN, diskName, 0, voucherId, userCardId);
                    OrderObj = obj;
                }
                pelriLin.Windows.VLoding2.Loading(false);

                if (OrderObj != null)
                {
                    rbtnWallet.Content = OrderObj.totalCoins + "星币";
                    int xingbi = OrderObj.starCoin;
                    lbSetMealName.Content = mealObj.menu + " 云手机套餐";
                    int num = 0;
                    // If quantity can't be parsed, num stays 0 and the quantity row stays hidden.
                    int.TryParse(OrderObj.quantity, out num);
                    if (num > 0)
                    {
                        xspsjsl.Visibility = Visibility.Visible;
                        xsjsl.Content = num;
                    }
                    // A gift value of 0 collapses the gift row. Either way, an empty
                    // preferentialContent collapses the offer row.
                    if (OrderObj.giveStarNum != 0)
                    {
                        xzsxb.Content = OrderObj.giveStarNum.ToString() + "星币";
                        if (OrderObj.preferentialContent == "")
                        {
                            xyhs.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            xyh.Content = OrderObj.preferentialContent;
                        }
                    }
                    else
                    {
                        xzsxbs.Visibility = Visibility.Collapsed;
                        if (OrderObj.preferentialContent == "")
                        {
                            xyhs.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            xyh.Content = OrderObj.preferentialContent;
                        }
                    }
                    if (BuyOrRenew == 1)
                    {
                        xyunshoujirbd.Content = "续费云手机：";
                    }
                    xyunshouji.Text = OrderObj.diskName;
                    xysjlx.Content = OrderObj.buyVipType == "VIP" ? "星动云手机" : "星曜云手机";
                    // cloudPhoneMoney is a string parsed with double.Parse and shown with two
                    // decimals, so "12.5" becomes "12.50元".
                    xtcje.Content = double.Parse(OrderObj.cloudPhoneMoney).ToString("0.00") + "元";
                    if (rbdType == 0)
                    {
                        lbBuyOrRenew.Content = "确认订单";
                    }
                    if (rbdType == 1)
                    {
                        xxfxpjg.Content = double.Parse(OrderObj.rbdMoney).ToString("0.00") + "元";
                        // Shows description without its final two characters.
                        xxfxpts.Content = OrderObj.description.Substring(0, OrderObj.description.Length - 2);
                    }
                    else
                    {
                        xxpt.Visibility = Visibility.Collapsed;
                        xxpj.Visibility = Visibility.Collapsed;
                    }
                    wls.Content = "星币";
                    lbNoMoney.Content = "星币余额不足";
                }
                else
                {
                    // Long server messages are split so the toast fits: a 25-character message
                    // gets a line break after its 19th character.
                    if (Msg.msg.Length > 19)
                    {
                        Msg.msg = Msg.msg.Insert(19, Environment.NewLine);
                    }
                    pelriLin.Windows.VToastBox.Show(this, Msg.msg, 60, 170, 2000, VToastState.Warning);
                }
                // The buy button is enabled here whether or not an order came back. The payment
                // handlers below may disable it again.
                btnBuy.IsEnabled = true;
                if (CouponModel != null)
                {
                    // A coupon with id 0 goes to the coin view and hides the coupon row. A real
                    // coupon disables coin payment and checks WeChat instead.
                    if (CouponModel.id == 0)
                    {
                        rbtnWallet_Checked(null, null);
                        xyhjs.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        rbtnWallet.IsEnabled = false;
                        rbtnWeChat.IsChecked = true;
                    }
                }
                else
                {
                    // Page_Loaded unchecked WeChat and Alipay, so unless the user picked one
                    // during the request, only the coin handler can run here.
                    xyhjs.Visibility = Visibility.Collapsed;
                    if ((bool)rbtnWallet.IsChecked)
                    {
                        rbtnWallet_Checked(null, null);
                    }
                    if ((bool)rbtnAliPay.IsChecked)
                    {
                        rbtnAliPay_Checked(null, null);
                    }
                    if ((bool)rbtnWeChat.IsChecked)
                    {
                        rbtnWeChat_Checked(null, null);
                    }
                }
            }
        }
        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Resets the flags for each visit so polling and the single buy click work again after
            // the page is reloaded.
            BackFlag = true;
            dianjicishu = 0;
            rbtnWeChat.IsChecked = false;
            rbtnAliPay.IsChecked = false;
            // Stays disabled until LoadOrderObj has an order result.
            btnBuy.IsEnabled = false;
            ShowBuyOrRenew();
            LoadOrderObj();
        }
        /// <summary>
        /// Does nothing until the page is loaded. Any exception is caught and dropped, which leaves
        /// the controls as they were.
        /// </summary>
        private void ShowWalletPayWay()
        {
            try
            {
                if (!this.IsLoaded)
                    return;
                //钱包只支付星币
                spleft.Visibility = Visibility.Visible;
                spcode.Visibility = Visibility.Collapsed;
                gBarcode.Visibility = Visibility.Collapsed;
                xbtn.Visibility = imgPayQCode.Visibility = Visibility.Collapsed;
                imgPayIcon.Source = CommonEx.GetResourceImage(rbtnWallet.Tag.ToString());
                rdPayCanv.MaxHeight = 50;

                if (OrderObj != null)
                {
                    lbLeftCoin.Content = OrderObj.priceCoins + "枚";
                    lbPayMoney.Content = OrderObj.price;
                    lbWalletPayMoney.Content = OrderObj.priceCoins.ToDouble();
                    lbPayMsg.Content = "星币支付";
                    if (OrderObj.totalCoins.ToDouble() < OrderObj.priceCoins.ToDouble())
                    {
                        btnBuy.IsEnabled = false;
                        lbNoMoney.Visibility = Visibility.Visible;
                        this.btnBuy.IsEnabled = false;
                    }
                    else
                    {
                        btnBuy.IsEnabled = true;
                        lbNoMoney.Visibility = Visibility.Hidden;
                        this.btnBuy.IsEnabled = true;
                    }
                    // A coin price of 0 also disables buying, even when the balance check passed.
                    if (OrderObj.priceCoins.ToDouble() == 0.00)
                    {
                        btnBuy.IsEnabled = false;
                    }
                }
                else
                {

                    btnBuy.IsEnabled = false;
                }
            }
            catch (Exception)
            {

            }

        }
        public void xingbiUI(int g)
        {

        }
        #region 字节数组图片处理
        //将字符串数组转换字节流
        public static BitmapImage BytesToBitmapImage(string[] bytes)
        {
            MemoryStream ms = null;
            try
            {
                Byte b = 0x00;
                ms = new MemoryStream();
                for (int i = 0; i < bytes.Length; i++)
                {
                    b = Convert.ToByte(bytes[i], 16);
                    ms.WriteByte(b);
                }
                ms.Seek(0, SeekOrigin.Begin);

                BitmapImage image = new BitmapImage();
                // OnLoad makes the image read the whole stream during EndInit.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.BeginInit();
                image.StreamSource = ms;
                image.EndInit();

                return image;
            }
            catch (Exception ex)
            {

                Console.WriteLine("异常:{0}", ex.Message);
                return null;
            }
        }
        #endregion
        /// <summary>
        /// Shows the loading animation while the server returns the QR code as an array of hex byte
        /// strings. The finally block hides the animation on every path, including the early
        /// return.
        /// </summary>
        private async void ShowWeChatPayWay()
        {
            try
            {
                spleft.Visibility = Visibility.Collapsed;
                spcode.Visibility = Visibility.Visible;
                gBarcode.Visibility = Visibility.Visible;
                codeImgGif.Visibility = Visibility.Visible;
                xbtn.Visibility = Visibility.Collapsed;

                rdPayCanv.MaxHeight = 0;
                imgPayIcon.Source = CommonEx.GetResourceImage(rbtnWeChat.Tag.ToString());
                lbPayMsg.Content = "微信扫码";

                if (OrderObj != null)
                {
                    lbPayMoney.Content = OrderObj.price.ToDouble().ToString("0.00");
                    HttpBaseResponse Msg = new HttpBaseResponse();
                    // Posts the order number as JSON with a 10-second timeout and the current
                    // authorization header.
                    var p = await Http.PostAsync<ApiResult<string[]>>(ApiUri.MoneyWechatPay, "{\"myOrderNum\":\"" + OrderObj.myOrderNum + "\"}", "application/json", 1000 * 10, VContext.AuthorizationHeader);
                    // The user may have switched methods during the await. In that case the QR
                    // code isn't shown and no poll starts.
                    if (false == (bool)rbtnWeChat.IsChecked)
                    {
                        return;
                    }
                    String[] imgbyte = p.As();
                    this.imgPayQCode.Visibility = Visibility.Visible;
                    this.imgPayQCode.Source = BytesToBitmapImage(imgbyte);
                    // Starts a new poll, which also retires any poll started earlier for another
                    // method.
                    this.CheckPayResult(OrderObj.myOrderNum);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                codeImgGif.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Alipay has no in-page QR code. The payment URL with the order number is passed to
        /// WindowsShell.Start, the QR image is cleared, and polling starts at once.
        /// </summary>
        private void ShowAliPayPayWay()
        {
            try
            {
                spleft.Visibility = Visibility.Collapsed;
                spcode.Visibility = Visibility.Visible;
                gBarcode.Visibility = Visibility.Collapsed;
                imgPayQCode.Visibility = Visibility.Collapsed;
                xbtn.Visibility = Visibility.Visible;

                rdPayCanv.MaxHeight = 0;
                imgPayIcon.Source = CommonEx.GetResourceImage(rbtnAliPay.Tag.ToString());
                imgPayQCode.Source = null;
                lbPayMsg.Content = "支付宝扫码";

                if (OrderObj != null)
                {
                    lbPayMoney.Content = OrderObj.price.ToDouble().ToString("0.00");
                    WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + this.OrderObj.myOrderNum);
                    this.imgPayQCode.Source = null;
                    this.CheckPayResult(OrderObj.myOrderNum);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Passes the same Alipay URL again so the user can reopen the payment page. Does nothing
        /// before an order exists.
        /// </summary>
        private void xbtn_Click(object sender, RoutedEventArgs e)
        {
            if (OrderObj == null)
                return;
            WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + OrderObj.myOrderNum);
        }

        private void rbtnWallet_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            xingbiUI(85);
            this.ShowWalletPayWay();
        }
        private void rbtnWeChat_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            xingbiUI(85);
            this.ShowWeChatPayWay();
        }
        private void rbtnAliPay_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            xingbiUI(53);
            this.ShowAliPayPayWay();
        }

        /// <summary>
        /// The work runs on a thread-pool thread, so every UI action goes through
        /// Dispatcher.Invoke. Status "5002" and an empty result both mean "not yet": the loop waits
        /// one second and asks again. The first non-null result raises ToResultEvent once and ends
        /// the loop.
        /// </summary>
        private void CheckPayResult(string myOrderNum)
        {
            int version = System.Threading.Interlocked.Increment(ref checkVersion);
            System.Threading.ThreadPool.QueueUserWorkItem(async (s) =>
            {
                try
                {
                    while (BackFlag && version == System.Threading.Volatile.Read(ref checkVersion))
                    {
                        ApiResult<PayResult> p = await VLogic.GetOrderResult(myOrderNum);
                        if (p.status == "5002")
                        {
                            await Task.Delay(1000);
                        }
                        else
                        {
                            if (p.As() != null)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    ToResultEvent?.Invoke(this, new RoutedEventArgs());
                                });
                                break;
                            }
                            await Task.Delay(1000);
                        }
                    }
                }
                catch (pelriLin.Common.LogoutException err)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        ((App)Application.Current).OFFLineException(err);
                    });//踢下线
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            });
        }

        /// <summary>
        /// Only the first click after Page_Loaded goes through, so ToResultEvent can't be raised
        /// twice from repeated clicks.
        /// </summary>
        private void btnBuy_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (dianjicishu == 0)
            {
                dianjicishu++;
            }
            else
            {
                return;
            }
            flag = true;
            ToResultEvent?.Invoke(this, new System.Windows.RoutedEventArgs());
        }

        /// <summary>
        /// Stops every running poll at its next loop check. Polls already waiting on a request
        /// finish that request first.
        /// </summary>
        private void Page_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.BackFlag = false;
        }
    }
}
