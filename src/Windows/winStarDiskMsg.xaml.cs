/*
 * A one-button message box that shows the caller's ShowMsg text; it returns no DialogResult. Both
 * OK and the close image simply close it, and the grey title strip lets the user drag the
 * borderless window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelriLin.Windows
{
    /// <summary>
    /// winStarDiskMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winStarDiskMsg : Window
    {
        public string ShowMsg { get; set; }

        public winStarDiskMsg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ShowMsg is copied only when the window loads, so it must be set before Show or
            // ShowDialog.
            lbMsg.Text = ShowMsg;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {

            this.Close();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp

            DragMove();
        }



    }
}
