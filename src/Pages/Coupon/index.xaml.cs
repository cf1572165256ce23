/*
 * Coupon page that loads the user's unused, used or expired coupons, chosen by the wsy, ysy and
 * ygq radio buttons. RadioButton_Checked fetches the matching API endpoint and deserializes it
 * into CouponTemplets. It then adds the returned CouponTemplet elements straight into wp, with a
 * "go use" handler on unused ones. SetVisible rewrites the three button labels with the counts
 * from each response. requestVersion makes sure only the newest request updates the page.
 */
namespace pelriLin.Pages.Coupon
{
    using Common;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using Windows;
    using Pages.CloudDisk;
    using System.Windows.Input;
    using Pages.CloudPhone;
    using Pages.StarCoins;
    using System.Windows.Markup;

    /// <summary>
    /// 优惠券
    /// </summary>
    public partial class Index : Page
    {
        /// <summary>
        /// Response body for both coupon endpoints. Each call fills the list for its tab, and the
        /// three counts label the buttons. The items are UI elements themselves and are added to
        /// the page directly.
        /// </summary>
        public class CouponTemplets
        {
            public List<CouponTemplet> userCoupon { get; set; }
            public List<CouponTemplet> use { get; set; }
            public List<CouponTemplet> invalid { get; set; }

            public int effectiveCount { get; set; }

            public int useCount { get; set; }

            public int overdueCount { get; set; }
        }

        /// <summary>
        /// Increased on each tab change. An awaited response whose number no longer matches is
        /// dropped.
        /// </summary>
        private int requestVersion;

        public Index()
        {
            InitializeComponent();

            // Loading starts from the Loaded event, because the handler below ignores calls made
            // before IsLoaded is true.
            this.Loaded += Index_Loaded;
        }

        private void Index_Loaded(object sender, RoutedEventArgs e)
        {
            // The page always opens on the unused tab, whatever button is checked at that moment.
            RadioButton_Checked(wsy, null);
        }

        private async void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded)
                return;

            // The number is taken before clearing and fetching, so a response from an older click
            // sees a higher value and returns before touching wp or the labels.
            var version = ++requestVersion;

            wp.Children.Clear();

            // The page starts with xg2 shown and xg1 hidden, and only a non-empty list reverses
            // this. A null response, a null list or an empty list all keep this state, with
            // noCoupon holding the tip set for the tab.
            xg1.Visibility = Visibility.Collapsed;

            xg2.Visibility = Visibility.Visible;

            var o = sender as RadioButton;

            try
            {
                CouponTemplets coupons;

                switch (o.Name)
                {
                    case "wsy":

                        noCoupon.Content = $"还没有未使用的优惠券哦〜";

                        // The response is parsed as JSON into ApiResult<CouponTemplets>, and As()
                        // unwraps it into the payload.
                        coupons = (await Http.GetAsync(ApiUri.getEffectiveCoupon, "application/json", VContext.AuthorizationHeader))
                            .Json<ApiResult<CouponTemplets>>().As();

                        if (version != requestVersion)
                            return;

                        // The labels are updated before the list is checked, so the counts change
                        // even when the chosen list is empty.
                        SetVisible(coupons);

                        if (coupons != null)
                        {
                            if (coupons.userCoupon != null && coupons.userCoupon.Count > 0)
                            {
                                xg1.Visibility = Visibility.Visible;

                                xg2.Visibility = Visibility.Collapsed;

                                foreach (var item in coupons.userCoupon)
                                {
                                    // DayContent is replaced only when surplusDay has non-blank
                                    // text. Otherwise the item keeps the DayContent it already
                                    // had.
                                    if (!string.IsNullOrWhiteSpace(item.surplusDay))
                                    {
                                        item.DayContent = item.surplusDay;
                                    }

                                    item.Margin = new Thickness(10, 0, 0, 0);

                                    #region 是否显示优惠q券（优惠额）和 折扣券（折扣额）
                                    // Coupon type 4 shows spzhekou and hides spyouhui. Every other
                                    // type shows spyouhui instead.
                                    switch (item.couponType)
                                    {
                                        case 4:
                                            item.spyouhui.Visibility = Visibility.Collapsed;

                                            item.spzhekou.Visibility = Visibility.Visible;
                                            break;
                                        default:
                                            item.spyouhui.Visibility = Visibility.Visible;

                                            item.spzhekou.Visibility = Visibility.Collapsed;
                                            break;
                                    }
                                    #endregion

                                    // Each loop pass has its own item, so each handler checks and
                                    // routes the coupon it was attached to.
                                    item.OnGoUse += (s, ee) =>
                                    {
                                        // The "有效期至 " (valid until) prefix is stripped from
                                        // expirationTime. The rest must be text DateTime.Parse
                                        // accepts, otherwise the click throws. A date earlier than
                                        // now shows an "expired" dialog and goes nowhere.
                                        if ((DateTime.Parse(item.expirationTime.Replace("有效期至 ", ""))) < DateTime.Now)
                                        {
                                            VDialogBox.Show("您选择的优惠券已过期", "系统消息", MessageBoxButton.OK);
                                        }
                                        else if (!string.IsNullOrWhiteSpace(item.productId))
                                        {
                                            // Only the first character of productId picks where to
                                            // go. A blank productId, or a first character other
                                            // than 1 to 4, does nothing.
                                            switch (item.productId[0].ToString())
                                            {
                                                // "1" selects the buy-and-renew menu and opens the
                                                // cloud-phone Buy page built with 2.
                                                case "1":                             
                                                    VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdBuyAndRenew, new Pages.CloudPhone.Buy(2));                                    
                                                    break;
                                                // "2" selects the disk menu and then opens BuyDisk
                                                // with a two-part breadcrumb. The first part links
                                                // back to the Disk page.
                                                case "2":  
                                                    VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdDisk);
                                                    UINav.Navigate(new Pages.CloudDisk.BuyDisk(),
                                                          new List<Run> { UINav.RunText("云盘", new Pages.CloudDisk.Disk()),
                                                          UINav.RunText("云盘扩容") });
                                                    break;
                                                // "3" only selects the bdStarDisk menu entry.
                                                case "3":  
                                                    VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdStarDisk);                               
                                                    break;
                                                // "4" selects the coin-order menu and opens Buy2.
                                                // The first breadcrumb part selects the coin-order
                                                // menu again when clicked.
                                                case "4":  
                                                    VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdCoinOrder);
                                                    UINav.Navigate(new Buy2(), new List<Run> { UINav.RunText("星币记录", () => VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdCoinOrder)),
                                                        UINav.RunText("购买星币") });
                                                    break;
                                            };
                                        }
                                    };

                                    wp.Children.Add(item);
                                }
                            }
                        }

                        break;

                    case "ysy":

                        noCoupon.Content = $"还没有已使用的优惠券哦〜";

                        // Used coupons come from the use list of the getInvalidCoupon response.
                        // They get IsUsed but no OnGoUse handler.
                        coupons = (await Http.GetAsync(ApiUri.getInvalidCoupon, "application/json", VContext.AuthorizationHeader))
                            .Json<ApiResult<CouponTemplets>>().As();

                        if (version != requestVersion)
                            return;

                        SetVisible(coupons);

                        if (coupons != null)
                        {
                            if (coupons.use != null && coupons.use.Count > 0)
                            {
                                xg1.Visibility = Visibility.Visible;

                                xg2.Visibility = Visibility.Collapsed;

                                foreach (var item in coupons.use)
                                {
                                    if (!string.IsNullOrWhiteSpace(item.surplusDay))
                                    {
                                        item.DayContent = item.surplusDay;
                                    }

                                    item.Margin = new Thickness(10, 0, 0, 0);

                                    item.IsUsed = true;

                                    item.Is = false;

                                    wp.Children.Add(item);
                                }
                            }
                        }

                        break;

                    case "ygq":

                        noCoupon.Content = $"还没有已过期的优惠券哦〜";

                        // Same endpoint as the used tab, but this tab reads the invalid list.
                        coupons = (await Http.GetAsync(ApiUri.getInvalidCoupon, "application/json", VContext.AuthorizationHeader))
                            .Json<ApiResult<CouponTemplets>>().As();

                        if (version != requestVersion)
                            return;

                        SetVisible(coupons);

                        if (coupons != null)
                        {
                            if (coupons.invalid != null && coupons.invalid.Count > 0)
                            {
                                xg1.Visibility = Visibility.Visible;

                                xg2.Visibility = Visibility.Collapsed;

                                foreach (var item in coupons.invalid)
                                {
                                    if (!string.IsNullOrWhiteSpace(item.surplusDay))
                                    {
                                        item.DayContent = item.surplusDay;
                                    }

                                    item.Margin = new Thickness(10, 0, 0, 0);

                                    // Expired coupons get IsExpired instead of IsUsed. Like used
                                    // ones, they have no OnGoUse handler and no couponType switch.
                                    item.IsExpired = true;

                                    item.Is = false;

                                    wp.Children.Add(item);
                                }
                            }
                        }

                        break;
                }
            }
            catch (Exception ex) when (ex is LogoutException)
            {
                // LogoutException is passed on unchanged. The filter catches nothing else, so any
                // other exception also leaves the method.
                throw;
            }
        }

        /// <summary>
        /// Any response updates all three labels from its own counts, whichever tab asked for it. A
        /// null response leaves the labels as they were.
        /// </summary>
        private void SetVisible(CouponTemplets list)
        {
            if (list != null)
            {
                // A zero count shows the plain label. Any other count is added in full-width
                // brackets, so effectiveCount 3 shows "未使用优惠券（3）".
                if (list.effectiveCount == 0)
                {
                    wsy.Content = $"未使用优惠券";
                }
                else
                {
                    wsy.Content = $"未使用优惠券（{list.effectiveCount}）";
                }

                if (list.useCount == 0)
                {
                    ysy.Content = $"已使用优惠券";
                }
                else
                {
                    ysy.Content = $"已使用优惠券（{list.useCount}）";
                }

                if (list.overdueCount == 0)
                {
                    ygq.Content = $"已过期优惠券";
                }
                else
                {
                    ygq.Content = $"已过期优惠券（{list.overdueCount}）";
                }
            }
        }

        /// <summary>
        /// The vertical scroll bar of sv is shown only while the mouse is over it. MouseLeave hides
        /// it again.
        /// </summary>
        private void ScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
        }

        private void ScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }
    }
}
