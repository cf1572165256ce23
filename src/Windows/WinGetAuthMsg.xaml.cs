/*
 * Two-button prompt that reports the choice through the public field flag instead of DialogResult.
 * The caller reads flag after the window closes.
 */
using System.Windows;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// WinGetAuthMsg.xaml 的交互逻辑
    /// </summary>
    public partial class WinGetAuthMsg : Window
    {
        /// <summary>
        /// Starts at 0. Cancel and the close image set it to 1 and OK leaves it at 0, so any close
        /// that skips these handlers reads the same as OK.
        /// </summary>
        public int flag;
        public WinGetAuthMsg()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            flag = 1;
            this.Close();
           
        }

        /// <summary>
        /// This overload matches the RoutedEventArgs signature of the Cancel button's Click in the
        /// XAML.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            flag = 1;
            this.Close();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            flag = 1;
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
