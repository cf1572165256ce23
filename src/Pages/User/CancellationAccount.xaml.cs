using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Common;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// CancellationAccount.xaml 的交互逻辑
    /// </summary>
    public partial class CancellationAccount : Page
    {
        private string VerifyCode;

        public CancellationAccount()
        {
            InitializeComponent();
            this.Loaded += CancellationAccount_Loaded;
        }

        private void CancellationAccount_Loaded(object sender, RoutedEventArgs e)
        {
            imgCode.Source = VerifyCodeImage.GetImage(out VerifyCode);
        }

        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VWindow.MainWindow.xMainFrame.Navigate(new Uri(UI.GetUrl(sender as DependencyObject), UriKind.Relative));
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.CheckCode())
            {
                btnBind.IsEnabled = true;
            }
            else
            {
                btnBind.IsEnabled = false;
            }
        }

        private bool CheckCode()
        {
            Regex reg = new Regex(@"^\d{4}$");
            return reg.IsMatch(this.txtCode.Text);
        }

        private void btnBind_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            imgCode.Source = VerifyCodeImage.GetImage(out VerifyCode);
        }
    }
}
