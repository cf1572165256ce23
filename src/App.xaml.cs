/*
 * Handles exceptions that escape the WPF dispatcher by searching each exception's chain for three
 * account-related types, in a fixed order: forced logout, then maintenance, then account
 * cancellation. A match ends the session or shows a maintenance dialog. Any other exception is
 * only logged, and the app keeps running because every exception is marked handled.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using pelriLin.Common;
using pelriLin.Pages.Main;
using pelriLin.Windows;

[assembly: Guid("5b0e7d1c-3f4a-4c8e-9a52-7d1e0c6b2f41")]

namespace pelriLin
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 账号被迫下线:回到登录
        /// </summary>
        public void OFFLineException(LogoutException ex)
        {
            VLoggin.Log(ex);
            // An empty message skips the dialog, but the exception is still logged and the logout
            // is still forced.
            if (!string.IsNullOrEmpty(ex.Message))
                VDialogBox.Show(ex.Message, "系统提示", MessageBoxButton.OK);
            VWindow.MainWindow.ForceLogout();
        }

        /// <summary>
        /// 页面未处理的异常:下线、维护、账号注销
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Set first so that WPF does not shut the application down, whichever branch runs
            // below.
            e.Handled = true;
            var logout = e.Exception.GetException<LogoutException>();
            if (logout != null)
            {
                OFFLineException(logout);
                return;
            }
            var weihu = e.Exception.GetException<WeihuException>();
            if (weihu != null)
            {
                // Other windows are closed before the modal maintenance dialog blocks this
                // handler.
                VWindow.CloseWindows();
                new MaintenanceUpgrade(weihu.Message).ShowDialog();
                return;
            }
            var cancellation = e.Exception.GetException<AccountCancellationException>();
            if (cancellation != null)
            {
                VDialogBox.Show(cancellation.Message, "系统提示", MessageBoxButton.OK);
                VWindow.MainWindow.ForceLogout();
                return;
            }
            VLoggin.Log(e.Exception);
        }
    }
}
