/*
 * A WPF dialog collects an email address and password, works out the IMAP and SMTP servers for it,
 * tests both connections and, on success, stores the settings and the encrypted password in the
 * shared configuration. It has two input panels: a simple one, where MailProvider looks up the
 * servers, and a custom-domain one, where server and port boxes are filled by the user or by a
 * domain lookup when the address box loses focus. AuthenticateEmailAsync runs the test through
 * IMAPSMTPTest on a worker thread. That method polls the mailproviderqueryCompleted flag that
 * Imapsmtptest_Completed sets, so the flag is cleared before each test starts.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Timers;
using System.IO;
using System.Xml.Serialization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AccountTest = RalviDor.AccountTest;
using DictaRouterInterface.SharedClasses;

namespace DictaRouterInterface
{
    /// <summary>
    /// Logique d'interaction pour EmailWindow.xaml
    /// </summary>
    public partial class EmailWindow : Window
    {
        Utils util = new Utils();
        /// <summary>
        /// Set by Imapsmtptest_Completed and polled by IMAPSMTPTest. The click and key handlers
        /// clear it before a check starts, so the wait loop waits for the current run's Completed
        /// event instead of ending at once on a flag left true by an earlier run.
        /// </summary>
        bool mailproviderqueryCompleted;

        /// <summary>
        /// These four values are written on a worker thread by FetchDomainInfo and copied into the
        /// custom-domain boxes by txtCDEmail_LostFocus. The ports stay 0 and the servers null until
        /// a lookup has filled them.
        /// </summary>
        private string _smtpServer { get;  set; }
        private int _smtpPort { get;  set; }
        private string _imapServer { get;  set; }
        private int _imapPort { get;  set; }
        /// <summary>
        /// Filled from the tester only after a full IMAP and SMTP success, and saved with the
        /// hosts. They stay empty when a test fails.
        /// </summary>
        public String IMAPEncryption { get; set; } = "";
        public String SMTPEncryption { get; set; } = "";

        public EmailWindow()
        {
            // The language is set before the XAML loads, and saved data is read afterwards,
            // because populateconfigdata writes into controls that exist only once
            // InitializeComponent has run.
            util.setCurrentLang(this);
            InitializeComponent();
            populateconfigdata();
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, so the
            // drag is started only in that state.
            if (Mouse.LeftButton == MouseButtonState.Pressed) { this.DragMove(); }
        }
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Reads the credentials from whichever panel is visible, checking the simple panel first.
        /// Nothing happens when either value is empty. The returned task is not awaited, so the
        /// handler returns while the check goes on.
        /// </summary>
        private void btnverifyemail_Click(object sender, RoutedEventArgs e)
        {
            string email = "";
            string pwd = "";
            // Cleared here so the polling loop in IMAPSMTPTest waits for this run's completion
            // event.
            mailproviderqueryCompleted = false;

            if (stckEmail.IsVisible)
            {
                email = txtEmail.Text;
                pwd = pwdPassword.Password;

                if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(pwd))
                {
                    this.AuthenticateEmailAsync(email, pwd);
                }
            }
            else if (stckCustomDomainEmail.IsVisible)
            {
                email = txtCDEmail.Text;
                pwd = pwdCDPassword.Password;

                if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(pwd))
                {
                    // Passing true makes AuthenticateEmailAsync take the hosts and ports from the
                    // custom-domain boxes instead of querying MailProvider.
                    this.AuthenticateEmailAsync(email, pwd, true);
                }
            }
        }

        private void txtEmail_GotFocus(object sender, RoutedEventArgs e)
        {
            // Puts back the normal style, replacing the error style that activateErrorStyle
            // applies after a failed check.
            txtEmail.Style = (Style)TryFindResource("DNFlowTextBox");
            if (string.IsNullOrEmpty(txtEmail.Text))
            {
                this.txtEmail.Text = "";
                this.Dispatcher.Invoke(() =>
                {
                    this.lblEmail.Visibility = Visibility.Visible;
                });
            }
        }
        private void txtEmail_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void txtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shows/hides placeholder text based on the current Text value
            if (this.txtEmail.Text != "")
            {
                this.lblEmail.Visibility = Visibility.Collapsed;
                // Every non-empty change re-evaluates the button against both the address format
                // and the simple-panel password.
                this.EnableVerificationButton();
            }
            else {
                this.lblEmail.Visibility = Visibility.Visible;
            }
        }

        private void pwdPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter, Return or Tab starts a check on the simple panel straight away. It skips the
            // emptiness test the button handler does, and AuthenticateEmailAsync applies the error
            // style itself when either value is empty.
            if (e.Key == Key.Enter || e.Key == Key.Return || e.Key == Key.Tab)
            {
                string email = this.txtEmail.Text;
                string pwd = this.pwdPassword.Password;
                mailproviderqueryCompleted = false;
                this.AuthenticateEmailAsync(email, pwd);
            }
        }
        private void pwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Shows/hides placeholder text based on the current Text value
            if (this.pwdPassword.Password == "")
            {
                tbemailpwdPlaceholder.Visibility = Visibility.Visible;
                btnEyePassword.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Typing resets the red border and error styles left by a failed check, and shows
                // the eye button that reveals the password.
                this.BrdPassword.BorderBrush = Brushes.LightGray;
                this.txtpasswordtoggle.Style = (Style)TryFindResource("DNFlowTextBox");
                this.pwdPassword.Style = (Style)TryFindResource("DNFlowPasswordBox");
                tbemailpwdPlaceholder.Visibility = Visibility.Collapsed;
                btnEyePassword.Visibility = Visibility.Visible;
                
                this.EnableVerificationButton();
            }
        }

        /// <summary>
        /// Returns from the plain-text view that btnEyePassword_Click shows to the masked password
        /// view, and gives the password box focus again.
        /// </summary>
        private void displayPWDField()
        {
            BrdPassword.Visibility = Visibility.Visible;
            stckPassword.Visibility = Visibility.Visible;
            pwdPassword.Visibility = Visibility.Visible;
            if (pwdPassword.Password == "")
            {
                tbemailpwdPlaceholder.Visibility = Visibility.Visible;
            }
            else
            {
                tbemailpwdPlaceholder.Visibility = Visibility.Collapsed;
            }
            this.txtpasswordtoggle.Visibility = Visibility.Collapsed;            
            this.pwdPassword.Focus();
        }

        private void Txtpasswordtoggle_MouseLeave(object sender, MouseEventArgs e)
        {
            displayPWDField();
        }
        /// <summary>
        /// Edits in the visible plain-text box are copied back into the password box so the masked
        /// value stays current. An emptied box is not copied, so the last non-empty text remains
        /// the password.
        /// </summary>
        private void Txtpasswordtoggle_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtpasswordtoggle.Text.Length > 0)
                pwdPassword.Password = txtpasswordtoggle.Text;
        }

        /// <summary>
        /// Shows the password in plain text by copying it into a TextBox and hiding the masked box.
        /// The masked view comes back when the mouse leaves that TextBox.
        /// </summary>
        private void btnEyePassword_Click(object sender, RoutedEventArgs e)
        {
            String passwd = pwdPassword.Password;
            txtpasswordtoggle.Text = passwd;
            BrdPassword.Visibility = Visibility.Hidden;
            stckPassword.Visibility = Visibility.Hidden;
            txtpasswordtoggle.Visibility = Visibility.Visible;
        }

        public bool IMAPSMTPTestOk { get; set; }
        /// <summary>
        /// Blocks its thread until the test reports completion, so it must run on a worker, as
        /// AuthenticateEmailAsync arranges. It sleeps in 100 ms steps. At 1200 steps, about 120
        /// seconds, Cancel is called once, and the loop keeps waiting for the flag after that. The
        /// final Progress stage decides whether IMAPSMTPTestOk and the two encryption strings are
        /// set.
        /// </summary>
        public void IMAPSMTPTest(string emailAddress, string password, string imapServer, string imapPort, string imapName, string smptServer, string smtpPort, string smtpName)
        {
            // int.Parse throws FormatException for empty or non-numeric port text. That exception
            // reaches the catch in AuthenticateEmailAsync, which applies the error style.
            ImapSmtpTest tester = new ImapSmtpTest(emailAddress, password, imapServer, int.Parse(imapPort), imapName, smptServer, int.Parse(smtpPort), smtpName);
            tester.Completed += new AccountTest.CompletedEventHandler(Imapsmtptest_Completed);
            tester.Start();
            int duration = 0;
            do
            {
                System.Threading.Thread.Sleep(100);
                duration++;
                if (duration == 1200)
                {
                    Logger.Log(Logger.SeverityLevel.Warning, "Email test timeout reached default 120 seconds");
                    tester.Cancel();
                }
            } while (mailproviderqueryCompleted==false);
            // Integer division turns steps into whole seconds; for example, 57 steps logs 5
            // seconds.
            Logger.Log(Logger.SeverityLevel.Warning, String.Format("Email test duration is {0} seconds", duration / 10));
            // Progress is compared as an ordered enum, so each branch matches a test that stopped
            // before a given stage. Only the final branch can set IMAPSMTPTestOk, and it needs
            // ImapSmtpConnectionSuccess or a later stage.
            if (tester.Progress < ImapSmtpTest.TestProgress.ImapTrial)
            {
                tester.Cancel();
                Logger.Log(Logger.SeverityLevel.Warning, "Imap test failed for " + emailAddress);
            }
            else if (tester.Progress <= ImapSmtpTest.TestProgress.ImapTrial)
            {
                tester.Cancel();
                Logger.Log(Logger.SeverityLevel.Warning, "Smtp test failed for " + emailAddress);
            }
            else if (tester.Progress < ImapSmtpTest.TestProgress.ImapConnectionSuccess)
            {
                tester.Cancel();
                Logger.Log(Logger.SeverityLevel.Warning, "Imap test failed for " + emailAddress);

            }
            else
            {
                IMAPSMTPTestOk = tester.Progress >= ImapSmtpTest.TestProgress.ImapSmtpConnectionSuccess;
                if (IMAPSMTPTestOk)
                {
                    IMAPEncryption = tester.IMAPEncryption.ToString();
                    SMTPEncryption = tester.SMTPEncryption.ToString();
                }
            }
        }
        /// <summary>
        /// Only raises the flag that ends the wait loop in IMAPSMTPTest.
        /// </summary>
        void Imapsmtptest_Completed(AccountTest tester)
        {
            mailproviderqueryCompleted = true;
        }

        private void DeactivateSpinner()
        {
            // Dispatcher.Invoke runs the change on the UI thread, so this can be called from
            // either the worker or the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                /*Spinner Deactivation*/
                this.stck_spinner.Visibility = Visibility.Collapsed;
                this.loader.Visibility = Visibility.Collapsed;
            });
        }
        
        private void ActivateSpinner()
        {
            this.Dispatcher.Invoke(() =>
            {
                this.loader.Visibility = Visibility.Visible;
                this.stck_spinner.Visibility = Visibility.Visible;
            });
        }

        #region CDMailProvider
        /// <summary>
        /// Invoke called from the UI thread runs the lambda synchronously, so this behaves like a
        /// direct placeholder toggle.
        /// </summary>
        private void txtCDEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shows/hides placeholder text based on the current Text value
            this.Dispatcher.Invoke(() =>
            {
                if (this.txtCDEmail.Text != "")
                {
                    this.lblCDEmail.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.lblCDEmail.Visibility = Visibility.Visible;
                }
            });
        }
        private void pwdCDPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Shows/hides placeholder text based on the current Text value
                if (this.pwdCDPassword.Password == "")
                {
                    tbcdemailpwdPlaceholder.Visibility = Visibility.Visible;
                    btnCDEyePassword.Visibility = Visibility.Collapsed;
                    // In the custom panel, emptying the password disables the verify button at
                    // once.
                    this.DisableVerificationButton();
                }
                else
                {
                    this.BrdCDPassword.BorderBrush = Brushes.LightGray;
                    this.txtcdpasswordtoggle.Style = (Style)TryFindResource("DNFlowTextBox");
                    this.pwdCDPassword.Style = (Style)TryFindResource("DNFlowPasswordBox");
                    tbcdemailpwdPlaceholder.Visibility = Visibility.Collapsed;
                    btnCDEyePassword.Visibility = Visibility.Visible;

                    // true tells EnableVerificationButton to check the custom-domain address and
                    // password pair.
                    this.EnableVerificationButton(true);
                }
            });
        }

        /// <summary>
        /// Only the border is hidden here; txtcdpasswordtoggle_MouseLeave brings the masked box
        /// back.
        /// </summary>
        private void btnCDEyePassword_Click(object sender, RoutedEventArgs e)
        {
            String passwd = pwdCDPassword.Password;
            txtcdpasswordtoggle.Text = passwd;
            BrdCDPassword.Visibility = Visibility.Hidden;
            txtcdpasswordtoggle.Visibility = Visibility.Visible;
        }
        private void txtcdpasswordtoggle_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the masked custom-domain password, showing the placeholder only when no
            // password is set, and gives it focus.
            BrdCDPassword.Visibility = Visibility.Visible;
            pwdCDPassword.Visibility = Visibility.Visible;
            if (pwdCDPassword.Password == "")
            {
                tbcdemailpwdPlaceholder.Visibility = Visibility.Visible;
            }
            else
            {
                tbcdemailpwdPlaceholder.Visibility = Visibility.Collapsed;
            }
            this.txtcdpasswordtoggle.Visibility = Visibility.Collapsed;
            this.pwdCDPassword.Focus();
        }
        private void txtcdpasswordtoggle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same copy-back as the simple panel: empty text is not copied, so the last non-empty
            // value remains.
            if (txtcdpasswordtoggle.Text.Length > 0)
                pwdCDPassword.Password = txtcdpasswordtoggle.Text;
        }

        /// <summary>
        /// Fills the server and port boxes for a custom domain. The lookup is awaited inside the
        /// dispatcher lambda, so the boxes are written only after it finishes. Invoke returns at
        /// that await, so the handler does not wait for it. An invalid address skips the lookup but
        /// still copies the current fields, for example an empty server and "0" ports if nothing
        /// was looked up before.
        /// </summary>
        private void txtCDEmail_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtCDEmail.Text))
            {
                this.Dispatcher.Invoke(async () =>
                {
                    if (Global.IsValidEmail(txtCDEmail.Text))
                        await FetchDomainInfo(txtCDEmail.Text);

                    this.txtSmtpServer.Text = this._smtpServer;
                    this.txtSmtpPort.Text = this._smtpPort.ToString();
                    this.txtImapServer.Text = this._imapServer;
                    this.txtImapPort.Text = this._imapPort.ToString();

                    this.EnableVerificationButton(true);
                });
            }
        }
        private void txtCDEmail_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts a lookup without awaiting it and without copying the results into the
            // boxes; the boxes are filled when the address box loses focus.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                if (!string.IsNullOrEmpty(txtCDEmail.Text))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        if (Global.IsValidEmail(txtCDEmail.Text))
                            FetchDomainInfo(txtCDEmail.Text);
                    });
                }
            }
        }
        private void txtSmtpServer_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Shows/hides placeholder text based on the current Text value
                if (this.txtSmtpServer.Text != "")
                {
                    this.lblSmtpServer.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.lblSmtpServer.Visibility = Visibility.Visible;
                }
            });
        }
        /// <summary>
        /// Like the other placeholder handlers, the label shows only while the box is empty.
        /// </summary>
        private void txtSmtpPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shows/hides placeholder text based on the current Text value
            if (this.txtSmtpPort.Text != "")
            {
                this.lblsmtpPort.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.lblsmtpPort.Visibility = Visibility.Visible;
            }
        }
        private void txtImapServer_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Shows/hides placeholder text based on the current Text value
                if (this.txtImapServer.Text != "")
                {
                    this.lblImapServer.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.lblImapServer.Visibility = Visibility.Visible;
                }
            });
        }
        private void txtImapPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Shows/hides placeholder text based on the current Text value
                if (this.txtImapPort.Text != "")
                {
                    this.lblImapPort.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.lblImapPort.Visibility = Visibility.Visible;
                }
            });
        }

        private async Task FetchDomainInfo(string email)
        {
            await Task.Run(() =>
            {
                string domain = email;
                domain = domain.Substring(domain.IndexOf("@") + 1, domain.Length - (domain.IndexOf("@") + 1));
                if (domain != "" && domain.Contains(".") && !domain.EndsWith("."))
                {
                    MailProvider mailProvider = new MailProvider();
                    mailProvider.CheckServer(email);
                    this._smtpServer = mailProvider.SMTPServer;
                    this._smtpPort = mailProvider.SMTPPort;
                    this._imapServer = mailProvider.IMAPServer;
                    this._imapPort = mailProvider.IMAPPort;
                }
            });
        } 
        #endregion
        /// <summary>
        /// On the simple path, MailProvider runs on the calling UI thread. If its query does not
        /// complete, no test runs, and the window switches to the custom-domain panel, prefilled
        /// with the address and password, so the servers can be entered by hand. When a test runs,
        /// a passing result saves the config and closes the window; otherwise a dialog explains the
        /// likely causes.
        /// </summary>
        private async Task AuthenticateEmailAsync(string emailAddress, string password, bool isCustomDomain = false)
        {
            try
            {
                Logger.Log(Logger.SeverityLevel.Info, "Started authentication check for " + emailAddress);
                // Logs which TLS protocol versions the process allows, since the IMAP and SMTP
                // handshakes depend on them.
                Logger.Log(Logger.SeverityLevel.Info, String.Format("Enabled SecurityProtocolType : {0}", ServicePointManager.SecurityProtocol));
                
                String imapServer = "", imapPort = "", smtpServer = "", smtpPort = "";
                bool doTheTest = false;

                if (!string.IsNullOrEmpty(emailAddress) && !string.IsNullOrEmpty(password))
                {
                    // Get some advanced setting from sources
                    if (!isCustomDomain)
                    {
                        MailProvider mailProvider = new MailProvider();
                        mailProvider.CheckServer(emailAddress);
                        
                        imapServer = mailProvider.IMAPServer;
                        imapPort = mailProvider.IMAPPort.ToString();
                        smtpServer = mailProvider.SMTPServer;
                        smtpPort = mailProvider.SMTPPort.ToString();
                        // The test runs only when the provider lookup finished; otherwise the else
                        // branch below switches panels.
                        doTheTest = mailProvider.MailProviderQueryCompleted;
                    }
                    else
                    {
                        imapServer = txtImapServer.Text;
                        imapPort = txtImapPort.Text;
                        smtpServer = txtSmtpServer.Text;
                        smtpPort = txtSmtpPort.Text;
                        doTheTest = true;
                    }

                    if (doTheTest)
                    {
                        ActivateSpinner();
                        // The blocking test runs on a pool thread so the spinner keeps animating.
                        // The code after the await resumes on the UI thread.
                        await Task.Run(() =>
                        {
                            IMAPSMTPTest(emailAddress, password, imapServer, imapPort, null, smtpServer, smtpPort, null);
                        });
                        DeactivateSpinner();
                    }
                    else
                    {
                        // Moves the user to manual server entry, carrying over the values already
                        // typed.
                        this.stckCustomDomainEmail.Visibility = Visibility.Visible;
                        this.stckCDEmailHeader.Visibility = Visibility.Visible;
                        this.stckEmail.Visibility = Visibility.Collapsed;
                        this.txtCDEmail.Text = emailAddress;
                        this.pwdCDPassword.Password = password;
                    }

                    if (IMAPSMTPTestOk)
                    {
                        // The existing config is loaded first, so saving changes only the
                        // email-related entries and keeps the rest.
                        ConfigManager configManager = new ConfigManager();
                        configManager.LoadConfig();

                        configManager.EMailAddress = emailAddress;
                        configManager.SMTPPort = smtpPort;
                        configManager.SMTPHost = smtpServer;
                        configManager.IMAPPort = imapPort;
                        configManager.IMAPHost = imapServer;
                        configManager.IMAPEncryption = this.IMAPEncryption;
                        configManager.SMTPEncryption = this.SMTPEncryption;
                        // Only the encrypted form of the password is stored; populateconfigdata
                        // decrypts it to prefill the password box.
                        configManager.EmailPass = Encryption.ValreRiaIniEncryption.Encrypt(password);
                        configManager.SaveConfig();

                        Slider.Notification _notification = new Slider.Notification();
                        _notification.displayNotification(
                                        (string)TryFindResource("notificationTitleInfo"),
                                        (string)TryFindResource("email_verified"),
                                        "success", "appicon");
                        Logger.Log(Logger.SeverityLevel.Info, "Authentication check for " + emailAddress + " is OK.");
                        this.Close();
                    }
                    else
                    {
                        Logger.Log(Logger.SeverityLevel.Info, "Provided credentials for " + emailAddress + " are invalid.");
                        // activateErrorStyle makes the spinner visible, so DeactivateSpinner is
                        // called right after to hide it again.
                        activateErrorStyle();
                        DeactivateSpinner();

                        DialogWindow popbox = new DialogWindow(false);
                        Utils util = new Utils();
                        popbox.tb_message.FontSize = 12;
                        var message = "" +
                            (string)TryFindResource("emailautherror") + "\r\n" +
                            (string)TryFindResource("emailautherror_id_pwd") + "\r\n" +
                            (string)TryFindResource("emailautherror_connection") + "\r\n" +
                            (string)TryFindResource("emailautherror_thirdparty_apps_enable");
                        
                        // The message joins four localized lines, one per likely cause, separated
                        // by CRLF.
                        util.ActivatePopUp(popbox, 
                                    message,
                                    (string)TryFindResource("Emltitle"), Brushes.Black, Brushes.Black);
                        popbox.ShowDialog();
                    }
                }
                else
                {
                    this.activateErrorStyle();
                    DeactivateSpinner();
                }
            }
            catch (Exception ex)
            {
                // Parse errors from the port text also end here. Only the message is logged, and
                // the error style is shown.
                Logger.Log(Logger.SeverityLevel.Error, "Authentication check error : " + ex.Message);
                this.activateErrorStyle();
                DeactivateSpinner();
            }
        }

        /// <summary>
        /// isCustomMask picks which panel's address and password are checked. The button is enabled
        /// only for a valid address with a non-empty password.
        /// </summary>
        private void EnableVerificationButton(bool isCustomMask = false)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (isCustomMask)
                {
                    this.btnverifyemail.IsEnabled = Global.IsValidEmail(this.txtCDEmail.Text) && !string.IsNullOrEmpty(this.pwdCDPassword.Password);
                }
                else
                {
                    this.btnverifyemail.IsEnabled = Global.IsValidEmail(this.txtEmail.Text) && !string.IsNullOrEmpty(this.pwdPassword.Password);
                }
            });
        }
        private void DisableVerificationButton()
        {
            this.btnverifyemail.IsEnabled = false;
        }

        private void populateconfigdata()
        {
            try
            {
                // Prefills the simple panel from a saved config if one exists. Any failure,
                // including decryption, is logged and the fields are left as they are.
                if (File.Exists(Global.GetConfigFilePath))
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        ConfigManager confManger = new ConfigManager();
                        confManger.LoadConfig();
                        this.txtEmail.Text = confManger.EMailAddress;

                        if (!string.IsNullOrEmpty(confManger.EmailPass))
                        {
                            this.pwdPassword.Password = Encryption.ValreRiaIniEncryption.Decrypt(confManger.EmailPass);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Error, "Populateconfigdata -> " + ex.ToString());
            }
        }
        /// <summary>
        /// Marks the address box, the plain-text password box and the password border as errors.
        /// These stay until typing or focus restores the normal styles.
        /// </summary>
        private void activateErrorStyle()
        {
            this.Dispatcher.Invoke(() =>
            {
                this.stck_spinner.Visibility = Visibility.Visible;
                this.loader.Visibility = Visibility.Visible;
                txtEmail.Style = (Style)TryFindResource("DNFlowTextErrBox");
                this.txtpasswordtoggle.Style = (Style)TryFindResource("DNFlowTextErrBox");
                this.BrdPassword.BorderBrush = Brushes.Red;
            });
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The close command is always allowed; executing it closes this window through
            // SystemCommands.
            e.CanExecute = true;
        }
        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
    }
}
