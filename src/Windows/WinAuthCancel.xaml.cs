/*
 * Confirmation dialog for cancelling an authorization. The caller sets PhoneName, Window_Loaded
 * shows it in the body and may make the window taller, and OK or Cancel closes the window through
 * DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using vClientManage.Common;

namespace pelriLin.Windows
{
    /// <summary>
    /// WinAuthCancel.xaml 的交互逻辑
    /// </summary>
    public partial class winAuthCancel : Window
    {
        /// <summary>
        /// Must be assigned before the window loads, because Window_Loaded reads it to fill and
        /// size the body text.
        /// </summary>
        public string PhoneName { get; set; }
        public winAuthCancel()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            // Setting DialogResult closes the window and becomes what ShowDialog returns, so this
            // window has to be opened with ShowDialog.
            this.DialogResult = false;
        }

        /// <summary>
        /// btnOK_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// btn_Close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Close(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Window_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var heigh = ss.ActualHeight;
            // When ToLength gives more than 8, the height goes from the 170 set in the XAML to
            // 194, and the star-sized middle row takes the extra 24 pixels.
            if (PhoneName.ToLength() > 8)
            {
                this.Height = 194;
            }
            trPhoneName.Text = PhoneName;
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
    }
}
