/*
 * Shows the running version and, when a newer one is reported, fetches its details and offers a
 * download. The constructor only records hasNew and whether closing is allowed; the network call
 * waits for Loaded. The upgrade button closes this window and passes the force choice, read back
 * from the close button's visibility, to the download dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using pelriLin.Common;
using pelriLin.Models;
using pelriLin.Pages.Main;

namespace pelriLin.Windows
{
    /// <summary>
    /// UpgradeInfo.xaml 的交互逻辑（版本信息，有新版本时可下载更新）
    /// </summary>
    public partial class UpgradeInfo : Window
    {
        private readonly bool hasNew;

        /// <param name="hasNew">是否有新版本</param>
        /// <param name="force">是否强制更新（不可关闭）</param>
        public UpgradeInfo(bool hasNew, bool force)
        {
            InitializeComponent();
            this.hasNew = hasNew;
            // A forced update hides the close button so this window cannot be dismissed that way.
            btnClose.Visibility = force ? Visibility.Collapsed : Visibility.Visible;
            xVersion.Content = "当前版本：" + Application.ResourceAssembly.GetName().Version;
            // The fetch runs in the Loaded handler because a constructor cannot await.
            Loaded += UpgradeInfo_Loaded;
        }

        private async void UpgradeInfo_Loaded(object sender, RoutedEventArgs e)
        {
            if (!hasNew)
            {
                xNewVersion.Content = "已是最新版本";
                return;
            }
            try
            {
                var res = await Http.GetAsync<ApiResult<UpgradeVerisonInfo>>(ApiUri.GetUpgradeVerison, "application/json", VContext.AuthorizationHeader);
                var info = res?.As();
                if (info != null)
                {
                    xNewVersion.Content = "最新版本：" + info.newVersion;
                    xInfo.Text = info.newVersionInfo;
                }
                // The upgrade button appears whenever the request completes without an exception,
                // even if no details came back; the details only fill the labels.
                btnUpgrade.Visibility = Visibility.Visible;
            }
            catch (LogoutException) { throw; }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // Force is recovered from the close button's visibility set in the constructor and
            // passed on to the download dialog as Collapsed or Visible.
            bool force = btnClose.Visibility != Visibility.Visible;
            Close();
            //下载页从 UI.Tag 取宿主窗口，下载完成后启动安装包并退出
            VDialogPage.ShowDialog(new UpgradeDownload(), "版本更新", null, force ? Visibility.Collapsed : Visibility.Visible);
        }
    }
}
