/*
 * Lets the user bind a new email address in two steps: request a code sent to the address, then
 * submit the address with a six-digit code. Text-change handlers revalidate both fields and enable
 * the code and bind buttons, the code button only while no countdown runs; server errors go to
 * xError1 or xError2. The hosting window comes from UI.GetTag on Loaded and is the one each exit
 * path closes, so those handlers need Loaded to have run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using pelriLin.Windows;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// UpdateEmail.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateEmail : Page
    {
        Window PWindow;
        public UpdateEmail()
        {
            InitializeComponent();
            this.Loaded += UpdateEmail_Loaded;
            // Pastes into the code box are cancelled unless the whole pasted text is one to six
            // digits.
            DataObject.AddPastingHandler(this.txtCode, (s, e) =>
            {
                //判断是否禁止
                if (!System.Text.RegularExpressions.Regex.IsMatch(e.DataObject.GetData(typeof(string)).ToString(), "^[0-9]{1,6}$"))
                {
                    e.CancelCommand();
                }
            });
            // Space is refused at key level in addition to the per-character digit filter below.
            this.txtCode.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space)
                    e.Handled = true;
            };
            this.txtCode.PreviewTextInput += (sender, e) =>
            {
                if (!System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"^[0-9]$"))
                    e.Handled = true;
            };
        }

        private void UpdateEmail_Loaded(object sender, RoutedEventArgs e)
        {
            this.PWindow = UI.GetTag(this) as Window;
        }

        private void Jump_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PWindow.Close();
            // "未设置" is the main window's text for no email; only with a real address does a
            // MessagePage dialog open with that address.
            if (VWindow.MainWindow.xEmail.Text != "未设置")
                VDialogPage.ShowDialog(new MessagePage(VWindow.MainWindow.xEmail.Text ?? "", "更换邮箱", 1), "绑定邮箱", null);
        }

        private void btnVCode_Click(object sender, MouseButtonEventArgs e)
        {
            // An invalid address disables the button and sends nothing.
            if (!CheckEmail())
            {
                this.btnVCode.IsEnabled = false;
                return;
            }
            // Countdown in seconds shared with the timer callback; it decrements before display,
            // so the label runs 59s to 0s and the 61st tick stops the timer and restores the idle
            // text, color and enabled state.
            var ms = 60;
            VTimer.Timer(1000, x =>
            {
                if (ms <= 0)
                {
                    x.StopX();
                    this.btnVCode.Text = "获取验证码";
                    this.btnVCode.IsEnabled = true;
                    this.btnVCode.Foreground = CommonEx.Brush("#3666F2");
                    return;
                }
                this.btnVCode.Text = string.Format("{0}s后重试", --ms);
                this.btnVCode.Foreground = CommonEx.Brush("#999999");
            });
            // 发送验证码
            var ret = Http.Post<ApiResult>(ApiUri.VCodeEmail, "{\"type\": \"common\",\"newEmail\": \"" + txtEmail.Text + "\"}", "application/json", 30, null);
            if (!ret.IsSuccess)
            {
                // Zeroing ms makes the next tick end the countdown, so after a failed send the
                // button returns within about a second.
                ms = 0;
                // Messages containing "隔" or "绑定" are shown in xError1, all others in xError2.
                if (ret.msg.Contains("隔") || ret.msg.Contains("绑定"))
                {
                    this.xError1.Visibility = Visibility.Visible;
                    this.xError1.Content = ret.msg;
                    return;
                }
                else
                {
                    this.xError2.Visibility = Visibility.Visible;
                    this.xError2.Content = ret.msg;
                    return;
                }
            }
            VToastBox.Show(this.PWindow, "验证码已发送", 60, 170, 2000, VToastState.Success);
            this.btnVCode.IsEnabled = false;
        }

        // 邮箱地址
        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ClearVisibility(txtEmail, true);
            var rs = this.CheckEmail();
            // The format error is hidden first and shown again only while the address is invalid.
            this.xError1.Visibility = Visibility.Collapsed;
            if (!rs)
            {
                this.xError1.Visibility = Visibility.Visible;
                this.xError1.Content = "邮箱格式不正确";
            }
            // Comparing against the idle text keeps the button disabled while a countdown is
            // showing seconds.
            if(rs && this.btnVCode.Text == "获取验证码")
            {
                this.btnVCode.IsEnabled = true;
            }
            else
            {
                this.btnVCode.IsEnabled = false;
            }
            this.UpdateLoginButton();
        }

        // 邮箱验证码
        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ClearVisibility(txtCode, true);
            this.UpdateLoginButton();
        }
        private bool CheckEmail()
        {
            return CommonEx.IsEmail(txtEmail.Text);
        }
        private bool CheckCode()
        {
            // Exactly six digits; the paste and key filters allow shorter input, which keeps the
            // bind button off.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"^\d{6}$");
            return reg.IsMatch(txtCode.Text);
        }
        private void UpdateLoginButton()
        {
            if (this.CheckEmail() && this.CheckCode())
            {
                // Once both fields are valid, any earlier server error is cleared too.
                this.xError1.Visibility = Visibility.Collapsed;
                this.xError2.Visibility = Visibility.Collapsed;
                this.btnBind.IsEnabled = true;
            }
            else
            {
                this.btnBind.IsEnabled = false;
            }
        }
        /// <summary>
        /// Verifies the code first, then reports the new address through UserNotify; only after
        /// both succeed are the main window's details refreshed with MyInformation, this window
        /// closed and a toast image shown on the main window.
        /// </summary>
        private async void btnBind_Click(object sender, RoutedEventArgs e)
        {
            // 验证验证码
            var ret = await Http.PostAsync<ApiResult>(ApiUri.VCodeEmailCheck, new { type = "common", newEmail = txtEmail.Text, code = txtCode.Text }.Json(), "application/json", 10000, VContext.AuthorizationHeader);
            if (!ret.IsSuccess)
            {
                if (ret.msg.Contains("隔") || ret.msg.Contains("绑定"))
                {
                    this.xError1.Visibility = Visibility.Visible;
                    this.xError1.Content = ret.msg;
                }
                else
                {
                    this.xError2.Visibility = Visibility.Visible;
                    this.xError2.Content = ret.msg;
                }
                return;
            }
            // 客户端通知
            ret = (await Http.PostAsync(ApiUri.UserNotify, new { content = txtEmail.Text, type = "email" }.ToJson()
                , "application/json", 10000, VContext.AuthorizationHeader)).Json<ApiResult>();
            if (!ret.IsSuccess)
            {
                // A notify failure only shows a warning toast and leaves this window open.
                VToastBox.Show(ret.msg, VToastState.Warn);
                return;
            }
            VWindow.MainWindow.MyInformation();
            this.PWindow.Close();
            VToastBox.Show(VWindow.MainWindow, new BitmapImage(new Uri("pack://application:,,,/Resource/Images/EmailToastSuccess.png")));
        }

        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            var img = sender as Image;
            // Each clear icon's Tag holds its TextBox; emptying it raises TextChanged, which hides
            // the icon and revalidates.
            if (img.Tag is TextBox)
            {
                ((img.Tag as TextBox)).Text = "";
            }
        }
        private void ClearVisibility(Control sender, bool Vis)
        {
            Control obj = sender as Control;
            // The clear icon is the control's Tag Image, shown only when Vis is true and the field
            // has text; a control that is not a TextBox counts as empty, so its icon is hidden.
            int nTextLength = 0;
            if (obj is TextBox)
            {
                nTextLength = (obj as TextBox).Text.Length;
            }
            System.Windows.Controls.Image targetImg = obj.Tag as System.Windows.Controls.Image;
            if (nTextLength > 0 && Vis)
            {
                targetImg.Visibility = Visibility.Visible;
            }
            else
            {
                targetImg.Visibility = Visibility.Hidden;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.PWindow.Close();
        }

        /// <summary>
        /// Focus handlers show the clear icon on entry when text exists and hide it on exit.
        /// </summary>
        private void txtEmail_GotFocus(object sender, RoutedEventArgs e)
        {
            this.ClearVisibility(sender as Control, true);
        }

        private void txtEmail_LostFocus(object sender, RoutedEventArgs e)
        {
            this.ClearVisibility(sender as Control, false);
        }

        private void txtCode_GotFocus(object sender, RoutedEventArgs e)
        {
            this.ClearVisibility(sender as Control, true);
        }

        private void txtCode_LostFocus(object sender, RoutedEventArgs e)
        {
            this.ClearVisibility(sender as Control, false);
        }
    }
}
