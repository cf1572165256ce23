/*
 * Asks the user to confirm a backup or a restore before the phone becomes unusable. TitleMsg
 * selects the warning text and the title, and OK or Cancel returns through DialogResult.
 */
using System.Windows;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// WindoubleCheckMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winDoubleCheckMsg : Window
    {
        /// <summary>
        /// Must be set before loading; it is used both as the title and as the selector for the
        /// warning text.
        /// </summary>
        public string TitleMsg { get; set; }
        public winDoubleCheckMsg()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Close(object sender, RoutedEventArgs e)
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
            DragMove();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = this.TitleMsg;
            // Only the exact string "备份" selects the backup warning. Any other value, null
            // included, falls through to the restore warning.
            if (this.TitleMsg == "备份")
            {
                this.lbMsg.Text = "数据备份期间，云手机将不可操作！是否继续？";
            }
            else
            {
                this.lbMsg.Text = "还原数据期间，云手机将不可操作！是否继续？";
            }
            // The title-bar label repeats TitleMsg, because this borderless window shows no system
            // title.
            this.lbMenuMsg.Content = this.TitleMsg;
        }
    }
}
