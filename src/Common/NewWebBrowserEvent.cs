/*
 * Receives the embedded browser's event callbacks and forwards only NewWindow3 requests to a
 * WebbrowserOnNewWindow. The other callbacks are empty, so navigation and NewWindow2 requests pass
 * unchanged.
 */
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


    #endregion
}
