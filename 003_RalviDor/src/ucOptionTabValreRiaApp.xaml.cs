/*
 * Backs an options tab for mobile sync: it shows, enables and stores the import folder choice and
 * the WLAN, e-mail and IRC channel checkboxes, keeping the values in ValreRiaIni. The checkbox and
 * radio button handlers write settings only while SavingEnabled is true, so InitializeSettings and
 * RefreshCommunicationChannels can set control states without the handlers reacting. Changes that
 * affect the host window are passed on as ProcessingDNWFKeys through the ProcessingKey event, and
 * message boxes run inside OptionsHelper.WithoutFolderCheck with that event. A DisabledTag value
 * in a checkbox's Tag marks a channel as locked. The protocol buttons scan local log files by date
 * and show a calendar whose selectable days open the matching file through the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.ComponentModel;

namespace RalviDor
{
    /// <summary>
    /// Interaktionslogik für ucOptionTabValreRiaApp.xaml
    /// </summary>
    public partial class ucOptionTabValreRiaApp : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Zwischenspeicher für das Programm-Handle, da die UserControls nach dem Start der Internet-Verbindungen geschlossen und neu geladen werden.
        /// </summary>
        private int? _parentWindowHandle;

        /// <summary>
        /// Das Handle des Hauptfensters von TalneVanSync/ValreRiaGo
        /// </summary>
        private int parentWindowHandle
        {
            // Looks the handle up with Helper.GetWindowHandle on first read and caches it, so
            // later reads reuse the same value until the setter replaces it.
            get
            {
                if (_parentWindowHandle.HasValue == false)
                    _parentWindowHandle = Helper.GetWindowHandle(this);
                return _parentWindowHandle.Value;
            }
            set { _parentWindowHandle = value; }
        }
        /// <summary>
        /// Rebuilt by every GetLogFile call and searched by OpenProtocolFile when a calendar day is
        /// picked, so it holds only the files of the most recent protocol button click.
        /// </summary>
        internal List<LogFile> LogFiles = new List<LogFile>();
        internal struct LogFile
        {
            /// <summary>
            /// Full path as returned by Directory.GetFiles.
            /// </summary>
            internal string Filename;
            /// <summary>
            /// Date parsed from the file name, not taken from the file system.
            /// </summary>
            internal DateTime CreationDate;
        }
        /// <summary>
        /// Ereigniss, welches beim Bearbeiten von Eigenschaften aus der Steuerelement-Klasse aufgerufen wird um in dem parent window den Keylistener auszukoppeln, um diese Events abzufangen und zu bearbeiten.
        /// </summary>
        public event ProcessingKeyDel ProcessingKey;
        private const string DisabledTag = "enabled";

        #region Variablen

        private bool calenderShown = false;
        /// <summary>
        /// Reads as false before the control is loaded, even after the setter stored true, so
        /// checkbox events raised during startup do not store anything.
        /// </summary>
        private bool SavingEnabled
        {
            get { return _savingEnabled && this.IsLoaded; }
            set { _savingEnabled = value; }
        }

        private bool _savingEnabled = true;
        private string ownUserName = string.Empty;
        #endregion
        #region Konstruktoren
        /// <summary>
        /// Konstruktor
        /// </summary>
        public ucOptionTabValreRiaApp()
        {
            InitializeComponent();
        }
        #endregion
        #region Events

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            ValreRiaIni.ContactWindow = false;
            // Loads the stored values into the controls before the control is loaded, while the
            // saving guard already blocks the handlers.
            InitializeSettings();
        }
        #endregion

        #region Other methods

        internal void InitializeSettings()
        {
            try
            {
                // Turned off so that setting IsChecked below does not run the Checked handlers,
                // which would store values and send keys to the host; the finally block turns it
                // back on even if a step throws.
                SavingEnabled = false;
                switch (ValreRiaIni.ImportWay)
                {
                    case 8:
                        this.rbOptionGoImportSenderFolder.IsChecked = true;
                        break;
                    case 14:
                        this.rbOptionGoImportRecipientFolder.IsChecked = true;
                        break;
                    // Any stored value other than 8 or 14 falls back to the sender folder.
                    default:
                        this.rbOptionGoImportSenderFolder.IsChecked = true;
                        // nur den eigenen Wert auf Sender stellen.
                        ValreRiaIni.ImportWay = 8;
                        break;
                }
                cbWLAN.IsChecked = ValreRiaIni.DesyWLAN;
                cbEMail.IsChecked = ValreRiaIni.ChannelEMailActivated;
                this.gridIRC.Visibility = ValreRiaIni.ChannelIRCOptionVisible ? Visibility.Visible : Visibility.Collapsed;
                cbIRC.IsChecked = ValreRiaIni.ChannelIRCActivated;
                // Runs last so that it can override the WLAN and e-mail states just loaded,
                // clearing or locking them when the channel conditions are not met.
                RefreshCommunicationChannels();
            }
            finally
            {
                SavingEnabled = true;
            }
        }

        internal void RefreshCommunicationChannels()
        {
            try
            {
                SavingEnabled = false;
                // && binds tighter than ||: an fv or cv ChiffreID (any case) enables the channels
                // on its own. Otherwise TitleCheck must be neither empty nor the listed value, and
                // either FENBETECUser or the own user name must be set.
                bool isFVChiffre = ValreRiaIni.ChiffreID.StartsWith("fv", StringComparison.OrdinalIgnoreCase) ||
                                   ValreRiaIni.ChiffreID.StartsWith("cv", StringComparison.OrdinalIgnoreCase);
                // Cached in the field, because the buttons and the checkbox handlers test it later
                // instead of looking the user up again.
                ownUserName = OptionsHelper.GetUserFileInfo(OptionsHelper.SearchForOwnUserPicture()).userName;

                if (isFVChiffre ||
                    ValreRiaIni.TitleCheck != "FNDIVAxmJN4Pjr7tYP0kq7G7wXKE9rfqYQLqAYbsxtI=" &&
                    ValreRiaIni.TitleCheck != "" &&
                    (ValreRiaIni.FENBETECUser != "" || ownUserName != ""))
                {
                    // The e-mail channel is unlocked here, before the session check, so it stays
                    // usable even when the WLAN channel is locked for a remote session.
                    cbEMail.Tag = null;
                    string sessionName = Environment.GetEnvironmentVariable("SESSIONNAME");
                    // The first three characters of SESSIONNAME are compared without regard to
                    // case, so a value such as "RDP-Tcp#0" gives "RDP" and locks WLAN; a null or
                    // shorter value skips the check.
                    if (sessionName != null && sessionName.Length >= 3 &&
                        (new string [] { "ICA", "RDP" }).Contains(sessionName.Substring(0, 3), StringComparer.OrdinalIgnoreCase))
                    {
                        this.cbWLAN.IsEnabled = false;
                        this.cbWLAN.Tag = DisabledTag;
                        this.cbWLAN.IsChecked = false;
                        // The return still passes through the finally block, so the saving guard
                        // is turned back on.
                        return;
                    }

                    cbWLAN.Tag = null;
                    cbWLAN.IsEnabled = true;
                }
                else
                {
                    // Logs why both channels are locked; the TitleCheck state is given only as
                    // empty, positive or negative.
                    DebugFile.SetDebugText("", 4, "TabValreRiaApp.RefreshCommunicationChannels",
                        "Disable – isFVChiffre=" + isFVChiffre.ToString() +
                        " TitleCheck:" + (string.IsNullOrEmpty(ValreRiaIni.TitleCheck) ? "empty" :
                                          ValreRiaIni.TitleCheck != "FNDIVAxmJN4Pjr7tYP0kq7G7wXKE9rfqYQLqAYbsxtI=" ? "positive" : "negative" ) +
                        " FENBETECUser=\"" + ValreRiaIni.FENBETECUser + "\"" +
                        " ownUserName=\"" + ownUserName + "\"", false);
                    // The stored values are cleared directly because the saving guard is off and
                    // the Unchecked handlers will not store anything.
                    ValreRiaIni.DesyWLAN = false;
                    ValreRiaIni.ChannelEMailActivated = false;
                    cbEMail.IsChecked = false;
                    cbWLAN.IsChecked = false;
                    // Both tags are set so that later Checked events reset the boxes and Unchecked
                    // events leave the stored values alone.
                    cbEMail.Tag = DisabledTag;
                    cbWLAN.Tag = DisabledTag;
                }
            }
            finally
            {
                SavingEnabled = true;
            }
        }

        #endregion
        #region Button ValreRiaGo

        private void btnInstallApp_Click(object sender, RoutedEventArgs e)
        {
            // Stops with a message unless a user name is known and at least one channel box is
            // checked.
            if (!CheckUserAndChannels())
                return;

            // The download window opens modally with the cached parent handle as owner.
            OptionsHelper.WithoutFolderCheck(ProcessingKey, () =>
                                                            new DownloadValreRiaAppWindow(parentWindowHandle).ShowDialog());
        }

        private void btnConnectToGoApp_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckUserAndChannels())
                return;

            bool enableQrCode = false;
            if (ownUserName != "")
            {
                // An already active channel is enough for the QR code connection.
                if (ValreRiaIni.ChannelEMailActivated || ValreRiaIni.DesyWLAN)
                    enableQrCode = true;
                else if (this.cbWLAN.Tag != DisabledTag)
                {
                    this.cbWLAN.IsChecked = true;
                    if (cbWLAN.IsChecked == true)
                        enableQrCode = true;
                }
            }
            // The connection is not started while ValreRiaIni.ContactWindow is set; an e-mail
            // address is passed only when the e-mail channel is active, otherwise an empty channel
            // ID.
            if (enableQrCode && !ValreRiaIni.ContactWindow)
                Helper.LaunchValreRiaQRCodeConnection(userName: ownUserName,
                                                      channelID: ValreRiaIni.ChannelEMailActivated ? ValreRiaIni.DeSyncYourEMailAdress : "",
                                                      productCode: OptionsHelper.GetProductCode());
        }
        #endregion
        #region RadioButtonsGoSpeicherordner

        /// <summary>
        /// Validates whether the user name is defined, goes then to check whether at least one or no connection channel  is activated.
        /// </summary>
        /// <returns></returns>
        private bool CheckUserAndChannels()
        {
            // The user name is checked first, so with neither a user nor a channel only the
            // combined no-user message appears.
            if (string.IsNullOrEmpty(ownUserName))
            {
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(
                        parentWindowHandle,
                        Localization.ucOptionTabValreRiaApp.MsgNoUserNameNoChannel));
            }
            else if (cbWLAN.IsChecked == false && cbEMail.IsChecked == false)
            {
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(
                        parentWindowHandle,
                        Localization.ucOptionTabValreRiaApp.MsgNoChannel));
            }
            else
                return true;
            // Reached only after one of the two messages was shown.
            return false;
        }

        private void rbOptionGoImportRecipientFolder_Checked(object sender, RoutedEventArgs e)
        {
            // Before loading or during InitializeSettings the stored value is not touched.
            if (SavingEnabled)
            {
                // The restart notice comes before the value is stored, and the new import way 14
                // is then also sent to the host.
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(
                    parentWindowHandle,
                    Localization.ucOptionsBridge.MsgRestartProgram,
                    Localization.ucOptionsBridge.MsgHeaderRestartProgram));
                ValreRiaIni.ImportWay = 14;
                OnProcessingKey(ProcessingDNWFKeys.DataFolderTabChangeImportWay, 14);
            }
        }

        private void rbOptionGoImportSenderFolder_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(
                    parentWindowHandle,
                    Localization.ucOptionsBridge.MsgRestartProgram,
                    Localization.ucOptionsBridge.MsgHeaderRestartProgram));
                // Stores the sender import way 8, the same value InitializeSettings uses as its
                // fallback.
                ValreRiaIni.ImportWay = 8;
                OnProcessingKey(ProcessingDNWFKeys.DataFolderTabChangeImportWay, 8);
            }
        }

        public string InfoTextDescription { get; set; }

        public string InfoTextHeader { get; set; }

        /// <summary>
        /// Fills the info popup from the clicked info rectangle; e.Handled stops the click from
        /// reaching other handlers.
        /// </summary>
        private void info_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var rect = (System.Windows.Shapes.Rectangle)sender;
            InfoTextHeader = Localization.OptionViewWPF.TabValreRiaApp;
            // A rectangle with another name keeps the description from the previous click while
            // the header is still reset.
            switch (rect.Name)
            {
                case "infoGoImportFolder":
                    InfoTextDescription = Localization.OptionViewInfoMessages.OptionInfo_ValreRiaGoSpeicherordner;
                    break;
                case "infoHeaderValreRiaGo":
                    InfoTextDescription = Localization.OptionViewInfoMessages.OptionInfo_Benutzer_Kanäle;
                    break;
            }

            // Both change notices are raised and the control then becomes its own DataContext, so
            // the popup bindings read the new header and description.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.InfoTextHeader)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.InfoTextDescription)));
            this.DataContext = this;
            this.InfoPoint.IsOpen = true;
        }
        #endregion
        #region Checkboxes

        #region Serverless

        private void cbWLAN_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                // The user folder flag is set before the checks below and stays set even when the
                // check is refused.
                if (!ValreRiaIni.CreateUserFolder)
                {
                    ValreRiaIni.CreateUserFolder = true;
                }
                // On refusal the box is unchecked again; that raises cbWLAN_Unchecked, which,
                // unless the tag holds DisabledTag, writes DesyWLAN false and sends the close key.
                if (!CheckUserIsSet() || this.cbWLAN.Tag == DisabledTag || !DNGoUpgradeCheck())
                {
                    cbWLAN.IsChecked = false;
                    return;
                }
                ValreRiaIni.DesyWLAN = true;
                // The typist tree refresh is sent only when the e-mail channel is off.
                bool refreshTreeview = ValreRiaIni.ChannelEMailActivated ? false : true;
                int delayTime = 1000;
                // The 1000 is passed as the key value of the activate key.
                OnProcessingKey(ProcessingDNWFKeys.FENBETECUserTabActivateMobileSync, delayTime);
                OnProcessingKey(ProcessingDNWFKeys.FENBETECUserTabRefreshToolBarFENBETEC, "");
                if (refreshTreeview)
                {
                    OnProcessingKey(ProcessingDNWFKeys.FENBETECUserTabRefreshTypistTree, "");
                }
            }
        }
        /// <summary>
        /// Shows the no-user message and returns false when the cached user name is empty or null;
        /// otherwise returns true without a message.
        /// </summary>
        private bool CheckUserIsSet()
        {
            if (string.IsNullOrEmpty(ownUserName))
            {
                OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(
                        parentWindowHandle,
                        Localization.ucOptionTabValreRiaApp.MsgNoUserName));
            }
            else
            {
                return true;
            }
            return false;
        }

        private void cbWLAN_Unchecked(object sender, RoutedEventArgs e)
        {
            // A box locked by DisabledTag is unchecked from code in RefreshCommunicationChannels,
            // and this guard keeps such changes from reaching the settings or the host.
            if (SavingEnabled && this.cbWLAN.Tag != DisabledTag)
            {
                ValreRiaIni.DesyWLAN = false;
                OnProcessingKey(ProcessingDNWFKeys.FENBETECUserTabCloseMobileSync, "");
            }
        }
        #endregion

        #region IRC
        private void cbIRC_Checked(object sender, RoutedEventArgs e)
        {
            // While saving is off the stored IRC state and the connection are left alone.
            if (!SavingEnabled)
                return;
            ValreRiaIni.ChannelIRCActivated = true;
            ContactManager.DelayedIrcConnect();
        }

        private void cbIRC_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SavingEnabled)
                return;
            ValreRiaIni.ChannelIRCActivated = false;
            ContactManager.DelayedIrcDisconnect();
        }
        #endregion

        #region WAN
        /// <summary>
        /// Returns true on every path, so the callers' guards never stop on this check. With
        /// registration data it also queries the subscriptions, and an exception from that query
        /// falls back to the stored product flags.
        /// </summary>
        private bool DNGoUpgradeCheck()
        {
            CentralFENBETECStoreProducts CentralFENBETECProducts = (CentralFENBETECStoreProducts)ValreRiaIni.SubscribedCentralProducts;
            // A DNOffice subscription in the stored flags skips the query.
            if (CentralFENBETECProducts.HasFlag(CentralFENBETECStoreProducts.DNOffice)) { return true; } // Upgrade nicht notwenig wenn DN Office bereits abonniert
            System.Collections.Generic.IDictionary<CentralFENBETECStoreProducts, DevicesRegistry> devices;
            FENBETECRegistrationDataV0 registration = FENBETECRegistrationData.ParseIniValue(null) as FENBETECRegistrationDataV0;
            if (registration != null)
            {
                try
                {
                    CentralFENBETECProducts = FENBETECAboServices.CheckDNOfficeSubscriptions(registration.FENBETECUserNumber.ToString(), registration.FENBETECPassword, false, out devices, CentralFENBETECStoreProducts.DNGoUpgrade);
                }
                catch { CentralFENBETECProducts = (CentralFENBETECStoreProducts)ValreRiaIni.SubscribedCentralProducts; }
            }
            return true;
        }

        private void cbEMail_Checked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled)
            {
                // Set before the checks and kept even when the check is refused.
                ValreRiaIni.CreateUserFolder = true;
                if (!CheckUserIsSet() || this.cbEMail.Tag == DisabledTag || !DNGoUpgradeCheck())
                {
                    cbEMail.IsChecked = false;
                    return;
                }
                // The channel becomes active only if the settings dialog confirms and the settings
                // are complete; otherwise CheckChannelEMail unchecks the box again.
                CheckChannelEMail();
            }
        }

        private void cbEMail_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SavingEnabled && this.cbEMail.Tag != DisabledTag)
            {
                // Only the stored flag is cleared; no key is sent to the host here.
                ValreRiaIni.ChannelEMailActivated = false;
            }
        }

        /// <summary>
        /// A right click on an active, unlocked e-mail box reopens the settings with provider data
        /// shown, and cancelling it leaves the channel active.
        /// </summary>
        private void cbEMail_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (this.cbEMail.IsChecked == true && this.cbEMail.Tag != DisabledTag)
            {
                CheckChannelEMail(showProviderData: true, dontReallyCancel: true);
            }
        }

        private void CheckChannelEMail(bool showProviderData = false, bool dontReallyCancel = false)
        {
            // When Get45orNewerFromRegistry returns false nothing happens, so a newly checked box
            // stays checked while the stored flag is not set.
            if (OptionsHelper.Get45orNewerFromRegistry())
            {
                // ChannelEMailConfigured is evaluated only after the dialog returns true, because
                // of the short-circuit &&.
                if (OptionsHelper.WithoutFolderCheck(ProcessingKey, () => OptionsHelper.ShowEMailSettingsDialog(parentWindowHandle, false, showProviderData) && ChannelEMailConfigured()))
                {
                    // After activation the host refreshes the toolbar and the typist tree and then
                    // starts the provider import, in that order.
                    ValreRiaIni.ChannelEMailActivated = true;
                    OnProcessingKey(ProcessingDNWFKeys.FENBETECUserTabRefreshToolBarFENBETEC, "");
                    OnProcessingKey(ProcessingDNWFKeys.FENBETECUserTabRefreshTypistTree, "");
                    OnProcessingKey(ProcessingDNWFKeys.FENBETECUserTabImportFromProvider, "");
                }
                else if (!dontReallyCancel)
                {
                    // Reached on a cancelled or incomplete setup during a normal check, so the box
                    // does not show an inactive channel as checked.
                    cbEMail.IsChecked = false;
                }
            }
        }

        private bool ChannelEMailConfigured()
        {
            bool ChannelEMailConfigured = false;

            // Needs a checked provider, an address and password, and either Exchange or both POP3
            // and SMTP servers with non-zero ports. In player mode the ChiffreID must also start
            // with cd, fv or cv in any case; the Substring call throws on an ID shorter than two
            // characters, and it runs only in player mode.
            if (ValreRiaIni.ProviderChecked &&
               ValreRiaIni.DeSyncYourEMailAdress != "" &&
               ValreRiaIni.DeSyncYourAccountPassword != "" &&
               ((ValreRiaIni.DeSyncUseExchange ||
                (ValreRiaIni.DeSyncYourPOPServer != "" && ValreRiaIni.DeSyncPortPOP3 != 0 &&
                 ValreRiaIni.DeSyncYourSMTPServer != "" && ValreRiaIni.DeSyncPortSMTP != 0)) &&
               ((OptionsHelper.IsPlayer &&
                (ValreRiaIni.ChiffreID.ToLower().Substring(0, 2) == "cd" ||
                 ValreRiaIni.ChiffreID.ToLower().Substring(0, 2) == "fv" ||
                 ValreRiaIni.ChiffreID.ToLower().Substring(0, 2) == "cv")) ||
               !OptionsHelper.IsPlayer)))
            {
                ChannelEMailConfigured = true;
            }
            return ChannelEMailConfigured;
        }
        #endregion
        #endregion
        #region Protocol
        private void btnWLANProtocol_Click(object sender, RoutedEventArgs e)
        {
            // The trailing space is part of the file name prefix and must match the case labels in
            // GetLogFile.
            GetLogFile("DeSyncIntern ");
        }
        private void btnEMailProtocol_Click(object sender, RoutedEventArgs e)
        {
            GetLogFile("DeSyncExtern ");
        }

        /// <summary>
        /// Collects the log files for one channel, then either shows that channel's calendar
        /// limited to the days with logs or shows a no-files message; returns whether any file was
        /// found.
        /// </summary>
        private bool GetLogFile(string BaseFilename)
        {
            int jahr, monat, tag;
            string tempFilename;
            var pos = 0;
            var gotLogFile = false;
            this.LogFiles = new List<LogFile>();

            // Both protocol rows are collapsed to 50 pixels and both calendars hidden first, so at
            // most one calendar is open after the call.
            var row = Grid.GetRow(this.btnWLANProtocol);
            this.OptionsDataFolder.RowDefinitions[row].Height = new GridLength(50, GridUnitType.Pixel);
            this.calWLAN.Visibility = Visibility.Hidden;

            row = Grid.GetRow(this.btnEMailProtocol);
            this.OptionsDataFolder.RowDefinitions[row].Height = new GridLength(50, GridUnitType.Pixel);
            this.calEMail.Visibility = Visibility.Hidden;

            var filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\ValreRia\\Log";
            LogFiles.Clear();
            if (Directory.Exists(filePath) == true)
            {
                var files = Directory.GetFiles(filePath, BaseFilename + "*.txt");
                foreach (var file in files)
                {
                    LogFile logFile;
                    logFile.Filename = file;

                    // The rest of the name after the prefix is taken without regard to case, and
                    // the extension is removed below.
                    tempFilename = file.Substring(file.ToLower().IndexOf(BaseFilename.ToLower()) + BaseFilename.Length);
                    pos = tempFilename.LastIndexOf(".");
                    if (pos > 0)
                    {
                        tempFilename = tempFilename.Substring(0, pos);
                        // Only a stem of exactly ten characters is used: year from characters 0–3,
                        // month 5–6 and day 8–9, with the characters at 4 and 7 skipped as
                        // separators. Non-digits there make Convert.ToInt16 throw, and an invalid
                        // month or day makes the DateTime constructor throw; neither is caught
                        // here.
                        if (tempFilename.Length == 10)
                        {
                            jahr = Convert.ToInt16(tempFilename.Substring(0, 4));
                            monat = Convert.ToInt16(tempFilename.Substring(5, 2));
                            tag = Convert.ToInt16(tempFilename.Substring(8, 2));
                            logFile.CreationDate = new DateTime(jahr, monat, tag);
                            LogFiles.Add(logFile);
                        }
                    }
                }
            }
            if (LogFiles.Count > 0)
            {
                // Sorted by date so that First and Last give the earliest and latest log days for
                // the calendar range.
                LogFiles.Sort((x, y) => x.CreationDate.CompareTo(y.CreationDate));
                // The placeholder calendar is replaced in both cases, since only the two prefixes
                // above reach this method.
                var selCal = new Calendar();
                row = 0;
                switch (BaseFilename)
                {
                    case "DeSyncIntern ":
                        row = Grid.GetRow(this.btnWLANProtocol);
                        selCal = this.calWLAN;
                        break;
                    case "DeSyncExtern ":
                        row = Grid.GetRow(this.btnEMailProtocol);
                        selCal = this.calEMail;
                        break;
                }
                selCal.DisplayDateStart = LogFiles.First().CreationDate;
                selCal.DisplayDateEnd = LogFiles.Last().CreationDate;
                // The shown month is the current date clamped into the log range: after the last
                // log day the last day is shown, before the first the first.
                if (DateTime.Now > LogFiles.Last().CreationDate)
                {
                    selCal.DisplayDate = LogFiles.Last().CreationDate;
                }
                else
                {
                    if (DateTime.Now < LogFiles.First().CreationDate)
                    {
                        selCal.DisplayDate = LogFiles.First().CreationDate;
                    }
                    else
                    {
                        selCal.DisplayDate = DateTime.Now;
                    }
                }

                // Every day in the range without a log file is blacked out, so only days with a
                // file can be picked; with logs on days 1 and 4 of a month, days 2 and 3 become
                // unselectable.
                for (var date = LogFiles.First().CreationDate; date <= LogFiles.Last().CreationDate; date = date.AddDays(1))
                {
                    var dateFound = LogFiles.Any(item => item.CreationDate == date);
                    if (!dateFound)
                    {
                        selCal.BlackoutDates.Add(new CalendarDateRange(date));
                    }
                }

                // The row grows to fit the calendar now made visible.
                this.OptionsDataFolder.RowDefinitions[row].Height = new GridLength(1, GridUnitType.Auto);
                selCal.Visibility = Visibility.Visible;
                gotLogFile = true;
            }
            else
            {
                // Another prefix would show no message and return false.
                switch (BaseFilename)
                {
                    case "DeSyncIntern ":
                        OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(
                                parentWindowHandle,
                                Localization.ucOptionTabFENBETECUser.MsgNoProtocolFilesWLAN,
                                Localization.ucOptionTabFENBETECUser.MsgNoProtocolFilesHeader));
                        break;
                    case "DeSyncExtern ":
                        OptionsHelper.WithoutFolderCheck(ProcessingKey, () => MessageWindow.ShowMessage(
                                parentWindowHandle,
                                Localization.ucOptionTabFENBETECUser.MsgNoProtocolFilesEMail,
                                Localization.ucOptionTabFENBETECUser.MsgNoProtocolFilesHeader));
                        break;
                    default:
                        break;
                }
            }
            return gotLogFile;
        }
        private void OpenProtocolFile(Calendar thisCalender)
        {
            // The flag blocks nested calls while a file is being opened, since hiding the calendar
            // and the host call may raise further calendar events.
            if (calenderShown == false)
            {
                if (thisCalender.SelectedDate != null)
                {
                    this.calenderShown = true;
                    // Blackout dates leave only days with a log entry selectable, so the search
                    // finds the file of the chosen day.
                    var filename = this.LogFiles.Find(item => item.CreationDate == thisCalender.SelectedDate.Value).Filename;
                    var date = thisCalender.SelectedDate.Value;
                    thisCalender.Visibility = Visibility.Hidden;
                    var rowheader = "";
                    var row = 0;
                    switch (thisCalender.Name)
                    {
                        case "calWLAN":
                            row = Grid.GetRow(this.btnWLANProtocol);
                            this.OptionsDataFolder.RowDefinitions[row].Height = new GridLength(50, GridUnitType.Pixel);
                            this.calWLAN.Visibility = Visibility.Hidden;
                            // The header shows the channel name and the day in dd.MM.yyyy.
                            rowheader = Localization.ucOptionTabFENBETECUser.RowWLANProtocol + ": " + date.ToString("dd.MM.yyyy");
                            break;
                        case "calEMail":
                            row = Grid.GetRow(this.btnEMailProtocol);
                            this.OptionsDataFolder.RowDefinitions[row].Height = new GridLength(50, GridUnitType.Pixel);
                            this.calEMail.Visibility = Visibility.Hidden;
                            rowheader = Localization.ucOptionTabFENBETECUser.RowEMailProtocol + ": " + date.ToString("dd.MM.yyyy");
                            break;
                    }

                    var ProtocolFileParam = new OptionsHelper.ProtocolFile(filename,
                                                                           rowheader);
                    // The host opens the file; this control only passes the path and header.
                    OnProcessingKey(ProcessingDNWFKeys.FENBETECUserTabOpenProtocolFile, ProtocolFileParam);

                    this.calenderShown = false;
                }
            }
        }

        private void calWLAN_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            this.OpenProtocolFile(this.calWLAN);
            // Releases the mouse capture that the calendar keeps after a date click, so the next
            // click reaches other controls directly.
            Mouse.Capture(null);
        }

        private void calEMail_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            this.OpenProtocolFile(this.calEMail);
            Mouse.Capture(null);
        }

        private void calWLAN_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Handles a click on the day that is already selected, which raises no
            // SelectedDatesChanged; the capture held by a CalendarItem marks a click inside the
            // calendar grid.
            if (Mouse.Captured is CalendarItem)
            {
                this.OpenProtocolFile(this.calWLAN);
                Mouse.Capture(null);
            }
        }

        private void calEMail_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.Captured is CalendarItem)
            {
                this.OpenProtocolFile(this.calEMail);
                Mouse.Capture(null);
            }
        }
        #endregion

        #region Property Changed
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Routing zum Keylistener der ValreRiaSyncWindow - um dort weitere Events abfangen zu lassen um sie auch für DNWF zu nutzen
        /// </summary>
        /// <param name="processKey">Welcher Key soll abgearbeitet werden</param>
        /// <param name="keyValue">welche Werte daraus werden benötigt</param>
        protected object OnProcessingKey(ProcessingDNWFKeys processKey, Object keyValue)
        {
            // Returns whatever the host's handler returns, or null when no handler is attached, so
            // the keys are simply dropped without a host.
            if (ProcessingKey != null)
            {
                return ProcessingKey(processKey, keyValue);
            }
            return null;
        }

        /// <summary>
        /// Marking the event handled would stop the radio button from being selected; since
        /// DNGoUpgradeCheck returns true on every path, the click always goes through.
        /// </summary>
        private void rbOptionGoImport_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Abo Check für genau diesen Button/Info hier
            if (!DNGoUpgradeCheck())
                e.Handled = true;
        }
    }
}
