/*
 * Code-entry dialog shown before gifting coins: it shows the recipient, the amount and the user's
 * phone, and takes the code one digit per box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMVerificationCode.xaml 的交互逻辑：赠送星币前输入短信验证码
    /// </summary>
    public partial class winIMVerificationCode : Window
    {
        public int? igroupId;
        public long iGiveCoin;
        public string strsurfaceName;

        public winIMVerificationCode()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The caller must set strsurfaceName and iGiveCoin before the window loads, because
            // the tip is built only once, here.
            lblTip.Text = $"赠送 {strsurfaceName} {iGiveCoin} 星币，验证码已发送至 {VContext.User.username2}";
            txtCode1.Focus();
        }

        private void txtCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed input that is not a number is swallowed, so the boxes accept digits only.
            if (!CommonEx.IsNumber(e.Text))
                e.Handled = true;
        }

        /// <summary>
        /// 输入一位后跳到下一格
        /// </summary>
        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = sender as TextBox;
            // Focus moves on as soon as a box holds one character. Clearing a box does not move
            // focus back.
            if (box.Text.Length == 1)
            {
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
