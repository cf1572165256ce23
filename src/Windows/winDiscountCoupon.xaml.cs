/*
 * Shows the signed-in user's coupons in a horizontal list and sends the user to the matching
 * purchase page. On load, the window reads the shared VContext.User.couponList, builds a
 * DiscountCouponItem control for each coupon and binds them to the list box. Each item's use
 * button shares one click handler, which closes the window and navigates the main window by
 * product id. Two wheel handlers, one on the outer ScrollViewer and one on the list box's inner
 * one, turn vertical wheel motion into horizontal scrolling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using pelriLin.Controls;
using pelriLin.Models;
using pelriLin.Common;

namespace pelriLin.Windows
{
    /// <summary>
    /// Interaction logic for winDiscountCoupon.xaml
    /// </summary>
    public partial class winDiscountCoupon : Window
    {
        public winDiscountCoupon()
        {
            InitializeComponent();
        }

        List<DiscountCouponItem> list = new List<DiscountCouponItem>();

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Registering with handledEventsToo set to true lets list_MouseWheel run even after
            // the outer ScrollViewer's preview handler marks the wheel event handled.
            this.wpDiscountCoupon.AddHandler(ListBox.MouseWheelEvent, new MouseWheelEventHandler(list_MouseWheel), true);
            if (VContext.User.couponList != null)
            {
                this.lbHead.Content = "恭喜获得" + VContext.User.couponList.Count + "张优惠券";
            }
            LoadDiscountCoupon();
        }


        /// <summary>
        /// Searches depth-first and returns the first descendant of type T, checking each child
        /// before its subtree; returns null for a null root or when no match exists.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is T)
                        return (T)child;
                    else
                    {
                        T childOfChild = FindVisualChild<T>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            return null;
        }

        private void list_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The list box's template holds its own ScrollViewer, which is found by walking the
            // visual tree.
            var scrollViewer = FindVisualChild<ScrollViewer>((ItemsControl)sender);
            if (scrollViewer != null)
            {
                var value = e.Delta;
                // A positive delta (wheel up) scrolls one line left and a negative one scrolls one
                // line right; a zero delta only resets the vertical offset.
                if (value > 0)
                {
                    scrollViewer.LineLeft();
                }
                if (value < 0)
                {
                    scrollViewer.LineRight();
                }
                scrollViewer.ScrollToTop();
            }

        }


        /// <summary>
        /// 加载优惠券信息
        /// </summary>
        private void LoadDiscountCoupon()
        {
            list.Clear();
            int index = 0;
            foreach (var item in VContext.User.couponList)
            {
                // The prefix is stripped before parsing. ts.Days counts whole days and drops the
                // rest, so 3 days 20 hours gives 3.
                TimeSpan ts = DateTime.Parse(item.expirationTime.Replace("有效期至 ", "")) - System.DateTime.Now;
                DiscountCouponItem temp = new DiscountCouponItem()
                {
                    productId = item.productId.Value,
                    IsOvertime = ts.Days > 3 ? "0" : "1",
                    Overtime = string.Format("还剩{0}天", ts.Days),
                    HeadContent = item.couponName,
                    DiscountPrice = item.couponValue,
                    Price = item.useThreshold,
                    Products = item.products,
                    Indate = item.expirationTime,
                    Explain = item.explain

                };
                // Only couponType 4 shows lbzk; every other type shows lbyh.
                if (item.couponType != 4)
                {
                    temp.lbyh.Visibility = Visibility.Visible;
                    temp.lbzk.Visibility = Visibility.Collapsed;
                }
                else
                {
                    temp.lbyh.Visibility = Visibility.Collapsed;
                    temp.lbzk.Visibility = Visibility.Visible;
                }
                // The first item gets a 15 left margin and the rest get 10. The last item is then
                // overwritten, so a single coupon ends up with (10,0,15,0).
                if (index == 0)
                {
                    temp.Margin = new Thickness(15, 0, 0, 0);
                }
                if (index > 0)
                {
                    temp.Margin = new Thickness(10, 0, 0, 0);
                }
                temp.btnUse.Click += btnUse_Click;
                list.Add(temp);
                index++;
            }
            if (list.Count > 0)
            {
                list.Last().Margin = new Thickness(10, 0, 15, 0);
            }
            // The same List instance is reused, so ItemsSource is cleared first to force the list
            // box to rebind.
            this.wpDiscountCoupon.ItemsSource = null;
            this.wpDiscountCoupon.ItemsSource = list;
        }

        private void btnUse_Click(object sender, RoutedEventArgs e)
        {
            // The window closes before navigating. A productId outside 1–4 only closes it.
            this.Close();
            var temp = (sender as System.Windows.Controls.Button).DataContext as DiscountCouponItem;
            if (temp.productId == 1)
            {

                VWindow.MainWindow.SelectedMenuNew(VWindow.MainWindow.bdBuyAndRenew, 2, "");
            }
            if (temp.productId == 2)
            {
                //使用优惠券
                VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdDisk);
                UINav.Navigate(new Pages.CloudDisk.BuyDisk(), new List<System.Windows.Documents.Run> { UINav.RunText("云盘", new Pages.CloudDisk.Disk()), UINav.RunText("云盘扩容") });
            }

            if (temp.productId == 3)
            {

                VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdStarDisk);
            }
            if (temp.productId == 4)
            {
                VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdCoinOrder);
                //购买星币
                UINav.Navigate(new Pages.StarCoins.Buy2(), new List<System.Windows.Documents.Run> { UINav.RunText("星币记录", () => VWindow.MainWindow.SelectedMenu(VWindow.MainWindow.bdCoinOrder)), UINav.RunText("购买星币") });
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Only this button empties the shared coupon list. Leaving through a use button keeps
            // it.
            if (VContext.User.couponList != null)
            {
                VContext.User.couponList.Clear();
            }
            this.Close();


        }
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollviewer = sender as ScrollViewer;
            // Each wheel notch moves two lines. Marking the event handled stops normal vertical
            // scrolling, but list_MouseWheel still runs.
            if (e.Delta > 0)
            {
                scrollviewer.LineLeft();
                scrollviewer.LineLeft();
            }
            else
            {
                scrollviewer.LineRight();
                scrollviewer.LineRight();
            }
            e.Handled = true;
        }
    }
}
