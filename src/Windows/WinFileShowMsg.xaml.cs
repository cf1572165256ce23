/*
 * Information dialog with one confirm button and a close image, both of which call Close.
 * tbShowmsg holds the message and this class never fills it, and the blue title strip moves the
 * window.
 */
using System.Windows;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// WinFileShowMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winFileShowMsg : Window
    {
        public winFileShowMsg()
        {
            InitializeComponent();
        }

        private void btn_Close(object sender, RoutedEventArgs e)
        {
            // Close without DialogResult, so ShowDialog returns false whichever way the window
            // ends.
            this.Close();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 直接移动的效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Controls.Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp
            DragMove();
        }

        /// <summary>
        /// Window_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
