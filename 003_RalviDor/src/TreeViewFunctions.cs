/*
 * Keys for ITreeView.SetSpecificFunctions, numbered 0 to 15 starting from RefreshTreeView. Because
 * optionValue is passed by ref, keys such as GetSelectedFolder can hand a result back through it.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public enum TreeViewFunctions
    {
        RefreshTreeView=0,
        GetSelectedFolder,
        GetLockedDirectories,
        GetFolderNameList,
        SetFolder,
        InitializeTree,
        LaptopMode,
        OnlySelectedInfo,
        RepaintView,
        ActiveTree,
        StartWFManagerEditor,
        ShutDownAll,
        SetTreeMode,
        GetOwnUser,
        RefreshOnlyFavoriteFolder,
        IsParameterPlayer
    }
}
