/*
 * Shows four checkboxes bound to ValreRiaIni settings and writes each change straight back.
 * InitializeSettings loads the stored values with saving disabled, so the Checked and Unchecked
 * events that loading triggers do not write them back. The communication checkbox uses StartWP in
 * player mode and DPStartWP otherwise, and only in player mode does it also notify the host.
 * Clicking an info rectangle fills the bound header and description and opens the InfoPoint popup.
 * Toggling the Akten OCX option shows a restart message.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace RalviDor
{
    public partial class ucOptionTabSELVOLIO : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Filled lazily on the first read of parentWindowHandle and then reused.
        /// </summary>
        private int? _parentWindowHandle;
        private string _debugName = "";
        /// <summary>
        /// Only half of the gate: SavingEnabled also requires the control to be loaded.
        /// </summary>
        private bool _savingEnabled = true;

        public event ProcessingKeyDel ProcessingKey;

        public event PropertyChangedEventHandler PropertyChanged;

        public ucOptionTabSELVOLIO()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private string debugName
        {
            get { return "ucOptionTabSELVOLIO"; }
            set { _debugName = value; }
        }

        /// <summary>
        /// While the control is not loaded this stays false even if _savingEnabled is true, so
        /// checkbox events during initialization write nothing.
        /// </summary>
        private bool SavingEnabled
        {
            get { return _savingEnabled && this.IsLoaded; }
            set { _savingEnabled = value; }
        }

        /// <summary>
        /// The first read calls Helper.GetWindowHandle and caches the result; assigning a value
        /// replaces the cache.
        /// </summary>
        private int parentWindowHandle
        {
            get
            {
                if (!_parentWindowHandle.HasValue)
                {
                    _parentWindowHandle = Helper.GetWindowHandle(this);
                }
                return _parentWindowHandle.Value;
            }
            set { _parentWindowHandle = value; }
        }

        /// <summary>
        /// Plain properties with no notification, so info_MouseUp raises PropertyChanged itself
        /// after assigning them.
        /// </summary>
        public string InfoTextDescription { get; set; }

        public string InfoTextHeader { get; set; }

        /// <summary>
        /// Reloads the settings on every Loaded event, so the checkboxes show the current stored
        /// values each time the tab appears.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeSettings();
        }

        internal void InitializeSettings()
        {
            DebugFile.SetDebugText(debugName, 16, "TabSELVOLIO Initialize", "Begin", false);
            try
            {
                // Disabled before the checkboxes are assigned. The finally block turns it back on
                // even if reading a setting throws.
                SavingEnabled = false;
                // The same IsPlayer split appears in cbComTxt_Checked and cbComTxt_Unchecked, so a
                // value is read from and written to the same key.
                if (OptionsHelper.IsPlayer)
                {
                    cbComTxt.IsChecked = ValreRiaIni.StartWP;
                }
                else
                {
                    cbComTxt.IsChecked = ValreRiaIni.DPStartWP;
                }
                cbAktenkurzbezeichnung.IsChecked = ValreRiaIni.AktenKurzBez;
                cbWithReminder.IsChecked = ValreRiaIni.WithReminder;
                cbAktenOCX.IsChecked = ValreRiaIni.RAMOCX;
            }
            finally
            {
                DebugFile.SetDebugText(debugName, 16, "TabSELVOLIO Initialize", "End finally", false);
                SavingEnabled = true;
            }
            DebugFile.SetDebugText(debugName, 16, "TabSELVOLIO Initialize", "End", false);
        }

        private void cbAktenkurzbezeichnung_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.AktenKurzBez = true;
            }
        }

        private void cbAktenkurzbezeichnung_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.AktenKurzBez = false;
            }
        }

        /// <summary>
        /// In player mode the new StartWP value, here true, is sent to the host as
        /// SELVOLIOTabCommunicatewithExtern, and the return skips DPStartWP. Otherwise only
        /// DPStartWP is written, with no notification.
        /// </summary>
        private void cbComTxt_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                if (OptionsHelper.IsPlayer)
                {
                    ValreRiaIni.StartWP = true;
                    OnProcessingKey(ProcessingDNWFKeys.SELVOLIOTabCommunicatewithExtern, ValreRiaIni.StartWP);
                    return;
                }
                ValreRiaIni.DPStartWP = true;
            }
        }

        private void cbComTxt_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                if (OptionsHelper.IsPlayer)
                {
                    ValreRiaIni.StartWP = false;
                    OnProcessingKey(ProcessingDNWFKeys.SELVOLIOTabCommunicatewithExtern, ValreRiaIni.StartWP);
                    return;
                }
                ValreRiaIni.DPStartWP = false;
            }
        }

        /// <summary>
        /// Marking the event handled keeps the click from travelling further. The header is always
        /// set, but an unknown rectangle name leaves the previous description in place.
        /// </summary>
        private void info_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            Rectangle infoRectangle = (Rectangle)sender;
            InfoTextHeader = Localization.OptionViewWPF.TabSELVOLIO;
            switch (infoRectangle.Name)
            {
                case "infoAktenOCX":
                    InfoTextDescription = Localization.OptionViewInfoMessages.OptionInfo_AktenOCX;
                    break;
                case "infoComTxt":
                    InfoTextDescription = Localization.OptionViewInfoMessages.OptionInfo_AnGestarteteTVÜbergeben;
                    break;
                case "infoAktenkurzbezeichnung":
                    InfoTextDescription = Localization.OptionViewInfoMessages.OptionInfo_EingabeAkteEOLKurzbezBetreff;
                    break;
                case "infoWithReminder":
                    InfoTextDescription = Localization.OptionViewInfoMessages.OptionInfo_RAMWiedervorlage;
                    break;
            }
            // Both notifications are needed because the properties do not raise them on
            // assignment.
            OnPropertyChanged(new PropertyChangedEventArgs("InfoTextHeader"));
            OnPropertyChanged(new PropertyChangedEventArgs("InfoTextDescription"));
            this.DataContext = this;
            InfoPoint.IsOpen = true;
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Returns null when no one is subscribed, as the matching method in OptionViewWPF does.
        /// </summary>
        protected object OnProcessingKey(ProcessingDNWFKeys processKey, object keyValue)
        {
            ProcessingKeyDel handler = ProcessingKey;
            if (handler != null)
            {
                return handler(processKey, keyValue);
            }
            return null;
        }

        private void cbWithReminder_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.WithReminder = true;
            }
        }

        private void cbWithReminder_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.WithReminder = false;
            }
        }

        /// <summary>
        /// RAMOCX is stored first. The restart message is then passed as a lambda to
        /// OptionsHelper.WithoutFolderCheck together with the current ProcessingKey delegate, and
        /// the parent window handle is resolved only when the message is shown.
        /// </summary>
        private void cbAktenOCX_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.RAMOCX = true;
                OptionsHelper.WithoutFolderCheck<string>(ProcessingKey, () =>
                    MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartProgram, Localization.ucOptionsBridge.MsgHeaderRestartProgram, false, MessageWindow.MainButtons.OK, null, TextAlignment.Justify));
            }
        }

        private void cbAktenOCX_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                ValreRiaIni.RAMOCX = false;
                OptionsHelper.WithoutFolderCheck<string>(ProcessingKey, () =>
                    MessageWindow.ShowMessage(parentWindowHandle, Localization.ucOptionsBridge.MsgRestartProgram, Localization.ucOptionsBridge.MsgHeaderRestartProgram, false, MessageWindow.MainButtons.OK, null, TextAlignment.Justify));
            }
        }
    }
}
