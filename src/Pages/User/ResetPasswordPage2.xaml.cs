/*
 * Second step of a password reset: shows the phone masked, checks the new password and its
 * confirmation as they change, then posts the encrypted password. A logged-in user whose status is
 * "2" goes to the set-password endpoint and every other case goes to recovery. On success the
 * plain password is copied into the saved account entry, and into the current user when its phone
 * matches.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using pelriLin.Common;
using pelriLin.Windows;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// ResetPasswordPage2.xaml 的交互逻辑（设置新密码）
    /// </summary>
    public partial class ResetPasswordPage2 : Page
    {
        Window pwindow;
        private readonly string phone;

        public ResetPasswordPage2(string phone)
        {
            InitializeComponent();
            this.phone = phone;
            // The middle four of an eleven-digit run are masked, e.g. 13812345678 becomes
            // 138****5678; text without such a run is shown unchanged.
            xPhone.Text = Regex.Replace(phone ?? "", @"(\d{3})\d{4}(\d{4})", "$1****$2");
            Loaded += (s, e) => pwindow = UI.GetTag(this) as Window;
        }

        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            bool ok = Regex.IsMatch(txtPassword1.Password, "^[a-zA-Z0-9]{8,16}$");
            // The tip stays grey while the first field is empty or valid and turns red for any
            // other content.
            psdTips.Foreground = CommonEx.Brush(ok || txtPassword1.Password.Length == 0 ? "#BBBBBB" : "#F5222D");
            // The mismatch message appears only once the first password is valid and the
            // confirmation has some text.
            if (ok && txtPassword2.Password.Length > 0 && txtPassword2.Password != txtPassword1.Password)
            {
                psdTips.Content = "两次输入的密码不一致";
                psdTips.Foreground = CommonEx.Brush("#F5222D");
            }
            else
            {
                psdTips.Content = "密码支持8-16个字符，大小写字母、数字的任意组合";
            }
            // OK needs a valid first password that the confirmation matches exactly.
            btnOk.IsEnabled = ok && txtPassword2.Password == txtPassword1.Password;
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var pwd = VAES.AesEncrypt(txtPassword1.Password, "<aes-key-16char>");
            //第三方登录且未设置过密码的账号用设置密码，否则找回密码
            bool setPassword = VContext.IsLogin && VContext.User.status == "2";
            var result = await Http.PostAsync<ApiResult>(setPassword ? ApiUri.UserPasswordThirdPartyEncryption : ApiUri.UserPasswordBackEncryption,
                new { phone = phone ?? "", password = pwd ?? "" }.ToJson(),
                "application/json", 10000, VContext.AuthorizationHeader);
            if (!result.IsSuccess)
            {
                VToastBox.Show(this, result.msg, 60, 170, 2000, VToastState.Error);
                return;
            }
            //同步记住的账号密码
            var saved = NativeConfig.Get(phone);
            if (saved != null)
            {
                saved.password2 = txtPassword1.Password;
                NativeConfig.Save();
            }
            if (VContext.IsLogin && VContext.User.username2 == phone)
            {
                VContext.User.password2 = txtPassword1.Password;
                if (setPassword)
                {
                    // Status "0" sends any later change through the recovery endpoint instead of
                    // the set-password one.
                    VContext.User.status = "0";
                    VWindow.MainWindow.MyInformation();
                }
            }
            pwindow?.Close();
            VToastBox.Show(result.msg ?? "密码设置成功", VToastState.Success);
        }
    }
}
