/*
 * Renewal page for one purchased space pack. Loaded fetches the renewal plans for
 * diskRenewspaceobj, builds a tile per plan and selects the first. Paying creates an order and
 * then takes one of two paths. Star-coin payment finishes at once. Otherwise the page shows a QR
 * code or opens a payment page, then polls the order on a timer. Changing plan or payment method,
 * clicking pay again or unloading the page discards the current order and stops polling.
 * ToDiskRenewResultEvent hands the order number to the host page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// 扩容空间续费：选择续费套餐与支付方式，支付完成后进入支付结果
    /// </summary>
    public partial class RenewDiskSpace : Page
    {
        /// <summary>
        /// 续费的扩容空间
        /// </summary>
        public CapacityObj diskRenewspaceobj { get; set; }

        /// <summary>
        /// 支付完成回调：sender 为订单号
        /// </summary>
        public delegate void DiskRenewResultHandler(object sender, bool isPayStarCoin);
        public event DiskRenewResultHandler ToDiskRenewResultEvent;

        private List<SetDiskMealObj> renewMeals = new List<SetDiskMealObj>();
        private SetDiskMealObj chooseMeal;
        private OrderObj orderObj;
        /// <summary>
        /// Polling timer. It is null whenever no order is waiting for payment.
        /// </summary>
        private DispatcherTimer timer;

        public RenewDiskSpace()
        {
            InitializeComponent();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a pack to renew, nothing is loaded.
            if (diskRenewspaceobj == null)
            {
                return;
            }
            lbCapacity.Content = "扩容空间：" + diskRenewspaceobj.cloudSize + diskRenewspaceobj.cloudCompany + "    到期时间：" + diskRenewspaceobj.endTime;
            VLoding.Loading(true);
            renewMeals = await CloudPhoneBLL.GetDiskRenewMealInfo(diskRenewspaceobj.id);
            VLoding.Loading(false);
            spRenewMealList.Children.Clear();
            foreach (var meal in renewMeals)
            {
                var item = new DiskRenewMeal
                {
                    Uid = meal.id.ToString(),
                    DiskRenewTime = meal.cloudTimeType,
                    DiskRenewTotalPrice = meal.totalPrice,
                    DiskRenewTotalStar = meal.totalStar.ToInt32(),
                    Width = 150,
                    Height = 100,
                    Margin = new Thickness(0, 0, 15, 15),
                    Cursor = Cursors.Hand
                };
                // The offer badge appears only for plans with a positive star-coin total.
                item.DiskHasPreferentialInfo = item.DiskRenewTotalStar > 0;
                item.MouseLeftButtonUp += RenewMeal_MouseLeftButtonUp;
                spRenewMealList.Children.Add(item);
            }
            txtNullMeal.Visibility = renewMeals.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            btnPay.IsEnabled = renewMeals.Count > 0;
            if (spRenewMealList.Children.Count > 0)
            {
                // Selecting the first tile in code, with a null event argument, sets chooseMeal
                // and the price label just as a click would.
                RenewMeal_MouseLeftButtonUp(spRenewMealList.Children[0], null);
            }
        }

        private void RenewMeal_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (DiskRenewMeal item in spRenewMealList.Children)
            {
                // Only the clicked tile is marked checked; every other tile is cleared.
                item.IsDiskCheck = item == sender;
            }
            // The tile is matched back to its plan by the id stored as a string in Uid.
            chooseMeal = renewMeals.FirstOrDefault(x => x.id.ToString() == (sender as DiskRenewMeal).Uid);
            lbPayMoney.Content = "¥ " + chooseMeal?.totalPrice;
            // A different plan invalidates any order already created, so that order is discarded.
            ResetOrder();
        }

        private void PayWay_Checked(object sender, RoutedEventArgs e)
        {
            // Radio buttons can raise Checked during InitializeComponent, before the page is
            // loaded. The IsLoaded guard ignores those calls.
            if (IsLoaded)
            {
                ResetOrder();
            }
        }

        /// <summary>
        /// 套餐或支付方式变化时放弃当前订单
        /// </summary>
        private void ResetOrder()
        {
            // Stopping the timer and clearing orderObj makes any poll still in flight discard its
            // result, because OrderResult compares its order against orderObj.
            timer?.StopX();
            timer = null;
            orderObj = null;
            imgPayQCode.Source = null;
            imgPayQCode.Visibility = Visibility.Collapsed;
        }

        private async void btnPay_Click(object sender, RoutedEventArgs e)
        {
            if (chooseMeal == null)
            {
                VToastBox.Show(this, "请选择续费套餐", 60, 170);
                return;
            }
            // Each click starts from a fresh order, so repeated clicks never leave an older timer
            // running.
            ResetOrder();
            btnPay.IsEnabled = false;
            orderObj = await CloudPhoneBLL.DiskOrderCreate(chooseMeal.id, 5, "0");
            btnPay.IsEnabled = true;
            if (orderObj == null)
            {
                VToastBox.Show(this, "订单创建失败", 60, 170);
                return;
            }
            if (rbtnStarCoin.IsChecked == true)
            {
                // Star-coin payment requires priceCoins of at least 1 and totalCoins at least
                // equal to priceCoins. For example, priceCoins 30 with totalCoins 20 is rejected.
                // When it passes, the host is notified at once with isPayStarCoin true and no
                // polling starts.
                if (orderObj.priceCoins.ToInt32() < 1 || orderObj.totalCoins.ToInt32() < orderObj.priceCoins.ToInt32())
                {
                    VToastBox.Show(this, "星币不足", 60, 170);
                    return;
                }
                ToDiskRenewResultEvent?.Invoke(orderObj.myOrderNum, true);
                return;
            }
            // Replaces the plan price shown at selection with the order's price, formatted to two
            // decimals.
            lbPayMoney.Content = "¥ " + orderObj.price.ToDouble().ToString("0.00");
            if (rbtnDiskWeChat.IsChecked == true)
            {
                HttpBaseResponse Msg = new HttpBaseResponse();
                string[] bytes = await CloudPhoneBLL.GetWeChatQRCode(orderObj.myOrderNum, Msg);
                // A null result means the QR request failed. Msg then holds the server message,
                // and polling is not started.
                if (bytes == null)
                {
                    VToastBox.Show(this, Msg.msg, 60, 170);
                    return;
                }
                imgPayQCode.Source = BuyDisk.BytesToBitmapImage(bytes);
                imgPayQCode.Visibility = Visibility.Visible;
            }
            else
            {
                // For the other payment method, the order's payment page is opened in the system
                // shell instead of showing a QR code.
                WindowsShell.Start(ApiUri.CPhoneAliPay + "?myOrderNum=" + orderObj.myOrderNum);
            }
            if (timer == null)
            {
                // Created with the value 2000 and OrderResult as its callback. The null check
                // keeps a single timer per order.
                timer = VTimer.Timer(2000, t => OrderResult());
            }
        }

        /// <summary>
        /// 轮询订单支付结果
        /// </summary>
        private async void OrderResult()
        {
            // Copied to a local because orderObj can be reset or replaced while the await below is
            // pending.
            var order = orderObj;
            if (order == null)
            {
                return;
            }
            var result = await VLogic.GetOrderResult(order.myOrderNum);
            // Polling continues when the status is "5002", when the result carries no data, or
            // when the order was replaced meanwhile. Only a result with data for the current order
            // ends it.
            if (result.status == "5002" || result.As() == null || order != orderObj)
            {
                return;
            }
            // Resetting first clears orderObj. A poll that finishes later then sees a different
            // orderObj and returns without notifying a second time.
            ResetOrder();
            Dispatcher.Invoke(() =>
            {
                // isPayStarCoin is false here because this path follows QR-code or payment-page
                // payment.
                ToDiskRenewResultEvent?.Invoke(order.myOrderNum, false);
            });
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the page stops polling, so no result is raised for a page that is no longer
            // shown.
            ResetOrder();
        }
    }
}
