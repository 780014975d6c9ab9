using System.Windows;
using System.Windows.Controls;

namespace RalviDor
{
    /// <summary>
    /// General options: the owner's user name and the import settings.
    /// </summary>
    public partial class ucOptionTabGeneral : UserControl
    {
        private bool _savingEnabled = true;

        public event ProcessingKeyDel ProcessingKey;

        public ucOptionTabGeneral()
        {
            InitializeComponent();
        }

        private bool SavingEnabled
        {
            // As on the other tabs: values set before loading or while reading are not written back.
            get { return _savingEnabled && this.IsLoaded; }
            set { _savingEnabled = value; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeSettings();
            InitializeUserName();
        }

        internal void InitializeSettings()
        {
            try
            {
                SavingEnabled = false;
                foreach (CheckBox flag in new[] { cbAutoImport, cbImportEOL })
                {
                    flag.IsChecked = OptionTabSettings.ReadFlag((string)flag.Tag);
                }
            }
            finally
            {
                SavingEnabled = true;
            }
        }

        /// <summary>
        /// Shows the name of the owner, taken from the owner's picture in the _dnsclip folder.
        /// </summary>
        internal void InitializeUserName()
        {
            tblUserName.Text = OptionsHelper.GetUsername(OptionsHelper.SearchForOwnUserPicture());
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

        protected object OnProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            ProcessingKeyDel handler = ProcessingKey;
            return handler != null ? handler(processKey, keyValue) : null;
        }
    }
}
