/*
 * Keys passed to a ProcessingKeyDel, grouped mostly by options tab. Values are implicit and run
 * from 0 to 52 in declaration order, so inserting a member shifts every later number. The
 * PlayerTab keys take 0 to 5.
 */
namespace RalviDor
{
    public enum ProcessingDNWFKeys
    {   
        PlayerTabChoosenFootswitch,
        PlayerTabDynamicSpooling,
        PlayerTabSpoolSound,
        PlayerTabClipWriterKeyboard,
        PlayerTabStartDeviceTest,
        PlayerTabRenderDeviceChanged,

        /// <summary>
        /// DataFolderTab keys are 6 to 8, SELVOLIOTab is 9, SpeechRecognitionTab keys are 10 to 12,
        /// and Administrator keys are 13 to 16.
        /// </summary>
        DataFolderTabChangeLocalFolder,
        DataFolderTabChangeNetFolder,
        DataFolderTabChangeImportWay,

        SELVOLIOTabCommunicatewithExtern,

        SpeechRecognitionTabNoVoiceCommand,
        SpeechRecognitionTabReadProfiles,
        SpeechRecognitionTabReadBGSRUser,

        AdministratorChangeChiffre,
        AdministratorOpenEditLists,
        AdministratorShowSupportTab,
        AdministratorIsDragonTrailVersion,

        /// <summary>
        /// RecorderTab keys run from 17 to 29. RecorderTabRenderDeviceChanged (28) is a separate
        /// key from PlayerTabRenderDeviceChanged (5).
        /// </summary>
        RecorderTabChoosenRecordDevice,
        RecorderTabDynamicSpooling,
        RecorderTabStartDeviceTest,
        RecorderTabRecordFormat,
        RecorderTabRecordBeep,
        RecorderTabShowinTaskbar,
        RecorderTabSpoolSound,
        RecorderTabChangeToFootswitch,
        RecorderTabSynchronizeLaptopMode,
        RecorderTabOpenBackupProtocol,
        RecorderTabCaptureDeviceChanged,
        RecorderTabRenderDeviceChanged,
        RecorderTabVModus,

        /// <summary>
        /// FENBETECUserTab keys run from 30 to 39. FENBETECUserTabDeleteOwner (36) and
        /// SupportTabDeleteOwner (40) are distinct keys.
        /// </summary>
        FENBETECUserTabOpenProtocolFile,
        FENBETECUserTabRefreshTypistTree,
        FENBETECUserTabActivateMobileSync,
        FENBETECUserTabRefreshToolBarFENBETEC,
        FENBETECUserTabCloseMobileSync,
        FENBETECUserTabImportFromProvider,
        FENBETECUserTabDeleteOwner,
        FENBETECUserTabCreateFENBETECUser,
        FENBETECUserTabDistributeNewUserPhotoViaEmail,
        FENBETECUserTabSetMessage,

        SupportTabDeleteOwner,

        RoutineRefreshUser,

        DNRecMessage,

        GeneralTabRefreshImport,

        UpdateTabCheckForUpdates,

        RefreshAllOptions,


        /// <summary>
        /// The ungrouped keys from StandardRefreshGrid (46) to TabSelectedSupport (52) end the
        /// list.
        /// </summary>
        StandardRefreshGrid,
        FolderCheckEnabled,
        SynchronizeNewNetFolder,

        RefreshControls,
        SetNewTree,

        ValreRiaAppConnectWindow,
        TabSelectedSupport
    }
}
