/*
 * Shows the outcome of one payment order and routes the user onward. On load, the page fetches a
 * slogan and a group number, then starts a background thread that pays the order in star coins (if
 * IsPayStarCoin is set) or waits two seconds, then queries the order result once. The outcome is
 * marshalled back to the UI thread through Dispatcher, which swaps the "paying" panel for the
 * result panel. Order must be set before the page loads. BuyType decides where the order button
 * navigates.
 */
using System.Threading.Tasks;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Windows;

namespace pelriLin.Pages.Main
{
    public partial class PayResult
    {
        public PayResult()
        {
            this.InitializeComponent();
            Loaded += Page_Loaded;
        }

        /// <summary>
        /// When true, the background check first pays the order through VLogic.PayStarCoin before
        /// querying its result, instead of waiting two seconds.
        /// </summary>
        public bool IsPayStarCoin { get; set; }
        public OrderObj Order { get; set; }

        /// <summary>
        /// Chooses the target of btnOrder_Click: 4 or 5 opens order menu index 2, 3 opens index 3,
        /// and 2 opens the star-coin record page; any other value does nothing.
        /// </summary>
        public int BuyType { get; set; }
        /// <summary>
        /// 开始支付
        /// </summary>
        private async Task StartPayCoin()
        {
            

            //开始支付
            if (Order != null)
            {
                await VLogic.PayStarCoin(Order.myOrderNum);
            }
        }

        async void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var result = await Http.GetAsync<ApiResult>(ApiUri.GetSlogan,"application/json",VContext.AuthorizationHeader);
            // On failure the labels keep their XAML content and the buttons stay untagged, so
            // btnJoinQQ_Click then does nothing.
            if (result.IsSuccess)
            {
                btnJoinQQ.Tag = result.As<string>("qqNumber");
                btnJoinQQ1.Tag = result.As<string>("qqNumber");
              
                // A missing slogan falls back to the fixed hint text, so both labels always show
                // something.
                if( result.As<string>("slogan")!=null)
                {
                    lbltext.Content = result.As<string>("slogan");
                    lbltext1.Content = result.As<string>("slogan");
                }
                 
                else
                {
                    lbltext.Content = lbltext1.Content = "点击上面“加入QQ群”按钮，可免费领取星币（兑换时长）";
                }
             }
             //订单支付情况
            this.spPaying.Height = double.NaN;
            var t = new System.Timers.ElapsedEventHandler(CheckTimer_Elapsed1);
            // The handler is invoked with null arguments on a new thread, so the async method
            // starts off the UI thread.
            var ts = new System.Threading.ThreadStart(() => t(null, null));
            new System.Threading.Thread(ts).Start();
        }

        //支付轮训
        private async void CheckTimer_Elapsed1(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (IsPayStarCoin)
                {
                    await StartPayCoin();
                }
                else
                {
                    await Task.Delay(2000);
                }
                // A null Order throws here, and that exception lands in the general catch, which
                // shows the failure view.
                var payResult = await VLogic.GetOrderResult( Order.myOrderNum);
                if (payResult != null && payResult.IsSuccess)
                {
                    // Controls may only be touched on the UI thread, so the result is applied
                    // through Dispatcher.
                    Dispatcher.Invoke(() => {
                        ShowDiskPayResult(payResult.As());
                    });
                   
                    return;
                }
                // A null or unsuccessful result counts as a failed payment.
                Dispatcher.Invoke(ShowPayFailed);
            }
            catch (LogoutException ex)
            {
                (System.Windows.Application.Current as App).OFFLineException(ex);
            }
            catch (System.Exception)
            {
                Dispatcher.BeginInvoke(new System.Action(ShowPayFailed));
            }
        }

        /// <summary>
        /// 显示支付失败
        /// </summary>
        private void ShowPayFailed()
        {
            lbPayMsg.Content = "支付失败";
            ckPayResult.IsChecked = false;
            spPayMoney.Height = 0;
            btnOrder.Visibility = System.Windows.Visibility.Collapsed;
            btnBack.Visibility = System.Windows.Visibility.Visible;
            //计时器显示
            this.spPaying.Height = 0;
            //结果显示
            this.spPayResult.Height = double.NaN;
        }

        /// <summary>
        /// 订单显示页面
        /// </summary>
        /// <param name="payResult"></param>
        private void ShowDiskPayResult(Common.PayResult payResult)
        {
            // Only 0 means failure; any other payResult value is treated as success.
            var result = payResult.payResult == 0 ? false : true;
            this.ckPayResult.IsChecked = result;
            string title = DataExtend.GetPayType((PayType)payResult.payType);
            lbPayType.Content = "支付方式：" + title + "支付";
            if (result)
            {
                lbPayMsg.Content = "支付成功";
                spPayMoney.Height = double.NaN;
                lbPayMoney.Content = payResult.price;
                // For payType 4 the amount is shown with the coin unit label instead of the
                // default unit.
                if (payResult.payType == 4)
                {
                    danWei.Visibility = System.Windows.Visibility.Collapsed;
                    xingBi.Visibility = System.Windows.Visibility.Visible;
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

            //计时器显示
            this.spPaying.Height = 0;

            //结果显示
            this.spPayResult.Height = double.NaN;
        }
        private void btnJoinQQ_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var btn = (sender as System.Windows.Controls.Button);
            // The Tag holds the group number stored on load; without it the click is ignored.
            if (btn.Tag != null)
            {
                // The click proceeds only if either of two application names is found installed;
                // otherwise a toast asks the user to install it.
                bool isQQ = CommonEx.IsAppInstall("腾讯QQ") || CommonEx.IsAppInstall("TiM");
                if (!isQQ)
                {
                    VToastBox.Show("未安装QQ,请先安装QQ");
                    return;
                }
                if (isQQ)
                {
                    WindowsShell.Start(CommonEx.Tencent(btn.Tag.ToString()));
                }
            }
        }
        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UINav.GoBack();
        }

        private void btnOrder_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (BuyType == 4 || BuyType == 5)
            {
                VWindow.MainWindow.SelectedMenuOrder(VWindow.MainWindow.bdOrderList, 2);
            }
            if (BuyType == 3)
            {
                VWindow.MainWindow.SelectedMenuOrder(VWindow.MainWindow.bdOrderList, 3);
            }
            if (BuyType == 2)
            {
                //星币
                UINav.Navigate(new StarCoins.srecord(), "星币");
            }
        }

    }
}
