/*
 * Part of the HtmlRenderer.WPF stand-in: HtmlPanel shows its Text (HTML) in WPF's WebBrowser.
 * Before showing, each <img src> is offered to ImageLoad handlers as HtmlRenderer.Core's
 * HtmlImageLoadEventArgs; an image handed back through its Callback is put into the page as a
 * PNG data URI, and a src no handler answers is loaded by the browser itself. Failures are
 * reported through RenderError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TheArtOfDev.HtmlRenderer.Adapters.Entities;
using TheArtOfDev.HtmlRenderer.Core.Entities;

namespace TheArtOfDev.HtmlRenderer.WPF
{
    /// <summary>
    /// Shows Text as an HTML page. Unlike the HtmlRenderer.WPF library, which lays out and paints
    /// HTML with its own engine, this stub hands the page to WPF's WebBrowser control, so layout,
    /// CSS support and scrolling follow that browser.
    /// </summary>
    public class HtmlPanel : ContentControl
    {
        private static readonly Regex ImgSrc = new Regex("(<img\\b[^>]*?\\bsrc\\s*=\\s*[\"'])([^\"']*)([\"'])", RegexOptions.IgnoreCase);

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(HtmlPanel), new PropertyMetadata(null, (d, e) => ((HtmlPanel)d).OnTextChanged()));

        public static readonly RoutedEvent ImageLoadEvent = EventManager.RegisterRoutedEvent("ImageLoad",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler<HtmlImageLoadEventArgs>), typeof(HtmlPanel));

        public static readonly RoutedEvent RenderErrorEvent = EventManager.RegisterRoutedEvent("RenderError",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler<HtmlRenderErrorEventArgs>), typeof(HtmlPanel));

        private readonly WebBrowser browser = new WebBrowser();

        /// <summary>
        /// Image sources replaced by the data URI of the image a handler gave back.
        /// </summary>
        private readonly Dictionary<string, string> loadedImages = new Dictionary<string, string>();

        private bool renderPending;

        public HtmlPanel()
        {
            Content = browser;
            Loaded += (s, e) => Render();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public event RoutedEventHandler<HtmlImageLoadEventArgs> ImageLoad
        {
            add { AddHandler(ImageLoadEvent, value); }
            remove { RemoveHandler(ImageLoadEvent, value); }
        }

        public event RoutedEventHandler<HtmlRenderErrorEventArgs> RenderError
        {
            add { AddHandler(RenderErrorEvent, value); }
            remove { RemoveHandler(RenderErrorEvent, value); }
        }

        private void OnTextChanged()
        {
            loadedImages.Clear();
            // In this stub, ImageLoad is raised for every img src as soon as Text changes. The
            // library instead raises it as it meets each image while laying out the page.
            foreach (Match match in ImgSrc.Matches(Text ?? ""))
            {
                RequestImage(match.Groups[2].Value);
            }
            Render();
        }

        /// <summary>
        /// Raises ImageLoad for one image source; HtmlImageLoadEventArgs has no public constructor,
        /// so it is built through reflection as HtmlRenderer.Core itself would build it.
        /// </summary>
        private void RequestImage(string src)
        {
            try
            {
                HtmlImageLoadCallback callback = (path, image, rect) => Dispatcher.BeginInvoke(new Action(() => OnImageLoaded(src, path, image)));
                var ctor = typeof(HtmlImageLoadEventArgs).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new[] { typeof(string), typeof(Dictionary<string, string>), typeof(HtmlImageLoadCallback) }, null);
                var args = (HtmlImageLoadEventArgs)ctor.Invoke(new object[] { src, new Dictionary<string, string> { { "src", src } }, callback });
                RaiseEvent(new RoutedEvenArgs<HtmlImageLoadEventArgs>(ImageLoadEvent, args));
            }
            catch (Exception ex)
            {
                OnError(HtmlRenderErrorType.Image, "Failed to load image: " + src, ex);
            }
        }

        private void OnImageLoaded(string src, string path, object image)
        {
            try
            {
                if (image is BitmapSource bitmap)
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));
                    using (var stream = new MemoryStream())
                    {
                        encoder.Save(stream);
                        loadedImages[src] = "data:image/png;base64," + Convert.ToBase64String(stream.ToArray());
                    }
                }
                else if (!string.IsNullOrEmpty(path))
                {
                    loadedImages[src] = path;
                }
                else
                {
                    return;
                }
                // Several images often arrive together; they are shown in one pass.
                if (!renderPending)
                {
                    renderPending = true;
                    Dispatcher.BeginInvoke(new Action(Render), DispatcherPriority.Background);
                }
            }
            catch (Exception ex)
            {
                OnError(HtmlRenderErrorType.Image, "Failed to show image: " + src, ex);
            }
        }

        private void Render()
        {
            renderPending = false;
            if (!IsLoaded)
                return;
            try
            {
                string html = ImgSrc.Replace(Text ?? "", m => loadedImages.TryGetValue(m.Groups[2].Value, out var uri)
                    ? m.Groups[1].Value + uri + m.Groups[3].Value
                    : m.Value);
                browser.NavigateToString("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\"></head><body>"
                    + html + "</body></html>");
            }
            catch (Exception ex)
            {
                OnError(HtmlRenderErrorType.General, ex.Message, ex);
            }
        }

        private void OnError(HtmlRenderErrorType type, string message, Exception ex)
        {
            RaiseEvent(new RoutedEvenArgs<HtmlRenderErrorEventArgs>(RenderErrorEvent, new HtmlRenderErrorEventArgs(type, message, ex)));
        }
    }
}
