/*
 * Shows the outcome of a disk renewal payment by polling the order status every two seconds until
 * a result arrives. The timer starts on page load and stops on unload or once a result is shown.
 * Each tick queries the order by its number and, on a non-null result, switches on the UI thread
 * from the paying panel to the result panel.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using pelriLin.Common;
using pelriLin.Pages.CloudDisk;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// RenewDiskPayResult.xaml 的交互逻辑
    /// </summary>
    public partial class RenewDiskPayResult : Page
    {
        /// <summary>
        /// Order whose result is polled; while it is null, ticks do nothing.
        /// </summary>
        public OrderObj orderObj { get; set; }
        System.Timers.Timer DiskPaycheckTimer = new System.Timers.Timer();
        /// <summary>
        /// Set to 1 while a status query runs, so ticks arriving during a slow query skip instead
        /// of stacking.
        /// </summary>
        private int isCheckingPayResult;
        public RenewDiskPayResult()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            spPaying.Height = double.NaN;
            DiskPaycheckTimer = new System.Timers.Timer();
            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why UI updates
            // go through the dispatcher.
            DiskPaycheckTimer.Interval = 2000;
            DiskPaycheckTimer.Elapsed += CheckTimer_Elapsed1;
            DiskPaycheckTimer.Start();
        }

        private async void CheckTimer_Elapsed1(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Exchange sets the flag atomically and returns the old value, so only one tick
            // proceeds; ticks delivered after Stop are also dropped.
            if (!((System.Timers.Timer)sender).Enabled || Interlocked.Exchange(ref isCheckingPayResult, 1) == 1)
            {
                return;
            }
            try
            {
                PayResult payResult = null;
                if (orderObj != null)
                {
                    payResult = await CloudPhoneBLL.GetOrderResultAsync(orderObj.myOrderNum);
                    // Enabled is checked again after the await because unloading may have stopped
                    // the timer meanwhile.
                    if (payResult != null && ((System.Timers.Timer)sender).Enabled)
                    {

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            ShowDiskPayResult(payResult);
                            // Stopping here ensures the result is shown once.
                            DiskPaycheckTimer.Stop();
                        }));
                    }
                }
            }
            finally
            {
                // Released in finally so a failing query does not block all later ticks.
                Interlocked.Exchange(ref isCheckingPayResult, 0);
            }
        }

        private void ShowDiskPayResult(PayResult payResult)
        {
            // Any nonzero payResult counts as success.
            bool isSuccess = payResult.payResult == 0 ? false : true;
            ckPayResult.IsChecked = isSuccess;
            var payType = DataExtend.GetPayType((PayType)payResult.payType);
            lbPayType.Content = "支付方式：" + payType + "支付";

            if (isSuccess)
            {
                lbPayMsg.Content = "支付成功";
                spPayMoney.Height = double.NaN;
                // Price is scaled to cents and rounded; a nonzero remainder shows two decimals,
                // else a whole number, e.g. 12.5 → 1250 → "12.50" and 30 → 3000 → "30".
                if (DataExtend.ToInt32((DataExtend.ToDouble(payResult.price) * 100).ToString("0")) % 100 != 0)
                {
                    lbPayMoney.Content = DataExtend.ToDouble(payResult.price).ToString("0.00");
                }
                else
                {
                    lbPayMoney.Content = DataExtend.ToDouble(payResult.price).ToString("0");
                }
                // Pay type 4 swaps the unit label for the xingBi element.
                if (payResult.payType == 4)
                {
                    danWei.Visibility = Visibility.Hidden;
                    xingBi.Visibility = Visibility.Visible;
                }
                btnOrder.Height = 35;
                btnBack.Visibility = Visibility.Collapsed;
                btnBack.Height = 0;
            }
            else
            {
                lbPayMsg.Content = "支付失败";
                spPayMoney.Height = 0;
                btnOrder.Visibility = Visibility.Collapsed;
                btnOrder.Height = 0;
                btnBack.Visibility = Visibility.Visible;
                btnBack.Height = 40;
            }

            // NaN height lets the result panel size to its content.
            spPaying.Height = 0;
            spPayResult.Height = double.NaN;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops polling once the page leaves.
            DiskPaycheckTimer.Stop();
        }
    }
}
