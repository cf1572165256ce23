/*
 * Two buttons open the feedback window and the feedback list window, each as a dialog owned by the
 * main window.
 */
using System.Windows;
using System.Windows.Controls;
using pelriLin.Windows;

namespace pelriLin.Pages.CustomerNotice
{
    /// <summary>
    /// 客服中心:问题反馈与我的问题单
    /// </summary>
    public partial class CustomerCenter : Page
    {
        public CustomerCenter()
        {
            InitializeComponent();
        }

        private void btnFeedBack_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this handler until the window closes.
            new winFeedBack { Owner = VWindow.MainWindow }.ShowDialog();
        }

        private void btnFeedBackList_Click(object sender, RoutedEventArgs e)
        {
            new winFeedBackList { Owner = VWindow.MainWindow }.ShowDialog();
        }
    }
}
