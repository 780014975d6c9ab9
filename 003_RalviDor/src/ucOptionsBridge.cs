/*
 * Bridges a WPF options view into a COM-visible WinForms user control. The designer part places an
 * OptionViewWPF inside a docked ElementHost, and this part relays traffic in both directions.
 * Inbound, Load subscribes to the view's ProcessingKey. Each enum key and its object value is
 * flattened into a command string, an optional sub-key and a string value, then raised again
 * through this control's own ProcessingKey event, which COM clients can sink through
 * IOptionsComHelperEvents. Outbound, SetSpecificOption maps the bridge's SetOption enum onto the
 * view's matching enum. The hosted view instance is the state both directions share.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace RalviDor
{
    [Guid("A13D1E1E-0938-4360-ACF4-F606D740231F")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(IOptionsComHelperEvents))]
    public partial class ucOptionsBridge : UserControl, IOPtions
    {
        //delegate declaration
        [ComVisible(false)]
        public delegate void InitializeOptionsDel();
        /// <summary>
        /// Handlers get the command name, a sub-key that is empty except for protocol-file and
        /// FolderCheck requests, and a value passed by ref so a handler can write an answer back;
        /// booleans travel as "1" or "0".
        /// </summary>
        public delegate void ProcessingKeyDel(string commandKey, string subKey, ref string keyValue);

        //events
        public event InitializeOptionsDel InitializeOptions;
        /// <summary>
        /// Raised synchronously from OnProcessingKey; with several handlers attached, each sees the
        /// value left by the one before it, because a ref argument is shared across a multicast
        /// invocation list.
        /// </summary>
        public event ProcessingKeyDel ProcessingKey;

        //constructor
        public ucOptionsBridge()
        {
            // Must run first: it creates optionViewWPF2, which the Load handler and
            // SetSpecificOption later dereference.
            InitializeComponent();

            // Raises InitializeOptions only if a handler is already attached at this point;
            // otherwise the call has no effect.
            IniOptions();
        }

        /// <summary>
        /// Being public, it can also be called by a host after subscribing; with no handler
        /// attached it does nothing, and the null check keeps an empty event from throwing.
        /// </summary>
        public void IniOptions()
        {
            if (this.InitializeOptions != null)
                this.InitializeOptions();
        }

        #region IOPtions Members

        #region properties
        /// <summary>
        /// Plain auto-implemented storage with no validation; nothing in this class reads these
        /// three values, so they hold only what a host sets.
        /// </summary>
        public string FENBETECCustomerNumber
        {
            get;
            set;
        }

        public string FENBETECUserNumber
        {
            get;
            set;
        }

        public string FENBETECPwd
        {
            get;
            set;
        }
        #endregion properties

        /// <summary>
        /// Until this runs, keys raised by the view have no listener here and are not forwarded to
        /// ProcessingKey subscribers.
        /// </summary>
        private void ucOptionsBridge_Load(object sender, EventArgs e)
        {
            // The view's delegate returns object, which lets the bridge hand back answers for the
            // two query keys handled below.
            this.optionViewWPF2.ProcessingKey += new OptionViewWPF.ProcessingKeyDel(optionViewWPF2_ProcessingKey);
        }

        /// <summary>
        /// Turns one view notification into a single ProcessingKey call and returns null for every
        /// key except the two query keys. How keyValue is converted depends on the key: booleans
        /// become "1"/"0", most other values use ToString(), and action keys send an empty string.
        /// Every branch that converts keyValue throws on null, except RefreshControls and
        /// FolderCheckEnabled.
        /// </summary>
        object optionViewWPF2_ProcessingKey(ProcessingDNWFKeys processKeys, object keyValue)
        {
            
            
            // Starts empty, so keys that carry no value send "", and a handler may write an answer
            // into it.
            String strkey = "";
            // Stays null for notification-only keys; only the FolderCheckEnabled and
            // AdministratorIsDragonTrailVersion branches set it.
            object returnValue = null;
            
            switch (processKeys)
            {
                case ProcessingDNWFKeys.ValreRiaAppConnectWindow:
                    // Any object type is accepted; the host receives only its ToString() text.
                    strkey = keyValue.ToString();
                    OnProcessingKey("ValreRiaAppConnectWindow", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.PlayerTabChoosenFootswitch:
                    strkey = keyValue.ToString();
                    OnProcessingKey("PlayerTabChoosenFootswitch", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.PlayerTabClipWriterKeyboard:
                    // The cast requires a boxed bool: true sends "1" and false sends "0"; any
                    // other type throws InvalidCastException and null throws
                    // NullReferenceException.
                    strkey = (bool)keyValue ? "1" : "0";
                    OnProcessingKey("PlayerTabClipWriterKeyboard", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.PlayerTabDynamicSpooling:
                    // This key sends an empty value; keyValue is not read.
                    OnProcessingKey("PlayerTabDynamicSpooling", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.PlayerTabSpoolSound:
                    strkey = (bool)keyValue ? "1" : "0";
                    OnProcessingKey("PlayerTabSpoolSound", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.PlayerTabStartDeviceTest:
                    OnProcessingKey("PlayerTabStartDeviceTest", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.PlayerTabRenderDeviceChanged:
                    OnProcessingKey("PlayerTabRenderDeviceChanged", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.SELVOLIOTabCommunicatewithExtern:
                    strkey = (bool)keyValue ? "1" : "0";
                    OnProcessingKey("SELVOLIOTabCommunicatewithExtern", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.SpeechRecognitionTabNoVoiceCommand:
                    strkey = (bool)keyValue ? "1" : "0";
                    OnProcessingKey("SpeechRecognitionTabNoVoiceCommand", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.SpeechRecognitionTabReadProfiles:
                    OnProcessingKey("SpeechRecognitionTabReadProfiles", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.SpeechRecognitionTabReadBGSRUser:
                    OnProcessingKey("SpeechRecognitionTabReadBGSRUser", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.AdministratorChangeChiffre:
                    OnProcessingKey("AdministratorChangeChiffre", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.AdministratorOpenEditLists:
                    OnProcessingKey("AdministratorOpenEditLists", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.AdministratorShowSupportTab:
                    OnProcessingKey("AdministratorShowSupportTab", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.DataFolderTabChangeLocalFolder:
                    strkey = keyValue.ToString();
                    OnProcessingKey("DataFolderTabChangeLocalFolder", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.DataFolderTabChangeNetFolder:
                    strkey = keyValue.ToString();
                    OnProcessingKey("DataFolderTabChangeNetFolder", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.DataFolderTabChangeImportWay:
                    strkey = keyValue.ToString();
                    OnProcessingKey("DataFolderTabChangeImportWay", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabChangeToFootswitch:
                    OnProcessingKey("RecorderTabChangeToFootswitch", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabChoosenRecordDevice:
                    strkey = keyValue.ToString();
                    OnProcessingKey("RecorderTabChoosenRecordDevice", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabDynamicSpooling:
                    strkey = keyValue.ToString();
                    OnProcessingKey("RecorderTabDynamicSpooling", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabOpenBackupProtocol:
                    strkey = keyValue.ToString();
                    OnProcessingKey("RecorderTabOpenBackupProtocol", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabRecordBeep:
                    strkey = keyValue.ToString();
                    OnProcessingKey("RecorderTabRecordBeep", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabVModus:
                    strkey = keyValue.ToString();
                    OnProcessingKey("RecorderTabVModus", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabRecordFormat:
                    strkey = keyValue.ToString();
                    OnProcessingKey("RecorderTabRecordFormat", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabShowinTaskbar:
                    strkey = (bool)keyValue ? "1" : "0";
                    OnProcessingKey("RecorderTabShowinTaskbar", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabSpoolSound:
                    strkey = (bool)keyValue ? "1" : "0";
                    OnProcessingKey("RecorderTabSpoolSound", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabStartDeviceTest:
                    OnProcessingKey("RecorderTabStartDeviceTest", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabSynchronizeLaptopMode:
                    OnProcessingKey("RecorderTabSynchronizeLaptopMode", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabCaptureDeviceChanged:
                    OnProcessingKey("RecorderTabCaptureDeviceChanged", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RecorderTabRenderDeviceChanged:
                    OnProcessingKey("RecorderTabRenderDeviceChanged", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.FENBETECUserTabActivateMobileSync:
                    strkey = keyValue.ToString();
                    OnProcessingKey("FENBETECUserTabActivateMobileSync", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.FENBETECUserTabCloseMobileSync:
                    OnProcessingKey("FENBETECUserTabCloseMobileSync", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.FENBETECUserTabCreateFENBETECUser:
                    OnProcessingKey("FENBETECUserTabCreateFENBETECUser", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.FENBETECUserTabDeleteOwner:
                    OnProcessingKey("FENBETECUserTabDeleteOwner", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.FENBETECUserTabDistributeNewUserPhotoViaEmail:
                    OnProcessingKey("FENBETECUserTabDistributeNewUserPhotoViaEmail", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.FENBETECUserTabImportFromProvider:
                    OnProcessingKey("FENBETECUserTabImportFromProvider", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.FENBETECUserTabOpenProtocolFile:
                    // keyValue must be an OptionsHelper.ProtocolFile. Its caption goes out as the
                    // sub-key and its file path as the value, and anything a handler writes back
                    // into strKeyValue is not used.
                    OptionsHelper.ProtocolFile protocolFile = (OptionsHelper.ProtocolFile)keyValue;
                    string strSubKey = protocolFile.TitleCaption;
                    string strKeyValue = protocolFile.FilePath;
                    OnProcessingKey("FENBETECUserTabOpenProtocolFile", strSubKey, ref strKeyValue);
                    break;
                case ProcessingDNWFKeys.FENBETECUserTabRefreshToolBarFENBETEC:
                    OnProcessingKey("FENBETECUserTabRefreshToolBarFENBETEC", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.FENBETECUserTabRefreshTypistTree:
                    OnProcessingKey("FENBETECUserTabRefreshTypistTree", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RoutineRefreshUser:
                    // The command string sent here is "FENBETECUserTabRefreshUser", not the enum
                    // member's name, so a host must listen for that string.
                    OnProcessingKey("FENBETECUserTabRefreshUser", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.FENBETECUserTabSetMessage:
                    strkey = keyValue.ToString();
                    OnProcessingKey("FENBETECUserTabSetMessage", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.UpdateTabCheckForUpdates:
                    OnProcessingKey("UpdateTabCheckForUpdates", "", ref strkey);
                    break;
                    

                case ProcessingDNWFKeys.SupportTabDeleteOwner:
                    OnProcessingKey("SupportTabDeleteOwner", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.DNRecMessage:
                    strkey = keyValue.ToString();
                    OnProcessingKey("DNRecMessage", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.GeneralTabRefreshImport:
                    OnProcessingKey("GeneralTabRefreshImport", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.StandardRefreshGrid:
                    OnProcessingKey("StandardRefreshGrid", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.RefreshControls:
                    // This is the only ToString branch that accepts null: a null keyValue sends
                    // the initial empty string.
                    if (keyValue != null)
                    {
                        strkey = keyValue.ToString();
                    }
                    OnProcessingKey("RefreshControls", "", ref strkey);
                    break;
                case ProcessingDNWFKeys.FolderCheckEnabled:
                    // The as-cast yields a value only for a boxed bool; null or any other type
                    // gives an empty Nullable, which selects the query form below.
                    Nullable<bool> folderCheckEnabled = keyValue as Nullable<bool>;
                    // Example: keyValue true sends sub-key "Enable", false sends "Disable", and
                    // null sends "IsEnabled". The command name is "FolderCheck" in every case, not
                    // the enum member's name.
                    OnProcessingKey("FolderCheck", (folderCheckEnabled.HasValue
                        ? (folderCheckEnabled.Value ? "Enable" : "Disable")
                        : "IsEnabled"), ref strkey);
                    // The handler's answer is read back from strkey: "1" returns true, "0" returns
                    // false, and anything else, including an untouched "", returns null.
                    returnValue = strkey == "0" ? (object)false : strkey == "1" ? (object)true : null;
                    break;
                case ProcessingDNWFKeys.AdministratorIsDragonTrailVersion:
                    OnProcessingKey("AdministratorIsDragonTrailVersion", "", ref strkey);
                    // Same read-back as FolderCheck: a handler must write "1" or "0". With no
                    // handler attached, strkey stays "" and the method returns null.
                    returnValue = strkey == "0" ? (object)false : strkey == "1" ? (object)true : null;
                    break;
                case ProcessingDNWFKeys.SetNewTree:
                    OnProcessingKey("SetNewTree", "", ref strkey);
                    break;
                // Keys without a case send nothing, and the method returns null.
                default:
                    break;
            }
            // For every other key, whatever a handler writes back into strkey is discarded.
            return returnValue;
        }
        //method set options
        public void SetSpecificOption(SetOption keyOption, Object optionValue)
        {
            // Forwards each recognised option to the hosted view under the same-named member of
            // OptionViewWPF.SetOption and passes optionValue unchanged, so the view handles the
            // value's type. Any SetOption member without a case here is ignored.
            switch (keyOption)
            {
                case SetOption.RefreshTabDictationFolders:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.RefreshTabDictationFolders, optionValue);
                    break;
                case SetOption.SetLocalFolderText:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.SetLocalFolderText, optionValue);
                    break;
                case SetOption.SetNetFolderText:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.SetNetFolderText, optionValue);
                    break;
                case SetOption.SetCaptureDeviceList:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.SetCaptureDeviceList, optionValue);
                    break;
                case SetOption.SetRenderDeviceList:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.SetRenderDeviceList, optionValue);
                    break;
                case SetOption.SetDGNDeactivateSingleMode:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.SetDGNDeactivateSingleMode, optionValue);
                    break;
                case SetOption.RefreshFENBETECUser:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.RefreshFENBETECUser, optionValue);
                    break;
                case SetOption.OpenTabSpeechRecognition:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.OpenTabSpeechRecognition, optionValue);
                    break;
                case SetOption.OpenTabOwnUser:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.OpenTabOwnUser, optionValue);
                    break;
                case SetOption.OpenTabSELVOLIO:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.OpenTabSELVOLIO, optionValue);
                    break;
                case SetOption.OpenTabDirectories:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.OpenTabDirectories, optionValue);
                    break;
                case SetOption.OpenTabValreRiaApp:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.OpenTabValreRiaApp, optionValue);
                    break;
                case SetOption.RefreshOptionValues:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.RefreshOptionValues, optionValue);
                    break;
                case SetOption.RemoveTabSpeechRecognition:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.RemoveTabSpeechRecognition, optionValue);
                    break;
                case SetOption.UpdateDeviceSelections:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.UpdateDeviceSelections, optionValue);
                    break;
                case SetOption.SetIsPlayer:
                    this.optionViewWPF2.SetSpecificOption(OptionViewWPF.SetOption.SetIsPlayer, optionValue);
                    break;
                // Accepted but has no effect; nothing is forwarded to the view for this option.
                case SetOption.IsDragonTrailVersion:
                    break;
            }
        }
    #endregion IOPtions Members

    //method raise event ProcessingKey
    protected void OnProcessingKey(String commandKey, String subKey, ref String keyValue)
        {
            // Copying the delegate to a local means that a handler removed on another thread
            // between the check and the call cannot cause a NullReferenceException.
            var processingKey = ProcessingKey;
            if (processingKey != null)
            {
                // Handlers run synchronously on the caller's thread. Because keyValue is ref, the
                // caller sees what the last handler wrote, and this is how the query keys get
                // their answers.
                processingKey(commandKey, subKey, ref keyValue);
            }
        }
    }
}
