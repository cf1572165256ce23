using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using pelriLin.Business;
using MessagingToolkit.QRCode.Codec;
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
        public success(string xb,string fs) : this()
        {
            je.Content = xb;
            zffs.Content = "支付方式：" + fs;
        }
        void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VWindow.MainWindow.xMainFrame.Navigate(new Uri(UI.GetUrl(sender as DependencyObject), UriKind.Relative));
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            VWindow.MainWindow.xMainFrame.Navigate(new Uri("Pages/Wallet/Index.xaml", UriKind.Relative));
        }
    }
}
