/*
 * Asks the user to confirm a factory reset, using fixed text, and reports the answer through
 * DialogResult: OK gives true, while cancel or the close image gives false. Setting DialogResult
 * closes a window opened with ShowDialog, so none of the handlers calls Close.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// winResetMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winReSetMsg : Window
    {
        public winReSetMsg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        private void Close_Click(object sender, MouseButtonEventArgs e)
        {

            this.DialogResult = false;
        }
        private void btn_Close(object sender, RoutedEventArgs e)
        {

            this.DialogResult = false;
        }
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp

            // The window has no system title bar, so the grey strip calls DragMove to let the user
            // move it.
            DragMove();
        }
    }
}
