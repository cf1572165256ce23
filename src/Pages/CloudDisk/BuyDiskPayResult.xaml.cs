/*
 * Shows the outcome of a cloud disk purchase payment. On load it fetches a slogan and group number
 * for the two labels and two buttons and shows the paying panel. It then starts a background
 * thread that makes a single order-result query. For star-coin orders the coin payment is
 * submitted first; for other orders the thread waits two seconds first. UI changes come back
 * through Dispatcher.Invoke, which swaps the paying panel for the result panel. orderNum and
 * IsPayStarCoin must be set before the page loads, because the background query reads them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using pelriLin.Common;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// BuyDiskPayResult.xaml 的交互逻辑
    /// </summary>
    public partial class BuyDiskPayResult : Page
    {
        /// <summary>
        /// 购买云盘数量
        /// </summary>
        public int BuyDisk { get; set; } = 4;
        /// <summary>
        /// Order number used by both the coin payment and the result query.
        /// </summary>
        public string orderNum { get; set; }
        System.Timers.Timer DiskPaycheckTimer = new System.Timers.Timer();

        /// <summary>
        /// 是否是星币支付，是的话需要先支付
        /// </summary>
        public bool IsPayStarCoin = false;
        public BuyDiskPayResult()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 星币支付
        /// </summary>
        async System.Threading.Tasks.Task StartPayCoin()
        {
            HttpBaseResponse dir = new HttpBaseResponse();
            // A blank or whitespace order number skips the coin call, so the method finishes
            // without contacting the server.
            if (!string.IsNullOrWhiteSpace(orderNum))
            {
                await CloudPhoneBLL.CoinPayAwayCoin(orderNum, dir);
            }
        }

        async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // If this request fails, the labels and button tags keep their XAML values, and the
            // result query still starts.
            var reslut = await Http.GetAsync<ApiResult>(ApiUri.GetSlogan, "application/json", VContext.AuthorizationHeader);
            if (reslut.IsSuccess)
            {
                btnJoinQQ.Tag = reslut.As<string>("qqNumber");
                btnJoinQQ1.Tag = reslut.As<string>("qqNumber");
                if (reslut.As<string>("slogan") != null)
                {
                    lbltext.Content = reslut.As<string>("slogan");
                    lbltext1.Content = reslut.As<string>("slogan");
                }
                else
                {
                    // A chained assignment puts the same fallback text into both labels.
                    lbltext.Content = lbltext1.Content = "点击上面“加入QQ群”按钮，可免费领取星币（兑换时长）";
                }
            }

            // Across this page, a height of NaN lets a panel size to its content and so shows it,
            // while 0 collapses it.
            spPaying.Height = double.NaN;
            // Running the query on a new thread keeps the UI responsive during the delay and the
            // network calls.
            new System.Threading.Thread(() =>
            {
                //在后台线程查询支付结果
                CheckTimer_Elapsed1(null, null);
            }).Start();
        }

        //查询结果    
        async void CheckTimer_Elapsed1(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                //星币支付，服务端只能转移，必须客户端调用并查询转成的订单才有效果
                if (IsPayStarCoin)
                    await StartPayCoin();
                else
                    await System.Threading.Tasks.Task.Delay(2000);

                // Code after the awaits may run off the UI thread, so every control change below
                // goes through Dispatcher.Invoke.
                Common.PayResult payResult = null;
                //存储payResult对象
                payResult = await CloudPhoneBLL.GetOrderResultAsync(orderNum);
                //调用查询支付结果
                if (payResult != null)
                {
                    Dispatcher.Invoke(() =>
                      {
                          ShowDiskPayResult(payResult);
                          DiskPaycheckTimer.Stop();
                      });
                }
                else
                {
                    // A null result gets the same layout as a failed payment, and the result check
                    // box is also cleared here.
                    Dispatcher.Invoke(() =>
                    {
                        lbPayMsg.Content = "支付失败";
                        ckPayResult.IsChecked = false;
                        spPayMoney.Height = 0;
                        btnOrder.Visibility = System.Windows.Visibility.Collapsed;
                        btnBack.Visibility = System.Windows.Visibility.Visible;
                        spPaying.Height = 0;
                        spPayResult.Height = double.NaN;
                        DiskPaycheckTimer.Stop();
                    });
                }
            }
            catch (LogoutException ex)
            {
                (Application.Current as App).OFFLineException(ex);
            }
        }

        void ShowDiskPayResult(Common.PayResult payResult)
        {
            // Any nonzero payResult counts as success, so 0 gives false and 1 or 2 give true.
            bool success = payResult.payResult == 0 ? false : true;
            ckPayResult.IsChecked = success;
            // The numeric payType is cast to PayType and turned into a display name, which is
            // wrapped as "支付方式：" + name + "支付".
            string payType = ((PayType)payResult.payType).GetPayType();
            lbPayType.Content = "支付方式：" + payType + "支付";
            if (success)
            {
                lbPayMsg.Content = "支付成功";
                spPayMoney.Height = double.NaN;
                lbPayMoney.Content = payResult.price;
                if (payResult.payType == 4)// 支付方式，0 微信支付，1 支付宝支付 2 余额支付，3 账号支付，4星币支付的情况下单位显示为：星币
                {
                    // Star-coin payments swap the currency unit label for the star-coin label.
                    danWei.Visibility = Visibility.Collapsed;
                    xingBi.Visibility = Visibility.Visible;
                }
                btnOrder.Visibility = System.Windows.Visibility.Visible;
                btnBack.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                lbPayMsg.Content = "支付失败";
                spPayMoney.Height = 0;
                btnOrder.Visibility = System.Windows.Visibility.Collapsed;
                btnBack.Visibility = System.Windows.Visibility.Visible;
            }
            spPaying.Height = 0;
            spPayResult.Height = double.NaN;
        }

        /// <summary>
        /// Stops the timer when the page leaves the visual tree.
        /// </summary>
        void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            DiskPaycheckTimer.Stop();
        }

        void btnJoinQQ_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // Tag holds the group number set in Page_Loaded. It is null only if that request
            // failed and the XAML gave no Tag, and then the click does nothing.
            if (btn.Tag != null)
            {
                //检查是否安装QQ软件
                bool installQQ = CommonEx.IsAppInstall("腾讯QQ") || CommonEx.IsAppInstall("TiM");
                if (!installQQ)
                {
                    VToastBox.Show("未安装QQ,请先安装QQ");
                    return;
                }
                // The group number from Tag is passed through the Tencent() extension, and the
                // result is opened with WindowsShell.Start.
                if (installQQ)
                    //打开QQ群url
                    WindowsShell.Start(btn.Tag.ToString().Tencent());
            }
        }
    }
}
