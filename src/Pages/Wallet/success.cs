/*
 * Result page for wallet actions, where each constructor fills the labels for one kind of success.
 * The payment case shows the amount and payment method, star-coin exchange shows the count with
 * its unit, and plan exchange shows the plan name. Both navigation handlers send the main window's
 * frame to another page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using pelriLin.Business;
using pelriLin.Windows;

namespace pelriLin.Pages.Wallet
{
    /// <summary>
    /// success.xaml 的交互逻辑
    /// </summary>
    public partial class success : Page
    {
        public success()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Payment result: er is left as set in XAML, and the method text gets a prefix.
        /// </summary>
        public success(string xb,string fs) : this()
        {
            je.Content = xb;
            zffs.Content = "支付方式：" + fs;
        }
        /// <summary>
        /// 兑换星币成功
        /// </summary>
        public success(int count) : this(count.ToString())
        {
        }
        /// <summary>
        /// Also reached through the int overload, so 50 is shown as "50星币".
        /// </summary>
        public success(string count) : this()
        {
            er.Content = "兑换成功";
            je.Content = count + "星币";
        }
        /// <summary>
        /// 兑换云手机套餐成功
        /// </summary>
        public success(int codeType, string meal) : this()
        {
            er.Content = "兑换成功";
            je.Content = meal;
        }
        void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The target is a relative URI that UI.GetUrl reads from the clicked element, so the
            // sender must be a DependencyObject.
            VWindow.MainWindow.xMainFrame.Navigate(new Uri(UI.GetUrl(sender as DependencyObject), UriKind.Relative));
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // Always returns to the wallet index page, whatever result is shown.
            VWindow.MainWindow.xMainFrame.Navigate(new Uri("Pages/Wallet/Index.xaml", UriKind.Relative));
        }
    }
}
