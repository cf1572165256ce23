/*
 * Notice dialog with one confirm button and a close image, both of which call Close. Its body run
 * trPhoneName is not filled by this class.
 */
using System.Windows;
using System.Windows.Input;
using vClientManage.Common;

namespace pelriLin.Windows
{
    /// <summary>
    /// WinGetAuth.xaml 的交互逻辑
    /// </summary>
    public partial class winGetAuth : Window
    {
        /// <summary>
        /// Set by the caller; nothing in this class reads it.
        /// </summary>
        public string UserID { get; set; }
        public winGetAuth()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
           this.Close();
        }

        /// <summary>
        /// btn_Close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Close(object sender, RoutedEventArgs e)
        {
            // Confirm just closes the window and gives the caller no result to check.
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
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
