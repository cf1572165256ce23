/*
 * Progress notice for a backup or restore. The caller sets TitleMsg and PhoneName before showing
 * it, Window_Loaded builds the title and the two body lines from them, and OK or the close image
 * only closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace pelriLin.Windows
{
    /// <summary>
    /// WinCheckBackUpsRestore.xaml 的交互逻辑
    /// </summary>
    public partial class winCheckBackUpsRestore : Window
    {
        /// <summary>
        /// The operation word joined into the title and body, for example the word for backup.
        /// </summary>
        public string TitleMsg { get; set; }
        public string PhoneName { get; set; }
        public winCheckBackUpsRestore()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp
            DragMove();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With TitleMsg "备份", the window title and the title-bar label both read "数据备份", and
            // the second body line reads "正在处理数据备份，".
            this.Title = "数据" + this.TitleMsg;
            lbMenuTitle.Content = "数据" + this.TitleMsg;
            this.lbMsg.Text = this.PhoneName;
            this.runTitle.Text = $"正在处理数据{this.TitleMsg}，";
        }
    }
}
