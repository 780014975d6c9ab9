/*
 * Keys for IOPtions.SetSpecificOption, numbered 0 to 16. COM callers pass the number, so
 * reordering the members changes what a call means.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public enum SetOption
    {
        SetCaptureDeviceList,
        SetRenderDeviceList,
        SetDGNDeactivateSingleMode,
        RefreshFENBETECUser,
        OpenTabSpeechRecognition,
        OpenTabOwnUser,
        OpenTabSELVOLIO,
        RemoveTabSpeechRecognition,
        RefreshOptionValues,
        UpdateDeviceSelections,
        SetIsPlayer,
        SetLocalFolderText,
        SetNetFolderText,
        OpenTabDirectories,
        OpenTabValreRiaApp,
        IsDragonTrailVersion,
        /// <summary>
        /// Value 16. New options added after this one leave the existing numbers unchanged.
        /// </summary>
        RefreshTabDictationFolders
    }
}
