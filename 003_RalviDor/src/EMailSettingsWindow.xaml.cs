/*
 * Runs a WPF dialog that collects the settings for one mail account: an address, a password, and
 * either an Exchange login name or IMAP and SMTP servers, ports and login names. OK accepts these
 * settings only after a live account test has passed. The caller sets the public properties before
 * showing the dialog, and Window_Loaded then calls FillControls, which copies them into the
 * controls and into the Tested* fields. TestAccount validates the input and starts an ImapSmtpTest
 * or an ExchangeTest. The events of that test come from its own thread and are passed on through
 * the Dispatcher, and the handlers ignore any test that is no longer the current AccountTest. Any
 * later edit that differs from the Tested* values sets TestResult back to false, and OK then
 * copies the validated values back to the properties and sets DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using RalviDor.Localization;
using RalviDor.UserControls;


namespace RalviDor
{
    public partial class EMailSettingsWindow : Window, System.Windows.Forms.IWin32Window
    {
        /// User submitted email address
        public string EMailAddress { get; set; }

        /// User submitted mail password
        public string Password { get; set; }

        /// <summary>
        /// Works both ways: FillControls reads it to choose the mode when the dialog loads, and a
        /// successful OK overwrites it with the current ExchangeMode.
        /// </summary>
        public bool UseExchange { get; set; }

        /// User submitted Exchange name, without domain: Test
        public string ExchangeName { get; set; }

        /// User submitted IMAP server name, without prefix: posteo.de
        public string IMAPServer { get; set; }

        /// User submitted IMAP port: 993
        public int IMAPPort { get; set; }

        /// User submitted IMAP name, without domain: Test
        public string IMAPName { get; set; }

        /// Automatically derived from User submitted IMAP port and IMAP server
        public IMAPEncryption IMAPEncryption { get; set; }


        /// User submitted SMTP server name, without prefix: posteo.de
        public string SMTPServer { get; set; }

        /// User submitted SMTP port: 587
        public int SMTPPort { get; set; }

        /// User submitted SMTP name, without domain: Test
        public string SMTPName { get; set; }

        /// Automatically derived from User submitted SMTP port and SMTP server
        public SMTPEncryption SMTPEncryption { get; set; }

        /// <summary>
        /// While false, the IMAP/SMTP grid is collapsed whenever a known EMailProvider is selected.
        /// It is set to true after a failed or user-canceled IMAP/SMTP test, after a test fails to
        /// start, or when a detected provider has a port of 0, so that the server data becomes
        /// visible and editable.
        /// </summary>
        public bool ShowKnownProviderData { get; set; }

        /// <summary>
        /// Gives a bool view of TestResult that is true only for a finished, successful test.
        /// Assigning false goes through the TestResult setter, so it also cancels a running test
        /// and refreshes the UI.
        /// </summary>
        public bool TestSuccessful
        {
            get { return TestResult == true; }
            private set { TestResult = value; }
        }

        /// true = success, false = failure, null = in progress
        public bool? TestResult
        {
            get { return _TestResult; }
            // Every assignment updates the UI. Null means a test is running: the spinner animation
            // starts and OK and Test are disabled. True or false stops the spinner and enables
            // both buttons. Only true shows the success border and the success tooltip.
            private set
            {
                // Setting false while a test runs cancels that test. Its later Completed event
                // then either reports a canceled test or is dropped because AccountTest no longer
                // refers to it.
                if (value == false) AccountTest?.Cancel();
                _TestResult = value;

                if (value != null)
                {
                    imgTestInProgress.Visibility = Visibility.Hidden;
                    TestInProgressAnimation.Stop(this);
                }
                else
                {
                    TestInProgressAnimation.Begin(this, true);
                    imgTestInProgress.Visibility = Visibility.Visible;
                }
                brdTestSuccessful.Visibility = (value == true) ? Visibility.Visible : Visibility.Hidden;
                // Keeping both buttons disabled while the value is null means neither button can
                // start a second test during a running one.
                btnOK.IsEnabled = btnTestAccount.IsEnabled = value != null;
                btnTestAccount.ToolTip = (value == true) ? Localization.EMailSettings.TestSuccessfulToolTip : null;
            }
        }
        /// <summary>
        /// Starts at false, so on a new dialog the first press of OK runs a test instead of
        /// accepting.
        /// </summary>
        bool? _TestResult = false;

        /// <summary>
        /// Implements IWin32Window explicitly, so this window can be handed to WinForms APIs that
        /// expect an owner window. WindowInteropHelper supplies the native handle.
        /// </summary>
        nint System.Windows.Forms.IWin32Window.Handle => new System.Windows.Interop.WindowInteropHelper(this).Handle;

        bool _ExchangeMode;

        /// <summary>
        /// The setter keeps the two toggle buttons opposite to each other and refreshes which data
        /// grid is visible. It clears a success only when the new mode differs from
        /// TestedUsingExchange, so switching back to the tested mode does not clear a success by
        /// itself.
        /// </summary>
        private bool ExchangeMode
        {
            get { return _ExchangeMode; }

            set
            {
                _ExchangeMode = value;
                tgbIMAPSMTP.IsChecked = !value;
                tgbExchange.IsChecked = value;
                UpdateProviderDataVisibility();
                if (value != TestedUsingExchange) TestSuccessful = false;
            }
        }

        MailProviderQuery_TB ProviderQuery
        {
            get { return _ProviderQuery; }
            // Replacing the query with a different object cancels the old one first. Assigning
            // null, as Window_Closed does, only cancels the running query.
            set { if (value != _ProviderQuery) _ProviderQuery?.Cancel(); _ProviderQuery = value; }
        }
        MailProviderQuery_TB _ProviderQuery;

        /// <summary>
        /// Maps each known mail domain, ignoring case, to the index of its provider's item in
        /// cmbProvider. Several domains can share one index. KnownProviderIndex returns 0 when no
        /// provider matches, and txtEMail_LostFocus selects 0 for an unknown domain.
        /// </summary>
        Dictionary<string, int> DomainIndices;

        #region Konstruktor

        public EMailSettingsWindow()
        {
            InitializeComponent();
            // Looked up as a window resource so that the TestResult setter can start and stop the
            // spinner animation on this window.
            TestInProgressAnimation = TryFindResource("TestInProgressAnimation") as Storyboard;

            // The order of this list matters. AddKnownProvider lets a later provider take over a
            // domain that an earlier one already registered, and removes an earlier item once it
            // owns no domain.
            var knownProviders = new EMailProvider[] {
                EMailProvider.AolCom, EMailProvider.AolDe, EMailProvider.Arcor, EMailProvider.DeSync, EMailProvider.Freenet,
                EMailProvider.Gmail, EMailProvider.GMX, EMailProvider.ICloud, EMailProvider.Jaldelia, EMailProvider.MailDe,
                EMailProvider.Onmicrosoft, EMailProvider.Outlook, EMailProvider.Posteo, EMailProvider.SelvoLioApps, EMailProvider.TOnline,
                EMailProvider.WebDe, EMailProvider.Yahoo };

            // Uses case-insensitive keys, so an address typed in any case still finds its
            // provider.
            DomainIndices = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var knownProvider in knownProviders) AddKnownProvider(knownProvider);

            // -1 means "no port". FillControls shows such a port as an empty text box. A caller
            // that sets the ports after construction replaces this value.
            IMAPPort = SMTPPort = -1;
        }

        /// <summary>
        /// Appends a provider item to cmbProvider, points all of the provider's domains at it, and
        /// returns the new index. Domains already owned by another item are moved to the new item.
        /// An old item that no longer owns any domain is removed, and every stored index above it
        /// is lowered by one. Example: item 1 owns a.de and item 2 owns b.de; adding a provider for
        /// a.de removes item 1, moves b.de from 2 to 1, and adds the new item at 2.
        /// </summary>
        private int AddKnownProvider(EMailProvider provider)
        {
            var indicesToRemove = new List<int>();
            foreach (var domain in provider.Domains)
                if (DomainIndices.ContainsKey(domain))
                {
                    indicesToRemove.Add(DomainIndices[domain]);
                    DomainIndices.Remove(domain);
                };
            // Items are removed from the highest index down, so one removal does not shift the
            // indices still waiting to be removed. An index that some other domain still maps to
            // is kept.
            foreach (var index in indicesToRemove.Where(i => !DomainIndices.ContainsValue(i)).Distinct().OrderByDescending(i => i).ToList())
            {
                cmbProvider.Items.RemoveAt(index);
                foreach (var key in DomainIndices.Keys.ToList())
                    if (DomainIndices[key] > index) DomainIndices[key]--;
            }

            // ItemCollection.Add returns the position of the appended item, and all of the
            // provider's domains then share that position.
            int newIndex = cmbProvider.Items.Add(new ComboBoxItem(){ Content = provider.Name, Tag = provider});
            foreach (var domain in provider.Domains) DomainIndices[domain] = newIndex;
            return newIndex;
        }

        /// <summary>
        /// TestAccount rejects addresses in these domains, and txtEMail_LostFocus warns about them.
        /// Each domain is enclosed in '@' on both sides, so looking up '@' + domain + '@' matches a
        /// whole entry only and never part of a longer domain.
        /// </summary>
        private const string MicrosoftDomains = "@hotmail.com@outlook.com@live.com@hotmail.de@outlook.de@live.de@";

        #endregion

        #region Initialisierung

        /// <summary>
        /// Runs after layout, when ActualHeight is known. It makes the port column at least as wide
        /// as the taller of the IMAP and SMTP rows and gives each provider item the height of the
        /// caption row. It then loads the caller's properties and focuses the address box.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            clmPort.MinWidth = Math.Max(rowIMAP.ActualHeight, rowSMTP.ActualHeight);
            foreach (ComboBoxItem item in cmbProvider.Items.OfType<ComboBoxItem>())
                item.MinHeight = rowIMAPCaption.ActualHeight;

            FillControls();
            txtEMail.Focus();
        }

        /// <summary>
        /// Turns null properties into empty strings first, so that the text boxes never receive
        /// null and the later comparisons with the Tested* fields use comparable strings.
        /// </summary>
        private void FillControls()
        {
            if (EMailAddress == null) EMailAddress = "";
            if (Password == null) Password = "";
            if (ExchangeName == null) ExchangeName = "";
            if (IMAPServer == null) IMAPServer = "";
            if (IMAPName == null) IMAPName = "";
            if (SMTPServer == null) SMTPServer = "";
            if (SMTPName == null) SMTPName = "";

            // A provider is selected only if the address domain, both servers and both ports match
            // its data; otherwise index 0 is selected. This runs before the text boxes are filled,
            // so if the selection handler writes the provider's server data, the caller's values
            // written in the following lines replace it.
            cmbProvider.SelectedIndex = KnownProviderIndex(EMailAddress, IMAPServer, IMAPPort, SMTPServer, SMTPPort);

            // Each value shown in a control is also stored as the Tested* baseline that the
            // LostFocus handlers compare against. TestResult is left as it is, which is false on a
            // new dialog.
            txtEMail.Text = TestedEmailAddress = EMailAddress;
            // Assigning Text just above raised TextChanged. Clearing the flag here means that only
            // an edit by the user makes txtEMail_LostFocus look up the domain.
            EmailAddressUnchanged = true;
            pwbPassword.Password = TestedPassword = Password;
            txtExchangeName.Text = TestedExchangeName = ExchangeName;
            txtIMAPServer.Text = TestedIMAPServer = IMAPServer;
            txtIMAPName.Text = TestedIMAPName = IMAPName;
            TestedIMAPPort = IMAPPort;
            txtIMAPPort.Text = (IMAPPort < 0) ? "" : IMAPPort.ToString();
            txtSMTPServer.Text = TestedSMTPServer = SMTPServer;
            txtSMTPName.Text = TestedSMTPName = SMTPName;
            TestedSMTPPort = SMTPPort;
            txtSMTPPort.Text = (SMTPPort < 0) ? "" : SMTPPort.ToString();
            // Set last because the ExchangeMode setter reads ShowKnownProviderData and the
            // selected provider item to decide which grid to show.
            ExchangeMode = UseExchange;
        }

        /// <summary>
        /// Runs the same match on the current control contents. int.Parse throws on an empty,
        /// non-numeric or too large port, and that case is reported as 0, meaning no known
        /// provider.
        /// </summary>
        private int KnownProviderIndex()
        {
            try { return KnownProviderIndex(FullEMailAddress(), txtIMAPServer.Text, int.Parse(txtIMAPPort.Text),
                                            txtSMTPServer.Text, int.Parse(txtSMTPPort.Text)); }
            catch (FormatException) { return 0; } catch (OverflowException) { return 0; }
        }
        /// <summary>
        /// Returns the combo box index of the provider that owns the address domain, but only if
        /// the IMAP server and port match either the provider's SSL or its TLS data, and the SMTP
        /// server and port do the same. Any other case returns 0. Example: the domain maps to 3,
        /// the IMAP server equals IMAPServerSSL with a port in IMAPPortsSSL, and the SMTP pair
        /// matches the TLS data; the result is 3.
        /// </summary>
        private int KnownProviderIndex(string emailAddress, string imapServer, int imapPort, string smtpServer, int smtpPort)
        {
            var emailDomain = GetEmailDomain(emailAddress);
            if (DomainIndices.TryGetValue(emailDomain, out var cmbIndex))
                if (cmbProvider.Items[cmbIndex] is ComboBoxItem cmbItem && cmbItem.Tag is EMailProvider provider)
                    if ((imapServer == provider.IMAPServerSSL && provider.IMAPPortsSSL.Contains(imapPort) ||
                         imapServer == provider.IMAPServerTLS && provider.IMAPPortsTLS.Contains(imapPort)) &&
                        (smtpServer == provider.SMTPServerTLS && provider.SMTPPortsTLS.Contains(smtpPort) ||
                         smtpServer == provider.SMTPServerSSL && provider.SMTPPortsSSL.Contains(smtpPort)))
                        return DomainIndices[emailDomain];
            return 0;
        }
        /// <summary>
        /// Maps every subdomain of onmicrosoft.com to one wildcard key, so all such addresses find
        /// the same DomainIndices entry. Example: if Helper.GetEMailDomain extracts
        /// 'team.onmicrosoft.com', its length is above 16, and the result is '*' followed by the
        /// last 16 characters, '*.onmicrosoft.com'. The bare '.onmicrosoft.com' is exactly 16
        /// characters long and is returned unchanged.
        /// </summary>
        static string GetEmailDomain(string emailAddress)
        {
            var domain = Helper.GetEMailDomain(emailAddress);
            return (domain?.Length > 16 && domain.EndsWith(".onmicrosoft.com", StringComparison.OrdinalIgnoreCase)) ?
                    "*" + domain.Substring(domain.Length - 16): domain;
        }

        /// <summary>
        /// The IMAP/SMTP grid is hidden in Exchange mode. It is also hidden while a known provider
        /// is selected, unless ShowKnownProviderData is set. In every other case it is shown. The
        /// Exchange grid is shown exactly when Exchange mode is on.
        /// </summary>
        private void UpdateProviderDataVisibility()
        {
            grdImapSmtpData.Visibility = (!(ExchangeMode || (!ShowKnownProviderData &&
                                              (cmbProvider.SelectedItem is ComboBoxItem item) && (item.Tag is EMailProvider))))
                                           ? Visibility.Visible : Visibility.Collapsed;
            grdExchangeData.Visibility = ExchangeMode ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Prüfung

        /// <summary>
        /// The single place that reads the address text; every check and lookup gets the address
        /// through this method.
        /// </summary>
        private string FullEMailAddress() { return txtEMail.Text; }

        /// <summary>
        /// Reads all controls and copies their values to the out parameters before any check, so a
        /// caller such as TestAccount receives them even when validation fails. The checks then run
        /// in a fixed order and stop at the first problem, which shows its message and focuses the
        /// field concerned. Server and port checks apply only outside Exchange mode.
        /// </summary>
        private bool ValidateInput(out string outEMailAddress, out string outPassword, out string outExchangeName,
                                   out string outIMAPServer, out int outIMAPPort, out string outIMAPName,
                                   out string outSMTPServer, out int outSMTPPort, out string outSMTPName)
        {
            var emailAddress = FullEMailAddress();
            var password = pwbPassword.Password;
            var exchangeName = txtExchangeName.Text;
            var imapServer = txtIMAPServer.Text;
            var imapPort = txtIMAPPort.Text;
            var imapName = txtIMAPName.Text;
            var smtpServer = txtSMTPServer.Text;
            var smtpPort = txtSMTPPort.Text;
            var smtpName = txtSMTPName.Text;
            // A port that parses, such as '993', is passed out as 993. Text such as 'abc', or a
            // number too large for int, makes TryParse return false and passes out 0.
            bool valid_imapPort = Int32.TryParse(imapPort, out var imapPortX);
            bool valid_smtpPort = Int32.TryParse(smtpPort, out var smtpPortX);

            (outEMailAddress, outPassword, outExchangeName, outIMAPServer, outIMAPPort, outIMAPName, outSMTPServer,
             outSMTPPort, outSMTPName) =
                (emailAddress, password, exchangeName, imapServer, imapPortX, imapName, smtpServer, smtpPortX, smtpName);

            if (string.IsNullOrEmpty(emailAddress))
            {
                MessageWindow.ShowMessage(this, EMailSettings.ErrorMissingEmailAddress, this.Title);
                txtEMail.Focus();
                return false;
            }
            // Only an '@' somewhere in the text is required here.
            if (!emailAddress.Contains('@'))
            {
                MessageWindow.ShowMessage(this, EMailSettings.ErrorEmailSyntax, this.Title);
                txtEMail.Focus();
                return false;
            }
            if (string.IsNullOrEmpty(password))
            {
                MessageWindow.ShowMessage(this, EMailSettings.ErrorMissingPassword, this.Title);
                pwbPassword.Focus();
                return false;
            }
            if (!ExchangeMode)
            {
                if (string.IsNullOrEmpty(imapServer))
                {
                    MessageWindow.ShowMessage(this, EMailSettings.ErrorMissingIMAPServer, this.Title);
                    txtIMAPServer.Focus();
                    return false;
                }
                if (string.IsNullOrEmpty(imapPort))
                {
                    MessageWindow.ShowMessage(this, EMailSettings.ErrorMissingIMAPPort, this.Title);
                    txtIMAPPort.Focus();
                    return false;
                }
                // Ports from 1 to 65535 are accepted. Values such as '0', '-5' or '70000' parse as
                // numbers but are rejected here.
                if (!valid_imapPort || imapPortX <= 0 || imapPortX > 65535)
                {
                    MessageWindow.ShowMessage(this, EMailSettings.ErrorPortSyntax, this.Title);
                    txtIMAPPort.Focus();
                    return false;
                }
                if (string.IsNullOrEmpty(smtpServer))
                {
                    MessageWindow.ShowMessage(this, EMailSettings.ErrorMissingSMTPServer, this.Title);
                    txtSMTPServer.Focus();
                    return false;
                }
                if (string.IsNullOrEmpty(smtpPort))
                {
                    MessageWindow.ShowMessage(this, EMailSettings.ErrorMissingSMTPPort, this.Title);
                    txtSMTPPort.Focus();
                    return false;
                }
                if (!valid_smtpPort || smtpPortX <= 0 || smtpPortX > 65535)
                {
                    MessageWindow.ShowMessage(this, EMailSettings.ErrorPortSyntax, this.Title);
                    txtSMTPPort.Focus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Holds the values of the last test, or the values loaded by FillControls. The LostFocus
        /// handlers compare the controls with them to decide whether a success still applies.
        /// </summary>
        string TestedEmailAddress, TestedPassword, TestedExchangeName, TestedIMAPServer, TestedSMTPServer;
        int TestedIMAPPort, TestedSMTPPort;
        string TestedIMAPName, TestedSMTPName;
        bool TestedUsingExchange;
        /// <summary>
        /// The test currently running, or null. The event handlers compare the test that reports
        /// with this field and drop events from a test that was canceled or replaced.
        /// </summary>
        AccountTest AccountTest;
        Storyboard TestInProgressAnimation;

        /// <summary>
        /// Clears any earlier success and validates the input into the Tested* fields. It rejects
        /// addresses in MicrosoftDomains, then builds the test for the current mode, hooks its
        /// events and starts it. Results come back later through accountTest_Completed.
        /// </summary>
        private void TestAccount()
        {
            // Setting false first also cancels a test that is still running, so only the new test
            // can report back.
            TestResult = false;
            if (!ValidateInput(out TestedEmailAddress, out TestedPassword, out TestedExchangeName, out TestedIMAPServer,
                               out TestedIMAPPort, out TestedIMAPName, out TestedSMTPServer, out TestedSMTPPort, out TestedSMTPName))
                return;
            // Rejected before any connection is attempted; TestResult stays false.
            if (MicrosoftDomains.Contains("@" + GetEmailDomain(TestedEmailAddress) + "@",
                                          StringComparison.OrdinalIgnoreCase))
            {
                MessageWindow.ShowMessage(this, EMailSettings.ErrorMicrosoftAccount, this.Title);
                return;
            }

            // Cleared before the new test is built, so an exception from its constructor leaves no
            // old test that late events could still match.
            AccountTest = null;
            TestedUsingExchange = ExchangeMode;
            // Records whether the test was started while the Test button had focus; a success then
            // moves focus to OK. The focus handlers of the other controls clear this flag if the
            // user moves on while the test runs.
            FocusOKAfterTest = (Keyboard.FocusedElement == btnTestAccount);
            try
            {
                if (TestedUsingExchange)
                {
                    var exchangeTest = new ExchangeTest(TestedEmailAddress, TestedPassword, TestedExchangeName, null, TimeSpan.FromMinutes(2));
                    exchangeTest.ProgressChanged += exchangeTest_ProgressChanged;
                    AccountTest = exchangeTest;
                }
                else
                {
                    // A setting of '*' is passed to ImapSmtpTest as null; any other value is
                    // passed on unchanged.
                    var deSmtpAuthMethods = ValreRiaIni.DeSyncSMTPAuthMethods;
                    var imapSmtpTest = new ImapSmtpTest(TestedEmailAddress, TestedPassword, TestedIMAPServer, TestedIMAPPort,
                                                        TestedIMAPName, TestedSMTPServer, TestedSMTPPort, TestedSMTPName,
                                                        (deSmtpAuthMethods == "*") ? null : deSmtpAuthMethods, TimeSpan.FromMinutes(2));
                    imapSmtpTest.ProgressChanged += imapSmtpTest_ProgressChanged;
                    AccountTest = imapSmtpTest;
                }
                // Completed is hooked before Start, so a test that finishes at once still reports
                // its result.
                AccountTest.Completed += accountTest_Completed;
                LogEmail(": Start", AccountTest);
                // Set to null before Start, so the spinner runs and the buttons are disabled
                // before any test event can arrive.
                TestResult = null;
                AccountTest.Start();
            }
            catch (Exception ex)
            {
                // Logs the exception type, the HResult in hex when it is nonzero, the message and
                // the account data with the password masked. It then shows the IMAP/SMTP grid so
                // the user can check the server data.
                LogEmail(ex.GetType().Name + " beim Starten eines " + (TestedUsingExchange ? "Exchange" : "E-Mail") + "-Tests (" +
                         MailAccountInfo(TestedEmailAddress, TestedPassword, TestedExchangeName, TestedSMTPName, TestedSMTPServer,
                                         TestedSMTPPort, TestedIMAPName, TestedIMAPServer, TestedIMAPPort) + "): " +
                        ((ex.HResult == 0) ? "" : string.Format("[0x{0:X}] ", ex.HResult)) + ex.Message);
                TestResult = false;
                ShowKnownProviderData = true;
                UpdateProviderDataVisibility();
                MessageWindow.ShowMessage(this, EMailSettings.ErrorAccountTest, this.Title);
            }
        }

        /// <summary>
        /// Enter acts like Tab on text boxes, the password box, combo boxes and the window itself.
        /// Any other element, such as a button, keeps the normal Enter handling.
        /// </summary>
        bool EnterShouldMoveFocus(UIElement uiElement)
        {
            return (uiElement is TextBox) || (uiElement is DNPasswordBox) || (uiElement is ComboBox) || (uiElement == this);
        }
        #endregion

        #region Ereignisse

        /// <summary>
        /// Enter moves focus forward and Shift+Enter moves it back. Marking the key as handled
        /// stops any further handling of that Enter.
        /// </summary>
        void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                if (Keyboard.FocusedElement is UIElement uiElement && EnterShouldMoveFocus(uiElement))
                {
                    uiElement.MoveFocus(new TraversalRequest(Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) ?
                                                              FocusNavigationDirection.Previous : FocusNavigationDirection.Next));
                    e.Handled = true;
                }
        }
        /// <summary>
        /// The matching key release is swallowed as well, so it is not handled further either.
        /// </summary>
        void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                if (Keyboard.FocusedElement is UIElement uiElement && EnterShouldMoveFocus(uiElement))
                    e.Handled = true;
        }

        private void btnTestAccount_Click(object sender, RoutedEventArgs e)
        {
            // Moving focus to the button first runs the LostFocus handler of the field being left
            // before TestAccount reads the controls. It also lets TestAccount see that the button
            // has focus.
            btnTestAccount.Focus();
            TestAccount();
        }

        #region AccountTest Ereignisse

        /// <summary>
        /// The test raises this event on its own thread. BeginInvoke queues the work on the UI
        /// thread, where the window's fields and controls can be used.
        /// </summary>
        void imapSmtpTest_ProgressChanged(ImapSmtpTest test, ImapSmtpTestProgress progress)
        {
            this.Dispatcher.BeginInvoke(() => ImapSmtpTestProgressChanged(test, progress));
        }

        /// <summary>
        /// Only writes log entries; all UI changes happen in the completion handler. Several final
        /// stages share one message.
        /// </summary>
        void ImapSmtpTestProgressChanged(ImapSmtpTest test, ImapSmtpTestProgress progress)
        {
            // Events from a test that was canceled or replaced are dropped.
            if (test != AccountTest) return;
            switch (progress)
            {
                case ImapSmtpTestProgress.SMTP_Connecting:
                    LogEmail("E-Mail-Test beginnt mit SMTP-Test: " + MailAccountInfo(test.EmailAddress, test.Password, null) +
                        " smtp:" + MailServerInfo(test.SMTPName, test.SMTPServer, test.SMTPPort));
                    break;
                case ImapSmtpTestProgress.SMTP_SendingTestMail:
                    LogEmail("E-Mail-Test: Anmeldung am SMTP-Server erfolgreich: Test-E-Mail wird gesendet.");
                    break;
                case ImapSmtpTestProgress.IMAP_Connecting:
                    LogEmail("E-Mail-Test: SMTP-Test erfolgreich, IMAP-Test beginnt: " + MailAccountInfo(test.EmailAddress, test.Password, null) +
                        " imap:" + MailServerInfo(test.IMAPName, test.IMAPServer, test.IMAPPort));
                    break;
                case ImapSmtpTestProgress.IMAP_RetrievingFolders:
                    LogEmail("E-Mail-Test: SMTP-Test erfolgreich, Anmeldung am IMAP-Server erfolgreich.");
                    break;
                case ImapSmtpTestProgress.IMAP_WaitingForTestMail:
                    LogEmail("E-Mail-Test: SMTP-Test erfolgreich; warte auf Eingang der Test-E-Mail.");
                    break;
                case ImapSmtpTestProgress.IMAP_RetrievingTestMail:
                    LogEmail("E-Mail-Test: SMTP-Test erfolgreich; werte eingegangene Test-E-Mail aus.");
                    break;
                case ImapSmtpTestProgress.AccountTestSuccessful:
                case ImapSmtpTestProgress.IMAPTestSuccessful:
                case ImapSmtpTestProgress.IMAP_Closing:
                    LogEmail("E-Mail-Test erfolgreich; trenne vom IMAP-Server: " + MailAccountInfo(test));
                    break;
                case ImapSmtpTestProgress.AccountTestCompleted:
                    LogEmail("E-Mail-Test erfolgreich abgeschlossen.");
                    break;
            }
        }

        /// <summary>
        /// Raised on the test's thread as well and moved to the UI thread in the same way.
        /// </summary>
        void exchangeTest_ProgressChanged(ExchangeTest test, ExchangeTestProgress progress)
        {
            this.Dispatcher.BeginInvoke(() => ExchangeTestProgressChanged(test, progress));
        }

        /// <summary>
        /// Logs each stage of the Exchange test. The Autodiscover entry is marked as the start of
        /// the test only when test.Url is empty.
        /// </summary>
        void ExchangeTestProgressChanged(ExchangeTest test, ExchangeTestProgress progress)
        {
            if (test != AccountTest) return;
            switch (progress)
            {
                case ExchangeTestProgress.ConnectingToKnownUrl:
                    LogEmail("Exchange-Test beginnt: Verbinde zu bekannter URL: " + MailAccountInfo(test));
                    break;
                case ExchangeTestProgress.ConnectingUsingAutodiscover:
                    LogEmail("Exchange-Test" + (string.IsNullOrEmpty(test.Url) ? " beginnt" : "") + ": Verbinde mittels Autodiscover: " + MailAccountInfo(test));
                    break;
                case ExchangeTestProgress.PreparingTest:
                    LogEmail("Exchange-Test: Verbindung hergestellt; Test-Email wird vorbereitet.");
                    break;
                case ExchangeTestProgress.SendingTestMail1:
                    LogEmail("Exchange-Test: Test-Email wird versendet.");
                    break;
                case ExchangeTestProgress.WaitingForTestMail1:
                    LogEmail("Exchange-Test: Warte auf Eingang der Test-Email.");
                    break;
                case ExchangeTestProgress.PreparingTestMail2:
                    LogEmail("Exchange-Test: 1. Test-E-Mail ist eingegangen, diente aber nur der Initialisierung des Nutzerkontos für den Empfang von E-Mails mit ValreRia-Headern; 2. Test-Email wird vorbereitet.");
                    break;
                case ExchangeTestProgress.SendingTestMail2:
                    LogEmail("Exchange-Test: 2. Test-Email wird versendet.");
                    break;
                case ExchangeTestProgress.WaitingForTestMail2:
                    LogEmail("Exchange-Test: Warte auf Eingang der 2. Test-Email.");
                    break;
                case ExchangeTestProgress.EvaluatingTestMail:
                    LogEmail("Exchange-Test: Werte eingegangene Test-E-Mail aus.");
                    break;
                case ExchangeTestProgress.AccountTestSuccessful:
                case ExchangeTestProgress.AccountTestCompleted:
                    LogEmail("Exchange-Test erfolgreich abgeschlossen: " + MailAccountInfo(test));
                    break;
            }
        }

        /// <summary>
        /// Completion is raised on the test's thread as well, so it is also moved to the UI thread.
        /// </summary>
        void accountTest_Completed(AccountTest test)
        {
            this.Dispatcher.BeginInvoke(() => AccountTestCompleted(test));
        }

        /// <summary>
        /// Calls the handler for the concrete test type, but only if the test is still the current
        /// AccountTest.
        /// </summary>
        void AccountTestCompleted(AccountTest test)
        {
            if (test != AccountTest) return;
            if (test is ImapSmtpTest imapSmtpTest) ImapSmtpTestCompleted(imapSmtpTest);
            else if (test is ExchangeTest exchangeTest) ExchangeTestCompleted(exchangeTest);
        }

        /// <summary>
        /// A progress at or beyond AccountTestSuccessful counts as success, but TestResult becomes
        /// true only if the dialog is still in IMAP/SMTP mode. On success the login names the test
        /// reports replace name fields the user filled, and the encryption types the test found are
        /// stored. A failure the user did not cancel shows the server data. Finally the outcome is
        /// logged, and the user is told about a failure only if it was not canceled and the dialog
        /// is in IMAP/SMTP mode.
        /// </summary>
        private void ImapSmtpTestCompleted(ImapSmtpTest test)
        {
            // Depends on the order of the enum values: every stage from AccountTestSuccessful
            // onward is treated as success.
            if (test.Progress >= ImapSmtpTestProgress.AccountTestSuccessful)
            {
                if (!ExchangeMode)
                {
                    TestResult = true;
                    if (FocusOKAfterTest) btnOK.Focus();
                }
                // Only a name field that is not empty is overwritten, and only when the test's
                // name is not an empty string.
                if (txtIMAPName.Text.Length > 0)
                    if (test.IMAPName?.Length != 0) txtIMAPName.Text = test.IMAPName;
                if (txtSMTPName.Text.Length > 0)
                    if (test.SMTPName?.Length != 0) txtSMTPName.Text = test.SMTPName;
                (IMAPEncryption, SMTPEncryption) = (test.IMAPEncryption, test.SMTPEncryption);
            }
            else if (!test.Canceled)
            {
                ShowKnownProviderData = true;
                UpdateProviderDataVisibility();
            }
            // Clearing the reference makes later events from this test be ignored and leaves
            // nothing for Window_Closed to cancel.
            if (AccountTest == test) AccountTest = null;
            // If the mode was switched while the test ran, TestResult is still null at this point.
            // The ??= turns it into false, which stops the spinner and enables the buttons again;
            // a true or false already set is kept.
            TestResult ??= false;

            // Builds the log text. With no Error it reports a timeout while waiting for the test
            // mail, or differences between the sent and received mail, or a failure that has no
            // error; otherwise it is null. With an Error it reports the stage and the exception,
            // and at SMTP_Authenticating also the method used and the methods the server offered.
            // The exception type name is added only if ToString does not already contain it.
            var canceledInfo = test.Canceled ? "(abgebrochenen) " : "";
            var testResult = (test.Error == null) ?
                ((test.Progress == ImapSmtpTestProgress.IMAP_TimedOutWaitingForTestMail) ?
                    "Beim " + canceledInfo + "E-Mail-Test wurde das Timeout erreicht, während auf den Eingang der scheinbar erfolgreich versendeten Test-E-Mail gewartet wurde." :
                 (test.FetchDifferences != null) ?
                    "Die beim " + canceledInfo + "E-Mail-Test empfangene Nachricht weist die folgenden Unterschiede zur gesendeten Test-Nachricht auf, was ggf. zu Problemen führen könnte (gesendet =/= empfangen):" +
                    Environment.NewLine + test.FetchDifferences :
                 (test.Progress < ImapSmtpTestProgress.AccountTestSuccessful && !test.Canceled) ?
                    $"Unbekannter Fehler während des E-Mail-Tests bei {test.Progress} – der Test endete hier ohne Fehler." : null
                ) : $"Fehler während des {canceledInfo}E-Mail-Tests bei {test.Progress}" +
                        ((test.Progress != ImapSmtpTestProgress.SMTP_Authenticating) ? "" :
                            (" (mit Auth-Methode " + (test.SMTPUsedAuthMethod ?? "null") + " aus " +
                             ((test.SMTPServerAuthMethods == null) ? "null" :
                               string.Join(",", test.SMTPServerAuthMethods)) +
                             ((ValreRiaIni.DeSyncSMTPAuthMethods == "*") ? "" :
                               ("; DeSyncSMTPAuthMethods: " + ValreRiaIni.DeSyncSMTPAuthMethods)) + ")")) +
                        ((test.Error.ToString().Contains(test.Error.GetType().Name) ? ": " :
                          (" (" + test.Error.GetType().Name + "): ")) + test.Error.ToString());
            // The leading newline makes LogEmail insert a tab after it, so the text is indented
            // below the account header.
            if (testResult != null) LogEmail(Environment.NewLine + testResult, test);
            // A timeout while waiting for the test mail adds the ErrorMicrosoftAccount text to the
            // timeout message; any other failure shows ErrorAccountTest.
            if (test.Progress < ImapSmtpTestProgress.AccountTestSuccessful && !test.Canceled && !ExchangeMode)
                MessageWindow.ShowMessage(this, (test.Progress == ImapSmtpTestProgress.IMAP_TimedOutWaitingForTestMail) ?
                    EMailSettings.ErrorAccountTestWaitTimeout + Environment.NewLine + Environment.NewLine +
                    EMailSettings.ErrorMicrosoftAccount : EMailSettings.ErrorAccountTest, this.Title);
        }

        /// <summary>
        /// Follows the same steps as ImapSmtpTestCompleted, but success comes from test.Passed and
        /// requires Exchange mode. A failure does not show the IMAP/SMTP grid here.
        /// </summary>
        private void ExchangeTestCompleted(ExchangeTest test)
        {
            if (test.Passed && ExchangeMode)
            {
                TestResult = true;
                if (FocusOKAfterTest) btnOK.Focus();
            }
            if (AccountTest == test) AccountTest = null;
            TestResult ??= false;

            var canceledInfo = test.Canceled ? "(abgebrochenen) " : "";
            var testResult = (test.Error == null) ?
                ((test.Progress == ExchangeTestProgress.TimedOutWaitingForTestMail) ?
                    "Beim " + canceledInfo + "Exchange-Test wurde das Timeout erreicht, während auf den Eingang der scheinbar erfolgreich versendeten Test-Nachricht gewartet wurde." :
                 (test.FetchDifferences != null) ?
                    "Die beim " + canceledInfo + "Exchange-Test empfangene Nachricht weist die folgenden Unterschiede zur gesendeten Test-Nachricht auf, was ggf. zu Problemen führen könnte (gesendet =/= empfangen):" +
                    Environment.NewLine + test.FetchDifferences :
                 (!test.Passed && !test.Canceled) ?
                    $"Unbekannter Fehler während des Exchange-Tests bei {test.Progress} – der Test endete hier erfolglos ohne Fehler." : null
                ) : "Fehler während des " + canceledInfo + "Exchange-Tests" +
                      ((test.Error.ToString().Contains(test.Error.GetType().Name) ? ": " :
                        " (" + test.Error.GetType().Name + "): ") + test.Error.ToString());
            if (testResult != null) LogEmail(Environment.NewLine + testResult, test);
            // The user is told only about a failure that was not canceled while the dialog is in
            // Exchange mode.
            if (!test.Passed && !test.Canceled && ExchangeMode)
                MessageWindow.ShowMessage(this, (test.Progress == ExchangeTestProgress.TimedOutWaitingForTestMail) ?
                    EMailSettings.ErrorAccountTestWaitTimeout + Environment.NewLine +
                    Environment.NewLine + EMailSettings.ErrorMicrosoftAccount : EMailSettings.ErrorAccountTest, this.Title);
        }

        /// <summary>
        /// When a test is given, the message gets the test kind and the account summary as a
        /// prefix. A message that starts with a line break gets a tab right after that break,
        /// unless a tab is already there. Example: "\r\nX" becomes "\r\n\tX" and "\nX" becomes
        /// "\n\tX". A null message is ignored.
        /// </summary>
        static void LogEmail(string logMessage, AccountTest testForInfoText = null)
        {
            if (logMessage == null) return;
            if (testForInfoText != null)
                if (logMessage.StartsWith("\r") || logMessage.StartsWith("\n"))
                {
                    int ind = logMessage.StartsWith("\r\n") ? 2 : 1;
                    if (!logMessage.Substring(ind).StartsWith("\t")) logMessage = logMessage.Insert(ind, "\t");
                }

            // A failed write is retried every 50 ms for up to two seconds, with its exception
            // swallowed; after that the message is dropped. Meanwhile the caller is blocked, which
            // for the dispatched handlers is the UI thread.
            var timeout = DateTime.Now.AddSeconds(2);
            while (logMessage != null && DateTime.Now < timeout)
                try { Helper.LogEmail(((testForInfoText == null) ? "" :
                                       (((testForInfoText is ExchangeTest) ? "Exchange" : "E-Mail") +
                                       "-Test für: " + MailAccountInfo(testForInfoText))) + logMessage, "DTSL");
                      // Setting the message to null after a successful write ends the loop.
                      logMessage = null;
                    }
                catch { Thread.Sleep(50); }
        }

        /// <summary>
        /// All MailAccountInfo overloads end in the three-argument form, which masks the password.
        /// </summary>
        static string MailAccountInfo(ImapSmtpTest test)
        {
            return MailAccountInfo(test.EmailAddress, test.Password, test.SMTPName, test.SMTPServer, test.SMTPPort,
                                   test.IMAPName, test.IMAPServer, test.IMAPPort);
        }
        static string MailAccountInfo(ExchangeTest test)
        {
            return MailAccountInfo(test.EmailAddress, test.Password, test.LoginName, test.Url);
        }
        /// <summary>
        /// Picks the overload by the test's runtime type; any other kind of AccountTest gives null.
        /// </summary>
        static string MailAccountInfo(AccountTest test)
        {
            return (test is ImapSmtpTest) ? MailAccountInfo(test as ImapSmtpTest)  :
                   (test is ExchangeTest) ? MailAccountInfo(test as ExchangeTest) : null;
        }

        /// <summary>
        /// Converts the ports to text and passes on to the string-based form.
        /// </summary>
        static string MailAccountInfo(string emailAddress, string password, string smtpName, string smtpServer, int smtpPort,
                                      string imapName, string imapServer, int imapPort)
        {
            return MailAccountInfo(emailAddress, password, smtpName, smtpServer, smtpPort.ToString(), imapName, imapServer, imapPort.ToString());
        }
        /// <summary>
        /// Calls the full form with no Exchange name.
        /// </summary>
        static string MailAccountInfo(string emailAddress, string password, string smtpName, string smtpServer, string smtpPort,
                                      string imapName, string imapServer, string imapPort)
        {
            return MailAccountInfo(emailAddress, password, null, smtpName, smtpServer, smtpPort, imapName, imapServer, imapPort);
        }

        static string MailAccountInfo(string emailAddress, string password, string exchangeName, string smtpName, string smtpServer, int smtpPort,
                                      string imapName, string imapServer, int imapPort)
        {
            return MailAccountInfo(emailAddress, password, exchangeName, smtpName, smtpServer, smtpPort.ToString(), imapName, imapServer, imapPort.ToString());
        }

        /// <summary>
        /// Produces "address, pw:*** name=x smtp:name@server:port imap:name@server:port"; the name
        /// parts are left out when they are empty.
        /// </summary>
        static string MailAccountInfo(string emailAddress, string password, string exchangeName, string smtpName, string smtpServer, string smtpPort,
                                      string imapName, string imapServer, string imapPort)
        {
            return MailAccountInfo(emailAddress, password, exchangeName) +
                   " smtp:" + MailServerInfo(smtpName, smtpServer, smtpPort) + " imap:" + MailServerInfo(imapName, imapServer, imapPort);
        }

        /// <summary>
        /// Adds " url=..." only when a URL is known.
        /// </summary>
        static string MailAccountInfo(string emailAddress, string password, string exchangeName, string exchangeUrl)
        {
            return MailAccountInfo(emailAddress, password, exchangeName) + (string.IsNullOrEmpty(exchangeUrl) ? "" : " url=" + exchangeUrl);
        }

        static string MailAccountInfo(string emailAddress, string password, string loginName = null)
        {
            return string.Format("{0}, pw:{1}{2}", emailAddress, new string('*', password.Length),
                                                   string.IsNullOrEmpty(loginName) ? "" : " name=" + loginName);
        }

        static string MailServerInfo(string loginName, string server, int port)
        {
            return MailServerInfo(loginName, server, port.ToString());
        }
        static string MailServerInfo(string loginName, string server, string port)
        {
            return string.Format("{0}{1}:{2}", string.IsNullOrEmpty(loginName) ? "" : loginName + "@", server, port);
        }

        #endregion

        #region MailProvider-Abfrage Ereignisse

        /// <summary>
        /// The query completes on another thread, so BeginInvoke moves the handling to the UI
        /// thread.
        /// </summary>
        void providerQuery_Completed(MailProviderQuery_TB query)
        {
            this.Dispatcher.BeginInvoke(() => ProviderQueryCompleted(query));
        }

        /// <summary>
        /// A query with no result adds its domain to UnqueryableDomains, so txtEMail_LostFocus does
        /// not query it again. A detected provider with a port of 0 sets ShowKnownProviderData so
        /// the server data stays visible. The provider is then added and selected, which fills the
        /// server fields.
        /// </summary>
        private void ProviderQueryCompleted(MailProviderQuery_TB query)
        {
            if (query.DetectedProvider == null)
            {
                UnqueryableDomains.Add(query.EMailDomain);
                return;
            }
            // A port of 0 came from a config without one: the emptied list gives the standard
            // port (993, 587), which every mode then takes.
            if (query.DetectedProvider.IMAPPortSSL == 0)
            {
                ShowKnownProviderData = true;
                query.DetectedProvider.IMAPPortsSSL = null;
                var imapPortSSL = query.DetectedProvider.IMAPPortSSL;
                query.DetectedProvider.IMAPPort = imapPortSSL;
            }
            if (query.DetectedProvider.SMTPPortTLS == 0)
            {
                ShowKnownProviderData = true;
                query.DetectedProvider.SMTPPortsTLS = null;
                var smtpPortTLS = query.DetectedProvider.SMTPPortTLS;
                query.DetectedProvider.SMTPPort = smtpPortTLS;
            }

            // Selecting the new item raises cmbProvider_SelectionChanged, which writes the
            // provider's server data and may clear a success.
            cmbProvider.SelectedIndex = AddKnownProvider(query.DetectedProvider);

            // If no element has focus, or focus sits in a text box that is now hidden, focus moves
            // to the Test button.
            var uiElement = Keyboard.FocusedElement;
            if (uiElement == null || (uiElement is TextBox textBox && !textBox.IsVisible))
                btnTestAccount.Focus();
        }

        #endregion

        /// <summary>
        /// OK works in two steps. With no valid test it starts one, and the user presses OK again
        /// after the test passes. While a test runs (null) it does nothing. After a success it
        /// validates again and writes all values back, including the current mode, then sets
        /// DialogResult to true, which closes the dialog.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Focusing OK first runs the LostFocus handler of the field being left, which can set
            // TestResult back to false before it is checked here.
            btnOK.Focus();
            if (TestResult == false)
                TestAccount();
            else if (TestResult == true)
                if (ValidateInput(out var emailAddress, out var password, out var exchangeName, out var imapServer, out var imapPort,
                    out var imapName, out var smtpServer, out var smtpPort, out var smtpName))
                    (EMailAddress, Password, UseExchange, ExchangeName, IMAPServer, IMAPPort, IMAPName, SMTPServer, SMTPPort, SMTPName, DialogResult) =
                    (emailAddress, password, ExchangeMode, exchangeName, imapServer, imapPort, imapName, smtpServer, smtpPort, smtpName, true);
        }

        /// <summary>
        /// If the dialog was not accepted, the backing field is reset directly, without the setter
        /// and its UI updates, so the caller reads TestSuccessful as false. Any running test and
        /// provider query are canceled, and exceptions from canceling are ignored.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (DialogResult != true) _TestResult = false;
            try { AccountTest?.Cancel(); } catch { }
            ProviderQuery = null;
        }

        //ToggleButton Ereignisse ohne Überschreiben des ControlTemplates nutzen, um sich Focus zu holen
        bool FocusOKAfterTest;
        /// <summary>
        /// Clears FocusOKAfterTest, so a later success leaves focus where the user put it.
        /// </summary>
        private void ToggleButton_GotFocus(object sender, RoutedEventArgs e) { FocusOKAfterTest = false; }

        /// <summary>
        /// Switching the mode clears a success only if the new mode differs from the tested one;
        /// see ExchangeMode.
        /// </summary>
        private void tgbIMAPSMTP_Click(object sender, RoutedEventArgs e)
        {
            ExchangeMode = false;
            txtEMail.Focus();
        }

        private void tgbExchange_Click(object sender, RoutedEventArgs e)
        {
            ExchangeMode = true;
            txtEMail.Focus();
        }

        /// <summary>
        /// Choosing a provider writes its server data into the IMAP/SMTP fields. IMAP uses the SSL
        /// data unless the provider lists only TLS ports, and SMTP uses the TLS data unless it
        /// lists only SSL ports. A success is then cleared if any server or port differs from the
        /// Tested* values.
        /// </summary>
        private void cmbProvider_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsInitialized) return;    // cmbProvider.SelectedIndex = in Properties wird sonst übersteuert

            if (cmbProvider.SelectedItem is ComboBoxItem item)
                if (item.Tag is EMailProvider provider)
                {
                    // Example: IMAPPortsSSL empty and IMAPPortsTLS not empty gives true, so
                    // IMAPServerTLS and IMAPPortTLS are used.
                    var useTLSForIMAP = (provider.IMAPPortsSSL.Length == 0) && (provider.IMAPPortsTLS.Length != 0);
                    txtIMAPServer.Text = useTLSForIMAP ? provider.IMAPServerTLS : provider.IMAPServerSSL;
                    txtIMAPPort.Text = (useTLSForIMAP ? provider.IMAPPortTLS : provider.IMAPPortSSL).ToString();
                    var useTLSForSMTP = (provider.SMTPPortsTLS.Length == 0) && (provider.SMTPPortsSSL.Length != 0);
                    txtSMTPServer.Text = useTLSForSMTP ? provider.SMTPServerSSL : provider.SMTPServerTLS;
                    txtSMTPPort.Text = (useTLSForSMTP ? provider.SMTPPortSSL : provider.SMTPPortTLS).ToString();
                }

            // Ports are compared as text with the string form of the tested numbers.
            if (txtIMAPServer.Text != TestedIMAPServer || txtIMAPPort.Text != TestedIMAPPort.ToString() ||
                txtSMTPServer.Text != TestedSMTPServer || txtSMTPPort.Text != TestedSMTPPort.ToString())
                    TestSuccessful = false;
            UpdateProviderDataVisibility();
        }

        /// <summary>
        /// The text box currently being focused by a mouse press, if any. The focus handler skips
        /// select-all for it, so the click can place the caret.
        /// </summary>
        UIElement MouseFocusingOn;
        /// <summary>
        /// A press in a box that does not have focus yet records the box and clears its selection
        /// before focus arrives.
        /// </summary>
        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox txb && !txb.IsKeyboardFocusWithin)
            {
                MouseFocusingOn = txb;
                txb.SelectionLength = 0;
            }
        }
        /// <summary>
        /// Focus from the keyboard selects all text; focus from a mouse click does not.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            FocusOKAfterTest = false;
            if (sender != MouseFocusingOn) (sender as TextBox)?.SelectAll();
        }
        /// <summary>
        /// On release, a plain click that left no selection selects all text, while a drag keeps
        /// the selection it made.
        /// </summary>
        private void TextBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender == MouseFocusingOn)
            {
                MouseFocusingOn = null;
                if (sender is TextBox txb && txb.SelectionLength == 0) txb.SelectAll();
            }
        }
        /// <summary>
        /// Clears a pending mouse focus, so a stale reference cannot block select-all later. The
        /// specific LostFocus handlers call this one first.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (MouseFocusingOn == sender) MouseFocusingOn = null;
        }
        /// <summary>
        /// Any change sets the flag, including the change FillControls makes; FillControls clears
        /// it again afterwards.
        /// </summary>
        private void txtEMail_TextChanged(object sender, TextChangedEventArgs e) {
            EmailAddressUnchanged = false;
        }
        bool EmailAddressUnchanged = true;

        /// <summary>
        /// Domains for which a provider query found nothing; they are not queried again while this
        /// dialog is open.
        /// </summary>
        HashSet<string> UnqueryableDomains = new HashSet<string>();

        /// <summary>
        /// Invalidates a success if the address differs from the tested one. After a user edit, an
        /// address in MicrosoftDomains gets a warning, and a domain in DomainIndices selects its
        /// provider. An unknown domain resets the selection to 0 and starts a provider query,
        /// unless that domain already failed or is already being queried.
        /// </summary>
        private void txtEMail_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox_LostFocus(sender, e);
            if (FullEMailAddress() != TestedEmailAddress) TestSuccessful = false;
            if (!EmailAddressUnchanged)
            {
                var domain = GetEmailDomain(FullEMailAddress());
                if (MicrosoftDomains.Contains("@" + domain + "@", StringComparison.OrdinalIgnoreCase))
                    MessageWindow.ShowMessage(this, EMailSettings.ErrorMicrosoftAccount, this.Title);
                else if (DomainIndices.ContainsKey(domain))
                {
                    // Only a new selection brings new server data and can hide the grid, so focus
                    // is checked only in that case.
                    if (cmbProvider.SelectedIndex != DomainIndices[domain])
                    {
                        cmbProvider.SelectedIndex = DomainIndices[domain];
                        var uiElement = Keyboard.FocusedElement;
                        if (uiElement == null || (uiElement is TextBox textBox && !textBox.IsVisible))
                                btnTestAccount.Focus();
                    }
                }
                else
                {
                    cmbProvider.SelectedIndex = 0;
                    if (!UnqueryableDomains.Contains(domain))
                        if (ProviderQuery == null || ProviderQuery.EMailDomain != domain)
                        {
                            // Assigning through the property cancels a query that is running for a
                            // different domain.
                            ProviderQuery = new MailProviderQuery_TB(domain);
                            ProviderQuery.Completed += providerQuery_Completed;
                            ProviderQuery.Start();
                        }
                }
            }
        }

        private void pwbPassword_GotFocus(object sender, RoutedEventArgs e) { FocusOKAfterTest = false; }

        /// <summary>
        /// Leaving a non-empty password starts a test at once in Exchange mode, or when the current
        /// fields match a known provider. Otherwise the test waits until it is started with Test or
        /// OK.
        /// </summary>
        private void pwbPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (pwbPassword.Password != TestedPassword) TestSuccessful = false;
            if (pwbPassword.Password?.Length > 0)
                if (ExchangeMode || KnownProviderIndex() > 0)
                    TestAccount();
        }

        /// <summary>
        /// A change between an empty name and the tested address, in either direction, keeps a
        /// success; any other change clears it. Example: tested name "" and new text equal to
        /// TestedEmailAddress keeps TestSuccessful.
        /// </summary>
        private void txtExchangeName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox_LostFocus(sender, e);
            if (txtExchangeName.Text != TestedExchangeName)
                if (!(TestedExchangeName?.Length == 0 && txtExchangeName.Text == TestedEmailAddress) &&
                    !(TestedExchangeName == TestedEmailAddress && txtExchangeName.Text?.Length == 0)) TestSuccessful = false;
        }

        private void txtIMAPServer_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox_LostFocus(sender, e);
            if (txtIMAPServer.Text != TestedIMAPServer) TestSuccessful = false;
        }

        private void txtIMAPPort_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox_LostFocus(sender, e);
            if (txtIMAPPort.Text != TestedIMAPPort.ToString()) TestSuccessful = false;
        }

        private void txtIMAPName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox_LostFocus(sender, e);
            // Uses the same rule as txtExchangeName_LostFocus: a change only between empty and the
            // tested address keeps a success.
            if (txtIMAPName.Text != TestedIMAPName)
                if (!(TestedIMAPName?.Length == 0 && txtIMAPName.Text == TestedEmailAddress) &&
                    !(TestedIMAPName == TestedEmailAddress && txtIMAPName.Text?.Length == 0)) TestSuccessful = false;
        }

        private void txtSMTPServer_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox_LostFocus(sender, e);
            if (txtSMTPServer.Text != TestedSMTPServer) TestSuccessful = false;
        }

        private void txtSMTPPort_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox_LostFocus(sender, e);
            if (txtSMTPPort.Text != TestedSMTPPort.ToString()) TestSuccessful = false;
        }

        private void txtSMTPName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox_LostFocus(sender, e);
            // Uses the same rule as txtExchangeName_LostFocus for the SMTP name.
            if (txtSMTPName.Text != TestedSMTPName)
                if (!(TestedSMTPName?.Length == 0 && txtSMTPName.Text == TestedEmailAddress) &&
                    !(TestedSMTPName == TestedEmailAddress && txtSMTPName.Text?.Length == 0)) TestSuccessful = false;
        }

        private void btnCancel_GotFocus(object sender, RoutedEventArgs e) { FocusOKAfterTest = false; }

        /// <summary>
        /// While a test runs, Cancel stops the test instead of closing the dialog. Setting
        /// TestResult to false cancels the test. IsCancel is switched off and switched back on
        /// through the Dispatcher, so this click does not also trigger the button's cancel
        /// behaviour and Escape works again afterwards. When no test runs, the button acts as a
        /// normal cancel button.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (TestResult == null)
            {
                TestResult = false;
                // An IMAP/SMTP test canceled by the user shows the server data, just as a failed
                // test does.
                if (AccountTest is ImapSmtpTest)
                {
                    ShowKnownProviderData = true;
                    UpdateProviderDataVisibility();
                }
                btnCancel.IsCancel = false;
                this.Dispatcher.BeginInvoke(() => btnCancel.IsCancel = true);
            }
        }

        #endregion
    }
}
