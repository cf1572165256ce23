/*
 * Cloud-disk home page. It hosts the file list in a frame and shows remaining and total capacity.
 * It also swaps the transfer-list icon depending on whether HttpFileTransfer reports an active
 * upload or download.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using pelriLin.Common;
using pelriLin.tools;

namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// 云盘首页：顶部操作按钮，下方为文件列表
    /// </summary>
    public partial class DiskMain : Page
    {
        public string dir;
        private MyDocument myDocument;

        public DiskMain()
        {
            InitializeComponent();
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Page_Loaded can run each time the page is shown again. The document page is
            // therefore created and navigated only once and kept across reloads.
            if (myDocument == null)
            {
                myDocument = new MyDocument();
                xDocFrame.Navigate(myDocument);
            }
            SetChuanShuImg();
            var volum = await CloudPhoneBLL.GetCapacityVolum();
            if (volum != null)
            {
                // The capacity label is left unchanged when the request returns null.
                lbVolum.Content = "剩余" + volum.surplus + " / 共" + volum.inTotal;
            }
        }

        /// <summary>
        /// 有文件在传输时切换传输列表图标
        /// </summary>
        public void SetChuanShuImg()
        {
            // The icon is refreshed here only on load and when other code calls this method, so
            // callers should re-invoke it when transfers start or finish.
            bool busy = HttpFileTransfer.Current.IsUpload() || HttpFileTransfer.Current.IsDownload();
            imgUpList.Source = new BitmapImage(new Uri(busy ? "pack://application:,,,/Resource/Images/zaishangchuan_icon.png" : "pack://application:,,,/Resource/Images/dengdai_icon.png"));
            imgUpList.ToolTip = busy ? "传输列表（正在传输）" : "传输列表";
        }
    }
}
