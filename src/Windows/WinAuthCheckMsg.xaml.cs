/*
 * OK/Cancel confirmation dialog that reports the choice only through DialogResult. The message is
 * in TbMsg, which nothing in this class sets. The blue title strip drags the borderless window.
 */
using System.Windows;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// WinAuthCheckMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winAuthCheckMsg : Window
    {
        public winAuthCheckMsg()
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
            // True closes the window and makes ShowDialog return true, so the caller goes ahead
            // only on OK.
            this.DialogResult = true;
        }

        /// <summary>
        /// btn_Close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Close(object sender, RoutedEventArgs e)
        {
            // Cancel and the title-bar close image both give false, so the caller can't tell them
            // apart.
            this.DialogResult = false;
        }

        /// <summary>
        /// Window_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 实现移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Controls.Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp
            // Called from PreviewMouseLeftButtonDown, so the left button is down, which DragMove
            // requires.
            DragMove();
        }
    }
}
