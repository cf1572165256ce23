/*
 * Information-only dialog with a single OK button. Every path calls Close and none sets
 * DialogResult, so ShowDialog always returns false and the caller learns nothing from it. TbMsg
 * holds the message, and this class never writes to it.
 */
using System.Windows;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// WinAuthMsgShow.xaml 的交互逻辑
    /// </summary>
    public partial class winAuthMsgShow : Window
    {
        public winAuthMsgShow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// btnOK_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Close instead of DialogResult, so this window can also be opened with Show, not only
            // ShowDialog.
            this.Close();
        }

        /// <summary>
        /// Window_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// btn_Close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Close(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            // The title-bar close image ends the window the same way as OK.
            this.Close();
        }

        /// <summary>
        /// 实现移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Controls.Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp
            DragMove();
        }
    }
}
