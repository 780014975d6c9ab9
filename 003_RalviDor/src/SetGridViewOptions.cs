/*
 * COM-visible grid view actions with implicit values from 0 to 21. COM clients see only the
 * numbers, so the member order is part of the contract.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public enum SetGridViewOptions
    {
        RefreshGridView,
        RefreshGridViewWithoutCheck,
        RefreshGridViewOnce,
        RefreshGridNewFile,
        GetSelectedItems,
        RePaintView,
        DeleteSelectedDictate,
        LoadedDictation,
        DeleteDropFiles,
        GetDropFiles,
        InitializeGrid,
        IsDragInternal,
        InitializeWorkList,
        PrintListView,
        GetGlobalSelection,
        ShowDictationGrid,
        ShowEMailGrid,
        EMailGridInitialize,
        GetActualDictationList,
        SendRecordingAsAttachment,
        GetEMailsFromProvider,
        /// <summary>
        /// The last member, at 21. Adding new members after it keeps all earlier numbers unchanged.
        /// </summary>
        GridViewFunctions_LaptopMode
    }
}
