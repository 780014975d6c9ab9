using System.Runtime.InteropServices;

namespace RalviDor
{
    /// <summary>
    /// COM interface of DebugPrinter; the class exposes no instance members, only the
    /// DebugPrint event (IDebugPrintEvent).
    /// </summary>
    [ComVisible(true)]
    public interface IDebugPrinter
    {
    }
}
