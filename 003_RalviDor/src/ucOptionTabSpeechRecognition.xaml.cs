using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace RalviDor
{
    /// <summary>
    /// Speech recognition options: single or multi user mode, standard Dragon profile, speech
    /// commands, background recognition and the DictaPad settings (dictapad.cfg, font).
    /// </summary>
    public partial class ucOptionTabSpeechRecognition : UserControl
    {
        private bool _savingEnabled = true;

        public event ProcessingKeyDel ProcessingKey;

        public ucOptionTabSpeechRecognition()
        {
            InitializeComponent();
            rbSingleUser.Content = Localization.ucOptionTabSpeechRecognition.OptionSingleUser;
            rbMultiUser.Content = Localization.ucOptionTabSpeechRecognition.OptionMultiUser;
            cbSplitting.Content = Localization.ucOptionTabSpeechRecognition.OptionSplitting;
            btnChooseFont.Content = Localization.ucOptionTabSpeechRecognition.ButtonChooseFont;
        }

        private bool SavingEnabled
        {
            // Checked and Changed events also fire while XAML is parsed and while
            // InitializeSettings fills the controls. Saving only once the control is loaded and
            // not suppressed keeps those events from writing the values back.
            get { return _savingEnabled && this.IsLoaded; }
            set { _savingEnabled = value; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeSettings();
        }

        internal void InitializeSettings()
        {
            try
            {
                // Suppressed so that setting the controls from the stored settings doesn't store
                // them again.
                SavingEnabled = false;
                rbMultiUser.IsChecked = ValreRiaIni.DgnMultiSingle;
                rbSingleUser.IsChecked = !ValreRiaIni.DgnMultiSingle;
                // Each check box's Tag names its setting. A new flag check box needs a Tag and an
                // entry in this list to be loaded.
                foreach (CheckBox flag in new[] { cbNoVoiceCommand, cbResendToBGSR, cbYellowArrow, cbTextToClipboard, cbStartWithRecorder })
                {
                    flag.IsChecked = OptionTabSettings.ReadFlag((string)flag.Tag);
                }
                cbSplitting.IsChecked = OptionsHelper.GetDictaPadCfg();
                tblFont.Text = ValreRiaIni.RFontName + " " + ValreRiaIni.RFontSize;
                FillProfiles();
            }
            finally
            {
                // In finally, so saving is turned back on even when reading a setting throws.
                SavingEnabled = true;
            }
        }

        /// <summary>
        /// The Dragon profiles from the host's data file; the stored standard profile is selected.
        /// </summary>
        private void FillProfiles()
        {
            cmbStandardProfile.Items.Clear();
            cmbStandardProfile.Items.Add(Localization.ucOptionTabSpeechRecognition.cmbStandardProfileText);
            foreach (string profile in OptionsHelper.ReadFromDataFile(OptionsHelper.ReadDataFilesName.DragonProfiles))
            {
                // Empty and repeated names are skipped, so IndexOf below finds the stored profile
                // at one place only.
                if (profile != "" && !cmbStandardProfile.Items.Contains(profile))
                {
                    cmbStandardProfile.Items.Add(profile);
                }
            }
            int index = cmbStandardProfile.Items.IndexOf(ValreRiaIni.DragonUser);
            // Index 0 is the placeholder entry. A stored profile that isn't in the list (-1) also
            // selects it, which means no standard profile.
            cmbStandardProfile.SelectedIndex = index > 0 ? index : 0;
        }

        /// <summary>
        /// Single user mode is not available (the host says so): multi user mode is set.
        /// </summary>
        internal void DeactivateSingleMode()
        {
            rbSingleUser.IsEnabled = false;
            rbMultiUser.IsChecked = true;
        }

        private void Mode_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                // Both radio buttons can raise this. The value is read from rbMultiUser, so either
                // sender stores the same result.
                ValreRiaIni.DgnMultiSingle = rbMultiUser.IsChecked == true;
            }
        }

        private void cmbStandardProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items.Clear in FillProfiles leaves SelectedIndex at -1, and that state is ignored
            // here.
            if (SavingEnabled && cmbStandardProfile.SelectedIndex >= 0)
            {
                // The first entry stands for "no standard profile".
                ValreRiaIni.DragonUser = cmbStandardProfile.SelectedIndex == 0 ? "" : cmbStandardProfile.SelectedItem.ToString();
            }
        }

        private void Flag_Changed(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                CheckBox flag = (CheckBox)sender;
                OptionTabSettings.WriteFlag((string)flag.Tag, flag.IsChecked == true);
                // Only flags with a FlagKey are also reported to the host; for the rest FlagKey
                // gives null.
                ProcessingDNWFKeys? key = OptionTabSettings.FlagKey((string)flag.Tag);
                if (key.HasValue)
                {
                    OnProcessingKey(key.Value, flag.IsChecked == true);
                }
            }
        }

        private void cbSplitting_Changed(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                OptionsHelper.SetDictaPadCfg(cbSplitting.IsChecked == true);
            }
        }

        private void btnReadProfiles_Click(object sender, RoutedEventArgs e)
        {
            // The host writes the profile data file; the list is read again afterwards.
            OnProcessingKey(ProcessingDNWFKeys.SpeechRecognitionTabReadProfiles, "");
            try
            {
                // Without this, refilling would select the placeholder when the stored profile is
                // gone, and that would store "" as DragonUser.
                SavingEnabled = false;
                FillProfiles();
            }
            finally
            {
                SavingEnabled = true;
            }
        }

        private void btnReadBGSRUser_Click(object sender, RoutedEventArgs e)
        {
            OnProcessingKey(ProcessingDNWFKeys.SpeechRecognitionTabReadBGSRUser, "");
        }

        private void btnChooseFont_Click(object sender, RoutedEventArgs e)
        {
            float size;
            // The size is stored as invariant text, e.g. "10.5" gives 10.5. Text that is not a
            // number, and 0 or less, fall back to 12.
            if (!float.TryParse(ValreRiaIni.RFontSize, NumberStyles.Float, CultureInfo.InvariantCulture, out size) || size <= 0)
            {
                size = 12;
            }
            using (var fontDialog = new System.Windows.Forms.FontDialog())
            {
                try
                {
                    // If the Font constructor rejects the name or size, the dialog opens with its
                    // own default font.
                    fontDialog.Font = new System.Drawing.Font(ValreRiaIni.RFontName == "" ? "Arial" : ValreRiaIni.RFontName, size);
                }
                catch (ArgumentException)
                {
                }
                fontDialog.ShowEffects = false;
                if (OptionsHelper.WithoutFolderCheck(ProcessingKey,
                    () => fontDialog.ShowDialog(new FakeIWin32Window(Helper.GetWindowHandle(this))) == System.Windows.Forms.DialogResult.OK))
                {
                    ValreRiaIni.RFontName = fontDialog.Font.Name;
                    // The size is stored in whole points. Math.Round rounds halves to even, so
                    // 10.5 gives "10" and 11.5 gives "12".
                    ValreRiaIni.RFontSize = ((int)Math.Round(fontDialog.Font.SizeInPoints)).ToString();
                    tblFont.Text = ValreRiaIni.RFontName + " " + ValreRiaIni.RFontSize;
                }
            }
        }

        protected object OnProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // can't leave a null delegate.
            ProcessingKeyDel handler = ProcessingKey;
            return handler != null ? handler(processKey, keyValue) : null;
        }
    }
}
