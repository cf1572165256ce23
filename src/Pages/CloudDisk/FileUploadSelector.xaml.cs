/*
 * Lets the user pick local files and queue them for upload into a cloud disk folder, after
 * checking the file count, total size and remaining capacity. The local button opens a
 * multi-select dialog, rejects more than 20 files or a combined size above 4 GiB, then asks the
 * capacity service whether the total exceeds the free bytes. Accepted files go into the shared
 * transfer queue under LocationPath, the window closes, the app navigates to the transfer list
 * page and the queue is started. The cloud phone button passes LocationPath on to another selector
 * dialog.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// FileUploadSelector.xaml 的交互逻辑
    /// </summary>
    public partial class FileUploadSelector : Window
    {
        public FileUploadSelector()
        {
            InitializeComponent();
            Loaded += FileUploadSelector_Loaded;
        }

        /// <summary>
        /// Target cloud folder for the upload; when null, uploads fall back to a fixed default
        /// folder.
        /// </summary>
        public string LocationPath { get; set; }

        private void FileUploadSelector_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnThirdParty.Visibility = Visibility.Collapsed;
            // Height is reduced to match the layout once the third-party button is collapsed.
            this.Height = 205;
        }

        //拖动窗口
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private async void btnLocal_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == true)
            {
                // More than 20 files aborts the whole selection; exactly 20 passes.
                if (openFileDialog.FileNames.Length > 20)
                {
                    VToastBox.ShowWarning("只支持同时上传20个文件");
                    return;
                }
                List<FileInfo> files = new List<FileInfo>();
                foreach (var fileName in openFileDialog.FileNames)
                {
                    files.Add(new FileInfo(fileName));
                }
                // The limit is 4 × 1024³ = 4,294,967,296 bytes, checked against the summed
                // lengths, so three 1.5 GiB files (4.5 GiB) are rejected even though each fits
                // alone.
                double szie = 4L * 1024 * 1024 * 1024;
                long uploadFileSzie = files.Sum(x => x.Length);
                if (uploadFileSzie > szie)
                {
                    VToastBox.ShowWarning("上传文件大小不能超过4G");
                    return;
                }

                // True only when capacity was reported and the total exceeds the free bytes; a
                // missing capacity result lets the upload proceed.
                if (await CloundSizeX(uploadFileSzie))
                {
                    VToastBox.ShowWarning("云手机云盘空间不足");
                    return;
                }
                files.ForEach(x =>
                {
                    Common.HttpFileInfo info = new Common.LcalFileInfo(x, Common.HttpFileTransferType.Upload);
                    // Href is left empty for every queued file.
                    info.DirName = LocationPath ?? "/我的云盘";
                    info.Href = "";
                    Common.HttpFileTransfer.Current.Add(info);
                });
                // The selector closes before navigating; the breadcrumb's first item links back to
                // a new Disk page.
                this.Close();
                var chuanShuPage = new ChuanShuPage();
                Common.UINav.Navigate(chuanShuPage, new List<System.Windows.Documents.Run>()
                {
                    Common.UINav.RunText("云盘",new Disk()),
                     Common.UINav.RunText("传输列表")
                });
                // The callback goes through the page's dispatcher so the upload tab is selected on
                // that page's UI thread.
                Common.HttpFileTransfer.Current.Start(x =>
                {
                    chuanShuPage.Dispatcher.Invoke(() =>
                     {
                         chuanShuPage.RdoChecked(chuanShuPage.rdoUpload);
                     });
                });

            }
        }

        private async Task<bool> CloundSize(long szie)
        {
            // Missing ocs, data or quota counts as enough space and returns false.
            var result = JsonExtends.Json<HttpDiskVolume>(await Http.GetAsync(ApiUri.GetDiskVolume + "?format=json", "application/json", VContext.CloundAuthorizationHeader));
            if (result.ocs == null || result.ocs.data == null || result.ocs.data.quota == null)
            {
                return false;
            }
            return szie > result.ocs.data.quota.free;
        }

        private async Task<bool> CloundSizeX(long szie)
        {
            // A null capacity result counts as enough space; otherwise the request is compared
            // with surplusB in bytes.
            var result = await CloudPhoneBLL.GetCapacityVolum();
            if (result == null)
            {
                return false;
            }
            return szie > result.surplusB;
        }

        private void btnCloudPhone_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // The cloud phone selector opens modally, owned by the main window, with the same
            // target folder.
            new CloudPhoneSelector() { Owner = VWindow.MainWindow, LocationPath = LocationPath }.ShowDialog();
        }

        private void btnThirdParty_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
