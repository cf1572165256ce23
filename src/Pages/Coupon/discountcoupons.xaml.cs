/*
 * Shows the user's coupons in three lists (unused, used and expired), switched by radio buttons.
 * RadioButton_Checked sets which grid is visible and then calls one of three async loaders. Each
 * loader clears its panel, fetches coupons from CloudPhoneBLL and adds a DiscountCouponItem for
 * each one. If the list comes back empty, it shows a shared placeholder with a tip instead. The
 * loaders share loadVersion, so only the latest request may change the page or turn off the
 * loading indicator.
 */
using System.Windows;
using System.Windows.Controls;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.Coupon
{
    /// <summary>
    /// DiscountCoupons.xaml
    /// </summary>
    public partial class DiscountCoupons : System.Windows.Controls.Page
    {
        /// <summary>
        /// Counts load requests. Each loader keeps its own number and drops its result if a newer
        /// request has started since.
        /// </summary>
        private int loadVersion = 0;
        public DiscountCoupons()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs for every tab choice, and Page_Loaded also calls it with a null event. The name of
        /// the sender picks the branch, so the XAML names notUse, isUse and expiredTime must match
        /// these strings.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Any Checked event raised before the page has loaded is ignored. Page_Loaded replays
            // the current choice once the named elements exist.
            if (!this.IsLoaded) return;

            RadioButton mark = sender as RadioButton;
            // Each branch hides the other grids and spOrderDefault first, so a placeholder left by
            // an earlier empty result disappears before the new list loads.
            if ((sender as RadioButton).Name == "notUse")
            {
                GridUseDefault.Visibility = Visibility.Collapsed;

                GridInvalidDefault.Visibility = Visibility.Collapsed;

                gNotUseList.Visibility = Visibility.Visible;

                spOrderDefault.Visibility = Visibility.Collapsed;

                ShowNotUseList();
            }

            if (mark.Name == "isUse")
            {
                GridUseDefault.Visibility = Visibility.Visible;

                GridInvalidDefault.Visibility = Visibility.Collapsed;

                gNotUseList.Visibility = Visibility.Collapsed;

                spOrderDefault.Visibility = Visibility.Collapsed;

                ShowUseList();
            }

            if (mark.Name == "expiredTime")
            {
                GridUseDefault.Visibility = Visibility.Collapsed;

                gNotUseList.Visibility = Visibility.Collapsed;

                GridInvalidDefault.Visibility = Visibility.Visible;

                spOrderDefault.Visibility = Visibility.Collapsed;

                ShowInvalidList();
            }
        }
        #region 显示未使用的云手机代金券(优惠券)
        /// <summary>
        /// Fills wpNotUseList with the unused coupons in the userCoupon array returned by
        /// GetEffectiveCoupon.
        /// </summary>
        private async void ShowNotUseList()
        {
            wpNotUseList.Children.Clear();

            // Example: notUse is clicked (version 1), then isUse (version 2) before the first call
            // returns. The first call then sees 1 != 2 and leaves the page alone.
            int version = ++loadVersion;

            VLoding.Loading(true);

            var result = await CloudPhoneBLL.GetEffectiveCoupon();

            // A stale call returns before Loading(false), leaving the indicator on for the newer
            // call, which turns it off itself.
            if (version != loadVersion) return;

            // A null result turns off the indicator but shows neither coupons nor the placeholder.
            VLoding.Loading(false);

            if (result != null)
            {
                if (result.userCoupon.Length > 0)
                {
                    foreach (var item in result.userCoupon)
                    {
                        var diss = new DiscountCouponItem()
                        {
                            HeadContent = item.couponName,
                            DiscountPrice = item.couponValue,
                            Price = item.useThreshold,
                            Products = item.products,
                            Indate = item.expirationTime,
                            Explain = item.explain
                        };

                        // Left and top spacing between coupon cards.
                        diss.Margin = new Thickness(11, 15, 0, 0);
                        wpNotUseList.Children.Add(diss);
                    }
                }
                else
                {
                    // An empty list hides all three list grids and shows spOrderDefault with a tip
                    // that says there are no unused coupons yet.
                    GridUseDefault.Visibility = Visibility.Collapsed;

                    gNotUseList.Visibility = Visibility.Collapsed;

                    GridInvalidDefault.Visibility = Visibility.Collapsed;

                    spOrderDefault.Visibility = Visibility.Visible;

                    lbltip.Content = "还没有未使用的优惠券哦〜";
                }
            }
        }
        #endregion 显示未使用的云手机代金券(优惠券)展示完毕

        #region 显示已使用的云手机代金券(优惠券)
        /// <summary>
        /// Reads the use array of the GetInvalidCoupon response. Only this loader copies
        /// whetherUseName onto the card.
        /// </summary>
        private async void ShowUseList()
        {
            wpUseList.Children.Clear();

            int version = ++loadVersion;

            VLoding.Loading(true);

            var result = await CloudPhoneBLL.GetInvalidCoupon();

            if (version != loadVersion) return;

            VLoding.Loading(false);

            if (result != null)
            {
                if (result.use.Length > 0)
                {
                    foreach (var item in result.use)
                    {
                        var diss = new DiscountCouponItem()
                        {
                            whetherUseName = item.whetherUseName,
                            HeadContent = item.couponName,
                            DiscountPrice = item.couponValue,
                            Price = item.useThreshold,
                            Products = item.products,
                            Indate = item.expirationTime,
                            Explain = item.explain
                        };

                        diss.Margin = new Thickness(11, 15, 0, 0);

                        wpUseList.Children.Add(diss);
                    }
                }
                else
                {
                    GridUseDefault.Visibility = Visibility.Collapsed;

                    gNotUseList.Visibility = Visibility.Collapsed;

                    GridInvalidDefault.Visibility = Visibility.Collapsed;

                    spOrderDefault.Visibility = Visibility.Visible;

                    lbltip.Content = "还没有已使用的优惠券哦〜";
                }
            }
        }
        #endregion 显示已使用的云手机代金券(优惠券)展示完毕

        #region  显示已失效/过期的云手机代金券(优惠券)
        /// <summary>
        /// Reads the invalid array of the same GetInvalidCoupon response that ShowUseList uses. The
        /// flow, version check and empty handling match the other two loaders.
        /// </summary>
        private async void ShowInvalidList()
        {
            wpInvalidList.Children.Clear();

            int version = ++loadVersion;

            VLoding.Loading(true);

            var result = await CloudPhoneBLL.GetInvalidCoupon();

            if (version != loadVersion) return;

            VLoding.Loading(false);

            if (result != null)
            {
                if (result.invalid.Length > 0)
                {
                    foreach (var item in result.invalid)
                    {
                        var diss = new DiscountCouponItem()
                        {
                            HeadContent = item.couponName,
                            DiscountPrice = item.couponValue,
                            Price = item.useThreshold,
                            Products = item.products,
                            Indate = item.expirationTime,
                            Explain = item.explain
                        };

                        diss.Margin = new Thickness(11, 15, 0, 0);

                        wpInvalidList.Children.Add(diss);
                    }
                }
                else
                {
                    GridUseDefault.Visibility = Visibility.Collapsed;

                    gNotUseList.Visibility = Visibility.Collapsed;

                    GridInvalidDefault.Visibility = Visibility.Collapsed;

                    spOrderDefault.Visibility = Visibility.Visible;

                    lbltip.Content = "还没有已过期的优惠券哦〜";
                }
            }
        }
        #endregion 显示已失效/过期的代金券(优惠券)展示完毕

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Replays the selection by passing notUse if it is checked, otherwise isUse. The null
            // event argument is never read.
            RadioButton_Checked((notUse.IsChecked.Value ? notUse : isUse), null);
        }
    }
}
