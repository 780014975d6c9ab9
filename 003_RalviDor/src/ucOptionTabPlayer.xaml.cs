using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LocalizationPlayer = RalviDor.Localization.ucOptionTabPlayer;

namespace RalviDor
{
    /// <summary>
    /// Player options: render device, playback, title bar and footswitch (shown instead of the
    /// recorder tab on the player).
    /// </summary>
    public partial class ucOptionTabPlayer : UserControl
    {
        private bool _savingEnabled = true;

        public event ProcessingKeyDel ProcessingKey;

        public ucOptionTabPlayer()
        {
            InitializeComponent();
            FillComboBoxes();
        }

        private bool SavingEnabled
        {
            get { return _savingEnabled && this.IsLoaded; }
            set { _savingEnabled = value; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeSettings();
        }

        private void FillComboBoxes()
        {
            cmbDynamicSpooling.Items.Add(LocalizationPlayer.ComboBoxStateOff);
            for (int i = 5; i <= 35; i += 5) cmbDynamicSpooling.Items.Add(i + "s");
            for (int i = 0; i <= 10; i++) cmbRewindAfterStop.Items.Add(i + "s");
            cmbQuickBack.Items.Add("0s");
            for (int i = 5; i <= 15; i++) cmbQuickBack.Items.Add(i + "s");
            cmbAutoPlayTime.Items.Add(LocalizationPlayer.ComboBoxStateOff);
            for (int i = 3; i <= 30; i++) cmbAutoPlayTime.Items.Add(i + "s");
            cmbTitlebarView.Items.Add(LocalizationPlayer.ComboBoxStateOff);
            cmbTitlebarView.Items.Add(LocalizationPlayer.TitleBarExpandViewPercent);
            cmbTitlebarView.Items.Add(LocalizationPlayer.TitleBarExpandViewPlayTimetoGo);
            cmbTitlebarView.Items.Add(LocalizationPlayer.TitleBarExpandViewPosition);
            // Same order as OptionTabSettings.FootswitchIds.
            foreach (string name in new[] {
                LocalizationPlayer.FSDeviceNoDevice, LocalizationPlayer.FSDeviceDNCom, LocalizationPlayer.FSDeviceDNComWaterproof,
                LocalizationPlayer.FSDeviceDNUSB, LocalizationPlayer.FSDeviceDNUSBCitrix, LocalizationPlayer.FSDeviceDNUSBWaterproof,
                LocalizationPlayer.FSDeviceGrundFS536Adapter, LocalizationPlayer.FSDeviceGrundFS536Soundbox820US, LocalizationPlayer.FSDeviceGrundFS536Soundbox830US,
                LocalizationPlayer.FSDeviceGrundFS538USB, LocalizationPlayer.FSDeviceGrundFS540USB, LocalizationPlayer.FSDeviceInfinityUSB,
                LocalizationPlayer.FSDeviceOlympusRS23_25Com, LocalizationPlayer.FSDeviceOlympusRS23_25USB, LocalizationPlayer.FSDeviceOlympusRS24_26Com,
                LocalizationPlayer.FSDeviceOlympusRS24_26USB, LocalizationPlayer.FSDeviceOlympusRS28Com, LocalizationPlayer.FSDeviceOlympusRS28USB,
                LocalizationPlayer.FSDeviceOlympusRS31USB, LocalizationPlayer.FSDeviceZentevik210Adapter6220USB, LocalizationPlayer.FSDeviceZentevik210Adapter6220USBCitrix,
                LocalizationPlayer.FSDeviceZentevik210Gameport, LocalizationPlayer.FSDeviceZentevik210HamaUSB, LocalizationPlayer.FSDeviceZentevik210SeriellAdapterCom,
                LocalizationPlayer.FSDeviceZentevik2210Adapter6220USB, LocalizationPlayer.FSDeviceZentevik2310USB, LocalizationPlayer.FSDeviceZentevik2330USB,
                LocalizationPlayer.FSDeviceZentevik6212USB, LocalizationPlayer.FSDeviceZentevikACC2310USB, LocalizationPlayer.FSDeviceZentevikACC2320USB,
                LocalizationPlayer.FSDeviceZentevikACC2330USB })
            {
                cmbFootswitchDevice.Items.Add(name);
            }
        }

        internal void InitializeSettings()
        {
            try
            {
                SavingEnabled = false;
                foreach (CheckBox flag in new[] { cbPlayafterLoad, cbSpoolSound, cbSclipWriter })
                {
                    flag.IsChecked = OptionTabSettings.ReadFlag((string)flag.Tag);
                }
                cmbDynamicSpooling.SelectedIndex = OptionTabSettings.DynamicSpoolingIndex;
                cmbRewindAfterStop.SelectedIndex = OptionTabSettings.RewindOnStopIndex;
                cmbQuickBack.SelectedIndex = OptionTabSettings.QuickBackIndex;
                cmbAutoPlayTime.SelectedIndex = OptionTabSettings.AutoPlayTimeIndex;
                cmbTitlebarView.SelectedIndex = OptionTabSettings.TitlebarViewIndex;
            }
            finally
            {
                SavingEnabled = true;
            }
            SelectCurrentPlayDevice();
        }

        /// <summary>
        /// Fills the render device list (from the host) and selects the stored device.
        /// </summary>
        internal void SetRenderDevice(IEnumerable<string> renderDevices)
        {
            try
            {
                SavingEnabled = false;
                cmbRenderDevice.Items.Clear();
                foreach (string item in renderDevices ?? new string[0])
                {
                    if (!String.IsNullOrEmpty(item))
                    {
                        cmbRenderDevice.Items.Add(item.Contains("Primärer ") ? LocalizationPlayer.CheckStandardCaptureRenderDevice : item);
                    }
                }
                if (cmbRenderDevice.Items.Count > 0)
                {
                    string current = ValreRiaIni.Render;
                    int index = 0;
                    for (int i = 0; i < cmbRenderDevice.Items.Count; i++)
                    {
                        if (current != "" && cmbRenderDevice.Items[i].ToString().IndexOf(current, StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            index = i;
                            break;
                        }
                    }
                    cmbRenderDevice.SelectedIndex = index;
                }
            }
            finally
            {
                SavingEnabled = true;
            }
        }

        /// <summary>
        /// Selects the stored footswitch and its COM port.
        /// </summary>
        internal void SelectCurrentPlayDevice()
        {
            try
            {
                SavingEnabled = false;
                cmbFootswitchDevice.SelectedIndex = OptionTabSettings.FootswitchIndex;
                cmbFootswitchComPort.SelectedIndex = Math.Max(0, Math.Min(3, ValreRiaIni.PlayDeviceComPort));
            }
            finally
            {
                SavingEnabled = true;
            }
        }

        private void Flag_Changed(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                CheckBox flag = (CheckBox)sender;
                OptionTabSettings.WriteFlag((string)flag.Tag, flag.IsChecked == true);
                ProcessingDNWFKeys? key = OptionTabSettings.FlagKey((string)flag.Tag);
                if (key.HasValue)
                {
                    OnProcessingKey(key.Value, flag.IsChecked == true);
                }
            }
        }

        private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            if (!SavingEnabled || combo.SelectedIndex < 0)
            {
                return;
            }
            if (combo == cmbDynamicSpooling)
            {
                OptionTabSettings.SetDynamicSpoolingIndex(combo.SelectedIndex);
                OnProcessingKey(ProcessingDNWFKeys.PlayerTabDynamicSpooling, "");
            }
            else if (combo == cmbRewindAfterStop) OptionTabSettings.SetRewindOnStopIndex(combo.SelectedIndex);
            else if (combo == cmbQuickBack) OptionTabSettings.SetQuickBackIndex(combo.SelectedIndex);
            else if (combo == cmbAutoPlayTime) OptionTabSettings.SetAutoPlayTimeIndex(combo.SelectedIndex);
            else if (combo == cmbTitlebarView) OptionTabSettings.SetTitlebarViewIndex(combo.SelectedIndex);
        }

        private void Footswitch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled && cmbFootswitchDevice.SelectedIndex >= 0)
            {
                OptionTabSettings.SetFootswitchIndex(cmbFootswitchDevice.SelectedIndex);
                ValreRiaIni.PlayDeviceComPort = Math.Max(0, cmbFootswitchComPort.SelectedIndex);
                OnProcessingKey(ProcessingDNWFKeys.PlayerTabChoosenFootswitch, ValreRiaIni.PlayDevice);
            }
        }

        private void cmbRenderDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SavingEnabled && cmbRenderDevice.SelectedIndex >= 0)
            {
                string selectedRenderDevice = cmbRenderDevice.Items[cmbRenderDevice.SelectedIndex].ToString();
                if (selectedRenderDevice.Length > 31)
                {
                    selectedRenderDevice = selectedRenderDevice.Substring(0, 31);
                }
                ValreRiaIni.Render = selectedRenderDevice;
                OptionsHelper.CheckCaptureRenderDeviceList(cmbRenderDevice, selectedRenderDevice, ProcessingKey, true, true);
                OnProcessingKey(ProcessingDNWFKeys.PlayerTabRenderDeviceChanged, "");
            }
        }

        private void btnTestDevice_Click(object sender, RoutedEventArgs e)
        {
            OnProcessingKey(ProcessingDNWFKeys.PlayerTabStartDeviceTest, "");
        }

        protected object OnProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            ProcessingKeyDel handler = ProcessingKey;
            return handler != null ? handler(processKey, keyValue) : null;
        }
    }
}
