/*
 * Shows the web page at CusUrl in an embedded browser window with script error dialogs suppressed.
 * The window closes through either close control or when message 130 arrives at the browser's
 * message hook.
 */
using Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Reflection;

namespace pelriLin.Pages.User
{
    /// <summary>
    /// WinCustomer.xaml 的交互逻辑
    /// </summary>
    public partial class WinCustomer : Window
    {
        /// <summary>
        /// Must be set to an absolute URI before the window loads, because Window_Loaded passes it
        /// to new Uri.
        /// </summary>
        public string CusUrl { get; set; }
        public WinCustomer()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GlassHelper.ExtendGlassFrame(this, new Thickness(6));
            string p = CusUrl;
            this.Customerweb.Navigate(new Uri(p));
            Customerweb.MessageHook += Customerweb_MessageHook;
            SuppressScriptErrors(Customerweb, true);
        }
        /// <summary>
        /// Sets Silent on the browser's private _axIWebBrowser2 COM object by reflection, returning
        /// quietly if the field or the object is absent; unlike the WeixinLogin helper, exceptions
        /// from InvokeMember are not caught here.
        /// </summary>
        public void SuppressScriptErrors(WebBrowser webBrowser, bool hide)
        {
            FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
            {
                return;
            }
            object objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
            if (objComWebBrowser == null)
            {
                return;
            }
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
        }
        /// <summary>
        /// Closes the window when message 130 reaches the browser; handled is never set, so every
        /// message still goes on to default processing.
        /// </summary>
        private IntPtr Customerweb_MessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 130)
            {
                Close();
            }
            return hwnd;
        }

        private void Customerweb_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Button_Click_1 and Close_Click both close the window directly.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Image) return; // 按在关闭图标上时不拖动，图标才收得到 MouseLeftButtonUp
            this.DragMove();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
