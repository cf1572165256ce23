/*
 * Drives the sign-up window. The phone number, SMS code, password and optional invite code are
 * filtered as they are typed or pasted. The register button is enabled only while the phone passes
 * IsPhone, the code is six digits and the password is 8 to 16 letters or digits. The code button
 * starts a 60-second countdown and requests a code for the phone. Registration posts the
 * AES-encrypted password and, on success, hands the plain phone and password to OnLogon before
 * closing. Each input's Tag holds its clear icon, and that icon's Tag points back to the input, so
 * ClearVisibility and the clear handler can move between them.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using pelriLin.Business;
using pelriLin.Common;
using pelriLin.Windows;
using Button = System.Windows.Controls.Button;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// Logon.xaml 的交互逻辑
    /// </summary>
    public partial class Logon : Window
    {
        /// <summary>
        /// Called after a successful registration with the phone text and the unencrypted password.
        /// It is not called when registration fails or when the window is simply closed.
        /// </summary>
        public Action<(string acount, string password)> OnLogon;

        public Logon()
        {
            InitializeComponent();
            // A visit report is sent as soon as the window is built, tagged with the current
            // username and a UTC millisecond timestamp.
            VContext.DataReporting.Report(
                new VDataReportArgs<string, long, VDRVisitType>(VContext.User.username, CommonEx.MillisecondTimestampUTC1970,
                    VDRVisitType._3));
            // Paste handlers check the whole pasted string, because the PreviewTextInput filters
            // below only see typed characters. A rejected paste is cancelled entirely rather than
            // trimmed.
            DataObject.AddPastingHandler(txtPhone, (s, e) =>
            {
                if (!e.DataObject.GetData(typeof(string)).ToString().IsPhone())
                {
                    e.CancelCommand();
                }
            });
            DataObject.AddPastingHandler(txtCode, (s, e) =>
            {
                // Pasted codes may be 1 to 6 digits, so a partial code can be pasted. The register
                // button still needs exactly six digits (CheckCode).
                if (!Regex.IsMatch(e.DataObject.GetData(typeof(string)).ToString(), "^[0-9]{1,6}$"))
                {
                    e.CancelCommand();
                }
            });
            DataObject.AddPastingHandler(txtInviteCode, (s, e) =>
            {
                // Pasted invite codes accept 1 to 8 letters or digits, the same character set as
                // the per-character filter further down.
                if (!Regex.IsMatch(e.DataObject.GetData(typeof(string)).ToString(), "^[a-zA-Z0-9]{1,8}$"))
                {
                    e.CancelCommand();
                }
            });
            DataObject.AddPastingHandler(txtPassword1, (s, e) =>
            {
                var txt = e.DataObject.GetData(typeof(string)).ToString();
                // A rejected password paste also refreshes the hint for the pasted text, so the
                // user sees why nothing was inserted.
                if (!CheckPassWord(txt))
                {
                    PasswodTips(txt);
                    e.CancelCommand();
                }
            });
            DataObject.AddPastingHandler(txtPasswordShow1, (s, e) =>
            {
                var txt = e.DataObject.GetData(typeof(string)).ToString();
                if (!CheckPassWord(txt))
                {
                    PasswodTips(txt);
                    e.CancelCommand();
                }
            });
            // Space is blocked in PreviewKeyDown because WPF text boxes do not deliver it through
            // PreviewTextInput, so the character filters would miss it.
            txtPhone.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Space)
                {
                    e.Handled = true;
                }
            };
            txtCode.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Space)
                {
                    e.Handled = true;
                }
            };
            // Each typed character must be a single digit; anything else is swallowed before it
            // reaches the box.
            txtCode.PreviewTextInput += (sender, e) =>
            {
                if (!Regex.IsMatch(e.Text, "^[0-9]$"))
                {
                    e.Handled = true;
                }
            };


            txtInviteCode.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Space)
                {
                    e.Handled = true;
                }
            };

            txtInviteCode.PreviewTextInput += (sender, e) =>
            {
                if (!Regex.IsMatch(e.Text, "^[a-zA-Z0-9]$"))
                {
                    e.Handled = true;
                }
            };

            // The checkbox starts from the value saved by the Checked and Unchecked handlers at
            // the end of this class. Setting it here may itself raise one of those handlers and
            // save the value again.
            ckbagree.IsChecked = NativeConfig.LoadAgreement();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Re-evaluated from the input handlers, and all three checks must pass. For example, a
        /// valid phone, "123456" and "abc12345" enable the button, while a seven-character password
        /// disables it. The agreement checkbox is not part of this test; it is checked only when
        /// the button is clicked.
        /// </summary>
        private void UpdateButtonState()
        {
            if (this.txtPhone.Text.IsPhone() && CheckCode() &&
                CheckPassWord(this.txtPassword1.Password))
            {
                btnRegist.IsEnabled = true;
            }
            else
            {
                btnRegist.IsEnabled = false;
            }
        }

        private void txtPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(this.txtPhone, true);
            // The code button is re-enabled only while its label shows the idle text, so editing
            // the phone during a countdown cannot restart the countdown early.
            if (txtPhone.Text.Length > 0 && txtPhone.Text.IsPhone() && vCode.Text.ToString() == "获取验证码")
            {
                vCode.IsEnabled = true;
            }
            else
            {
                vCode.IsEnabled = false;
            }

            UpdateButtonState();
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(this.txtCode, true);
            UpdateButtonState();
        }

        private void txtPassword1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPassword1, true);
            UpdateButtonState();
            // The hint is recoloured on each change: grey when blank, green when CheckPassWord
            // passes, red otherwise.
            PasswodTips(txtPassword1.Password);
        }

        void PasswodTips(string password)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                psdTips.Content = "密码支持8-16个字符，大小写字母、数字的任意组合";
                psdTips.Foreground = CommonEx.Brush("#BBBBBB");
            }
            else if (this.CheckPassWord(password))
            {
                psdTips.Content = "密码符合安全规则";
                psdTips.Foreground = CommonEx.Brush("#00C204");
            }
            else
            {
                psdTips.Content = "密码支持8-16个字符，大小写字母、数字的任意组合";
                psdTips.Foreground = CommonEx.Brush("#F5222D");
            }
        }

        private void txtPasswordShow1_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(this.txtPasswordShow1, true);
            // Copying into the hidden PasswordBox raises PasswordChanged, which also updates the
            // register button and the hint for the visible text.
            this.txtPassword1.Password = this.txtPasswordShow1.Text;
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VContext.DataReporting.Report(
                new VDataReportArgs<string, long, VDRVisitType>(VContext.User.username, CommonEx.MillisecondTimestampUTC1970,
                    VDRVisitType._1));
            // The sender's Tag selects which agreement the Agreement window opens. The window is
            // opened only when CommonEx.IsInternet reports a connection.
            var tag = (sender as TextBlock).Tag.ToString();

            if (CommonEx.IsInternet() == false)
            {
                VToastBox.Show(this, "网络异常,请检查你的网络是否正常!", state: VToastState.Error);
                return;
            }
            
            Agreement agreement = new Agreement(tag);
            agreement.ShowDialog();
        }

        private void Label_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void btnRegist_Click(object sender, RoutedEventArgs e)
        {
            // The password is encrypted before the network and agreement checks, so this runs even
            // when those checks stop the click.
            var pwd = VAES.AesEncrypt(txtPassword1.Password, "<aes-key-16char>");

            if (CommonEx.IsInternet() == false)
            {
                VToastBox.Show(this, "网络异常,请检查你的网络是否正常!", state: VToastState.Error);
                return;
            }

            if (ckbagree.IsChecked == false)
            {
                VToastBox.Show(this, "请选择同意用户协议", state: VToastState.Warning);
                return;
            }

            // This is a synchronous post, so the window's thread waits for the reply. Null texts
            // are sent as empty strings, the type is fixed to "pc", and the invite code may be
            // empty.
            var result = Http.Post<ApiResult>(ApiUri.UserRegistEncryption,
                new { phone = txtPhone.Text ?? "", password = pwd ?? "", code = txtCode.Text ?? "", type = "pc", invitecode = txtInviteCode.Text ?? "" });
            if (result.IsSuccess)
            {
                // The plaintext phone and password are passed here, not the encrypted pwd.
                OnLogon?.Invoke((txtPhone.Text, txtPassword1.Password));
                Close();
            }
            else
            {
                // The toast severity depends on whether msg contains "错误": an error toast if it
                // does, a warning otherwise.
                VToastBox.Show(this, result.msg,
                    state: result.msg.Contains("错误") ? VToastState.Error : VToastState.Warning);
            }
        }

        /// <summary>
        /// The countdown and the request run side by side. The timer starts before the request is
        /// awaited, and any failure sets the shared ms to 0 so the next tick ends the countdown.
        /// </summary>
        private async void vCode_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.vCode.IsEnabled = false;

            var ms = 60;
            VTimer.Timer(1000, x =>
            {
                // With ms starting at 60, the ticks show 59s down to 0s over 60 seconds. The 61st
                // tick stops the timer, restores the idle label, and re-enables the button only if
                // the phone still passes IsPhone.
                if (ms <= 0)
                {
                    x.StopX();
                    this.vCode.Text = "获取验证码";
                    if (this.txtPhone.Text.IsPhone())
                    {
                        this.vCode.IsEnabled = true;
                    }
                    else
                    {
                        this.vCode.IsEnabled = false;
                    }
                }
                else
                {
                    this.vCode.Text = $"{--ms}s后重新获取";
                }
            });
            try
            {
                // The phone text is placed into the JSON body as typed; the button can only be
                // clicked after IsPhone has accepted that text.
                var result = await Http.PostAsync(ApiUri.VCodePhone,
                    "{\"type\": \"regist\",\"phone\": \"" + txtPhone.Text + "\"}");
                ApiResult js = result.Json<ApiResult>();
                if (!js.IsSuccess)
                {
                    ms = 0;
                    VToastBox.Show(this, js.msg, state: js.msg.Contains("错误") ? VToastState.Error : VToastState.Warning);
                }
                else
                {
                    VToastBox.Show(this, "验证码已发送", state: VToastState.None);
                }
            }
            catch (Exception ex)
            {
                ms = 0;
                // A server failure is recognised by its message text, and any other exception is
                // reported as a network problem. After the toast, the exception is rethrown.
                if (ex.Message.Contains("Internal Server Error"))
                {
                    VToastBox.Show(this, "服务出现异常,请稍后重试!", state: VToastState.Error);
                }
                else
                {
                    VToastBox.Show(this, "网络异常,请检查你的网络是否正常!", state: VToastState.Error);
                }

                throw;
            }
        }

        /// <summary>
        /// Requires exactly six digits: "12345" fails and "123456" passes.
        /// </summary>
        private bool CheckCode()
        {
            Regex reg = new Regex(@"^\d{6}$");
            return reg.IsMatch(this.txtCode.Text);
        }

        /// <summary>
        /// Blank input returns false before the regex runs. Otherwise the password must be 8 to 16
        /// ASCII letters or digits: "abc12345" passes, while "abc1234" (seven characters) and
        /// "abc_12345" fail.
        /// </summary>
        private bool CheckPassWord(string passwd)
        {
            string pattern = "^[a-zA-Z0-9]{8,16}$";
            if (string.IsNullOrWhiteSpace(passwd))
            {
                return false;
            }

            Regex reg = new Regex(pattern);
            return reg.IsMatch(passwd);
        }


        /// <summary>
        /// Returns to masked mode. It swaps the icon, shows the PasswordBox, collapses the
        /// plain-text panel and copies the visible text back into the password.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as System.Windows.Controls.Image).Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../../Resource/Images/yincang_icon.png", UriKind.Relative));
            this.txtPassword1.Visibility = Visibility.Visible;
            this.PasswordShow1.Visibility = Visibility.Collapsed;
            this.txtPassword1.Password = this.txtPasswordShow1.Text;
        }

        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Works as a toggle: a click while the text is visible goes back to masked mode
            // through the handler above.
            if (this.PasswordShow1.Visibility == Visibility.Visible)
            {
                Image_MouseLeftButtonUp(sender, e);
                return;
            }

            // The password is revealed only when it is not blank; a blank password leaves the view
            // unchanged.
            if (!string.IsNullOrWhiteSpace(this.txtPassword1.Password))
            {
                (sender as System.Windows.Controls.Image).Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("../../Resource/Images/xianshi_icon.png", UriKind.Relative));
                this.txtPassword1.Visibility = Visibility.Collapsed;
                this.PasswordShow1.Visibility = Visibility.Visible;
                this.txtPasswordShow1.Text = this.txtPassword1.Password;
                // Puts the caret after the last character, so typing continues at the end of the
                // revealed text.
                this.txtPasswordShow1.SelectionStart = this.txtPasswordShow1.Text.Length;
                this.txtPasswordShow1.Focus();
            }
        }

        private void txtPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Once 11 characters are present, further input is refused unless some text is
            // selected, since typing over a selection replaces it instead of lengthening the
            // number.
            if (string.IsNullOrWhiteSpace(txtPhone.SelectedText) && txtPhone.Text.Length == 11)
            {
                e.Handled = true;
                return;
            }

            // Characters that CommonEx.IsNumber rejects are swallowed.
            if (!CommonEx.IsNumber(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Any command routed to this binding is reported as unavailable, and the query is marked
        /// handled so it stops here.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }

        /// <summary>
        /// The clicked icon's Tag names the box to clear. Clearing raises that box's change
        /// handler, which hides the icon again and re-runs the button check.
        /// </summary>
        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            var image = (sender as System.Windows.Controls.Image);
            if (image.Tag is System.Windows.Controls.TextBox)
            {
                (image.Tag as System.Windows.Controls.TextBox).Text = "";
            }
            else if (image.Tag is System.Windows.Controls.PasswordBox)
            {
                (image.Tag as System.Windows.Controls.PasswordBox).Password = "";
            }
        }

        /// <summary>
        /// Shows the control's clear icon only when the control has text and Vis is true; the
        /// focus-lost handlers pass false to hide it whatever the content. The control's Tag must
        /// hold that Image.
        /// </summary>
        private void ClearVisibility(System.Windows.Controls.Control sender, bool Vis)
        {
            var ss = sender as System.Windows.Controls.Control;
            int len = 0;
            if (ss is System.Windows.Controls.TextBox)
                len = (ss as System.Windows.Controls.TextBox).Text.Length;
            else if (ss is System.Windows.Controls.PasswordBox)
                len = (ss as System.Windows.Controls.PasswordBox).Password.Length;
            var img = ss.Tag as System.Windows.Controls.Image;

            if (len > 0 && Vis == true)
            {
                img.Visibility = Visibility.Visible;
            }
            else
            {
                img.Visibility = Visibility.Hidden;
            }
        }

        private void Password_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Typed password characters are limited to ASCII letters and digits, the same character
        /// set CheckPassWord accepts.
        /// </summary>
        private void Password_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex reg = new Regex("^[a-zA-Z0-9]$");
            if (!reg.IsMatch(e.Text))
            {
                e.Handled = true;
            }
        }

        private void i1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as System.Windows.Controls.Image).Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void i1_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as System.Windows.Controls.Image).Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void txtInviteCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(this.txtInviteCode, true);
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Button_Click2(object sender, System.Windows.RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        private void Button_Click1(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void txtPhone_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPhone, true);
        }

        private void txtPhone_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPhone, false);
        }

        private void txtCode_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtCode, true);
        }

        private void txtCode_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtCode, false);
        }

        private void txtPassword1_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPassword1, true);
        }

        private void txtPassword1_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPassword1, false);
        }

        private void txtPasswordShow1_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPasswordShow1, true);
        }

        private void txtPasswordShow1_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtPasswordShow1, false);
        }

        private void txtInviteCode_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtInviteCode, true);
        }

        private void txtInviteCode_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(this.txtInviteCode, false);
        }

        /// <summary>
        /// Each change re-runs the button check and saves the choice as "true" or "false" for the
        /// next LoadAgreement.
        /// </summary>
        private void ckbagree_Checked(object sender, RoutedEventArgs e)
        {
            UpdateButtonState();
            NativeConfig.SaveAgreement("true");
        }

        private void ckbagree_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateButtonState();
            NativeConfig.SaveAgreement("false");
        }
    }
}
