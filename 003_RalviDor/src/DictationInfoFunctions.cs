/*
 * Keys for IDictationInfo.SetSpecificFunctions, which COM callers pass as the integers 0 and 1.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows;

namespace RalviDor
{
    [ComVisible(true)]
    public enum DictationInfoFunctions
    {
        RepaintView,
        InitializeFileBox
    }
}
