/*
 * Guards account cancellation behind an image code. The expected text is kept in VerifyCode, and
 * the button unlocks only for four digits. A matching entry posts a logout request for the current
 * user, then closes the host window, reports the outcome and forces a logout.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.Windows;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// CancellationAccount.xaml 的交互逻辑
    /// </summary>
    public partial class CancellationAccount : Page
    {
        /// <summary>
        /// Text of the code currently drawn in imgCode. Every call to VerifyCodeImage.GetImage
        /// rewrites it through its out parameter, so the stored text and the image stay paired.
        /// </summary>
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
            (UI.GetTag(this) as Window)?.Close();
            VDialogPage.ShowDialog(new UnUserPhone(), "注销账号", null, Visibility.Visible);
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every edit, so the button follows the text: for example "123" disables it
            // and "1234" enables it.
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

        private async void btnBind_Click(object sender, RoutedEventArgs e)
        {
            // This is an exact string comparison. A mismatch draws a new image, so each failed try
            // needs the fresh code.
            if (txtCode.Text != VerifyCode)
            {
                VToastBox.Show(this, "验证码错误", 60, 170, 2000, VToastState.Error);
                imgCode.Source = VerifyCodeImage.GetImage(out VerifyCode);
                return;
            }
            var res = await Http.PostAsync<ApiResult>(ApiUri.ApplyLogoutUser, new { phone = VContext.User.username2 }.ToJson(),
                "application/json", 10000, VContext.AuthorizationHeader);
            if (!res.IsSuccess)
            {
                VToastBox.Show(this, res.msg, 60, 170, 2000, VToastState.Error);
                return;
            }
            (UI.GetTag(this) as Window)?.Close();
            // Falls back to a fixed notice when the server returns a blank message.
            VDialogBox.Show(string.IsNullOrWhiteSpace(res.msg) ? "注销申请已提交" : res.msg, "注销账号", MessageBoxButton.OK);
            VWindow.MainWindow.ForceLogout();
        }

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            imgCode.Source = VerifyCodeImage.GetImage(out VerifyCode);
        }
    }
}
