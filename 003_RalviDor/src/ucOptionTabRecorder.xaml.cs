/*
 * A WPF options tab for recorder settings. It copies values from ValreRiaIni into check boxes and
 * combo boxes, writes the user's changes back to ValreRiaIni, and reports many of them to the host
 * through the ProcessingKey event. The constructor builds the record-device and footswitch lists
 * before InitializeComponent. The Initialized handler then fills the remaining combo boxes and
 * applies the stored check states. The SavingEnabled flag is the shared state that keeps handlers
 * from writing back while the code itself sets selections. Device combo boxes map entries to INI
 * values through IniDeviceID. Capture and render device names are matched back to list items by
 * substring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using RalviDor.Localization;
using ValreRia.Core.Device;
using System.IO;
using ValreRia.Core.Device.RDP;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace RalviDor
{
    /// <summary>
    /// Interaction logic for ucOptionTabRecorder.xaml
    /// </summary>
    #region INotifyPropertyChanged-Interface
    public partial class ucOptionTabRecorder : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        #region recorderDevice class

        /// <summary>
        /// One entry of the record-device list. IniDeviceID is the value stored in
        /// ValreRiaIni.RecordDevice and searched for when the current device is selected again.
        /// DeviceId is what the list filter tests.
        /// </summary>
        public class RecorderDevice
        {
            /// <summary>
            /// Display text. cmbRecordDevice_SelectionChanged also scans it for " com" to decide
            /// whether the COM-port rows are shown.
            /// </summary>
            public string TheText { get; set; }
            /// <summary>
            /// SelectCurrentRecordDevice_internal picks the first entry with a matching id, so ids
            /// must stay distinct within the list. The "no device" entry uses 1000.
            /// </summary>
            public int IniDeviceID { get; set; }
            public bool IsMobile { get; set; }
            /// <summary>
            /// Several entries share the unsupportedDevice placeholder value, so the filter keeps
            /// or drops them together.
            /// </summary>
            public EnumDevices DeviceId { get; set; }

            public RecorderDevice()
            {
            }

            public RecorderDevice(string theText, int iniDeviceID, bool isMobile, EnumDevices deviceId)
            {
                TheText = theText;
                IniDeviceID = iniDeviceID;
                IsMobile = isMobile;
                DeviceId = deviceId;
            }
        }

        #endregion recorderDevice class

        #region playerDevice class
        /// <summary>
        /// One entry of the footswitch list. IniDeviceID is stored in ValreRiaIni.PlayDevice and
        /// matched on reselect, so ids must stay distinct here as well.
        /// </summary>
        public class PlayerFootswitch
        {
            public string TheText { get; set; }
            public int IniDeviceID { get; set; }
            /// <summary>
            /// Only the filter reads this value. Some entries share an enum value, for example
            /// NSxDNWin32 appears twice and NSxDNCom is also the unsupportedDevice placeholder, so
            /// such entries pass or fail the filter together.
            /// </summary>
            public EnumDevices DeviceId { get; set; }

            public PlayerFootswitch()
            {
            }

            public PlayerFootswitch(string theText, int iniDeviceID, EnumDevices deviceId)
            {
                TheText = theText;
                IniDeviceID = iniDeviceID;
                DeviceId = deviceId;
            }
        }
        #endregion playerDevice class

        /// <summary>
        /// Host callback for setting changes and actions. OnProcessingKey raises it, and it is also
        /// passed into OptionsHelper calls.
        /// </summary>
        public event ProcessingKeyDel ProcessingKey;
        private string _debugName = "";
        /// <summary>
        /// Every DebugFile.SetDebugText call in this class passes this value as its tag. The getter
        /// returns a constant.
        /// </summary>
        private string debugName { get { return "ucOptionTabRecorder"; } set { _debugName = value; } }

        private bool _savingEnabled = true;
        /// <summary>
        /// Gate that every change handler checks before writing to ValreRiaIni. Code that sets
        /// selections or check states sets it to false inside try/finally, so the handlers fired by
        /// those assignments only update layout and do not save.
        /// </summary>
        private bool SavingEnabled
        {
            // Because of the IsLoaded term, events raised during construction and the Initialized
            // handler never save, even while _savingEnabled is true.
            get { return _savingEnabled && IsLoaded; }
            // This is a plain bool, not a counter. A nested helper's finally turns saving back on
            // before the outer block's finally runs, so nothing that must stay unsaved may follow
            // such a nested call.
            set { _savingEnabled = value; }
        }

        private int? _parentWindowHandle = null;
        /// <summary>
        /// Found lazily on first read by Helper.GetWindowHandle(this), then cached. Every message
        /// dialog and the folder picker use this handle as their owner.
        /// </summary>
        private int parentWindowHandle { get => (int)(_parentWindowHandle = _parentWindowHandle ?? Helper.GetWindowHandle(this)); set => _parentWindowHandle = value; }
        /// <summary>
        /// The device lists and DataContext are set before InitializeComponent. These properties
        /// raise no change notification, so anything bound to them while the markup loads already
        /// sees the filled collections.
        /// </summary>
        public ucOptionTabRecorder()
        {
            DebugFile.SetDebugText(debugName, 16, "TabRecorder Konstruktor", "Begin");
            FillRecordDeviceComboBox();             //liste aufbauen
            DebugFile.SetDebugText(debugName, 16, "TabRecorder Konstruktor", "Middle 1");
            FillPlayerDeviceComboBox();             //liste aufbauen
            DebugFile.SetDebugText(debugName, 16, "TabRecorder Konstruktor", "Middle 2");
            // Loading the markup raises Initialized at its end, which runs
            // UserControl_Initialized.
            InitializeComponent();
            DebugFile.SetDebugText(debugName, 16, "TabRecorder Konstruktor", "End");
        }

        /// <summary>
        /// Runs before Loaded, so SavingEnabled is false throughout. Combo boxes are filled first
        /// and check boxes second. The check-box handlers then adjust rows and enable states of
        /// controls that already hold their selections.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            FillComboBoxes();
            InitializeSettings();
        }

        /// <summary>
        /// Einstellungen an/aus holen und setzen
        /// </summary>
        internal void InitializeSettings()
        {
            // Copies the stored on/off settings into the check boxes and the backup path text.
            DebugFile.SetDebugText(debugName, 16, "TabRecorder Initialize", "Begin");

            try
            {
                // Setting IsChecked fires the Checked/Unchecked handlers. With saving off, they
                // only toggle rows, visibility and enable states.
                SavingEnabled = false;

                // The stereo check box is touched only for a stereo record device. Otherwise it
                // keeps its state, which cmbRecordDevice_SelectionChanged sets to false for
                // non-stereo devices. StereoConferenceMode is a string, parsed here to a bool.
                if (DNFrameworkDevice.RecordDeviceIsStereo())
                {
                    chkStereoConferenceMode.IsChecked = ValreRiaIni.ParseBoolValue(ValreRiaIni.StereoConferenceMode);
                }

                cbRecordBeep.IsChecked = ValreRiaIni.RecorderSignal;
                cbShowSystray.IsChecked = ValreRiaIni.ShowInTaskbar;
                cbSpoolSound.IsChecked = ValreRiaIni.SpoolSound;
                // Its handlers swap which of grdRecordDevice and grdFootswitch is visible.
                cbFootswitchforRecording.IsChecked = ValreRiaIni.DictationFootswitch;
                cbLocalToNetSynchronize.IsChecked = ValreRiaIni.AutoSyncNet;

                // Its handlers show or collapse the backup path row.
                cbSaveModifiedinBackup.IsChecked = ValreRiaIni.BackupNet;
                tblChooseBackupPath.Text = ValreRiaIni.BackupNetPath;

                cbVModus.IsChecked = ValreRiaIni.VModus;
                cbSmartPhoneDesign.IsChecked = ValreRiaIni.NewPosition;
            }
            finally
            {
                DebugFile.SetDebugText(debugName, 16, "TabRecorder Initialize", "End finally");
                // Re-enables saving even if a read above throws. The exception itself still
                // propagates.
                SavingEnabled = true;
            }
            DebugFile.SetDebugText(debugName, 16, "TabRecorder Initialize", "End");
        }

        /// <summary>
        /// Combobox füllen und positionieren
        /// </summary>
        internal void FillComboBoxes()
        {
            // Rebuilds the items of every combo box on the tab and selects the stored value in
            // each one. Out-of-range stored values are clamped, and for some settings the clamped
            // value is written back.
            try
            {
                SavingEnabled = false;

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 1");

                #region Recorder Device
                cmbRecordDeviceComPort.Items.Clear();               //com-ports auffüllen
                // Adds COM1 to COM4. A selected index of 0 to 3 is stored as the port number, so
                // index 0 means COM1.
                for (int i = 1; i < 5; ++i)
                {
                    cmbRecordDeviceComPort.Items.Add("COM" + (i));
                }

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 2");

                // Needs cmbRecordDevice to already hold RecorderDevice items, because its items
                // are cast to that type.
                SelectCurrentRecordDevice_internal();
                #endregion Record Device

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 3");

                #region player device
                cmbFootswitchComPort.Items.Clear();                 //com ports auffüllen
                for (int i = 1; i < 5; ++i)
                {
                    cmbFootswitchComPort.Items.Add("COM" + i);
                }

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 4");

                SelectCurrentPlayDevice_internal();
                #endregion player device

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 5");

                #region select rewind speed combo
                // Item 0 is "off", followed by 5x to 100x in steps of 5, which makes 21 items.
                // Item i stands for a multiplier of 5·i.
                cmbDynamicSpooling.Items.Clear();
                cmbDynamicSpooling.Items.Add(Localization.ucOptionTabPlayer.ComboBoxStateOff);
                for (int i = 5; i < 101; i += 5)
                {
                    cmbDynamicSpooling.Items.Add(i.ToString() + "x");
                }

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 6");

                double RewindMulti = ValreRiaIni.RewindMulti;
                double displayValue = 0;

                // Walks the items until one equals or exceeds RewindMulti. For example,
                // RewindMulti 12 passes 0, 5 and 10, reaches 15 at i = 3, and selects index 2
                // (10x). A value above 100 matches no item, and the list stays without a
                // selection.
                for (int i = 0; i < this.cmbDynamicSpooling.Items.Count; ++i)
                {
                    if (i == 0)
                    {
                        displayValue = 0;
                    }
                    else
                    {
                        // Parses the digits before the "x". For example, "35x" gives 35.
                        displayValue = Convert.ToInt16(cmbDynamicSpooling.Items[i].ToString().Substring(0, cmbDynamicSpooling.Items[i].ToString().IndexOf("x")));
                    }

                    if (displayValue == RewindMulti)
                    {
                        cmbDynamicSpooling.SelectedIndex = i;
                        break;
                    }
                    else if (displayValue > RewindMulti)
                    {
                        // A stored value that falls between two steps is rounded down to the lower
                        // step. A negative value stops at i = 0 and selects "off".
                        if (i == 0)
                        {
                            cmbDynamicSpooling.SelectedIndex = 0;
                        }
                        else
                        {
                            cmbDynamicSpooling.SelectedIndex = i - 1;
                        }
                        break;
                    }
                }
                #endregion selects rewind speed combo

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 7");

                #region recordformat combo
                // RecFormat can hold 4, for which there is no item (the items use indices 0 to 3).
                // It is shown as index 1, the same index the stereo conference handler selects.
                int t1 = ValreRiaIni.RecFormat;
                cmbRecordFormat.Items.Clear();
                cmbRecordFormat.Items.Add(Localization.ucOptionTabRecorder.RecordFormatStandard);
                cmbRecordFormat.Items.Add(Localization.ucOptionTabRecorder.RecordFormatHigh);
                cmbRecordFormat.Items.Add(Localization.ucOptionTabRecorder.RecordFormatOptimal);
                cmbRecordFormat.Items.Add(Localization.ucOptionTabRecorder.RecordFormatCD);
                if (t1 == 4)
                {
                    t1 = 1;
                }
                cmbRecordFormat.SelectedIndex = t1;
                #endregion recordformat combo

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 8");

                #region tip quickback value
                // Item 0 is "off", then 1s to 15s, so the index equals the number of seconds.
                cmbTipQuickBack.Items.Clear();
                cmbTipQuickBack.Items.Add(Localization.ucOptionTabRecorder.ComboBoxStateOff);
                for (int i = 1; i < 16; i++)
                {
                    cmbTipQuickBack.Items.Add(i.ToString() + "s");
                }

                //Einstellung local Quickback Zeit
                if (!ValreRiaIni.QZ)
                {
                    // With QZ off, the selection is forced to "off" and QZValue is reset to 0 in
                    // the INI, even though saving is disabled here.
                    cmbTipQuickBack.SelectedIndex = 0;
                    ValreRiaIni.QZValue = 0;
                }
                else
                {
                    // -1 is normalized to 0 and written back. Other values are used directly as
                    // the index.
                    if (ValreRiaIni.QZValue == -1)
                    {
                        ValreRiaIni.QZValue = 0;
                    }
                    cmbTipQuickBack.SelectedIndex = ValreRiaIni.QZValue;
                }
                #endregion tip quickback value

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 9");

                #region autoplaytime value
                cmbAutoPlayTime.Items.Clear();
                cmbAutoPlayTime.Items.Add(Localization.ucOptionTabRecorder.ComboBoxStateOff);
                // Item 0 is "off", then 3s to 30s. Item n stands for n + 2 seconds.
                for (int i = 3; i < 31; i++)
                {
                    cmbAutoPlayTime.Items.Add(i.ToString() + "s");
                }

                // Anything below 3 seconds shows "off". For example, PreviewTime 3 selects index 1
                // and PreviewTime 30 selects index 28.
                if (ValreRiaIni.PreviewTime < 3)
                {
                    cmbAutoPlayTime.SelectedIndex = 0;
                }
                else
                {
                    cmbAutoPlayTime.SelectedIndex = ValreRiaIni.PreviewTime - 2;
                }
                #endregion autoplaytime value

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 10");

                #region quickback value
                cmbQuickBack.Items.Clear();
                // "0s", then 5s to 15s, which makes 12 items. The gap between 0 and 5 is handled
                // by the clamp below.
                cmbQuickBack.Items.Add("0s");
                for (int i = 5; i < 16; i++)
                {
                    cmbQuickBack.Items.Add(i.ToString() + "s");
                }
                int QZValue = ValreRiaIni.PlayQZValue;
                // Clamps the stored value and writes it back. Negative values become 0, values 1
                // to 4 become 5, and values above 15 become 15. For example, a stored 3 is saved
                // and shown as 5s.
                if (QZValue < 0)
                {
                    ValreRiaIni.PlayQZValue = QZValue = 0;
                }
                else if (QZValue > 0 && QZValue < 5)
                {
                    ValreRiaIni.PlayQZValue = QZValue = 5;
                }
                else if (QZValue > 15)
                {
                    ValreRiaIni.PlayQZValue = QZValue = 15;
                }

                if (QZValue == 0)
                {
                    cmbQuickBack.SelectedIndex = 0;
                }
                else
                {
                    // Maps 5 to 15 onto indices 1 to 11. For example, 7 seconds gives index 3.
                    cmbQuickBack.SelectedIndex = QZValue - 4;
                }
                #endregion quickback value

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 11");

                #region select voice activation value
                cmbVoiceActivation.Items.Clear();
                cmbVoiceActivation.Items.Add(Localization.ucOptionTabRecorder.ComboBoxStateOff);
                cmbVoiceActivation.Items.Add(Localization.ucOptionTabRecorder.VoiceActivationLow);
                cmbVoiceActivation.Items.Add(Localization.ucOptionTabRecorder.VoiceActivationMiddle);
                cmbVoiceActivation.Items.Add(Localization.ucOptionTabRecorder.VoiceActivationHigh);
                int threshold = ValreRiaIni.Threshold;
                // Four items, indices 0 to 3. Anything outside that range falls back to "off"
                // without being written back.
                if (threshold < 0 || threshold > 3)
                {
                    threshold = 0;
                }
                cmbVoiceActivation.SelectedIndex = threshold;
                #endregion selcet voice activation value

                DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 12");

                #region select backup max value
                cmbMaxBackups.Items.Clear();
                // Ten items, from 10 to 100 in steps of 10.
                for (int i = 10; i < 101; i += 10)
                {
                    cmbMaxBackups.Items.Add(i.ToString());
                }
                int maxBackup = ValreRiaIni.BackupNetMax;
                // Out-of-range values display 50 but are not saved. Integer division rounds down:
                // 50 gives index 4, and 35 gives index 2 (shown as 30).
                if (maxBackup < 0 || maxBackup > 100)
                {
                    maxBackup = 50;
                }
                cmbMaxBackups.SelectedIndex = (maxBackup / 10) - 1;
                #endregion select backup max value
            }
            finally
            {
                // Restores saving even when filling fails partway.
                SavingEnabled = true;
            }

            DebugFile.SetDebugText(debugName, 16, "FillComboBoxes", "Step 13");
        }

        /// <summary>
        /// Reselects the stored footswitch device and port without writing back. It is for callers
        /// outside this class.
        /// </summary>
        internal void SelectCurrentPlayDevice()
        {
            try
            {
                SavingEnabled = false;
                SelectCurrentPlayDevice_internal();
            }
            finally
            {
                SavingEnabled = true;
            }
        }

        /// <summary>
        /// aktuell zugeordnetes fußschaltergerät selektieren
        /// </summary>
        private void SelectCurrentPlayDevice_internal()
        {
            // The stored port number is used directly as the index, so 0 selects COM1.
            cmbFootswitchComPort.SelectedIndex = ValreRiaIni.PlayDeviceComPort;

            int t_FootSwitchType = ValreRiaIni.PlayDevice;

            // Linear search for the entry whose IniDeviceID equals the stored PlayDevice.
            for (int i = 0; i < this.cmbFootswitchDevice.Items.Count; i++)
            {
                if (((PlayerFootswitch)this.cmbFootswitchDevice.Items[i]).IniDeviceID == t_FootSwitchType)
                {
                    cmbFootswitchDevice.SelectedIndex = i;
                    return;
                }
            }

            // If no entry matches, the first item is selected. This is the "no device" entry,
            // because DNAnyDevice always passes the filter.
            cmbFootswitchDevice.SelectedIndex = 0;
        }

        /// <summary>
        /// Reselects the stored record device and port without writing back. It is for callers
        /// outside this class.
        /// </summary>
        internal void SelectCurrentRecordDevice()
        {
            try
            {
                SavingEnabled = false;
                SelectCurrentRecordDevice_internal();
            }
            finally
            {
                SavingEnabled = true;
            }
        }

        /// <summary>
        /// aktuell zugeordnetes recorder gerät selektieren
        /// </summary>
        private void SelectCurrentRecordDevice_internal()
        {
            // Same scheme as the footswitch: port index taken directly, then a search by
            // IniDeviceID, falling back to item 0.
            cmbRecordDeviceComPort.SelectedIndex = ValreRiaIni.RecordDeviceComPort;

            int t_RecorderType = ValreRiaIni.RecordDevice;

            for (int i = 0; i < cmbRecordDevice.Items.Count; i++)
            {
                if (((RecorderDevice)cmbRecordDevice.Items[i]).IniDeviceID == t_RecorderType)
                {
                    cmbRecordDevice.SelectedIndex = i;
                    return;
                }
            }

            cmbRecordDevice.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds the capture device list. With a null argument it lists the system recording
        /// devices for the Console role; otherwise it uses the supplied names. Afterwards it
        /// reselects the stored device.
        /// </summary>
        internal void SetCaptureDevice(IEnumerable<string> nonWasapiList = null)
        {
            try
            {
                SavingEnabled = false;

                // Clearing raises SelectionChanged. Saving is off here, so the cleared selection
                // is not written to the INI.
                cmbCaptureDevice.Items.Clear();

                if (nonWasapiList == null)
                {
                    // The default device is listed under the localized standard-device label
                    // instead of its own name.
                    var wasapiDeviceNames = SoundCore.GetRecordingDevices(AudioDevice.Roles.Console)
                        .Select(device => device.IsDefaultDevice ? Localization.ucOptionTabRecorder.CheckStandardCaptureRenderDevice : device.Name);
                    foreach (string item in wasapiDeviceNames)
                    {
                        cmbCaptureDevice.Items.Add(item);
                    }
                }
                else
                {
                    // Empty or null names are skipped. A name containing "Primärer " is replaced
                    // with the standard-device label.
                    foreach (string item in nonWasapiList ?? Enumerable.Empty<string>())
                    {
                        if (!String.IsNullOrEmpty(item))
                        {
                            cmbCaptureDevice.Items.Add(item.Contains("Primärer ") ? Localization.ucOptionTabRecorder.CheckStandardCaptureRenderDevice : item);
                        }
                    }
                }

                SelectCurrentCaptureDevice();
            }
            finally
            {
                SavingEnabled = true;
            }
        }

        /// <summary>
        /// Selects the first item whose text contains the stored Capture name, compared
        /// case-insensitively in the current culture. If nothing matches, it falls back to item 0.
        /// With an empty list it does nothing.
        /// </summary>
        internal void SelectCurrentCaptureDevice()
        {
            if (cmbCaptureDevice.Items.Count > 0)
            {
                try
                {
                    SavingEnabled = false;
                    string current = ValreRiaIni.Capture;
                    for (int i = 0; i < this.cmbCaptureDevice.Items.Count; ++i)
                    {
                        // Substring matching lets the stored name, cut to 31 characters when
                        // saved, still find the full-length item it came from.
                        if (this.cmbCaptureDevice.Items[i].ToString().IndexOf(current, StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            cmbCaptureDevice.SelectedIndex = i;
                            return;
                        }
                    }
                    cmbCaptureDevice.SelectedIndex = 0;
                }
                finally
                {
                    SavingEnabled = true;
                }
            }
        }

        /// <summary>
        /// Mirror of SetCaptureDevice for playback devices. It uses the player tab's
        /// standard-device label.
        /// </summary>
        internal void SetRenderDevice(IEnumerable<string> nonWasapiList = null)
        {
            try
            {
                SavingEnabled = false;
                cmbRenderDevice.Items.Clear();

                if (nonWasapiList == null)
                {
                    var wasapiDeviceNames = SoundCore.GetPlaybackDevices(AudioDevice.Roles.Console).Select(device =>
                        device.IsDefaultDevice ? Localization.ucOptionTabPlayer.CheckStandardCaptureRenderDevice : device.Name);
                    foreach (string item in wasapiDeviceNames)
                    {
                        cmbRenderDevice.Items.Add(item);
                    }
                }
                else
                {
                    foreach (string item in nonWasapiList ?? Enumerable.Empty<string>())
                    {
                        if (!String.IsNullOrEmpty(item))
                        {
                            cmbRenderDevice.Items.Add(item.Contains("Primärer ") ? Localization.ucOptionTabPlayer.CheckStandardCaptureRenderDevice : item);
                        }
                    }
                }

                SelectCurrentRenderDevice();
            }
            finally
            {
                SavingEnabled = true;
            }
        }

        /// <summary>
        /// Same matching rules as SelectCurrentCaptureDevice, applied to the stored Render name.
        /// </summary>
        internal void SelectCurrentRenderDevice()
        {
            if (cmbRenderDevice.Items.Count > 0)
            {
                try
                {
                    SavingEnabled = false;
                    string current = ValreRiaIni.Render;
                    for (int i = 0; i < this.cmbRenderDevice.Items.Count; ++i)
                    {
                        if (this.cmbRenderDevice.Items[i].ToString().IndexOf(current, StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            cmbRenderDevice.SelectedIndex = i;
                            return;
                        }
                    }
                    cmbRenderDevice.SelectedIndex = 0;
                }
                finally
                {
                    SavingEnabled = true;
                }
            }
        }

        #region RecorderDevice Combobox
        //recorder device list
        public ObservableCollection<RecorderDevice> TheRecorderDeviceList { get; set; }

        /// <summary>
        /// recorder device list
        /// </summary>
        internal void FillRecordDeviceComboBox()
        {
            // Builds TheRecorderDeviceList from a fixed table, keeping only the entries the filter
            // accepts. Array order is display order, and the Where keeps that order.
            DebugFile.SetDebugText(debugName, 16, "TabRecorder FillRecordDeviceComboBox", "Begin");

            DebugFile.SetDebugText(debugName, 16, "TabRecorder FillRecordDeviceComboBox", "Step 1");

            // Maximum support level accepted. Beta mode 0 allows level 1; beta mode 1 allows
            // levels 1 and 2.
            var betaModeSupport = ValreRiaIni.DNFrameworkDevicesBetaMode + 1;

            DebugFile.SetDebugText(debugName, 16, "TabRecorder FillRecordDeviceComboBox", "Step 2");

            // The filter is active only when framework devices, remote devices and a remote
            // session all hold. In every other case each entry is kept.
            Func<EnumDevices, bool> dnFrameworkFilter = ValreRiaIni.DNFrameworkDevices && ValreRiaIni.RDPRemoteDevices && RDS.IsSessionRemote()
                ? ((Func<EnumDevices, bool>)(deviceId =>
                {
                    DebugFile.SetDebugText(debugName, 16, "TabRecorder FillRecordDeviceComboBox", "Step 2.1");
                    // The "no device" entry always survives, which the item-0 fallbacks in the
                    // selection methods rely on.
                    if (deviceId == EnumDevices.DNAnyDevice) return true;
                    var supportLevel = DNFrameworkDevice.SupportLevel(deviceId);
                    DebugFile.SetDebugText(debugName, 16, "TabRecorder FillRecordDeviceComboBox", "Step 2.2");
                    // Keeps levels from 1 up to betaModeSupport. For example, with betaModeSupport
                    // 2, levels 1 and 2 pass, while 0 and 3 are dropped.
                    return supportLevel > 0 && !(betaModeSupport < supportLevel);
                }))
                : (d => true);

            DebugFile.SetDebugText(debugName, 16, "TabRecorder FillRecordDeviceComboBox", "Step 3");

            // Shared DeviceId for entries that have no device enum of their own.
            var unsupportedDevice = EnumDevices.NSxDNCom;

            DebugFile.SetDebugText(debugName, 16, "TabRecorder FillRecordDeviceComboBox", "Step 4");

            TheRecorderDeviceList = new ObservableCollection<RecorderDevice>(
                new RecorderDevice[]
                {
                    new RecorderDevice(Localization.ucOptionTabRecorder.RDDeviceNoDevice, 1000, false, EnumDevices.DNAnyDevice),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceGrundig756FXAdapter, 4, false, unsupportedDevice),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceGrundigDigta415, 22, true, EnumDevices.SpeechEx),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceGrundigDigta7, 45, false, EnumDevices.GrundigDigta7US),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceGrundigDigta7Push, 46, false, EnumDevices.GrundigDigta7USPush),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceGrundigDigta7US, 52, false, EnumDevices.GrundigDigta7US_VOL),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceGrundigDigtaCordEx, 30, false, EnumDevices.GrundigCordEx),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceGrundigDigtaProMic840, 7, false, EnumDevices.GrundigDigtaProMic840),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceGrundigDigtaProMic840USBC, 26, false, unsupportedDevice),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceGrundigDigtaSonicMicII, 35, false, EnumDevices.GrundigDigtaSonicMicII),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceGrundigDigtaSonicMic2i, 37, false, EnumDevices.GrundigDigtaSonicMic2i),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceGrundigDigtaSonicMicIII, 58, false, EnumDevices.SpeechMike2011USB_PL),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceNuancePowerMic3, 71, false, EnumDevices.SpeechMike2018USB_PM),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDR1000, 20, false, EnumDevices.OlympusDDS1000_2000),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDR1200, 47, false, EnumDevices.Olympus1200),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDR2000, 21, false, EnumDevices.OlympusDDS2000),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDR2100, 48, false, EnumDevices.Olympus2100),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDR2200, 49, false, EnumDevices.OlympusDR2200),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDR2300, 50, false, EnumDevices.OlympusDR2300),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDS2400, 38, true, EnumDevices.OlympusDS2400),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDS330, 5, true, unsupportedDevice),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDS3300, 25, true, EnumDevices.OlympusDS3300),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDS3400, 39, true, EnumDevices.OlympusDS3400),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDS3500, 57, true, EnumDevices.OlympusDS3500),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDS4000, 24, true, EnumDevices.OlympusDS4000),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDS5000, 29, true, EnumDevices.OlympusDS5000),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDS5500, 63, true, EnumDevices.OlympusDS5500),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDS7000, 64, true, EnumDevices.OlympusDS7000),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusDS9500, 74, true, EnumDevices.OlympusDS9500),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusRM4010P, 68, false, EnumDevices.OlympusRM4010P),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusRM4015P, 73, false, EnumDevices.OlympusRM4015P),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceOlympusRM4110S, 69, false, EnumDevices.OlympusRM4110S),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM6000, 60, true, EnumDevices.ZentevikDPM6000),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM7000, 61, true, EnumDevices.ZentevikDPM7000),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM7200, 62, true, EnumDevices.ZentevikDPM7200),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM8000, 55, true, EnumDevices.ZentevikDPM8000),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM8200_8300, 56, true, EnumDevices.ZentevikDPM8200),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM9400i, 28, true, EnumDevices.ZentevikDPM9400),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM9450, 6, true, EnumDevices.ZentevikDPM9450),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM9450_52, 8, true, EnumDevices.ZentevikDPM9450_52),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM9500, 31, true, EnumDevices.ZentevikDPM9500),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM9520, 32, true, EnumDevices.ZentevikDPM9520),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM9600, 23, true, EnumDevices.ZentevikDPM9600),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikDPM9620, 27, true, EnumDevices.ZentevikDPM9620),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechMike3000Air, 33, false, EnumDevices.ZentevikSM3000Air),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechMike3010Air, 36, false, EnumDevices.SpeechMike3010),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechMike3020Air, 34, false, EnumDevices.ZentevikSM3020Air),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechMike3200, 40, false, EnumDevices.SpeechMike3200),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechMike3210, 42, false, EnumDevices.SpeechMike3210),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechMike3220, 43, false, EnumDevices.SpeechMike3220Dict),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechMike3300Barcode, 41, false, EnumDevices.SpeechMike3300RFID),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechMike3310Barcode, 44, false, EnumDevices.SpeechMike3310RFID),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike3500, 51, false, EnumDevices.SpeechMike3500),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike3510, 54, false, EnumDevices.SpeechMike3510),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike3520, 59, false, EnumDevices.SpeechMike3520),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike3610, 53, false, EnumDevices.SpeechMike3610),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike3700, 65, false, EnumDevices.SpeechMike3700),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike3710, 77, false, EnumDevices.SpeechMike2019USB_PS),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike3800, 67, false, EnumDevices.SpeechMike3800),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike3810, 66, false, EnumDevices.SpeechMike3810),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechMikePremiumAir4000, 70, false, EnumDevices.SpeechMikePremiumAir4000),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechMikePremiumAir4010, 72, false, EnumDevices.SpeechMikePremiumAir4010),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike5260_6264ClassicCitrix, 13, false, unsupportedDevice),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike5260Classic, 11, false, EnumDevices.SpeechMike),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike5262_5272Classic, 12, false, EnumDevices.SpeechMike2011USB),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike5270ClassicPlus, 16, false, unsupportedDevice),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike5274Pro, 15, false, EnumDevices.SpeechMike2011USB_PRO),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike5276ProPlus, 10, false, EnumDevices.SpeechMike3011USB_PROPLUS),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike5282ClassicPlus, 14, false, EnumDevices.SpeechMikeClassic),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike6174COM, 0, false, unsupportedDevice),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike6264Classic, 3, false, EnumDevices.SpeechMikePPC),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike6274, 1, false, EnumDevices.SpeechMikeWWB2),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechmike6274_Citrix, 18, false, unsupportedDevice),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDeviceZentevikSpeechOne, 76, false, EnumDevices.SpeechOne),
                    new RecorderDevice(Localization.ucOptionTabRecorder.RecDevicePlantronicsCS60USB, 17, false, EnumDevices.Plantronics),
                }.Where(fs => dnFrameworkFilter(fs.DeviceId)));

            DebugFile.SetDebugText(debugName, 16, "TabRecorder FillRecordDeviceComboBox", "Step 5");

            // Makes the control its own binding source. It is also set again in the footswitch
            // fill and in info_MouseUp.
            this.DataContext = this;

            DebugFile.SetDebugText(debugName, 16, "TabRecorder FillRecordDeviceComboBox", "End");
        }
        #endregion RecorderDevice Combobox

        #region FootswitchDevice Combobox
        //footswitch device list
        public ObservableCollection<PlayerFootswitch> ThePlayerDeviceList { get; set; }

        /// <summary>
        /// footswitch device list
        /// </summary>
        internal void FillPlayerDeviceComboBox()
        {
            // Builds ThePlayerDeviceList from a fixed table with the same remote-session filter as
            // the record-device list.
            DebugFile.SetDebugText(debugName, 16, "TabRecorder FillPlayerDeviceComboBox", "Begin");

            var betaModeSupport = ValreRiaIni.DNFrameworkDevicesBetaMode + 1;
            // Same rule as the record-device filter: DNAnyDevice always passes; otherwise the
            // support level must be from 1 to betaModeSupport.
            Func<EnumDevices, bool> dnFrameworkFilter = ValreRiaIni.DNFrameworkDevices && ValreRiaIni.RDPRemoteDevices && RDS.IsSessionRemote()
                ? ((Func<EnumDevices, bool>)(deviceId =>
                {
                    if (deviceId == EnumDevices.DNAnyDevice) return true;
                    var supportLevel = DNFrameworkDevice.SupportLevel(deviceId);
                    return supportLevel > 0 && !(betaModeSupport < supportLevel);
                }))
                : (d => true);
            var unsupportedDevice = EnumDevices.NSxDNCom;

            ThePlayerDeviceList = new ObservableCollection<PlayerFootswitch>(
                new PlayerFootswitch[]
                {
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceNoDevice, 1000, EnumDevices.DNAnyDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceDNCom, 11, EnumDevices.NSxDNCom),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceDNComWaterproof, 21, unsupportedDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceDNUSB, 8, EnumDevices.NSxDNWin32),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceDNUSBCitrix, 10, unsupportedDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceDNUSBWaterproof, 20, EnumDevices.NS2DNWin32Waterproof),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceGrundFS536Adapter, 6, unsupportedDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceGrundFS536Soundbox820US, 7, EnumDevices.Grundig820SBUS),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceGrundFS536Soundbox830US, 22, EnumDevices.Grundig700SB),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceGrundFS538USB, 23, EnumDevices.NSxDNWin32),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceGrundFS540USB, 24, EnumDevices.GrundigFS54xUSB),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceInfinityUSB, 25, EnumDevices.NS2InfinityWin2000),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceOlympusRS23_25Com, 14, unsupportedDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceOlympusRS23_25USB, 15, unsupportedDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceOlympusRS24_26Com, 4, unsupportedDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceOlympusRS24_26USB, 5, EnumDevices.NSxDNWin32Waterproof),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceOlympusRS28Com, 16, unsupportedDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceOlympusRS28USB, 13, EnumDevices.OlympusRS28USB),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceOlympusRS31USB, 26, EnumDevices.OlympusAS9003),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevik210Adapter6220USB, 1, EnumDevices.ZentevikCmp210Ez_w2003USB),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevik210Adapter6220USBCitrix, 9, unsupportedDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevik210Gameport, 3, unsupportedDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevik210HamaUSB, 2, unsupportedDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevik210SeriellAdapterCom, 0, unsupportedDevice),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevik2210Adapter6220USB, 18, EnumDevices.ZentevikCmp2210_w2003USB),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevik2310USB, 19, EnumDevices.NSxDNComWaterproof),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevik2330USB, 17, EnumDevices.Zentevik2330USB),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevik6212USB, 12, EnumDevices.Zentevik6212USB),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevikACC2310USB, 27, EnumDevices.SpeechTec_SFB2310),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevikACC2320USB, 28, EnumDevices.SpeechTec_SFB2320),
                    new PlayerFootswitch(Localization.ucOptionTabPlayer.FSDeviceZentevikACC2330USB, 29, EnumDevices.SpeechTec_SFB2330)
                }.Where(fs => dnFrameworkFilter(fs.DeviceId)));

            // Also set by FillRecordDeviceComboBox. The constructor calls both, so the later
            // assignment changes nothing.
            this.DataContext = this;

            DebugFile.SetDebugText(debugName, 16, "TabRecorder FillPlayerDeviceComboBox", "End");
        }
        #endregion FootswitchDevice Combobox

        #region Combobox-Aktionen
        /// <summary>
        /// Stores the multiplier as 5 × index, with index 0 meaning off. For example, index 3
        /// stores 15.
        /// </summary>
        private void cmbDynamicSpooling_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled)
            {
                if (cmbDynamicSpooling.SelectedIndex == 0)
                {
                    ValreRiaIni.RewindMulti = 0;
                }
                else
                {
                    ValreRiaIni.RewindMulti = cmbDynamicSpooling.SelectedIndex * 5;
                }
            }
            // The host is told about the change even when saving is off, including while the list
            // is being filled.
            OnProcessingKey(ProcessingDNWFKeys.RecorderTabDynamicSpooling, "");
        }

        /// <summary>
        /// Index n &gt; 0 turns QZ on and stores n seconds. Index 0 stores 0 but leaves QZ
        /// unchanged.
        /// </summary>
        private void cmbTipQuickBack_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled)
            {
                // The restart notice is shown before the value is written.
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartProgram, Localization.ucOptionsBridge.MsgHeaderRestartProgram, checkbox: false, MessageWindow.MainButtons.OK, TextAlignment: System.Windows.TextAlignment.Justify));
                if (cmbTipQuickBack.SelectedIndex > 0)
                {
                    ValreRiaIni.QZ = true;
                    ValreRiaIni.QZValue = cmbTipQuickBack.SelectedIndex;
                }
                else
                {
                    ValreRiaIni.QZValue = 0;
                }
            }
        }

        /// <summary>
        /// Stores index + 2 seconds, with index 0 storing 0. For example, index 1 stores 3.
        /// </summary>
        private void cmbAutoPlayTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled)
            {
                if (cmbAutoPlayTime.SelectedIndex == 0)
                {
                    ValreRiaIni.PreviewTime = 0;
                }
                else
                {
                    ValreRiaIni.PreviewTime = cmbAutoPlayTime.SelectedIndex + 2;
                }
            }
        }

        private void btnTestDevice_Click(object sender, RoutedEventArgs e)
        {
            OnProcessingKey(ProcessingDNWFKeys.RecorderTabStartDeviceTest, "");
        }

        /// <summary>
        /// Shows or hides the COM-port rows for the chosen device, stores its IniDeviceID, and
        /// adjusts the stereo conference row.
        /// </summary>
        private void cmbRecordDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int comPortRow = Grid.GetRow(tblRecordDeviceComPort);
            int fsRow = Grid.GetRow(tblFootswitchComPort);

            string text = ((RecorderDevice)cmbRecordDevice.Items[cmbRecordDevice.SelectedIndex]).TheText;
            // A text counts as a COM device if, in lower case, it ends in " com" or " (com)" or
            // contains " com" anywhere. For example, "Foo COM" qualifies, while "Foo (COM)"
            // qualifies only through the second test.
            if (text.ToLower().Substring(text.Length - 4) == " com" || text.ToLower().Substring(text.Length - 6) == " (com)" || text.ToLower().IndexOf(" com") != -1)
            {
                // The COM rows in both grids are sized together, so the footswitch grid follows
                // the record device choice here and the other way round.
                grdFootswitch.RowDefinitions[fsRow].Height = new GridLength(50, GridUnitType.Pixel);
                grdRecordDevice.RowDefinitions[comPortRow].Height = new GridLength(50, GridUnitType.Pixel);
            }
            else
            {
                grdFootswitch.RowDefinitions[fsRow].Height = new GridLength(0, GridUnitType.Pixel);
                grdRecordDevice.RowDefinitions[comPortRow].Height = new GridLength(0, GridUnitType.Pixel);
            }

            IsMobileDevice();

            if (SavingEnabled)
            {
                // The selected entry's IniDeviceID is written before RecordDeviceIsStereo is
                // consulted below.
                ValreRiaIni.RecordDevice = ((RecorderDevice)cmbRecordDevice.Items[cmbRecordDevice.SelectedIndex]).IniDeviceID;

                // The host receives the display text, not the id.
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabChoosenRecordDevice, text);
            }

            if (DNFrameworkDevice.RecordDeviceIsStereo())
            {
                OptionsRecorder.RowDefinitions[Grid.GetRow(tblStereoConferenceMode)].Height = new GridLength(50);
            }
            else
            {
                OptionsRecorder.RowDefinitions[Grid.GetRow(tblStereoConferenceMode)].Height = new GridLength(0);
                // If the box was checked, this raises chkStereoConferenceMode_Unchecked, which
                // restores the record format combo.
                chkStereoConferenceMode.IsChecked = false;
            }
        }

        private void cmbRecordDeviceComPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled)
            {
                // Stores the index 0 to 3, which stands for COM1 to COM4.
                ValreRiaIni.RecordDeviceComPort = cmbRecordDeviceComPort.SelectedIndex;
            }
        }

        private void cmbRecordFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.RecFormat = cmbRecordFormat.SelectedIndex;
                // The host receives the stored format as a string.
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabRecordFormat, ValreRiaIni.RecFormat.ToString());
            }
        }

        private void cmbRecordFormat_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // FindResource throws if "HeaderBackgroundColor" cannot be found in the resource
            // lookup path.
            cmbRecordFormat.Foreground = cmbRecordFormat.IsEnabled ? System.Windows.Media.Brushes.Black : (System.Windows.Media.SolidColorBrush)FindResource("HeaderBackgroundColor");
        }

        /// <summary>
        /// Locks the record format combo. Only when saving is enabled does it inform the user,
        /// activate the mode, and report format 4.
        /// </summary>
        private void chkStereoConferenceMode_Checked(object sender, RoutedEventArgs e)
        {
            cmbRecordFormat.IsEnabled = false;
            if (SavingEnabled)
            {
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, OptionViewInfoMessages.OptionInfo_StereoConferenceMode, Localization.ucOptionTabRecorder.RowStereoConferenceMode, checkbox: false, MessageWindow.MainButtons.OK, TextAlignment: System.Windows.TextAlignment.Justify));
                // Activation is skipped when StereoConferenceMode starts with "previous ",
                // compared without regard to case.
                if (!ValreRiaIni.StereoConferenceMode.StartsWith("previous ", System.StringComparison.OrdinalIgnoreCase))
                {
                    OptionsHelper.ActivateStereoConferenceMode();
                }
                // Shows index 1 with saving off, so the combo's handler does not overwrite
                // RecFormat.
                try
                {
                    SavingEnabled = false;
                    cmbRecordFormat.SelectedIndex = 1;
                }
                finally
                {
                    SavingEnabled = true;
                }
                // Reports format 4 as an int, which has no combo item of its own.
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabRecordFormat, 4);
            }
        }

        /// <summary>
        /// Reverts the mode only when saving is enabled. It then always restores the combo from
        /// RecFormat, reports it, and unlocks the combo.
        /// </summary>
        private void chkStereoConferenceMode_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                OptionsHelper.RevertStereoConferenceMode();
            }
            var tempRecFormat = ValreRiaIni.RecFormat;
            try
            {
                SavingEnabled = false;
                // A stored 4 is shown as index 1, the same mapping FillComboBoxes uses.
                cmbRecordFormat.SelectedIndex = (tempRecFormat == 4 ? 1 : tempRecFormat);
            }
            finally
            {
                SavingEnabled = true;
            }
            OnProcessingKey(ProcessingDNWFKeys.RecorderTabRecordFormat, tempRecFormat);
            cmbRecordFormat.IsEnabled = true;
        }

        /// <summary>
        /// Shows the restart notice, then stores the beep setting and notifies the host. The
        /// Unchecked twin does the same with false.
        /// </summary>
        private void cbRecordBeep_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartProgram, Localization.ucOptionsBridge.MsgHeaderRestartProgram, checkbox: false, MessageWindow.MainButtons.OK, TextAlignment: System.Windows.TextAlignment.Justify));
                ValreRiaIni.RecorderSignal = true;
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabRecordBeep, "");
            }
        }

        private void cbRecordBeep_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartProgram, Localization.ucOptionsBridge.MsgHeaderRestartProgram, checkbox: false, MessageWindow.MainButtons.OK, TextAlignment: System.Windows.TextAlignment.Justify));
                ValreRiaIni.RecorderSignal = false;
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabRecordBeep, "");
            }
        }

        private void cbShowSystray_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.ShowInTaskbar = true;
                // The host receives the new bool value, read back from the INI.
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabShowinTaskbar, ValreRiaIni.ShowInTaskbar);
            }
        }

        private void cbShowSystray_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.ShowInTaskbar = false;
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabShowinTaskbar, ValreRiaIni.ShowInTaskbar);
            }
        }

        private void cbSpoolSound_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.SpoolSound = true;
                // Passes the stored bool to the host, as the systray handlers do.
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabSpoolSound, ValreRiaIni.SpoolSound);
            }
        }

        private void cbSpoolSound_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.SpoolSound = false;
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabSpoolSound, ValreRiaIni.SpoolSound);
            }
        }

        /// <summary>
        /// Hidden keeps the grid's layout space, so swapping the two grids does not shift the rows
        /// below them.
        /// </summary>
        private void cbFootswitchforRecording_Checked(object sender, RoutedEventArgs e)
        {
            grdRecordDevice.Visibility = System.Windows.Visibility.Hidden;
            grdFootswitch.Visibility = System.Windows.Visibility.Visible;

            if (SavingEnabled)
            {
                ValreRiaIni.DictationFootswitch = true;
                // Only turning the footswitch mode on sends a host notification. The Unchecked
                // handler only stores false.
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabChangeToFootswitch, "");
            }
        }

        private void cbFootswitchforRecording_Unchecked(object sender, RoutedEventArgs e)
        {
            grdFootswitch.Visibility = System.Windows.Visibility.Hidden;
            grdRecordDevice.Visibility = System.Windows.Visibility.Visible;

            if (SavingEnabled)
            {
                ValreRiaIni.DictationFootswitch = false;
            }
        }

        /// <summary>
        /// Same COM detection and row sizing as cmbRecordDevice_SelectionChanged, applied to the
        /// footswitch text. It then stores the footswitch's IniDeviceID.
        /// </summary>
        private void cmbFootswitchDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            String foot;

            int ComPortRow, FsRow;
            ComPortRow = Grid.GetRow(tblRecordDeviceComPort);
            FsRow = Grid.GetRow(tblFootswitchComPort);

            foot = ((PlayerFootswitch)cmbFootswitchDevice.Items[cmbFootswitchDevice.SelectedIndex]).TheText;
            if (foot.ToLower().Substring(foot.Length - 4) == " com" || foot.ToLower().Substring(foot.Length - 6) == " (com)" || foot.ToLower().IndexOf(" com") != -1)
            {
                grdFootswitch.RowDefinitions[FsRow].Height = new GridLength(50, GridUnitType.Pixel);
                grdRecordDevice.RowDefinitions[ComPortRow].Height = new GridLength(50, GridUnitType.Pixel);
            }
            else
            {
                grdFootswitch.RowDefinitions[FsRow].Height = new GridLength(0, GridUnitType.Pixel);
                grdRecordDevice.RowDefinitions[ComPortRow].Height = new GridLength(0, GridUnitType.Pixel);
            }

            if (SavingEnabled)
            {
                ValreRiaIni.PlayDevice = ((PlayerFootswitch)cmbFootswitchDevice.Items[cmbFootswitchDevice.SelectedIndex]).IniDeviceID;

                // The host receives the display text of the footswitch.
                OnProcessingKey(ProcessingDNWFKeys.PlayerTabChoosenFootswitch, foot);
            }
        }

        private void cmbFootswitchComPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.PlayDeviceComPort = cmbFootswitchComPort.SelectedIndex;
            }
        }

        /// <summary>
        /// Stores index + 4 seconds, with index 0 storing 0. For example, index 1 stores 5 and
        /// index 11 stores 15.
        /// </summary>
        private void cmbQuickBack_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled)
            {
                if (cmbQuickBack.SelectedIndex == 0)
                {
                    ValreRiaIni.PlayQZValue = 0;
                }
                else
                {
                    ValreRiaIni.PlayQZValue = cmbQuickBack.SelectedIndex + 4;
                }
            }
        }

        private void cbLocalToNetSynchronize_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.AutoSyncNet = true;
                // Only enabling sync notifies the host. The Unchecked handler just stores false.
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabSynchronizeLaptopMode, "");
            }
        }

        private void cbLocalToNetSynchronize_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.AutoSyncNet = false;
            }
        }

        private void cmbVoiceActivation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled)
            {
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartProgram, Localization.ucOptionsBridge.MsgHeaderRestartProgram, checkbox: false, MessageWindow.MainButtons.OK, TextAlignment: System.Windows.TextAlignment.Justify));
                // The stored index 0 to 3 is the same range that FillComboBoxes accepts on load.
                ValreRiaIni.Threshold = cmbVoiceActivation.SelectedIndex;
            }
        }

        private void cbSaveModifiedinBackup_Checked(object sender, RoutedEventArgs e)
        {
            // The path row is shown or collapsed even while saving is off, so it follows the check
            // state set during initialization.
            int row = Grid.GetRow(tblChooseBackupPath);
            OptionsRecorder.RowDefinitions[row].Height = new GridLength(50, GridUnitType.Pixel);

            if (SavingEnabled)
            {
                ValreRiaIni.BackupNet = true;
            }
        }

        private void cbSaveModifiedinBackup_Unchecked(object sender, RoutedEventArgs e)
        {
            int row = Grid.GetRow(tblChooseBackupPath);
            OptionsRecorder.RowDefinitions[row].Height = new GridLength(0, GridUnitType.Pixel);

            if (SavingEnabled)
            {
                ValreRiaIni.BackupNet = false;
            }
        }

        private void btnChooseBackupPath_Click(object sender, RoutedEventArgs e)
        {
            // Opens the folder picker starting at the current path. The result is written straight
            // to the INI, without the SavingEnabled check.
            string backupFolder = OptionsHelper.WithoutFolderCheck(ProcessingKey, () => OptionsHelper.GetDataFolder(ValreRiaIni.BackupNetPath, Localization.ucOptionTabRecorder.GetBackupFolderHeader, parentWindowHandle));
            // Ensures a trailing backslash. For example, "D:\Backup" becomes "D:\Backup\".
            if (!backupFolder.EndsWith("\\"))
            {
                backupFolder += "\\";
            }
            tblChooseBackupPath.Text = backupFolder;
            ValreRiaIni.BackupNetPath = backupFolder;
        }

        private void btnBackupProtocol_Click(object sender, RoutedEventArgs e)
        {
            OnProcessingKey(ProcessingDNWFKeys.RecorderTabOpenBackupProtocol, "");
        }

        private void cmbMaxBackups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled)
            {
                // Stores (index + 1) × 10. For example, index 4 stores 50.
                ValreRiaIni.BackupNetMax = (cmbMaxBackups.SelectedIndex + 1) * 10;
            }
        }

        private void cmbCaptureDevice_DropDownOpened(object sender, EventArgs e)
        {
            // Refills the list each time the dropdown opens, so newly attached devices appear.
            SetCaptureDevice(null);
        }

        private void cmbCaptureDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled)
            {
                // Names longer than 31 characters are cut before they are stored. Reselection
                // finds the full item again through substring matching.
                string selctedCaptureDevice = cmbCaptureDevice.Items[cmbCaptureDevice.SelectedIndex].ToString();
                if (selctedCaptureDevice.Length > 31)
                {
                    selctedCaptureDevice = selctedCaptureDevice.Substring(0, 31);
                }
                ValreRiaIni.Capture = selctedCaptureDevice;
                // Receives the combo box and the truncated name.
                OptionsHelper.CheckCaptureRenderDeviceList(cmbCaptureDevice, selctedCaptureDevice, ProcessingKey, true, true);
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabCaptureDeviceChanged, "");
            }
        }

        private void cmbRenderDevice_DropDownOpened(object sender, EventArgs e)
        {
            // Refills the playback list on every opening, as with the capture list.
            SetRenderDevice(null);
        }

        /// <summary>
        /// Mirror of the capture handler: truncates to 31 characters, stores Render, checks the
        /// list, and notifies the host.
        /// </summary>
        private void cmbRenderDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled)
            {
                string selectedRenderDevice = cmbRenderDevice.Items[cmbRenderDevice.SelectedIndex].ToString();
                if (selectedRenderDevice.Length > 31)
                {
                    selectedRenderDevice = selectedRenderDevice.Substring(0, 31);
                }
                ValreRiaIni.Render = selectedRenderDevice;
                OptionsHelper.CheckCaptureRenderDeviceList(cmbRenderDevice, selectedRenderDevice, ProcessingKey, true, true);
                OnProcessingKey(ProcessingDNWFKeys.RecorderTabRenderDeviceChanged, "");
            }
        }
        #endregion

        private void IsMobileDevice()
        {
        }

        #region Info
        /// <summary>
        /// These have no change notification of their own. info_MouseUp raises PropertyChanged for
        /// both after setting them.
        /// </summary>
        public string InfoTextDescription { get; set; }
        public string InfoTextHeader { get; set; }

        /// <summary>
        /// Fills the info popup for the clicked info rectangle and opens it. Marking the event
        /// handled stops it from bubbling further.
        /// </summary>
        private void info_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            // The sender must be a Rectangle; any other sender throws InvalidCastException here.
            Rectangle h = (Rectangle)sender;

            InfoTextHeader = Localization.OptionViewWPF.TabRecorder;
            // Several names share one text. An unknown name leaves the description from the
            // previous click in place.
            switch (h.Name)
            {
                case "infoSmartPhoneDesign":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_SmartphoneDesign;
                    break;
                case "infoVModus":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_VModus;
                    break;
                case "infoCaptureDevice":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_Audioaufnahme;
                    break;
                case "infoRenderDevice":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_AudiowiedergabeRecorder;
                    break;
                case "infoRecordDevice":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_DiktiermikrofonGerät;
                    break;
                case "infoFootswitchDevice":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_FußschalterDiktantennutzung;
                    break;
                case "infoTestDevice":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_DiktiermikrofonGerät;
                    break;
                case "infoRecordFormat":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_Aufnahmeformate;
                    break;
                case "infoStereoConferenceMode":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_StereoConferenceMode;
                    break;
                case "infoRecordBeep":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_AufnahmeSignalton;
                    break;
                case "infoShowSystray":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_ValreRiaNurImSystray;
                    break;
                case "infoSpoolSound":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_SpulgeräuscheRecorder;
                    break;
                case "infoFootswitchforRecording":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_FußschalterDiktantennutzung;
                    break;
                case "infoLocalToNetSynchronize":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_LokalenDiktatbaumAutoSync;
                    break;
                case "infoTipQuickBack":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_AntippenRückspielfunktionRecorder;
                    break;
                case "infoDynamicSpooling":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_DynamischeSpulgeschwindigkeit;
                    break;
                case "infoQuickBack":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_QuickzurückEinschalten;
                    break;
                case "infoAutoPlayTime":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_AnspielzeitRecorder;
                    break;
                case "infoVoiceActivation":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_VoiceActivation;
                    break;
                case "infoSaveModifiedinBackup":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_BackupEinstellungen;
                    break;
                case "infoChooseBackupPath":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_BackupEinstellungen;
                    break;
                case "infoBackupProtocol":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_BackupEinstellungen;
                    break;
                case "infoMaxBackups":
                    InfoTextDescription = OptionViewInfoMessages.OptionInfo_BackupEinstellungen;
                    break;
                default:
                    break;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InfoTextHeader)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InfoTextDescription)));
            this.DataContext = this;
            // Opens the popup after both texts are updated, so it shows the new values.
            InfoPoint.IsOpen = true;
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
        #region ProcessingKey-Event
        /// <summary>
        /// Returns the host's result, or null when no handler is attached.
        /// </summary>
        protected object OnProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            return ProcessingKey?.Invoke(processKey, keyValue);
        }
        #endregion ProcessingKey-Event

        private void bnSpecialCaptureDevice_Click(object sender, RoutedEventArgs e)
        {
            // Copies the current capture device name into the special capture setting, then shows
            // a notice.
            ValreRiaIni.SpecialCaptureDevice = ValreRiaIni.Capture;
            OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionTabRecorder.MsgMobileCaptureDevice, Localization.ucOptionTabRecorder.MsgMobileHeader, checkbox: false, MessageWindow.MainButtons.OK, TextAlignment: System.Windows.TextAlignment.Justify));
        }

        private void bnSpecialRenderDevice_Click(object sender, RoutedEventArgs e)
        {
            // Copies the current render device name into the special render setting, then shows a
            // notice.
            ValreRiaIni.SpecialRenderDevice = ValreRiaIni.Render;
            OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionTabRecorder.MsgMobileRenderDevice, Localization.ucOptionTabRecorder.MsgMobileHeader, checkbox: false, MessageWindow.MainButtons.OK, TextAlignment: System.Windows.TextAlignment.Justify));
        }

        /// <summary>
        /// Set to true when enabling V mode also switched NewTree on. cbVModus_Unchecked then sets
        /// NewTree back to false. Nothing in this class resets it.
        /// </summary>
        bool oldTreeBefore;

        /// <summary>
        /// Enables V mode. Each time, it first hides the pool folder. When saving is enabled, it
        /// then prepares user folders, makes sure NewTree is on (asking first), and stores VModus.
        /// </summary>
        private void cbVModus_Checked(object sender, RoutedEventArgs e)
        {
            string poolFolder = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, "pool");
            // Runs even when saving is off, so initialization with V mode on also registers the
            // folder.
            DontShowFoldersHandler.Add(poolFolder);
            if (SavingEnabled)
            {
                bool isVModeCreated = true;

                string typistFolder = OptionsHelper.SearchForOwnUserPicture();
                // A missing or nonexistent user picture is taken as a sign that the user has not
                // been set up yet.
                if (string.IsNullOrEmpty(typistFolder) || !System.IO.File.Exists(typistFolder))      //Überprüfung des eingestellten Ordners
                {
                    // Creates picture and folders, then tells the host to reload with the
                    // "#vmodelocal#" value.
                    CreateUser();
                    //1.Wenn neu angelegt wurde: den userselect mit der neuen ID laden
                    OnProcessingKey(ProcessingDNWFKeys.RefreshControls, "#vmodelocal#");
                }
                else
                {
                    string userSelectKeyId = ValreRiaIni.TypistShortcut;
                    // With an empty shortcut, no local folder is created.
                    if (userSelectKeyId != "")
                    {
                        string localFolder = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, userSelectKeyId);
                        if (!Directory.Exists(localFolder))
                        {
                            System.IO.Directory.CreateDirectory(localFolder);
                            ValreRiaIni.LocalTypistPath = localFolder;
                        }
                    }
                }

                //2.EXTRA für V-Modus: neuen Tree aktivieren und merken
                if (!ValreRiaIni.NewTree)
                {
                    // Only the "OKButton" result switches NewTree on. Any other result cancels
                    // enabling V mode.
                    if (MessageWindow.ShowMessage(parentWindowHandle,
                        Localization.ucOptionTabRecorder.MsgAcitvateVModeOldTreeBody,
                        Localization.ucOptionTabRecorder.MsgAcitvateVModeOldTreeHeader,
                        checkbox: false, MessageWindow.MainButtons.OKCancel,
                        TextAlignment: System.Windows.TextAlignment.Justify) == "OKButton")
                    {
                        oldTreeBefore = true;
                        ValreRiaIni.NewTree = true;
                        OnProcessingKey(ProcessingDNWFKeys.SetNewTree, "");
                    }
                    else
                    {
                        isVModeCreated = false;
                        // Unchecking raises cbVModus_Unchecked, which stores VModus false and
                        // reports "0".
                        cbVModus.IsChecked = false;
                    }
                }
                //3.V-Modus wirklich starten
                if (isVModeCreated)
                {
                    // Set only after folders and tree are ready.
                    ValreRiaIni.VModus = true;
                    OnProcessingKey(ProcessingDNWFKeys.RecorderTabVModus, "1");
                }
            }
        }

        #region Protokoll-Methoden für V-Modus
        /// <summary>
        /// Sets up the user's owner picture and the net and local user folders named after
        /// TypistShortcut. With an empty shortcut it only resets NoDropBox.
        /// </summary>
        private void CreateUser()
        {
            ValreRiaIni.NoDropBox = false;

            string userSelectKeyId = ValreRiaIni.TypistShortcut;
            if (userSelectKeyId != "")
            {
                #region setzt das Foto im Knoten "user ...."
                string imgFile = OptionsHelper.SearchForOwnUserPicture();

                // Without a user picture, the placeholder image is copied from the "dpb" folder
                // under LocalPath into "_dnsclip" under LocalBasePath, unless it is already there.
                if (string.IsNullOrEmpty(imgFile) || !System.IO.File.Exists(imgFile))
                {
                    imgFile = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, "_dnsclip");
                    System.IO.Directory.CreateDirectory(imgFile);
                    imgFile = System.IO.Path.Combine(imgFile, "silhouette - untagged.jpg");
                    if (!System.IO.File.Exists(imgFile))
                    {
                        System.IO.File.Copy(System.IO.Path.Combine(ValreRiaIni.LocalPath, "dpb", "silhouette - untagged.jpg"), imgFile);
                    }
                }

                // imgFile is replaced with whatever SetOwnerImage returns.
                imgFile = OptionsHelper.SetOwnerImage(imgFile, userSelectKeyId, "", "", "");
                #endregion setzt das Foto im Knoten "user ...."

                #region Verzeichnisse anlegen
                // The net and local folder paths are written to the INI only when the folder is
                // newly created.
                string folderToUse = System.IO.Path.Combine(ValreRiaIni.NetBasePath, userSelectKeyId);
                if (System.IO.Directory.Exists(folderToUse) == false)        //Unterverzeichnis wird angelegt, falls nicht vorhanden
                {
                    System.IO.Directory.CreateDirectory(folderToUse);
                    ValreRiaIni.NetTypistPath = folderToUse;
                }

                folderToUse = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, userSelectKeyId);
                if (System.IO.Directory.Exists(folderToUse) == false)        //Unterverzeichnis wird angelegt, falls nicht vorhanden
                {
                    System.IO.Directory.CreateDirectory(folderToUse);
                    ValreRiaIni.LocalTypistPath = folderToUse;
                }
                #endregion Verzeichnisse anlegen
            }
        }
        #endregion Protokoll-Methoden für V-Modus

        /// <summary>
        /// Runs without checking SavingEnabled. It always stores VModus false and reports "0", and
        /// sets NewTree back only when oldTreeBefore is set.
        /// </summary>
        private void cbVModus_Unchecked(object sender, RoutedEventArgs e)
        {
            ValreRiaIni.VModus = false;

            if (oldTreeBefore)
            {
                ValreRiaIni.NewTree = false;
            }

            OnProcessingKey(ProcessingDNWFKeys.RecorderTabVModus, "0");
        }

        private void cbSmartPhoneDesign_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                // Shows the restart notice. The design turns NewTree on along with NewPosition.
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartProgram, Localization.ucOptionsBridge.MsgHeaderRestartProgram, checkbox: false, MessageWindow.MainButtons.OK, TextAlignment: System.Windows.TextAlignment.Justify));
                ValreRiaIni.NewTree = true;
                ValreRiaIni.NewPosition = true;
            }
        }

        private void cbSmartPhoneDesign_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartProgram, Localization.ucOptionsBridge.MsgHeaderRestartProgram, checkbox: false, MessageWindow.MainButtons.OK, TextAlignment: System.Windows.TextAlignment.Justify));
                // Only NewPosition is cleared. NewTree stays as set.
                ValreRiaIni.NewPosition = false;
            }
        }
    }
    #endregion
}
