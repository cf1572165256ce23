/*
 * First step of account cancellation: shows the current user's bound phone masked, sends an SMS
 * code to that number, and once the server accepts the entered code closes the host window and
 * opens the cancellation dialog. The constructor reads the current user directly, so the page
 * expects one to be set.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Windows;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// UnUserPhone.xaml 的交互逻辑（注销账号：验证绑定手机号）
    /// </summary>
    public partial class UnUserPhone : Page
    {
        Window pwindow;

        public UnUserPhone()
        {
            InitializeComponent();
            // The middle four of an eleven-digit run are masked; a null phone shows an empty
            // number.
            xPhone.Text = "当前绑定手机号：" + Regex.Replace(VContext.User.username2 ?? "", @"(\d{3})\d{4}(\d{4})", "$1****$2");
            Loaded += (s, e) => pwindow = UI.GetTag(this) as Window;
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the code needs checking, because the phone is fixed to the current user.
            btnOk.IsEnabled = Regex.IsMatch(txtCode.Text, @"^\d{6}$");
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
                    // With no phone field to check, the button always re-enables when the
                    // countdown ends.
                    vCode.IsEnabled = true;
                }
                else
                {
                    // Pre-decrement shows 59s first and 0s last before the reset tick.
                    vCode.Text = $"{--ms}s后重新获取";
                }
            });
            var result = (await Http.PostAsync(ApiUri.VCodePhone, new { logout_user = VContext.User.username2 }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader)).Json<ApiResult>();
            if (!result.IsSuccess)
            {
                // Zeroing ms ends the countdown on the next tick, so a failed send can be retried.
                ms = 0;
                xError.Content = result.msg;
                xError.Visibility = Visibility.Visible;
                return;
            }
            xError.Visibility = Visibility.Collapsed;
            VToastBox.Show(this, "验证码已发送", 60, 170, 2000, VToastState.Success);
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The check sends the same logout_user key used for the code request.
            var check = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheck,
                new { logout_user = VContext.User.username2, vcode = txtCode.Text }.ToJson(),
                "application/json", 10000, VContext.AuthorizationHeader);
            if (!check.IsSuccess)
            {
                xError.Content = check.msg;
                xError.Visibility = Visibility.Visible;
                return;
            }
            pwindow?.Close();
            VDialogPage.ShowDialog(new CancellationAccount(), "注销账号", null, Visibility.Visible);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            pwindow?.Close();
        }
    }
}
