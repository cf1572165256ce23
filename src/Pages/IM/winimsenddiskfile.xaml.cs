/*
 * Legacy dialog listing the cloud disk's root entries. On load it requests the empty location,
 * appends the entries to FakeSource and binds the list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using vClientManage.Common;

namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMSendDiskFile.xaml 的交互逻辑：旧版聊天选择云盘文件（根目录的文件）
    /// </summary>
    public partial class winIMSendDiskFile : Window
    {
        public int? igroupId;
        public ObservableCollection<filelist> FakeSource = new ObservableCollection<filelist>();

        public winIMSendDiskFile()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // On failure or a null payload nothing is added, no message is shown, and the list
            // shows only what FakeSource already held.
            var result = (await Http.GetAsync(ApiUri.GetCloundList + "?location=&mediatypes=0", "application/json", VContext.CloundAuthorizationHeader)).Json<ApiResult<List<filelist>>>();
            if (result.IsSuccess && result.As() != null)
            {
                foreach (var item in result.As())
                {
                    // Entries are appended rather than replacing the collection, so anything the
                    // caller added stays ahead of the server entries.
                    FakeSource.Add(item);
                }
            }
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
