/*
 * A borderless confirmation box that shows whatever text the caller put in ShowMsg and returns the
 * user's choice through DialogResult. OK gives true; the cancel button and the close image in the
 * title strip both give false. Setting DialogResult closes the window, but only when it was opened
 * with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// winRebootMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winRebootMsg : Window
    {
        public string ShowMsg { get; set; }

        public winRebootMsg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ShowMsg is read only here, so it must be set before the window is shown; later
            // changes are not displayed.
            lbMsg.Text = ShowMsg;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btn_Close(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {

            DialogResult = false;
        }
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp

            DragMove();
        }


    }
}
