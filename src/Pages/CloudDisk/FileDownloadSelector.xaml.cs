/*
 * A dialog that offers the cloud files placed in Files by its caller for download. A local
 * download asks for a folder, builds one queued transfer entry per file, and refuses any batch
 * larger than 4 GiB. It then hands the batch to HttpFileTransfer, navigates to the transfer list
 * page and starts the transfers. The cloud phone option passes the same files to CloudPhoneUpload
 * instead, and the third-party button is hidden whenever the window loads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Shapes;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;
using pelriLin.Windows;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// FileDownloadSelector.xaml 的交互逻辑
    /// </summary>
    public partial class FileDownloadSelector : Window
    {
        /// <summary>
        /// The caller fills this before showing the window. The code reads each item's father_href,
        /// FileName, getcontentlength and location.
        /// </summary>
        public List<DoucmentItem> Files = new List<DoucmentItem>();

        public FileDownloadSelector()
        {
            InitializeComponent();
            this.Loaded += FileUploadSelector_Loaded;
        }

        private void FileUploadSelector_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnThirdParty.Visibility = Visibility.Hidden;
            // The height shrinks to 205 together with hiding the third-party button.
            this.Height = 205;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
        private void btnLocal_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folder = new FolderBrowserDialog();
            DialogResult result = folder.ShowDialog();
            double szie = 0;
            // 4 × 1024³ = 4,294,967,296 bytes, compared against the summed sizes of every selected
            // file.
            var max = 4 * Math.Pow(1024, 3);
            if (result == System.Windows.Forms.DialogResult.OK){
                try {
                    List<HttpFileInfo> fileInfos = new List<HttpFileInfo>();
                    foreach (DoucmentItem item in Files)
                    {
                        string ss = item.father_href.Trim('/');
                        string dirName = ss.Substring(ss.LastIndexOf('/') + 1);
                        string path = System.IO.Path.Combine(folder.SelectedPath, item.FileName);
                        var info = new DownloadFileInfo();
                        info.DirName = dirName;
                        info.Name = item.FileName;
                        info.Path = path;
                        info.Size = long.Parse(item.getcontentlength);
                        
                        info.UriPath = new Uri("http://" + VContext.User.nextCloudIp + "/" + ss + "/" + info.Name);
                        info.State = HttpFileState.Waiting;
                        szie += info.Size;
                        fileInfos.Add(info);
                    }
                    // The window closes before the size check, so an oversized batch ends with
                    // just the warning toast and nothing queued.
                    this.Close();
                    if (szie > max) {
                        fileInfos.Clear();
                        VToastBox.ShowWarning("下载文件大小不能超过4G");
                        return;    
                    }
                    HttpFileTransfer.Current.AddRange(fileInfos);

                    ChuanShuPage page = new ChuanShuPage();
                    UINav.Navigate(page, new List<System.Windows.Documents.Run>()
                    {
                        UINav.RunText("云盘", new Disk()),
                        UINav.RunText("传输列表")
                    });
                    // The transfer page is created and navigated to before Start. Start's callback
                    // marshals to that page's dispatcher to select the download tab, and that tab
                    // is also checked right away.
                    HttpFileTransfer.Current.Start(x =>
                    {
                        page.Dispatcher.Invoke(() =>
                        {
                            page.RdoChecked(page.rdoDownload);
                        });
                    });
                    page.rdoDownload.IsChecked = true;
                }
                catch (Exception eee)
                {
                    throw eee;
                }
            }
        }
        /// <summary>
        /// Queries the disk quota and returns false when the response lacks ocs, its data or its
        /// quota. Otherwise it returns true only when szie exceeds the quota value.
        /// </summary>
        private async Task<bool> CloundSize(long szie) {
            HttpDiskVolume data = (await Http.GetAsync(ApiUri.GetDiskVolume + "?format=json", "application/json", VContext.CloundAuthorizationHeader)).Json<HttpDiskVolume>();
            if(data.ocs == null || data.ocs.data == null || data.ocs.data.quota == null)
            {
                return false;
            }
            return szie > data.ocs.data.quota.quota;
        }

        private void btnCloudPhone_Click(object sender, RoutedEventArgs e)
        {    
            Close();
            // The selector closes first, then CloudPhoneUpload opens modally over the main window
            // with each file mapped to its name and location.
            new CloudPhoneUpload() { Owner = VWindow.MainWindow, Items = Files.ConvertAll(x => new ListResult2 { name = x.FileName, path = x.location }) }.ShowDialog();
        }
        private void btnThirdParty_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
