/*
 * Borderless reboot-prompt window with one OK button and no title bar, so it has no close image or
 * drag handler.
 */
using System.Windows;

namespace pelriLin.Windows
{
    /// <summary>
    /// WinRebootCheckMsg.xaml 的交互逻辑
    /// </summary>
    public partial class winRebootCheckMsg : Window
    {
        public winRebootCheckMsg()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
