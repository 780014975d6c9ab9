using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ExternalCode
{
    /// <summary>
    /// Hooks into the document of a WPF WebBrowser as its IDocHostUIHandler (through ICustomDoc), so
    /// that the browser's own context menu can be switched off. Every other request is left to the
    /// browser's defaults.
    /// </summary>
    public class WebBrowserHostUIHandler : WebBrowserHostUIHandler.IDocHostUIHandler
    {
        private const int S_OK = 0;
        private const int S_FALSE = 1;
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        public WebBrowser Browser { get; }

        /// <summary>False suppresses the browser's context menu.</summary>
        public bool IsWebBrowserContextMenuEnabled { get; set; } = true;

        public WebBrowserHostUIHandler(WebBrowser browser)
        {
            Browser = browser ?? throw new ArgumentNullException(nameof(browser));
            browser.LoadCompleted += (s, e) => (browser.Document as ICustomDoc)?.SetUIHandler(this);
        }

        int IDocHostUIHandler.ShowContextMenu(int dwID, ref POINT ppt, object pcmdtReserved, object pdispReserved) => IsWebBrowserContextMenuEnabled ? S_FALSE : S_OK;
        int IDocHostUIHandler.GetHostInfo(ref DOCHOSTUIINFO pInfo) => E_NOTIMPL;
        int IDocHostUIHandler.ShowUI(int dwID, object pActiveObject, object pCommandTarget, object pFrame, object pDoc) => S_FALSE;
        int IDocHostUIHandler.HideUI() => E_NOTIMPL;
        int IDocHostUIHandler.UpdateUI() => E_NOTIMPL;
        int IDocHostUIHandler.EnableModeless(bool fEnable) => E_NOTIMPL;
        int IDocHostUIHandler.OnDocWindowActivate(bool fActivate) => E_NOTIMPL;
        int IDocHostUIHandler.OnFrameWindowActivate(bool fActivate) => E_NOTIMPL;
        int IDocHostUIHandler.ResizeBorder(ref RECT prcBorder, object pUIWindow, bool fFrameWindow) => E_NOTIMPL;
        int IDocHostUIHandler.TranslateAccelerator(ref MSG lpMsg, ref Guid pguidCmdGroup, int nCmdID) => S_FALSE;
        int IDocHostUIHandler.GetOptionKeyPath(out string pchKey, int dw) { pchKey = null; return E_NOTIMPL; }
        int IDocHostUIHandler.GetDropTarget(object pDropTarget, out object ppDropTarget) { ppDropTarget = null; return E_NOTIMPL; }
        int IDocHostUIHandler.GetExternal(out object ppDispatch) { ppDispatch = null; return S_FALSE; }
        int IDocHostUIHandler.TranslateUrl(int dwTranslate, string pchURLIn, out string ppchURLOut) { ppchURLOut = null; return S_FALSE; }
        int IDocHostUIHandler.FilterDataObject(object pDO, out object ppDORet) { ppDORet = null; return S_FALSE; }

        [StructLayout(LayoutKind.Sequential)] public struct POINT { public int X, Y; }
        [StructLayout(LayoutKind.Sequential)] public struct RECT { public int Left, Top, Right, Bottom; }
        [StructLayout(LayoutKind.Sequential)] public struct MSG { public IntPtr hwnd; public int message; public IntPtr wParam, lParam; public int time; public POINT pt; }
        [StructLayout(LayoutKind.Sequential)] public struct DOCHOSTUIINFO { public int cbSize, dwFlags, dwDoubleClick; public IntPtr dwReserved1, dwReserved2; }

        [ComImport, Guid("3050F3F0-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ICustomDoc
        {
            void SetUIHandler(IDocHostUIHandler pUIHandler);
        }

        [ComImport, Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IDocHostUIHandler
        {
            [PreserveSig] int ShowContextMenu(int dwID, ref POINT ppt, [MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved, [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);
            [PreserveSig] int GetHostInfo(ref DOCHOSTUIINFO pInfo);
            [PreserveSig] int ShowUI(int dwID, [MarshalAs(UnmanagedType.IUnknown)] object pActiveObject, [MarshalAs(UnmanagedType.IUnknown)] object pCommandTarget, [MarshalAs(UnmanagedType.IUnknown)] object pFrame, [MarshalAs(UnmanagedType.IUnknown)] object pDoc);
            [PreserveSig] int HideUI();
            [PreserveSig] int UpdateUI();
            [PreserveSig] int EnableModeless(bool fEnable);
            [PreserveSig] int OnDocWindowActivate(bool fActivate);
            [PreserveSig] int OnFrameWindowActivate(bool fActivate);
            [PreserveSig] int ResizeBorder(ref RECT prcBorder, [MarshalAs(UnmanagedType.IUnknown)] object pUIWindow, bool fFrameWindow);
            [PreserveSig] int TranslateAccelerator(ref MSG lpMsg, ref Guid pguidCmdGroup, int nCmdID);
            [PreserveSig] int GetOptionKeyPath([MarshalAs(UnmanagedType.LPWStr)] out string pchKey, int dw);
            [PreserveSig] int GetDropTarget([MarshalAs(UnmanagedType.IUnknown)] object pDropTarget, [MarshalAs(UnmanagedType.IUnknown)] out object ppDropTarget);
            [PreserveSig] int GetExternal([MarshalAs(UnmanagedType.IDispatch)] out object ppDispatch);
            [PreserveSig] int TranslateUrl(int dwTranslate, [MarshalAs(UnmanagedType.LPWStr)] string pchURLIn, [MarshalAs(UnmanagedType.LPWStr)] out string ppchURLOut);
            [PreserveSig] int FilterDataObject([MarshalAs(UnmanagedType.IUnknown)] object pDO, [MarshalAs(UnmanagedType.IUnknown)] out object ppDORet);
        }
    }
}
