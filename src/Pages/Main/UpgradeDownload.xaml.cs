/*
 * Downloads an installer and runs it. On load, the control fetches version info, sets the progress
 * bar maximum to the file size, and streams the file into TEMP, while anx moves the bar. When the
 * bar value reaches the maximum, the ValueChanged handler launches the file and shuts the
 * application down. Any failure closes the host window and shows a toast.
 */
using System;
using System.IO;
using System.Net.Http.Handlers;
using System.Threading.Tasks;
using System.Windows;
using pelriLin.Common;
using pelriLin.Models;
using pelriLin.Windows;

namespace pelriLin.Pages.Main
{
    /// <summary>
    /// UpgradeDownload.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeDownload
    {
        private Window pwindow;
        public UpgradeDownload()
        {
            this.InitializeComponent();
            Loaded += UpgradeDownload_Loaded;
        }
        private string file = "";
        private async void UpgradeDownload_Loaded(object sender, RoutedEventArgs e)
        {
            // The host window comes from the control's tag, and it is closed when the check or
            // download fails.
            pwindow = UI.GetTag(this) as Window;
            var tempPath = System.Environment.GetEnvironmentVariable("TEMP");
            xpb.Minimum = 0;
            try
            {
                // 获取升级信息
                var apiResult = await Http.GetAsync<ApiResult<UpgradeVerisonInfo>>(ApiUri.GetUpgradeVerison,"application/json",VContext.AuthorizationHeader);
                 var newInfo = apiResult.As();
                // The maximum is the file size in bytes, so the bar value is a byte count and the
                // download finishes exactly at the maximum.
                xpb.Maximum = (double)apiResult.As().fileSize;
                xTitle.Content = "双子星云手机更新到版本 " + newInfo.newVersion;
                // The name is a new GUID in "N" format (32 hex digits) plus .exe, so each run
                // writes a fresh file.
                file = Path.Combine(tempPath, Guid.NewGuid().ToString("N").Replace("-", "")) + ".exe";
                xpb.ValueChanged += Xpb_ValueChanged;
                await Http.DownloadFile(ApiUri.FileServerDownload + "?id=" + newInfo.fileId, file, anx, VContext.AuthorizationHeader);
            }
            catch (Exception ex)
            {
                pwindow.Close();
                VToastBox.Show("系统更新失败，请稍后再试");
                VLoggin.Log(ex);
            }
        }

        private async void Xpb_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Exact equality means launch happens only when transferred bytes equal the reported
            // file size.
            if (e.NewValue == xpb.Maximum)
            {
                await Task.Delay(2000);
                System.Diagnostics.Process.Start(file);
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <param name="e">received length,total length,completion</param>
        private void anx(HttpProgressEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                xpb.Value = (double)e.BytesTransferred;
                // Percent is bytes divided by the maximum, times 100, then truncated: 512 of 1024
                // bytes gives 50.
                var max = (int)(e.BytesTransferred / xpb.Maximum * 100);
                xNum.Content = string.Format("{0}%", max);
            });
        }
    }
}
