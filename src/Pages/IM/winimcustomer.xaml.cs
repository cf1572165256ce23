/*
 * Shows one notice with its title, publish time and HTML body in an HtmlRenderer panel. Images in
 * that HTML are resolved by imweb_ImageLoad. Inline base64 sources are decoded directly, and other
 * sources are downloaded, with the authorization header attached only when IsApiHost matches the
 * source to the API host.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
//消息中心
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TheArtOfDev.HtmlRenderer.WPF;
using TheArtOfDev.HtmlRenderer.Core.Entities;
using System.Net.Http;
using pelriLin.tools;
namespace pelriLin.Pages.IM
{
    /// <summary>
    /// winIMCustomer.xaml 的交互逻辑
    /// </summary>
    public partial class winIMCustomer : Window
    {


        public winIMCustomer(string title,string time,string content)
        {
            InitializeComponent();
            // The constructor arguments are captured by this handler and written to the controls
            // once the window has loaded.
            Loaded += (s, e) =>
            {
                xTitle.Content = title;
                lbTime.Content = "发布时间：" + time;
                imweb.Text = content;
            };
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 加载图片处理
        /// </summary>
        private async void imweb_ImageLoad(object sender, TheArtOfDev.HtmlRenderer.WPF.RoutedEvenArgs<TheArtOfDev.HtmlRenderer.Core.Entities.HtmlImageLoadEventArgs> args)
        {

            // This is a Contains test, so any source holding data:image anywhere is decoded as
            // base64.
            if (args.Data.Src.Contains("data:image"))
            {
                args.Data.Callback(CommonEx.ImageFormBase64(args.Data.Src));
            }
            else
            {
                // Setting Handled tells the renderer that this handler will supply the image
                // through Callback. Each path below calls it, with no argument when the download
                // is empty or fails.
                args.Data.Handled = true;
                try
                {
                    using var stream = await Http.DownloadStream(args.Data.Src, null, IsApiHost(args.Data.Src) ? VContext.AuthorizationHeader : null);
                    if (stream == null || stream.Length == 0)
                    {
                        args.Data.Callback();
                        return;
                    }

                    args.Data.Callback(CommonEx.ImageeFormStream(stream));
                }
                catch (Exception)
                {
                    args.Data.Callback();
                }
            }


        }

        private static bool IsApiHost(string src)
        {
            if (!Uri.TryCreate(src, UriKind.Absolute, out var srcUri))
                return true;
            return Uri.TryCreate(ApiUri.UserInfo.ToString(), UriKind.Absolute, out var apiUri)
                && Uri.Compare(srcUri, apiUri, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        private void imweb_RenderError(object sender, TheArtOfDev.HtmlRenderer.WPF.RoutedEvenArgs<TheArtOfDev.HtmlRenderer.Core.Entities.HtmlRenderErrorEventArgs> args)
        {

        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
