using System.Windows;
using System.Windows.Controls;

namespace RalviDor
{
    /// <summary>
    /// Support options (shown by the administrator tab): send, model, buffer, chat and log file
    /// settings, and deleting the own user.
    /// </summary>
    public partial class ucOptionTabSupport : UserControl
    {
        private bool _savingEnabled = true;

        public event ProcessingKeyDel ProcessingKey;

        public ucOptionTabSupport()
        {
            InitializeComponent();
            // The order of these items is the stored index: 0 never, 1 yearly.
            cmbDeleteOldLogFiles.Items.Add(Localization.ucOptionTabSupport.ComboDeleteOldLogFilesNever);
            cmbDeleteOldLogFiles.Items.Add(Localization.ucOptionTabSupport.ComboDeleteOldLogFilesYearly);
        }

        private bool SavingEnabled
        {
            get { return _savingEnabled && this.IsLoaded; }
            set { _savingEnabled = value; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Suppressed so loading the stored values doesn't write them back through the
                // Changed handlers.
                SavingEnabled = false;
                // Each check box's Tag names its setting. A new flag needs a Tag and an entry here
                // to be loaded.
                foreach (CheckBox flag in new[] { cbCompressSend, cbCurrentUserModel, cbDictationBuffer, cbChatNotification, cbAfterBGSRAutomaticLoad, cbSumTimeFinished, cbShowMessageIfNew })
                {
                    flag.IsChecked = OptionTabSettings.ReadFlag((string)flag.Tag);
                }
                // DeleteLogsIndex is taken as a position in the two items added in the
                // constructor.
                cmbDeleteOldLogFiles.SelectedIndex = OptionTabSettings.DeleteLogsIndex;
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
            }
        }

        private void cmbDeleteOldLogFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // -1 (no selection) is not stored.
            if (SavingEnabled && cmbDeleteOldLogFiles.SelectedIndex >= 0)
            {
                OptionTabSettings.SetDeleteLogsIndex(cmbDeleteOldLogFiles.SelectedIndex);
            }
        }

        private void btnDeleteOwner_Click(object sender, RoutedEventArgs e)
        {
            OnProcessingKey(ProcessingDNWFKeys.SupportTabDeleteOwner, "");
        }

        protected object OnProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            ProcessingKeyDel handler = ProcessingKey;
            return handler != null ? handler(processKey, keyValue) : null;
        }
    }
}
