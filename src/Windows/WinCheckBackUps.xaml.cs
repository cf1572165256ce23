/*
 * Backup confirmation dialog with OK and Cancel. OK gives true and both Cancel and the title-bar
 * close image give false through DialogResult, which also closes the window. The body text block
 * ss is never filled here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using vClientManage.Common;

namespace pelriLin.Windows
{
    /// <summary>
    /// WinCheckBackUps.xaml 的交互逻辑
    /// </summary>
    public partial class winBackUpsCheck : Window
    {
        public winBackUpsCheck()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 实现移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp
            DragMove();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            // False closes the window, and the caller treats it the same as Cancel.
            this.DialogResult = false;
        }

        private void btn_Close(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // True is the only result that lets the caller continue with the backup.
            this.DialogResult = true;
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
