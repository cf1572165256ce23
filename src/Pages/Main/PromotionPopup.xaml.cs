/*
 * Displays a promotion image in a mask-layer popup and carries the ActivityE in root.Tag so the
 * click handler can read it. A click first reports a visit, then opens a link. When the first
 * activity's type is "0", the link is its own URL; otherwise it is the banner address with the
 * auth token appended.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using pelriLin.Business;
using pelriLin.Common;

namespace pelriLin.Pages.Main
{

    /// <summary>
    /// 首页推广，如推广应用等
    /// </summary>
    public partial class PromotionPopup
    {
        public PromotionPopup(ActivityE a, BitmapSource image)
        {
            this.InitializeComponent();

            ximg.Source = image;
            root.Tag = a;
        }

        private void Grid_MouseLeftButtonDown1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            VContext.DataReporting.Report(new VDataReportArgs<string, long, VDRVisitType>(VContext.User.username,
                  CommonEx.MillisecondTimestampUTC1970, VDRVisitType._14), null, true);

            var a = root.Tag as ActivityE;
            if (a.activity[0].type == "0")
            {
                // An empty or whitespace URL does nothing, although the visit has already been
                // reported above.
                if (string.IsNullOrWhiteSpace(a.activity[0].BParams.url))
                {
                    return;
                }
                WindowsShell.Start(a.activity[0].BParams.url);
            }
            else
            {
                WindowsShell.Start(ApiUri.BannerJumpAddress + "?token=" + VContext.AuthorizationHeader["Authorization"]);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The popup is closed by the same key string it was presumably opened with in
            // VMaskLayer.
            VMaskLayer.Close("PromotionPopup");
        }
    }
}
