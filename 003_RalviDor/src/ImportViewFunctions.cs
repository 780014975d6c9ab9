/*
 * COM-visible import view actions, numbered 0 to 3 starting from InitializeImport.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public enum ImportViewFunctions
    {
        InitializeImport = 0,
        RefreshView,
        RepaintView,
        RefreshComboxData
    }

}
