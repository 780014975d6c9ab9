/*
 * Selector values for IEOLMenu.SetSpecificFunctions. COM clients pass them as integers from
 * RepaintView at 0 to IsVisible at 12, so reordering the members changes their meaning.
 */
using System.Runtime.InteropServices;
using DNSTools;
using ValreRia.BgndTranscription;
using System.Windows;
using System.Windows.Threading;
using RalviDor;

namespace RalviDor
{
    [ComVisible(true)]
    public enum EOLMenuFunctions
    {
        RepaintView,
        InitializeEOLMenu,
        PrepareEOLData,
        SetIsCloneDictation,
        SetIsEOLConference,
        RewriteEOL,
        DNCOMFile,
        PrintGroupList,
        SaveImmediatly,
        SetButtonVisibleSendAsEmail,
        SetButtonVisibleSendToGo,
        RunSaveEOLData,
		IsVisible
	}
}
