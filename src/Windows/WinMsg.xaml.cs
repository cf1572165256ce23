/*
 * General OK/Cancel message dialog. The caller puts its text in ShowMsg, Window_Loaded copies it
 * into the body, and the answer returns through DialogResult.
 */
using System.Windows;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// WinMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winMsg : Window
    {
        /// <summary>
        /// Read only in Window_Loaded, so changes made after the window has loaded are not shown.
        /// </summary>
        public string ShowMsg { get; set; }
        public winMsg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Window_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A null ShowMsg leaves the run empty.
            this.lbMsg.Text = this.ShowMsg;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // True closes the window and is returned by ShowDialog, which this dialog needs in
            // order to report the answer.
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

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            // The title-bar close image counts as Cancel and returns false.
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
            DragMove();
        }
    }
}
