using System;

namespace RalviDor
{
    /// <summary>
    /// Window handle passed in from the host (an int) wrapped as a WinForms owner window, so WinForms
    /// dialogs opened from the WPF options can be modal to the host's window.
    /// </summary>
    internal class FakeIWin32Window : System.Windows.Forms.IWin32Window
    {
        private readonly IntPtr handle;

        internal FakeIWin32Window(int windowHandle)
        {
            handle = new IntPtr(windowHandle);
        }

        public IntPtr Handle
        {
            get { return handle; }
        }
    }
}
