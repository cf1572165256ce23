/*
 * Receives the embedded browser's event callbacks and forwards only NewWindow3 requests to a
 * WebbrowserOnNewWindow. The other callbacks are empty, so navigation and NewWindow2 requests pass
 * unchanged.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace pelriLin.Common
{
    #region WebBrowser弹窗窗口控制
    [ClassInterface(ClassInterfaceType.None)]
    public class NewWebBrowserEvent : StandardOleMarshalObject, INewDWWebBrowserEvent
    {
        private WebbrowserOnNewWindow web;

        public NewWebBrowserEvent(WebbrowserOnNewWindow webbrowserOnNewWindow)
        {
            this.web = webbrowserOnNewWindow;
        }
        public void BeforeNavigate2(object pDisp, ref object urlObject,
            ref object flags, ref object targetFrameName, ref object postData,
            ref object headers, ref bool cancel)
        {

        }

        public void NewWindow2(ref object ppDisp, ref bool cancel)
        {
        }

        public void NewWindow3(object pDisp, ref bool cancel,
            ref object flags, ref object URLContext, ref object URL)
        {
           // The out argument writes straight into the ref cancel, so the handler's answer is
           // returned to the browser; a URL that is not a string throws InvalidCastException.
           web.OnBeforeNewWindow((string)URL, out cancel);
        }
    }

    /// <summary>
    /// WebBrowser 的事件接口 DWebBrowserEvents2（只列出用到的三个）
    /// </summary>
    [ComImport]
    [Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface INewDWWebBrowserEvent
    {
        [DispId(250)]
        void BeforeNavigate2([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object urlObject,
            [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData,
            [In] ref object headers, [In, Out] ref bool cancel);

        [DispId(251)]
        void NewWindow2([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool cancel);

        [DispId(273)]
        void NewWindow3([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In, Out] ref bool cancel,
            [In] ref object flags, [In] ref object URLContext, [In] ref object URL);
    }

    /// <summary>
    /// 弹出新窗口前触发 BeforeNewWidnow，处理方设置 cancel 可取消弹窗
    /// </summary>
    public class WebbrowserOnNewWindow
    {
        public event Action<WebBrowserUrl2, WebBrowserEvent> BeforeNewWidnow;

        public void OnBeforeNewWindow(string url, out bool cancel)
        {
            var e = new WebBrowserEvent();
            BeforeNewWidnow?.Invoke(new WebBrowserUrl2(url, null), e);
            cancel = e.cancel;
        }
    }


    #endregion
}
