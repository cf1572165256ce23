/*
 * Gives WPF code static access to open windows, the main window, frame and page, the app
 * identifier and data folder, and a push websocket connected on demand. Window lookups filter
 * Application.Current.Windows by runtime type. Page lookup walks from the main frame into an index
 * page's inner frame. WindowSource hooks one window's message loop to swallow one show-window
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;

namespace pelriLin
{
    public class VWindow
    {
        #region 静态
        /// <summary>
        /// Returns the first open window that is a T or derives from it, or null when none is open.
        /// </summary>
        public static T Get<T>() where T : Window
        {
            return Application.Current.Windows.Cast<Window>().FirstOrDefault(x => x is T) as T;
        }
        /// <summary>
        /// 查找已打开的聊天窗口
        /// </summary>
        public static T GetIM<T>() where T : Window
        {
            return Get<T>();
        }
        public static bool Is<T>() where T : Window
        {
            return Application.Current.Windows.Cast<Window>().Count(x => x is T) > 0;
        }
        public static IEnumerable<Window> GetList<T>() where T : Window
        {
            return Application.Current.Windows.Cast<Window>().Where(x => x is T).ToList();
        }
        public static void CloseWindows(IEnumerable<Window> windows = null)
        {
            // ToList takes a snapshot because Close removes windows from the live collection,
            // which would break enumerating it. Windows passed in are left open.
            List<Window> lisWindows = windows == null ? Application.Current.Windows.OfType<Window>().ToList() : Application.Current.Windows.OfType<Window>().Where(x => !windows.Contains(x)).ToList();
            for (int i = lisWindows.Count - 1; i >= 0; i--)
            {
                // The main window is skipped, so it survives the call.
                if (lisWindows[i] != MainWindow)
                {
                    lisWindows[i].Close();
                    lisWindows[i] = null;
                }
            }
        }
        public static string AppGuid
        {
            get
            {
                // Recomputed on every read. The upgrade code for the product name wins, and the
                // assembly's Guid attribute is used when that code is null or whitespace.
                string appguid = CommonEx.GetUpgradeCode(VConst.ProductName);
                if (string.IsNullOrWhiteSpace(appguid))
                {
                    appguid = System.Reflection.CustomAttributeExtensions.GetCustomAttribute<System.Runtime.InteropServices.GuidAttribute>(System.Reflection.Assembly.GetExecutingAssembly()).Value;
                }
                return appguid;
            }
        }
        public static string AppDataDir
        {
            // Combines LocalApplicationData, a fixed folder and AppGuid, so each identifier gets
            // its own directory.
            get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CloudPhone", AppGuid); }
        }
        public static MainWindow MainWindow
        {
            // The cast throws if the main window is not a MainWindow.
            get { return (MainWindow)Application.Current.MainWindow; }
        }
        public static Page MainPage
        {
            get { return MainWindow.xMainFrame.Content as Page; }
        }
        /// <summary>
        /// Checks the main frame's page first, then the page inside a VIndex's xFrame; returns null
        /// when neither is a T.
        /// </summary>
        public static Page GetCurenntPage<T>() where T : Page
        {
            var t = MainWindow.xMainFrame.Content as T;
            if (t != null)
            {
                return t;
            }
            var index = MainWindow.xMainFrame.Content as pelriLin.Pages.VIndex;
            if (index != null)
            {
                var p = index.xFrame.Content as T;
                if (p != null) return p;
            }
            return null;
        }
        public static Frame MainFrame
        {
            get { return MainWindow.xMainFrame; }
        }
        public static Common.VWebSocket WebSocket
        {
            get
            {
                // Any read while not open calls Connect again. An empty Certification picks ws,
                // otherwise wss. The username is sent as both deviceId and username.
                if (!SR<Common.VWebSocket>.Instace.IsOpen)
                {
                    if (VConst.Certification == "") //证书为空代表配置为http
                        SR<Common.VWebSocket>.Instace.Connect("ws://" + ApiUri.WSServer + "/push?deviceId=" + VContext.User.username + "&username=" + VContext.User.username + "&Authorization=" + VContext.AuthorizationHeader["Authorization"]);
                    else
                        SR<Common.VWebSocket>.Instace.Connect("wss://" + ApiUri.WSServer + "/push?deviceId=" + VContext.User.username + "&username=" + VContext.User.username + "&Authorization=" + VContext.AuthorizationHeader["Authorization"]);
                }
                return SR<Common.VWebSocket>.Instace; ;
            }

        }
        #endregion
    }

    public class WindowSource
    {
        WindowInteropHelper WindowInteropHelper;
        HwndSource HwndSource;

        int SW_PARENTCLOSING = 1;
        int WM_SHOWWINDOW = 24;

        /// <summary>
        /// The window needs a handle already: FromHwnd returns null for a zero handle, and AddHook
        /// would then fail.
        /// </summary>
        public WindowSource(Window window)
        {
            WindowInteropHelper = new WindowInteropHelper(window);
            HwndSource = HwndSource.FromHwnd(WindowInteropHelper.Handle);
            HwndSource.AddHook(HwndSourceHook);
        }

        public IntPtr HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // SW_PARENTCLOSING means the owner is being minimized. Marking it handled skips the
            // default processing that would hide this window.
            if (msg == WM_SHOWWINDOW && lParam.ToInt32() == SW_PARENTCLOSING)
            {
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
