using System.Windows;
using System.Windows.Controls;

namespace RalviDor
{
    /// <summary>
    /// Update options: the installed version, the internet update switch and the host's update
    /// check.
    /// </summary>
    public partial class ucOptionTabUpdate : UserControl
    {
        private bool _savingEnabled = true;

        public event ProcessingKeyDel ProcessingKey;

        public ucOptionTabUpdate()
        {
            InitializeComponent();
        }

        private bool SavingEnabled
        {
            // Saving waits for Loaded, so events raised while the XAML is parsed don't write the
            // flag.
            get { return _savingEnabled && this.IsLoaded; }
            set { _savingEnabled = value; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SavingEnabled = false;
                tblVersion.Text = ValreRiaIni.PatchAppVersion.ToString();
                // The Tag names the setting, as Flag_Changed writes it under the same Tag.
                cbDisableInternetUpdate.IsChecked = OptionTabSettings.ReadFlag((string)cbDisableInternetUpdate.Tag);
            }
            finally
            {
                // In finally, so saving is turned back on even if reading the version or the flag
                // throws.
                SavingEnabled = true;
            }
        }

        private void Flag_Changed(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                CheckBox flag = (CheckBox)sender;
                OptionTabSettings.WriteFlag((string)flag.Tag, flag.IsChecked == true);
            }
        }

        private void btnCheckForUpdates_Click(object sender, RoutedEventArgs e)
        {
            OnProcessingKey(ProcessingDNWFKeys.UpdateTabCheckForUpdates, "");
        }

        protected object OnProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            ProcessingKeyDel handler = ProcessingKey;
            return handler != null ? handler(processKey, keyValue) : null;
        }
    }
}
