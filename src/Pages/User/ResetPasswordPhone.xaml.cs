/*
 * Binds a phone number to a first-time third-party login. The caller passes the login result and a
 * title; the user requests an SMS code and submits phone and code together with the login fields.
 * On success the returned user becomes the current user and is stored in the local config. The
 * static bangdingPh flag is reset by each constructor and set only after a successful bind, so the
 * opener can read the outcome once the window closes. The countdown and button rules match the
 * password-reset page.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Models;
using pelriLin.Common;
using pelriLin.Windows;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// ResetPasswordPhone.xaml 的交互逻辑（微信/QQ首次登录绑定手机号）
    /// </summary>
    public partial class ResetPasswordPhone : Window
    {
        /// <summary>
        /// 是否绑定成功
        /// </summary>
        public static bool bangdingPh;

        private readonly int type;
        private readonly ResuWx resu;

        public ResetPasswordPhone(int type, ResuWx resu, string title)
        {
            InitializeComponent();
            bangdingPh = false;
            this.type = type;
            this.resu = resu;
            xTitle.Content = title;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void txtPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The label check keeps the code button off while a countdown is still running.
            vCode.IsEnabled = txtPhone.Text.IsPhone() && vCode.Text == "获取验证码";
            UpdateButtonState();
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            btnBind.IsEnabled = txtPhone.Text.IsPhone() && Regex.IsMatch(txtCode.Text, @"^\d{6}$");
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
                    // Counts 59s down to 0s; the tick after 0s restores the idle label.
                    vCode.Text = $"{--ms}s后重新获取";
                }
            });
            // The request carries no authorization header and sends the phone under bind_phone.
            var result = (await Http.PostAsync(ApiUri.VCodePhone, new { bind_phone = txtPhone.Text }.ToJson(), "application/json", 10000)).Json<ApiResult>();
            if (!result.IsSuccess)
            {
                // Zeroing ms makes the next tick end the countdown so the user can ask again.
                ms = 0;
                xError.Content = result.msg;
                xError.Visibility = Visibility.Visible;
                return;
            }
            xError.Visibility = Visibility.Collapsed;
            VToastBox.Show(this, "验证码已发送", 60, 170, 2000, VToastState.Success);
        }

        private async void btnBind_Click(object sender, RoutedEventArgs e)
        {
            // Bind stays disabled while the request is pending so it cannot be sent twice, then is
            // re-enabled before the result is checked so a failure can be retried.
            btnBind.IsEnabled = false;
            var res = await Http.PostAsync<ApiResult<UserModel>>(ApiUri.VCodeBangPhone,
                new
                {
                    phone = txtPhone.Text,
                    vcode = txtCode.Text,
                    uid = resu.uid,
                    openId = resu.openId,
                    unionid = resu.unionid,
                    accessToken = resu.accessToken,
                    name = resu.name,
                    gender = resu.gender,
                    iconurl = resu.iconurl,
                    sessionId = resu.sessionId,
                    authorizationType = resu.authorizationType,
                    client = "3"
                }.ToJson(), "application/json", 10000);
            btnBind.IsEnabled = true;
            // A success without a user also counts as failure; a null response leaves the error
            // label empty.
            if (res == null || !res.IsSuccess || res.As() == null)
            {
                xError.Content = res?.msg;
                xError.Visibility = Visibility.Visible;
                return;
            }
            //与 WeixinLogin 登录成功时相同
            VContext.User = res.As();
            if (string.IsNullOrWhiteSpace(VContext.User.password2))
                VContext.User.password2 = VAES.AesDecrypt(VContext.User.password);
            // authorizationType "2" maps to QQ; any other value maps to WeChat.
            VContext.LoginMethod = resu.authorizationType == "2" ? LoginMethod.QQ : LoginMethod.WeChart;
            VContext.User.LoginMethod = VContext.LoginMethod;
            // Status is taken from the response envelope, not from the user object.
            VContext.User.status = res.status;
            // The user is added, marked as the current config user and then persisted, in that
            // order.
            NativeConfig.Add(VContext.User);
            NativeConfig.SetUser(VContext.User.username2);
            NativeConfig.Save();
            bangdingPh = true;
            Close();
        }
    }
}
