/*
 * Keys for IVMode.SetSpecificFunctions, numbered 0 to 7. ShutDownAll is 5 here but 11 in
 * TreeViewFunctions.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public enum VModeFunctions
    {
        RepaintView=0,
        RefreshVMode,
        InitializeVMode,
        AutoTransfer,
        StartTimer,
        ShutDownAll,
        DocumentReturn,
        RefreshNetConnect
    }
}
