/*
 * Changes the account's phone number: request a modify_phone code for the entered number, then
 * submit the number with the code and report the change through UserNotify. The code button
 * follows a 60-second countdown, and the OK button is enabled only by a six-digit code.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using pelriLin.Models;
using pelriLin.Windows;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// UpdatePhone.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePhone : Window
    {
        public PersonalInfoModel Personal;
        public UpdatePhone()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnCanel_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the close handler, which reads neither argument.
            Image_MouseLeftButtonDown(null, null);
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private async void vCode_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Disabled at once so the click cannot be repeated while the request is pending.
            this.vCode.IsEnabled = false;
            var ms = 60;
            VTimer.Timer(1000, x =>
            {
                if (ms <= 0)
                {
                    x.StopX();
                    this.vCode.Content = "获取验证码";
                    this.vCode.IsEnabled = true;
                    this.vCode.Foreground = "#0886F5".Brush<SolidColorBrush>();
                    return;
                }
                // Decrements before display, so the label reads 59 down to 0 and the 61st tick
                // restores it.
                this.vCode.Content = string.Format("{0}s后重新获取", --ms);
            });
            var ret = (await Http.PostAsync(ApiUri.VCodePhone, new { type = "modify_phone", phone = txtPhone.Text }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader)).Json<ApiResult>();
            if (!ret.IsSuccess)
            {
                // Zeroing ms ends the countdown on the next tick so a failed request can be
                // retried.
                ms = 0;
                VToastBox.Show(this, ret.msg);
                return;
            }
            VToastBox.Show(this, "验证码已发送");
            this.vCode.IsEnabled = false;
            // Greyed-out color while counting; the timer restores the blue one when it ends.
            this.vCode.Foreground = "#B4DCFF".Brush<SolidColorBrush>();
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            var ret = await Http.PostAsync<ApiResult>(ApiUri.VCodePhoneCheck, new { type = "modify_phone", phone = txtPhone.Text, code = txtCode.Text }.ToJson(), "application/json", 10000, VContext.AuthorizationHeader);
            // 验证失败
            if (!ret.IsSuccess)
            {
                // A failed check leaves the window open with the server's message.
                VToastBox.Show(ret.msg);
                return;
            }
            // 客户端通知
            ret = (await Http.PostAsync(ApiUri.UserNotify, new { content = txtPhone.Text, type = "phone" }.ToJson()
                , "application/json", 10000, VContext.AuthorizationHeader)).Json<ApiResult>();
            // 错误提示
            VToastBox.Show(ret.msg);
            // The notify message is toasted whether or not it succeeded; only success closes the
            // window.
            if (ret.IsSuccess)
            {
                this.Close();
            }
        }

        private void txtPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The idle-text check keeps the button off during a countdown even when the number
            // becomes valid.
            if (txtPhone.Text.Length > 0 && CommonEx.IsPhone(txtPhone.Text) && vCode.Content.ToString() == "获取验证码")
            {
                this.vCode.IsEnabled = true;
                this.vCode.Foreground = "#0886F5".Brush<SolidColorBrush>();
            }
            else
            {
                this.vCode.IsEnabled = false;
                this.vCode.Foreground = "#B4DCFF".Brush<SolidColorBrush>();
            }
        }

        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.btnOk.IsEnabled = CheckCode();
        }
        private bool CheckCode()
        {
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"^\d{6}$");
            return reg.IsMatch(txtCode.Text);
        }

        private void txtPhone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // At 11 characters further typing is blocked unless a selection will be replaced;
            // otherwise only text passing CommonEx.IsNumber gets through.
            if (string.IsNullOrWhiteSpace(txtPhone.SelectedText) && txtPhone.Text.Length == 11)
                e.Handled = true;
            else if (!CommonEx.IsNumber(e.Text))
                e.Handled = true;
        }
    }
}
