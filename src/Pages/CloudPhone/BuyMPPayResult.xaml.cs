/*
 * Shows the progress and then the outcome of paying for a cloud phone order, for either a purchase
 * or a renewal. On load it fetches a slogan and group number for the page, starts a coin payment
 * when isStarPay is set, and starts a 2-second timer that polls the server for the order result.
 * Timer ticks run off the UI thread. The first non-null result, or a failed coin payment, is drawn
 * through the Dispatcher and stops the timer. The caller should set orderObj, BuyOrRenew and
 * isStarPay before the page loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using pelriLin.Common;
using pelriLin.tools;

namespace pelriLin.Pages.CloudPhone
{
    /// <summary>
    /// 付款
    /// </summary>
    public partial class BuyMPPayResult : Page
    {
        /// <summary>
        /// 进入是购买还是续费
        /// </summary>
        public int BuyOrRenew { get; set; }
        /// <summary>
        /// 订单类
        /// </summary>
        public OrderObj orderObj { get; set; }

        /// <summary>
        /// 星币支付还是其他支付
        /// </summary>
        public bool isStarPay = false;

        /// <summary>
        /// Starts true and takes the result of the coin payment in StartPay; false makes the next
        /// poll show a coin-payment failure.
        /// </summary>
        public bool xingbiRe = true;

        private System.Timers.Timer checkTimer;

        /// <summary>
        /// A 0/1 flag swapped with Interlocked so only one poll runs at a time, since timer ticks
        /// can overlap when a request takes longer than the interval.
        /// </summary>
        private int isChecking = 0;

        #region 方法

        public BuyMPPayResult ()
        {
            InitializeComponent ();
        }

        /// <summary>
        /// 显示购买/续费父名称/按钮为
        /// </summary>
        private void ShowBuyOrRenew ()
        {
            // 0 means purchase; any other value takes the renewal path and also changes the
            // in-progress label.
            if (this.BuyOrRenew == 0)
            {
                this.lbBuyOrRenewParent.Content = "购买云手机/订单确认支付";
            }
            else
            {
                this.lbBuyOrRenewParent.Content = "续费云手机/订单确认支付";
                this.zhong.Content = "正在续费中…";
            }
        }

        /// <summary>
        /// 用星币支付
        /// </summary>
        private async void StartPay()
        {
            // httpBase is handed to the payment call, but its content is not read here.
            HttpBaseResponse httpBase = new HttpBaseResponse();

            if (orderObj != null)
            {
                bool result = await CloudPhoneBLL.CoinPayAwayCoin(orderObj.myOrderNum, httpBase);
                // The polling timer reads this; with a null orderObj nothing is paid and the value
                // stays true.
                xingbiRe = result;
            }
        }

        #endregion

        #region 事件 

        /// <summary>
        /// 到加载执行
        /// </summary>
        private async void Page_Loaded (object sender, RoutedEventArgs e)
        {

            // Height 0 hides a panel and NaN lets it size to its content, so the page opens on the
            // in-progress panel.
            spPayResult.Height = 0;
            spPaying.Height = double.NaN;

            // If this request fails, the buttons' tags and the labels keep their XAML values.
            ApiResult response = await Http.GetAsync<ApiResult>(ApiUri.GetSlogan,"application/json", VContext.AuthorizationHeader);

            if (response.IsSuccess)
            {
                // The number goes into both buttons' Tag, which btnJoinQQ_Click reads.
                btnJoinQQ.Tag = response.As<string>("qqNumber");
                btnJoinQQ1.Tag = response.As<string>("qqNumber");

                if (response.As<string>("slogan") != null)
                {
                    this.lbltext.Content = response.As<string>("slogan");
                    this.lbltext1.Content = response.As<string>("slogan");
                }
                else
                {
                    this.lbltext.Content = this.lbltext1.Content = "点击上面“加入QQ群”按钮，可免费领取星币（兑换时长）";
                }
            }

            if (isStarPay)
            {
                // Not awaited, so the timer below starts while the coin payment may still be
                // running.
                StartPay();
            }

            ShowBuyOrRenew ();

            // A new timer is made on each load, and its Elapsed runs on a pool thread, hence the
            // Dispatcher calls.
            checkTimer = new System.Timers.Timer ();
            checkTimer.Interval = 2000;

            checkTimer.Elapsed += this.CheckTimer_Elapsed1;

            checkTimer.Start ();
        }

        /// <summary>
        /// 定时查询
        /// </summary>
        private async void CheckTimer_Elapsed1 (object sender, System.Timers.ElapsedEventArgs e)
        {
            PayResult payResult = null;

            if (orderObj != null)
            {
                // Exchange returns the old value; 1 means another tick is mid-request, so this
                // tick leaves without touching the flag.
                if (System.Threading.Interlocked.Exchange (ref isChecking, 1) == 1)
                {
                    return;
                }

                PayResult result =  await CloudPhoneBLL.GetOrderResultAsync (orderObj.myOrderNum);

                payResult = result;

                if (payResult != null)
                {
                    // A non-null result is taken as final, and resetting xingbiRe keeps the
                    // coin-failure branch below from replacing it.
                    xingbiRe = true;
                    this.Dispatcher.Invoke (() =>
                    {
                        ShowPayResult (payResult);
                        checkTimer.Stop ();
                    });
                }
                
                // The coin payment returned false and the server has no result yet, so a failure
                // result with the coin pay type is made and shown.
                if(isStarPay && !xingbiRe)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        payResult = new PayResult();
                        payResult.payResult = 0;
                        payResult.payType = (int)PayType.XingBiPay;

                        ShowPayResult(payResult);
                        checkTimer.Stop();
                    });
                }

                // Clearing the flag lets the next tick query again.
                System.Threading.Interlocked.Exchange (ref isChecking, 0);
                
            }
        }

        /// <summary>
        /// 显示支付结果
        /// </summary>
        private void ShowPayResult (PayResult payResult)
        {
            // Only 0 counts as failure; any other value, e.g. 1 or 2, is success.
            bool isSuccess = payResult.payResult == 0 ? false : true;
            ckPayResult.IsChecked = isSuccess;

            string payTypeString = DataExtend.GetPayType((PayType)payResult.payType);
            lbPayType.Content = "支付方式：" + payTypeString + "支付";

            if (isSuccess)
            {
                if (BuyOrRenew == 0)
                {
                    lbPayMsg.Content = "支付成功";

                }
                else if (BuyOrRenew == 1)
                {
                    lbPayMsg.Content = "续费成功";
                }
                spPayMoney.Height = double.NaN;
                // For pay type 4 the coin amount is shown with the coin unit in place of a money
                // amount.
                if (payResult.payType == 4)
                {
                    lbPayMoney.Text = payResult.StarCoin.ToString();
                    danWei.Text = "";
                    xingBi.Text = "星币";
                }
                else
                {
                    // The price is converted and formatted to two decimals, e.g. 12.5 gives
                    // "12.50".
                    lbPayMoney.Text = DataExtend.ToDouble(payResult.price).ToString("0.00");
                }
                btnOrder.Visibility = Visibility.Visible;
                btnBack.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (BuyOrRenew == 0)
                {
                    lbPayMsg.Content = "支付失败";
                }
                else if (BuyOrRenew == 1)
                {
                    lbPayMsg.Content = "续费失败";
                }
                spPayMoney.Height = 0;
                btnOrder.Visibility = Visibility.Collapsed;
                btnBack.Visibility = Visibility.Visible;
            }

            // Swaps the in-progress panel for the result panel.
            spPaying.Height = 0;
            spPayResult.Height = double.NaN;
        }

        /// <summary>
        /// 关闭时停止定时器
        /// </summary>
        private void Page_Unloaded (object sender, RoutedEventArgs e)
        {
            // checkTimer is null if the page unloads before Page_Loaded has created it.
            if (checkTimer != null)
            {
                checkTimer.Stop ();
            }
        }

        /// <summary>
        /// 加入QQ群
        /// </summary>
        private void btnJoinQQ_Click (object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Tag != null)
            {
                // Either of two named apps counts as installed; if neither is, a toast is shown
                // and nothing opens.
                bool bInstallQQ = CommonEx.IsAppInstall ("腾讯QQ") || CommonEx.IsAppInstall ("TiM");
                if (!bInstallQQ)
                {
                    Windows.VToastBox.Show ("未安装QQ,请先安装QQ");

                    return;
                }
                if(bInstallQQ)
                {
                    // Opens the link built from the group number stored in the button's Tag.
                    WindowsShell.Start(CommonEx.Tencent(btn.Tag.ToString()));
                }
            }
        }

        /// <summary>
        /// 返回
        /// </summary>
        private void btnBack_Click (object sender, RoutedEventArgs e)
        {
            // BuyOrRenew is cast to UINav.TitleIndex to pick where to go back to.
            UINav.GoBack ((UINav.TitleIndex)BuyOrRenew);
        }

        #endregion
    }
}
