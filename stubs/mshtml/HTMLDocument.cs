// Stand-in for the IE document interop (Microsoft.mshtml), which no package registry serves.
// Written from its one caller (Pages/User/WeixinLogin): only the members that caller uses,
// declared as late-bound COM dispatch interfaces so that the WebBrowser's document object
// answers them through IDispatch by name.
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// The document of a WebBrowser (IHTMLDocument3).
    /// </summary>
    [ComImport, Guid("3050F485-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        IHTMLElement documentElement { get; }
    }

    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        IHTMLStyle style { get; }
    }

    [ComImport, Guid("3050F25E-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLStyle
    {
        string overflow { get; set; }
    }
}
