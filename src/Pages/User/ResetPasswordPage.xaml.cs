/*
 * First step of a password reset: the user enters a phone, requests an SMS code and submits both,
 * and once the server accepts the code the host window closes and the second step opens in a new
 * dialog with the same phone. The code button's label doubles as its countdown state, and Next is
 * enabled only for a valid phone plus a six-digit code.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Windows;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// ResetPasswordPage.xaml 的交互逻辑（验证手机号后重置密码）
    /// </summary>
    public partial class ResetPasswordPage : Page
    {
        Window pwindow;

        public ResetPasswordPage()
        {
            InitializeComponent();
            // The host window is known only after loading, from the page's tag, so pwindow stays
            // null until then and the close call tolerates that.
            Loaded += (s, e) => pwindow = UI.GetTag(this) as Window;
            if (VContext.IsLogin)
                txtPhone.Text = VContext.User.username2;
        }

        private void txtPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Comparing the label with its idle text keeps the button off while a countdown runs,
            // even if the phone becomes valid mid-count.
            vCode.IsEnabled = txtPhone.Text.IsPhone() && vCode.Text == "获取验证码";
            UpdateButtonState();
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            btnNext.IsEnabled = txtPhone.Text.IsPhone() && Regex.IsMatch(txtCode.Text, @"^\d{6}$");
        }

        private async void vCode_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!vCode.IsEnabled)
                return;
            vCode.IsEnabled = false;
            var ms = 60;
            VTimer.Timer(1000, x =>
            {
                if (ms <= 0)
                {
                    x.StopX();
                    vCode.Text = "获取验证码";
                    vCode.IsEnabled = txtPhone.Text.IsPhone();
                }
                else
                {
                    // Pre-decrement makes the first tick show 59s and the sixtieth show 0s; the
                    // next tick finds ms at 0 and resets the button.
                    vCode.Text = $"{--ms}s后重新获取";
                }
            });
            var result = (await Http.PostAsync(ApiUri.VCodePhone, new { passwd_back = txtPhone.Text }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader)).Json<ApiResult>();
            if (!result.IsSuccess)
            {
                // Zeroing ms lets the next tick end the countdown and restore the button, so a
                // failed send can be retried about a second later.
                ms = 0;
                xError.Content = result.msg;
                xError.Visibility = Visibility.Visible;
                return;
            }
            xError.Visibility = Visibility.Collapsed;
            VToastBox.Show(this, "验证码已发送", 60, 170, 2000, VToastState.Success);
        }

        private async void btnNext_Click(object sender, RoutedEventArgs e)
        {
            var check = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheck,
                new { passwd_back = txtPhone.Text, vcode = txtCode.Text }.ToJson(),
                "application/json", 10000, VContext.AuthorizationHeader);
            if (!check.IsSuccess)
            {
                xError.Content = check.msg;
                xError.Visibility = Visibility.Visible;
                return;
            }
            pwindow?.Close();
            VDialogPage.ShowDialog(new ResetPasswordPage2(txtPhone.Text), "重置密码");
        }
    }
}
