/*
 * Passes the given text to Process.Start with UseShellExecute on, so the shell opens it with
 * whatever program is registered for it.
 */
using System.Diagnostics;

namespace pelriLin.Common
{
    /// <summary>
    /// 交给系统外壳打开网址或文件（浏览器、QQ 链接、本地文件）
    /// </summary>
    public static class WindowsShell
    {
        public static void Start(string urlOrPath)
        {
            Process.Start(new ProcessStartInfo(urlOrPath) { UseShellExecute = true });
        }
    }
}
