/*
 * Shows the result page for a failed exchange. The constructors fill the heading and message
 * labels and can store a page to return to. Clicks navigate the main window's frame either to the
 * address attached to the clicked element or back to that stored page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Pages.CloudPhone;

namespace pelriLin.Pages.StarCoins
{
    /// <summary>
    /// error.xaml 的交互逻辑
    /// </summary>
    public partial class error : Page
    {
        int g_;
        BuyMPDetails busonbg_;
        public error()
        {
            InitializeComponent();
            this.Loaded += load;
        }

        /// <summary>
        /// Points both url and lbl at the buy page, so clicking either one leads back there; the
        /// string argument only selects this overload.
        /// </summary>
        public error(string e):this()
        {
            UI.SetUrl(url, "Pages/StarCoins/buy.xaml");
            UI.SetUrl(lbl, "Pages/StarCoins/buy.xaml");
            lbl.Content = "兑换云手机";
            er.Content = "兑换失败";
        }

        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reads the address that UI.SetUrl attached to the clicked element and navigates to it
            // as a relative URI.
            VWindow.MainWindow.xMainFrame.Navigate(new Uri(UI.GetUrl(sender as DependencyObject), UriKind.Relative));
        }
        void load(object sender, RoutedEventArgs e)
        {
            int o = g_;
        }
        public error(string e,string w ,int gg):this()
        {
            lbl.Content = e;
            er.Content = w;
            this.g_ = gg;
        }
        public error(string e,string w ,int gg, BuyMPDetails busonbg) : this()
        {
            lbl.Content = e;
            er.Content = w;
            this.g_ = gg;
            this.busonbg_=busonbg;
        }

        private void W_Click(object sender, RoutedEventArgs e)
        {
            // Navigates to the page given to the four-argument constructor, which is the only
            // place busonbg_ is set.
            VWindow.MainWindow.xMainFrame.Navigate(busonbg_);
        }
    }
}
