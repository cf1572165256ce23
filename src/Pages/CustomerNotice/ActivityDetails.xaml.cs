/*
 * Shows one notice on a page: the constructor takes a type code, a title and body text, and the
 * Loaded handler fills the heading label, the title and the HTML renderer with them. Images in the
 * body are supplied to the renderer by web_ImageLoad. Inline base64 images are decoded at once,
 * and other images are downloaded with the authorization header without blocking the UI thread.
 * OnNewWindow_BeforeNewWidnow cancels new-window requests and opens http or https addresses
 * externally. The jump element navigates back.
 */
using System;

using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace pelriLin.Pages.CustomerNotice
{
    /// <summary>
    /// ActivityDetails.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityDetails : System.Windows.Controls.Page
    {
        public ActivityDetails(int noticeType,string title,string content)
        {
            InitializeComponent();
            this.Loaded += (s ,e)=>
            {
                // Type codes 0 and 2 each get their own heading, and any other value, such as 1 or
                // 7, falls through to the last text.
                this.lbl.Content = noticeType == 0 ? "活动资讯" : noticeType == 2 ? "公告" : "资讯";
                this.titleLabel.Content = title;
                this.web.Text = content;
            };
            this.MouseLeftButtonDown += ActivityDetails_MouseLeftButtonDown;
        }

        private void ActivityDetails_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The built-in navigation is cancelled in every case. Only absolute http or https
        /// addresses are passed to Process.Start, which opens them with the system's default
        /// handler.
        /// </summary>
        private void OnNewWindow_BeforeNewWidnow(Common.WebBrowserUrl2 webBrowserUrl, Common.WebBrowserEvent webBrowserEvent)
        {
            //跳转到浏览器
            if (IsWebUrl(webBrowserUrl.Url))
                System.Diagnostics.Process.Start(webBrowserUrl.Url);
            //取消跳转
            webBrowserEvent.cancel = true;
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private void Web_Navigated(object sender, NavigationEventArgs e)
        {
        }

        public void JavascriptObjectRepository(string content)
        {
        }

        /// <summary>
        /// 点击后进行跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Jump_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
                Common.UINav.GoBack();
        }
        /// <summary>
        /// 加载富文本中的图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private async void web_ImageLoad(object sender, TheArtOfDev.HtmlRenderer.WPF.RoutedEvenArgs<TheArtOfDev.HtmlRenderer.Core.Entities.HtmlImageLoadEventArgs> args)
        {
            // Any source containing "data:image" is treated as an inline image and answered
            // synchronously, before the handler returns.
            if (args.Data.Src.Contains("data:image"))
            {
                //base64格式图片单独处理。
                args.Data.Callback(CommonEx.ImageFormBase64(args.Data.Src));
            }
            else
            {
                //url格式图片会阻塞界面线程，因此单独处理，防止图片加载慢的话影响界面；下载时为图片添加鉴权处理。
                args.Data.Handled = true;
                // Handled is set before the first await, so the renderer waits for Callback
                // instead of loading the image itself. Each path below ends in a Callback call,
                // with no argument when there is nothing to show.
                try
                {
                    using (var stream = await Http.DownloadStream(args.Data.Src, null, VContext.AuthorizationHeader))
                    {
                        // A null or zero-length stream counts as no image and is answered with the
                        // argument-less Callback.
                        if (stream == null || stream.Length == 0)
                        {
                            args.Data.Callback();
                            return;
                        }

                        args.Data.Callback(CommonEx.ImageeFormStream(stream));
                    }
                }
                catch (Exception)
                {
                    // A failed download or decode is also answered with the argument-less
                    // Callback, and this catch keeps the exception inside the async void handler.
                    args.Data.Callback();
                }
            }
        }

        private void web_RenderError(object sender, TheArtOfDev.HtmlRenderer.WPF.RoutedEvenArgs<TheArtOfDev.HtmlRenderer.Core.Entities.HtmlRenderErrorEventArgs> args)
        {
        }
    }
}
