/*
 * Lets the user pick a cloud phone and sends it a transfer instruction for cloud-disk files.
 * Loaded fills the phone list. OK is enabled only while a phone is selected, and it passes that
 * phone, the message type fixed at construction, the open directory and Items to
 * CloudPhoneBLL.SendCloudDiskTransfer. Subclasses reuse the same window by passing their own
 * message type and success text to the protected constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// 选择云手机，通知其把文件上传到云盘
    /// </summary>
    public partial class CloudPhoneSelector : Window
    {
        private readonly string msgType;
        private readonly string success;
        /// <summary>
        /// 要传输的云盘文件
        /// </summary>
        public System.Collections.Generic.List<ListResult2> Items { get; set; }
        /// <summary>
        /// 云盘当前打开的目录
        /// </summary>
        public string LocationPath { get; set; }

        /// <summary>
        /// The parameterless form sends "upload" messages.
        /// </summary>
        public CloudPhoneSelector() : this("upload", "已通知云手机上传文件到云盘")
        {
        }

        protected CloudPhoneSelector(string msgType, string success)
        {
            InitializeComponent();
            this.msgType = msgType;
            this.success = success;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var phones = await CloudPhoneBLL.GetCloudPhoneObjs();
            xPhoneList.ItemsSource = phones;
            // The empty-list hint shows when the request yields null or no phones.
            txtTips.Visibility = phones == null || phones.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void xPhoneList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnOk.IsEnabled = xPhoneList.SelectedItem != null;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // With no LocationPath set, the root "/我的云盘" is sent. On failure the window stays open
            // so the user can retry.
            if (CloudPhoneBLL.SendCloudDiskTransfer(xPhoneList.SelectedItem as CloudPhoneObj, msgType, LocationPath ?? "/我的云盘", Items))
            {
                VToastBox.ShowSuccess(success);
                Close();
            }
            else
            {
                VToastBox.ShowError("连接已断开，请稍后重试");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
