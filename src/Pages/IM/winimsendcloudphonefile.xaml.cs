/*
 * Legacy dialog listing cloud-phone files. The caller fills FakeSource, which is bound on load;
 * because the collection is observable, items added later still appear.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using vClientManage.Common;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMSendCloudPhoneFile.xaml 的交互逻辑：旧版聊天选择云手机文件；列表由调用方填入 FakeSource
    /// </summary>
    public partial class winIMSendCloudPhoneFile : Window
    {
        /// <summary>
        /// Set by the caller; nothing in this window reads it.
        /// </summary>
        public int? igroupId;
        public ObservableCollection<filelist> FakeSource = new ObservableCollection<filelist>();

        public winIMSendCloudPhoneFile()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            xList.ItemsSource = FakeSource;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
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
