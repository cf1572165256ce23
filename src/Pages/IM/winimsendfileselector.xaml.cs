/*
 * Window for choosing a file source in the legacy chat. This code only supports dragging and
 * closing; groupId is a field the caller sets.
 */
using System.Windows;
using System.Windows.Input;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMSendFileSelector.xaml 的交互逻辑：旧版聊天选择文件来源
    /// </summary>
    public partial class winIMSendFileSelector : Window
    {
        public int? groupId;

        public winIMSendFileSelector()
        {
            InitializeComponent();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
