/*
 * Hosts a browser window: the constructor keeps the given string, and when the window loads, the
 * web control navigates to it as an absolute URI, so a relative or malformed string throws there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using pelriLin.Api;
using pelriLin.Windows;

namespace pelriLin.Pages.Wallet
{
    /// <summary>
    /// alipay.xaml 的交互逻辑
    /// </summary>
    public partial class alipay : Window
    {
        private string HtmlString;

        public alipay(string html)
        {
            InitializeComponent();

            HtmlString = html;
            this.Loaded += Zfb_Loaded;
        }

        private void Zfb_Loaded(object sender, RoutedEventArgs e)
        {
            web.Navigate(new Uri(HtmlString));
        }
    }
}
