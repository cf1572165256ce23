/*
 * Asks the user to confirm restoring a phone to an earlier point and returns true or false through
 * DialogResult. The caller sets PhoneName and RTiem before the window is shown, because Loaded
 * copies them into the sentence "确定将 {name} 还原到 {time}?".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// winRestoreCheckMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winRestoreCheckMsg : Window
    {
        public string PhoneName { get; set; }
        public string RTiem { get; set; }
        public winRestoreCheckMsg()
        {
            InitializeComponent();
        }
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp

            DragMove();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {

            // Closing from the title strip counts as a refusal, the same as the cancel button.
            DialogResult = false;
        }

        private void btn_Close(object sender, RoutedEventArgs e)
        {

            DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lbMsg.Text = PhoneName;
            // A "?" is always added after the time so that the sentence ends as a question, even
            // when RTiem is empty.
            lbTime.Text = RTiem + "?";
        }
    }
}
