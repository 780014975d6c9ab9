/*
 * Keys for IStatisticView, with the same names and the same numbers 0 to 3 as ImportViewFunctions.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public enum StatisticViewFunctions
    {
        InitializeImport = 0,
        RefreshView,
        RepaintView,
        RefreshComboxData
    }

}
