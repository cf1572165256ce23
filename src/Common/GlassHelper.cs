/*
 * Extends a WPF window's DWM glass frame into its client area. It checks that desktop composition
 * is on and gets the window's native handle. It then clears both the WPF background and the Win32
 * composition background so the glass can show through, and passes the margins to dwmapi.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Common
{
    /// <summary>
    /// 把窗口的玻璃边框（DWM）扩展到客户区
    /// </summary>
    public static class GlassHelper
    {
        /// <summary>
        /// Field order must match the native structure: left, right, top and bottom widths.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MARGINS
        {
            public int Left;
            public int Right;
            public int Top;
            public int Bottom;
        }

        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern void DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS margins);

        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern bool DwmIsCompositionEnabled();

        /// <summary>
        /// 窗口须已显示；桌面合成未开启时不做处理并返回false
        /// </summary>
        public static bool ExtendGlassFrame(Window window, Thickness margin)
        {
            // With PreserveSig off, a failing HRESULT is thrown as an exception rather than
            // reported as false.
            if (!DwmIsCompositionEnabled())
                return false;

            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            if (hwnd == IntPtr.Zero)
                throw new InvalidOperationException("The Window must be shown before extending glass.");

            // Both backgrounds must be transparent, because an opaque fill on either would paint
            // over the extended frame.
            window.Background = Brushes.Transparent;
            HwndSource.FromHwnd(hwnd).CompositionTarget.BackgroundColor = Colors.Transparent;

            // The casts truncate fractional values, so a margin of 10.7 becomes 10.
            MARGINS margins = new MARGINS
            {
                Left = (int)margin.Left,
                Right = (int)margin.Right,
                Top = (int)margin.Top,
                Bottom = (int)margin.Bottom
            };
            DwmExtendFrameIntoClientArea(hwnd, ref margins);
            return true;
        }
    }
}
