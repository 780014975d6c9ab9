/*
 * Dispatch event interface through which debug text lines are handed to COM listeners.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface IDebugPrintEvent
    {
        [DispId(1)]
        void DebugPrint(string text);
    }
}
