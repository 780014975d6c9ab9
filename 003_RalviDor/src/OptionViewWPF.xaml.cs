/*
 * Hosts the option tabs and acts as the hub between them and the surrounding program. Each child
 * tab raises its own ProcessingKey, and a per-tab handler here receives it. All handlers but the
 * administrator one pass the request straight to Common_ProcessingKey. That method handles a full
 * refresh locally and sends every other request outward through this control's own ProcessingKey
 * event. In the other direction, the host pushes commands in through SetSpecificOption, one
 * SetOption member per action. Loading and tab selection also hide tabs or re-read settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace RalviDor
{
    public partial class OptionViewWPF : UserControl
    {
        /// <summary>
        /// Shared callback shape: a key plus an optional payload, returning an answer object that
        /// is null when no one is subscribed.
        /// </summary>
        public delegate object ProcessingKeyDel(ProcessingDNWFKeys processKeys, object keyValue);

        /// <summary>
        /// Each member picks one case in SetSpecificOption. Only SetCaptureDeviceList,
        /// SetRenderDeviceList, SetIsPlayer, SetLocalFolderText, SetNetFolderText and
        /// IsDragonTrailVersion read optionValue; the rest ignore it.
        /// </summary>
        public enum SetOption : int
        {
            SetCaptureDeviceList = 0,
            SetRenderDeviceList = 1,
            SetDGNDeactivateSingleMode = 2,
            RefreshFENBETECUser = 3,
            OpenTabSpeechRecognition = 4,
            OpenTabOwnUser = 5,
            OpenTabSELVOLIO = 6,
            RemoveTabSELVOLIO = 7,
            RemoveTabSpeechRecognition = 8,
            RefreshOptionValues = 9,
            UpdateDeviceSelections = 10,
            SetIsPlayer = 11,
            SetLocalFolderText = 12,
            SetNetFolderText = 13,
            OpenTabDirectories = 14,
            OpenTabValreRiaApp = 15,
            IsDragonTrailVersion = 16,
            RefreshTabDictationFolders = 17,
        }

        /// <summary>
        /// Requests that no tab handles locally reach the host through this event, and the host's
        /// return value travels back unchanged to the child tab that asked.
        /// </summary>
        public event ProcessingKeyDel ProcessingKey;

        public OptionViewWPF()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This handler and the other plain per-tab handlers forward unchanged, so all tabs share
        /// one routing path through Common_ProcessingKey.
        /// </summary>
        private object ucOptionTabPlayer_ProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            return Common_ProcessingKey(processKey, keyValue);
        }

        private object ucOptionTabDataFolder_ProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            return Common_ProcessingKey(processKey, keyValue);
        }

        private object ucOptionTabSELVOLIO_ProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            return Common_ProcessingKey(processKey, keyValue);
        }

        private object ucOptionTabRecorder_ProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            return Common_ProcessingKey(processKey, keyValue);
        }

        /// <summary>
        /// The administrator tab is the only one with local cases: showing or selecting the support
        /// tab is done here, returns null, and never reaches the host.
        /// </summary>
        private object ucOptionTabAdministrator_ProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            object result = null;
            switch (processKey)
            {
                case ProcessingDNWFKeys.AdministratorShowSupportTab:
                    TabSupportItem.Visibility = Visibility.Visible;
                    break;
                case ProcessingDNWFKeys.TabSelectedSupport:
                    TabOptions.SelectedItem = TabSupportItem;
                    break;
                default:
                    result = Common_ProcessingKey(processKey, keyValue);
                    break;
            }
            return result;
        }

        private object ucOptionTabSpeechRecognition_ProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            return Common_ProcessingKey(processKey, keyValue);
        }

        private object ucOptionTabFENBETECUser_ProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            return Common_ProcessingKey(processKey, keyValue);
        }

        private object TabSupportProcess_ProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            return Common_ProcessingKey(processKey, keyValue);
        }

        private object ucTabGeneral_ProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            return Common_ProcessingKey(processKey, keyValue);
        }

        private object ucOptionTabUpdate_ProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            return Common_ProcessingKey(processKey, keyValue);
        }

        /// <summary>
        /// RefreshAllOptions is consumed here and answered with null. RefreshOptionValues first
        /// reloads the admin, directories and app tabs, then RefreshFENBETECUser refreshes the user
        /// name, owner page and channels. Every other key is forwarded to the host.
        /// </summary>
        private object Common_ProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            object result = null;
            if (processKey == ProcessingDNWFKeys.RefreshAllOptions)
            {
                SetSpecificOption(SetOption.RefreshOptionValues, null);
                SetSpecificOption(SetOption.RefreshFENBETECUser, null);
            }
            else
            {
                result = OnProcessingKey(processKey, keyValue);
            }
            return result;
        }

        protected object OnProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            // Copying the event to a local means an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            ProcessingKeyDel handler = ProcessingKey;
            if (handler != null)
            {
                return handler(processKey, keyValue);
            }
            // With no subscriber the answer is null, which Convert.ToBoolean in OnTabSelected
            // turns into false.
            return null;
        }

        /// <summary>
        /// Exactly one of the player and recorder tabs stays visible, chosen by IsPlayer at load
        /// time. A later SetIsPlayer changes only the flag and does not swap the tabs.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (OptionsHelper.IsPlayer)
            {
                TabRecorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                TabPlayer.Visibility = Visibility.Collapsed;
            }
            // Without a SELVOLIO data path the tab is hidden. RemoveTabSELVOLIO can also hide it
            // later, and nothing here shows it again.
            if (OptionsHelper.GetSELVOLIODatPath() == "")
            {
                TabSELVOLIOItem.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Entry point for the host: each SetOption value runs one case, and values without a case
        /// do nothing.
        /// </summary>
        public void SetSpecificOption(SetOption keyOption, object optionValue)
        {
            switch (keyOption)
            {
                case SetOption.SetCaptureDeviceList:
                    // The as cast yields null when optionValue is not an IEnumerable<string>, and
                    // that null is passed on to the tab.
                    ucTabRecorder.SetCaptureDevice(optionValue as IEnumerable<string>);
                    break;
                case SetOption.SetRenderDeviceList:
                    // One render device list feeds both the player and the recorder tab, since
                    // both offer playback selection.
                    ucTabPlayer.SetRenderDevice(optionValue as IEnumerable<string>);
                    ucTabRecorder.SetRenderDevice(optionValue as IEnumerable<string>);
                    break;
                case SetOption.SetDGNDeactivateSingleMode:
                    TabSpeechRecognition.DeactivateSingleMode();
                    break;
                case SetOption.RefreshFENBETECUser:
                    ucTabGeneral.InitializeUserName();
                    TabFENBETECUser.FillOwnerPage();
                    ucTabValreRiaApp.RefreshCommunicationChannels();
                    break;
                case SetOption.OpenTabSpeechRecognition:
                    // The tab switch is queued on the dispatcher, so it runs after the current UI
                    // work rather than inside this call.
                    this.Dispatcher.BeginInvoke(new Action(() => { TabOptions.SelectedItem = TabSpeechRecognitionItem; }));
                    break;
                case SetOption.OpenTabOwnUser:
                    this.Dispatcher.BeginInvoke(new Action(() => { TabOptions.SelectedItem = TabUserItem; }));
                    break;
                case SetOption.OpenTabSELVOLIO:
                    this.Dispatcher.BeginInvoke(new Action(() => { TabOptions.SelectedItem = TabSELVOLIOItem; }));
                    break;
                case SetOption.RemoveTabSELVOLIO:
                    TabSELVOLIOItem.Visibility = Visibility.Collapsed;
                    break;
                case SetOption.RemoveTabSpeechRecognition:
                    TabSpeechRecognitionItem.Visibility = Visibility.Collapsed;
                    break;
                case SetOption.RefreshOptionValues:
                    ucTabAdmin.InitializeSettings();
                    ucTabAdmin.FillComboBoxes();
                    ucTabDirectories.InitializeSettings();
                    ucTabValreRiaApp.InitializeSettings();
                    break;
                case SetOption.UpdateDeviceSelections:
                    ucTabPlayer.SelectCurrentPlayDevice();
                    ucTabRecorder.SelectCurrentRecordDevice();
                    ucTabRecorder.SelectCurrentPlayDevice();
                    break;
                case SetOption.SetIsPlayer:
                    // A null or non-bool value leaves OptionsHelper.IsPlayer unchanged.
                    if (optionValue != null && optionValue is bool)
                    {
                        OptionsHelper.IsPlayer = (bool)optionValue;
                    }
                    break;
                case SetOption.SetLocalFolderText:
                    // Null leaves the folder text untouched; any other value is shown through its
                    // ToString.
                    if (optionValue != null)
                    {
                        ucTabDirectories.SetLocalFolderText(optionValue.ToString());
                    }
                    break;
                case SetOption.SetNetFolderText:
                    if (optionValue != null)
                    {
                        ucTabDirectories.SetNetFolderText(optionValue.ToString());
                    }
                    break;
                case SetOption.OpenTabDirectories:
                    this.Dispatcher.BeginInvoke(new Action(() => { TabOptions.SelectedItem = TabDirectories; }));
                    break;
                case SetOption.OpenTabValreRiaApp:
                    this.Dispatcher.BeginInvoke(new Action(() => { TabOptions.SelectedItem = TabValreRiaApp; }));
                    break;
                case SetOption.IsDragonTrailVersion:
                    // Convert.ToBoolean maps null to false and "True" to true, but a string such
                    // as "yes" throws a FormatException.
                    ucTabAdmin.IsDragonTrailVersion = Convert.ToBoolean(optionValue);
                    break;
                case SetOption.RefreshTabDictationFolders:
                    ucTabDirectories.InitializeSettings();
                    break;
            }
        }

        /// <summary>
        /// Runs when a tab is selected and reloads only the admin, directories and app tabs, each
        /// time they are selected; other tab names fall through.
        /// </summary>
        private void OnTabSelected(object sender, RoutedEventArgs e)
        {
            TabItem tabItem = (TabItem)sender;
            if (tabItem == null)
            {
                return;
            }
            switch (tabItem.Name)
            {
                case "TabAdmin":
                    // The host is asked with an empty payload on every selection. A missing
                    // subscriber gives null, so the flag becomes false.
                    ucTabAdmin.IsDragonTrailVersion = Convert.ToBoolean(OnProcessingKey(ProcessingDNWFKeys.AdministratorIsDragonTrailVersion, ""));
                    break;
                case "TabDirectories":
                    ucTabDirectories.InitializeSettings();
                    break;
                case "TabValreRiaApp":
                    ucTabValreRiaApp.InitializeSettings();
                    break;
            }
        }
    }
}
