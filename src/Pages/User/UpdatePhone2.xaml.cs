/*
 * Lets a signed-in user bind a new phone number. The constructor installs input filters: the phone
 * box takes only digits, up to 11 characters, and the code box takes only digits. A paste must
 * already be a valid phone number or 1 to 6 digits. Text-change handlers re-run three checks
 * (well-formed phone, different from the stored username2, six-digit code) to drive the error
 * labels, red borders and the enabled state of both buttons. The code button starts a 60-tick
 * countdown and posts a modify_phone code request. The bind button verifies the code, posts the
 * new number to the notify endpoint, updates VContext.User.username2, refreshes the main window
 * and closes the host window captured on Loaded.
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
    /// UpdatePhone2.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePhone2 : Page
    {
        /// <summary>
        /// Host window that is closed when the flow ends or is cancelled; it is set in the Loaded
        /// handler, so it is null until the page has loaded.
        /// </summary>
        Window PWindow;

        // 构造函数
        public UpdatePhone2()
        {
            InitializeComponent();

            Loaded += UpdatePhone1_Loaded;

            // The pasted string is tested on its own, not merged with the text already in the box,
            // so a paste goes through only if by itself it passes CommonEx.IsPhone.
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

                // Accepts a paste of 1 to 6 digits: "123456" passes, while "12a" or "1234567" is
                // cancelled. Because the paste is checked alone, the combined text can exceed six
                // characters, and then CheckCode rejects it.
                if (!System.Text.RegularExpressions.Regex.IsMatch(sdata, @"^[0-9]{1,6}$"))
                {
                    //阻止粘贴
                    e.CancelCommand();
                }
            });

            txtPhone.AddHandler(UIElement.PreviewTextInputEvent, new TextCompositionEventHandler(
                (s, e) =>
                {
                    // When the box already holds 11 characters and nothing is selected, further
                    // typing is swallowed; with a selection, the keystroke replaces it, so the
                    // length stays within 11.
                    if (string.IsNullOrWhiteSpace(txtPhone.SelectedText)
                        && txtPhone.Text.Length == 11)
                    {
                        e.Handled = true;
                        return;
                    }

                    // Any text that CommonEx.IsNumber rejects is dropped before it reaches the
                    // box.
                    if (!CommonEx.IsNumber(e.Text))
                    {
                        e.Handled = true;
                    }
                }));

            //不允许在手机号输入中输入空格
            this.txtPhone.PreviewKeyDown += (sender, e) =>
            {
                // Space is filtered at the key stage so it cannot get past the text-input filter;
                // the code box below gets the same treatment.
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

            //验证码只支持输入数字
            this.txtCode.PreviewTextInput += (sender, e) =>
            {
                // Each typed composition must be exactly one digit; anything else is marked
                // handled and never inserted.
                if (!System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"^[0-9]$"))
                {
                    e.Handled = true;
                }
            };

        }

        private void UpdatePhone1_Loaded(object sender, RoutedEventArgs e)
        {
            // The page's Tag, read through UI.GetTag, is expected to hold the hosting Window;
            // anything else leaves PWindow null.
            PWindow = UI.GetTag(this) as Window;
        }

        /// <summary>
        /// 跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Jump_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closes this dialog first, then opens the message page with the phone text shown on
            // the main window, or an empty string if that is null.
            PWindow.Close();
            VDialogPage.ShowDialog(new MessagePage(VWindow.MainWindow.xPhone.Text ?? "", "更换手机号", 0), "绑定手机号", null);
        }
        /// <summary>
        /// 绑定手机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnVCode_Click(object sender, MouseButtonEventArgs e)
        {
            // Borders are reset to neutral before the request, so only errors from this attempt
            // are shown in red.
            txtPhone.BorderBrush = CommonEx.Brush("#DCDCDC");
            txtCode.BorderBrush = CommonEx.Brush("#DCDCDC");

            // Only the format is checked here; whether the number differs from the current one is
            // checked in the phone text handler that enables this button.
            if (!CheckPhone1())
            {
                btnVCode.IsEnabled = false;
                return;
            }

            btnVCode.IsEnabled = false;
            #region 倒计时
            // Countdown: the first tick shows "59s后重试" and the tick at ms = 1 shows 0s. The next
            // tick finds ms at 0, stops the timer and restores the idle label, the enabled state
            // and the blue colour. The phone handler compares against that idle label to know that
            // no countdown is running.
            byte ms = 60;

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

            // The countdown is already ticking while this request is in flight; the call passes a
            // 10000 timeout value and the auth header.
            string result = await Http.PostAsync(ApiUri.VCodePhone, new
            {
                type = "modify_phone",
                phone = txtPhone.Text
            }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader);

            ApiResult get_result = result.Json<ApiResult>();
            if (!get_result.IsSuccess)
            {
                // Zeroing ms makes the next timer tick end the countdown, so after a failed
                // request the button returns to idle within about a second.
                ms = 0;
                // Messages containing 隔 or 绑定 are treated as phone-related and shown under the
                // phone box in red; any other message goes under the code box.
                if (get_result.msg.Contains("隔") || get_result.msg.Contains("绑定"))
                {
                    xError1.Visibility = Visibility.Visible;
                    xError1.Content = get_result.msg;
                    txtPhone.BorderBrush = CommonEx.Brush("#F04646");
                }
                else
                {
                    xError2.Visibility = Visibility.Visible;
                    xError2.Content = get_result.msg;
                    txtCode.BorderBrush = CommonEx.Brush("#F04646");
                }
                return;
            }

            VToastBox.Show(this, "验证码已发送", 60, 170, 2000, VToastState.Success);

            btnVCode.IsEnabled = false;
        }

        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shows the clear icon for the phone box while it has text.
            ClearVisibility(txtPhone, true);

            // check is captured before the error labels are rewritten, and it gates the code
            // button below.
            bool check = CheckPhone1() && CheckPhone2();
            xError1.Visibility = Visibility.Collapsed;
            txtPhone.BorderBrush = CommonEx.Brush("#DCDCDC");
            if (!CheckPhone1())
            {
                xError1.Visibility = Visibility.Visible;
                xError1.Content = "手机号输入不完整";
                btnVCode.IsEnabled = false;
                txtPhone.BorderBrush = CommonEx.Brush("#F04646");
            }
            //检查是否是原先绑定的手机号
            if (!CheckPhone2())
            {
                // Because this runs second, the mismatch message overwrites the incomplete-number
                // message when both checks fail.
                xError1.Visibility = Visibility.Visible;
                xError1.Content = "新的手机号和当前绑定手机号一致";
                txtPhone.BorderBrush = CommonEx.Brush("#F04646");
            }

            // The code button is enabled only when the number passes both checks and the label
            // shows the idle text. During a countdown the label reads, for example, "45s后重试", so
            // editing the number cannot re-enable the button early.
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
            ClearVisibility(txtCode, true);

            UpdateLoginButton();
        }

        private bool CheckPhone2()
        {
            // Compares the raw text with the stored username2, which the bind step later replaces
            // with the new number.
            return txtPhone.Text != VContext.User.username2;
        }
        private bool CheckPhone1()
        {
            return CommonEx.IsPhone(txtPhone.Text);
        }

        private bool CheckCode()
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^\d{6}$");

            return regex.IsMatch(txtCode.Text);
        }
        private void UpdateLoginButton()
        {
            // All three checks must pass to enable binding; when they do, leftover error labels
            // and red borders are cleared.
            if (CheckPhone1() && CheckPhone2() && CheckCode())
            {
                xError1.Visibility = Visibility.Collapsed;
                xError2.Visibility = Visibility.Collapsed;
                txtPhone.BorderBrush = CommonEx.Brush("#DCDCDC");
                txtCode.BorderBrush = CommonEx.Brush("#DCDCDC");
                btnBind.IsEnabled = true;
            }
            else
            {
                btnBind.IsEnabled = false;
            }
        }
        private async void btnBind_Click(object sender, RoutedEventArgs e)
        {
            //修改手机
            txtCode.BorderBrush = CommonEx.Brush("#DCDCDC");

            //检查验证码

            ApiResult get_result_check = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheck,
            new { type = "modify_phone", phone = txtPhone.Text, code = txtCode.Text }.ToJson(),
            "application/json", 10000, VContext.AuthorizationHeader);

            // The code is verified first; on failure the server's message is shown under the code
            // box and the number is not submitted.
            if (!get_result_check.IsSuccess)
            {
                xError2.Visibility = Visibility.Visible;
                xError2.Content = get_result_check.msg;
                txtCode.BorderBrush = CommonEx.Brush("#F04646");
                return;
            }

            // The new number is posted to the notify endpoint with type phone only after the code
            // check succeeds.
            string result = await Http.PostAsync(ApiUri.UserNotify,
              new { content = txtPhone.Text, type = "phone" }.ToJson(),
              "application/json", 10000, VContext.AuthorizationHeader);

            ApiResult get_result = result.Json<ApiResult>();

            if (!get_result.IsSuccess)
            {
                xError2.Visibility = Visibility.Visible;
                xError2.Content = get_result.msg;
                txtCode.BorderBrush = CommonEx.Brush("#F04646");
                return;
            }

            // The local user record changes only after both calls succeed, so CheckPhone2 and
            // other readers of username2 then see the new number.
            VContext.User.username2 = txtPhone.Text;

            VWindow.MainWindow.MyInformation();
            // The host window closes before the toast, which is shown on the main window so it
            // stays visible after this dialog is gone.
            PWindow.Close();

            VToastBox.Show(VWindow.MainWindow, new BitmapImage(new Uri("pack://application:,,,/Resource/Images/PhoneToastSuccess.png")), 244, 60,toastCallback:null,toastDuration:2000);
        }

        /// <summary>
        /// 清除框内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;

            // The icon's Tag must hold its TextBox; emptying the text raises TextChanged, which
            // re-runs validation and hides the icon.
            if (image.Tag is TextBox)
            {
                (image.Tag as TextBox).Text = "";
            }
        }

        /// <summary>
        /// Shows the sender's clear icon, taken from its Tag, only when the sender is a TextBox
        /// with text and Vis is true; otherwise the icon is hidden but keeps its layout space. The
        /// Tag must hold an Image.
        /// </summary>
        private void ClearVisibility(Control sender, bool Vis)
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
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            PWindow.Close();
        }

        /// <summary>
        /// The focus handlers show the clear icon only while the box has focus and text; losing
        /// focus always hides it.
        /// </summary>
        private void txtPhone_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtPhone, true);
        }
        private void txtPhone_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtPhone, false);
        }
        private void txtCode_GotFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtCode, true);
        }
        private void txtCode_LostFocus(object sender, RoutedEventArgs e)
        {
            ClearVisibility(txtCode, false);

        }
    }
}
