/*
 * Runs the password sign-in window: it fills the account box from saved accounts, checks the input
 * and, on success, stores the returned user in VContext and persists it through NativeConfig
 * before closing. The password is sent encrypted with VAES using the same key and ECB/PKCS7
 * settings as VAES.AesDecrypt(cipher). Logon and WeixinLogin run as modal children: the first
 * hands its new account back into Login, and after the second this window closes if
 * VContext.IsLogin has become true.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.Models;
using pelriLin.Pages.User;

namespace pelriLin.Windows
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            //读取记住的账号和协议选择
            NativeConfig.Load();
            // NativeConfig.Load has to run first so Enumerables, GetUser, GetLast and
            // LoadAgreement read the saved data.
            txtPhone.ItemsSource = NativeConfig.Enumerables().ToList();
            // The account marked by GetUser is preferred, with GetLast as the fallback; when both
            // are null nothing is selected.
            var user = NativeConfig.GetUser() ?? NativeConfig.GetLast();
            if (user != null)
                txtPhone.SelectedItem = user;
            ckbagree.IsChecked = NativeConfig.LoadAgreement();
        }

        private void txtPhone_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Fills the box with the chosen account's saved plaintext password2; a null password2
            // clears it.
            if (txtPhone.SelectedItem is UserModel user)
                txtPassword.Password = user.password2 ?? "";
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ckbagree_Checked(object sender, RoutedEventArgs e)
        {
            NativeConfig.SaveAgreement("true");
        }

        private void ckbagree_Unchecked(object sender, RoutedEventArgs e)
        {
            NativeConfig.SaveAgreement("false");
        }

        private void Agreement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's Tag text is passed to the Agreement dialog.
            new Agreement((sender as FrameworkElement).Tag.ToString()) { Owner = this }.ShowDialog();
        }

        private async void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Text is read rather than SelectedItem, so a typed number works as well as a chosen
            // account.
            string phone = (txtPhone.Text ?? "").Trim();
            string password = txtPassword.Password;
            if (string.IsNullOrWhiteSpace(phone))
            {
                VToastBox.Show(this, "请输入手机号", state: VToastState.Warning);
                return;
            }
            if (string.IsNullOrWhiteSpace(password))
            {
                VToastBox.Show(this, "请输入密码", state: VToastState.Warning);
                return;
            }
            // Checks run as phone, password, agreement; the first failure shows a warning and
            // stops.
            if (ckbagree.IsChecked != true)
            {
                VToastBox.Show(this, "请选择同意用户协议", state: VToastState.Warning);
                return;
            }
            // The button stays disabled for the whole await so repeated clicks cannot start
            // overlapping logins, and finally re-enables it whatever the outcome.
            btnLogin.IsEnabled = false;
            try
            {
                await Login(phone, password);
            }
            catch (LogoutException ex)
            {
                // Only LogoutException is shown here; other exceptions leave this async void
                // handler unhandled.
                VToastBox.Show(this, ex.Message, state: VToastState.Error);
            }
            finally
            {
                btnLogin.IsEnabled = true;
            }
        }

        /// <summary>
        /// 账号密码登录，成功后记住账号并关闭窗口
        /// </summary>
        async System.Threading.Tasks.Task Login(string phone, string password)
        {
            // This encryption must match what the server and VAES.AesDecrypt(cipher) expect;
            // changing key, mode or padding here breaks that pairing.
            string psd = VAES.AesEncrypt(password, "PLACEHOLDER_KEY!", null, CipherMode.ECB, PaddingMode.PKCS7);
            var res = await Http.PostAsync<ApiResult<UserModel>>(ApiUri.UserLogin,
                                                                 new
                                                                 {
                                                                     phone = phone ?? "",
                                                                     psd = psd ?? "",
                                                                     mac = CommonEx.GetMacAddress(),
                                                                     type = CommonEx.GetSystemType(),
                                                                     op = "3",
                                                                     ip = CommonEx.GetIp()
                                                                 }.ToJson(),
                                                                 "application/json",
                                                                 1000 * 10);
            // Treated as failure when there is no response, the call did not succeed, or it
            // carried no user; the server's msg is shown when present.
            if (res == null || !res.IsSuccess || res.As() == null)
            {
                VToastBox.Show(this, res?.msg ?? "登录失败", state: VToastState.Error);
                return;
            }
            // The setter swaps a null user for an empty one, and the following lines fill fields
            // on that same object: password keeps the ciphertext, password2 the plaintext for
            // refilling the box, username2 the phone used as the saved account key.
            VContext.User = res.As();
            VContext.User.password = psd;
            VContext.User.password2 = password;
            VContext.User.username2 = phone;
            VContext.User.status = res.status;
            VContext.User.LoginMethod = LoginMethod._00;
            VContext.LoginMethod = LoginMethod._00;
            VContext.IsLogin = true;
            // Add, SetUser and Save in this order: the account is recorded, marked as current by
            // username2, then written; without Save nothing persists.
            NativeConfig.Add(VContext.User);
            NativeConfig.SetUser(VContext.User.username2);
            NativeConfig.Save();
            Close();
        }

        private void Logon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var logon = new Logon { Owner = this };
            //注册成功后直接登录
            logon.OnLogon = async x => await Login(x.acount, x.password);
            logon.ShowDialog();
        }

        private void ResetPassword_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VDialogPage.ShowDialog(new ResetPasswordPage(), "重置密码", this);
        }

        private void Weixin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag text is parsed as an int for the dialog; after it returns, VContext.IsLogin
            // tells whether it signed the user in.
            new WeixinLogin(int.Parse((sender as FrameworkElement).Tag.ToString())) { Owner = this }.ShowDialog();
            if (VContext.IsLogin)
                Close();
        }
    }
}
