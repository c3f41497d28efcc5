// Stand-in for the MSHTML COM interop of Windows' web browser control (Microsoft.mshtml, not served): only the
// members that HelpShiftWindow and WebPanelView use on the document that WebBrowser.Document hands out. They are
// declared as late-bound (IDispatch) views of that COM object, so the casts and calls are answered by the browser
// by member name; off Windows there is no such document.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("00020400-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLWindow2
    {
        void scroll(int x, int y);
    }

    [ComImport, Guid("00020400-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        IHTMLWindow2 parentWindow { get; }
    }

    [ComImport, Guid("00020400-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocumentClass
    {
        string url { get; }
        string title { get; }
    }
}
