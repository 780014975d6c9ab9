/*
 * Keys for IToolbar.SetSpecificFunctions, numbered 0 to 8 starting from RefreshToolbar.
 * isParameterPlayer is 7.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public enum ToolbarFunctions
    {
        RefreshToolbar=0,
        EnableElement,
        DisableElement,
        ShowElement,
        HideElement,
        GetLastKey,
        RefreshTreeButton,
        isParameterPlayer,
        RepaintView
    }
}
