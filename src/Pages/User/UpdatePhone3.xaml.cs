/*
 * Checks that the user still controls the phone number already bound to the account before a
 * password is set. On load it shows the stored username2 and captures the host window. The
 * constructor and handlers filter input much as the phone-change page does: digits only, no
 * spaces, and only valid pastes. The text-change handlers check that the entered number is well
 * formed and equal to username2, and they enable the bind button only when it matches and a
 * six-digit code is present. The code button runs a 60-tick countdown and posts the number as
 * passwd_back. The bind button verifies number and code, then closes this window and opens
 * ResetPasswordPage2 with that number.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using pelriLin.Windows;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// UpdatePhone3.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePhone3 : Page
    {
        /// <summary>
        /// Host window captured on Loaded; null until then.
        /// </summary>
        Window pwindow;

        // 构造函数
        public UpdatePhone3()
        {
            InitializeComponent();

            Loaded += UpdatePhone3_Loaded;

            // A paste reaches the phone box only if the pasted string alone passes
            // CommonEx.IsPhone.
            DataObject.AddPastingHandler(txtPhone, (s, e) =>
            {
                //手机号长度清理终端不允许粘贴
                if (!CommonEx.IsPhone(e.DataObject.GetData(typeof(string)).ToString()))
                {
                    //阻止粘贴
                    e.CancelCommand();
                }
            });

            //验证码 只允许粘贴数字
            DataObject.AddPastingHandler(txtCode, (s, e) =>
            {
                var sdata = e.DataObject.GetData(typeof(string)).ToString();

                // A code paste must, on its own, be 1 to 6 digits.
                if (!System.Text.RegularExpressions.Regex.IsMatch(sdata, @"^[0-9]{1,6}$"))
                { 
                    //阻止粘贴
                    e.CancelCommand();
                }
            });

            //不允许在手机号输入中输入空格
            this.txtPhone.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
            };

            this.txtCode.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
            };

            // Typed input into the code box must be a single digit.
            this.txtCode.PreviewTextInput += (sender, e) =>
            {
                if (!System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"^[0-9]$"))
                {
                    e.Handled = true;
                }
            };
            

        }

        private void UpdatePhone3_Loaded(object sender, RoutedEventArgs e)
        {
            pwindow = UI.GetTag(this) as Window;
            // Shows the bound number the user must type back; CheckPhone2 compares against this
            // same value.
            xrun.Text= VContext.User.username2;
        }

        /// <summary>
        /// 跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closes the dialog without opening anything else.
            pwindow.Close();
        }

        /// <summary>
        /// 绑定手机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnVCode_Click(object sender, RoutedEventArgs e)
        {

            // No validation runs here; the phone text handler enables this button only for a
            // well-formed number while no countdown is running.
            btnVCode.IsEnabled = false;

            #region 倒计时
            // Counts down from 60: the ticks show 59 down to 0, then the tick that finds ms at 0
            // stops the timer and restores the idle label, enabled state and colour.
            byte ms = 60; //60

            VTimer.Timer(1000, (x) =>
            {
                if (ms <= 0)
                {
                    CommonEx.StopX(x);
                    btnVCode.Text = "获取验证码";
                    btnVCode.IsEnabled = true;
                    btnVCode.Foreground = CommonEx.Brush("#3666F2");
                }
                else
                {
                    btnVCode.Text = string.Format("{0}s后重试", --ms);

                }
            });
            #endregion


            btnVCode.Foreground = CommonEx.Brush("#999999");

            // The number is sent under the key passwd_back, with no type field, unlike the
            // phone-change request.
            string result = await Http.PostAsync(ApiUri.VCodePhone, new
            {
                passwd_back = txtPhone.Text
            }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader);

            ApiResult get_result = result.Json<ApiResult>();
            if (!get_result.IsSuccess)
            {
                // Zeroing ms makes the next tick end the countdown so the user can retry.
                ms = 0;
                // Messages containing 隔 or 绑定 appear under the phone box and any other message
                // under the code box; no borders change on this page.
                if (get_result.msg.Contains("隔") || get_result.msg.Contains("绑定"))
                {
                    xError1.Visibility = Visibility.Visible;
                    xError1.Content = get_result.msg;
                }
                else
                {
                    xError2.Visibility = Visibility.Visible;
                    xError2.Content = get_result.msg;
                }
                return;
            }

            VToastBox.Show(this, "验证码已发送", 60, 170, 2000, VToastState.Success);

            btnVCode.IsEnabled = false;
        }

        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(txtPhone);

            // check covers format only, so a well-formed number that differs from username2 still
            // enables the code button.
            bool check = CheckPhone1();
            xError1.Visibility = Visibility.Collapsed;
            if (!CheckPhone1())
            {
                xError1.Visibility = Visibility.Visible;
                xError1.Content = "手机号输入不完整";
            }

            // The mismatch message waits until 11 characters are typed, so partial input shows
            // only the incomplete message; once shown, it replaces that message.
            if (txtPhone.Text.Length == 11 && !CheckPhone2())
            {
                xError1.Visibility = Visibility.Visible;
                xError1.Content = "填写的手机号非当前账号绑定手机号";
            }

            
            // The code button is enabled only when the label shows the idle text, so it stays
            // disabled while a countdown is running.
            if (check && btnVCode.Text.ToString() == "获取验证码")
            {
                btnVCode.IsEnabled = true;
            }
            else
            {
                btnVCode.IsEnabled = false;
            }
            
            UpdateLoginButton();
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearVisibility(txtCode);

            UpdateLoginButton();
        }

        private bool CheckPhone1()
        {
            // Empty or whitespace-only text fails before the regex runs.
            if (string.IsNullOrWhiteSpace(txtPhone.Text))
            {
                return false;
            }
            // Requires exactly 11 digits, starting with 1 and a non-zero second digit: 13800000000
            // passes, while 10800000000 and 1380000000 fail.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^1[123456789]\d{9}$");

            return regex.IsMatch(txtPhone.Text);
        }
        private bool CheckPhone2()
        {
            // The entered number must equal the stored bound number exactly.
            return txtPhone.Text == VContext.User.username2;
        }

        private bool CheckCode()
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^\d{6}$");

            return regex.IsMatch(txtCode.Text);
        }
        private void UpdateLoginButton()
        {
            // Binding needs a well-formed number equal to username2 and a six-digit code.
            if (CheckPhone1() && CheckPhone2() && CheckCode())
            {
                xError1.Visibility = Visibility.Collapsed;
                xError2.Visibility = Visibility.Collapsed;
                btnBind.IsEnabled = true;
            }
            else
            {
                btnBind.IsEnabled = false;
            }
        }
        private async void btnBind_Click(object sender, RoutedEventArgs e)
        {
            //检查验证码

            ApiResult get_result_check = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheck,
            new { passwd_back= txtPhone.Text, vcode = txtCode.Text }.ToJson(),
            "application/json", 10000, VContext.AuthorizationHeader);

            //不成功
            if (!get_result_check.IsSuccess)
            {
                // On failure the server message is shown under the code box and the dialog stays
                // open.
                xError2.Visibility = Visibility.Visible;
                xError2.Content = get_result_check.msg;
                return;
            }

            // On success this dialog closes and the password page opens with the verified number.
            pwindow.Close();

            VDialogPage.Show(new ResetPasswordPage2(txtPhone.Text),"设置密码");
        }

        private void txtCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Blocks the space key in the code box, as the constructor's handler also does.
            if (e.Key == Key.Space)
            {
                e.Handled = true; // 阻止空格输入
            }
        }

        /// <summary>
        /// 清除框内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;

            // The icon's Tag must hold its TextBox; clearing the text fires TextChanged, which
            // re-validates.
            if (image.Tag is TextBox)
            {
                (image.Tag as TextBox).Text = "";
            }
        }


        /// <summary>
        /// This one-argument form ignores focus: the clear icon shows whenever the box has text.
        /// The text-change handlers call it, and the focus handlers call the two-argument overload.
        /// </summary>
        private void ClearVisibility(Control sender)
        {
            var txt = sender;

            int _lent = 0;

            if (txt is TextBox)
            {
                _lent = (txt as TextBox).Text.Length;
            }

            var img = txt.Tag as Image;

            if (_lent > 0)
            {
                img.Visibility = Visibility.Visible;
            }
            else
            {
                img.Visibility = Visibility.Hidden;
            }
        }


        private void txtPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // At 11 characters with no selection, typing is blocked; with a selection it replaces
            // the selected text. Text that CommonEx.IsNumber rejects is always blocked.
            if (string.IsNullOrWhiteSpace(txtPhone.SelectedText)
                && txtPhone.Text.Length == 11)
            {
                e.Handled = true;
                return;
            }

            if (!CommonEx.IsNumber(e.Text))
            {
                e.Handled = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            pwindow.Close();
        }


        /// <summary>
        /// Focus-aware form: the icon shows only when there is text and Vis is true, so losing
        /// focus always hides it.
        /// </summary>
        private void ClearVisibility(Control sender,bool Vis)
        {
            var txt = sender;

            int _lent = 0;

            if (txt is TextBox)
            {
                _lent = (txt as TextBox).Text.Length;
            }

            var img = txt.Tag as Image;

            if (_lent > 0 && Vis)
            {
                img.Visibility = Visibility.Visible;
            }
            else
            {
                img.Visibility = Visibility.Hidden;
            }
        }

        private void txtPhone_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtPhone,true);
        }
        private void txtPhone_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtPhone, false);

        }
        private void txtCode_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtCode,true);
        }
        private void txtCode_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtCode, false);

        }
    }
}
