/*
 * A WPF dialog that collects a customer number, user number and password, and checks them against
 * a subscription web service. The constructor fills the fields from the saved config, decrypting
 * the password. Each edit re-runs the validators that enable the verify button. On verify, the
 * field values go into the static properties, network availability is checked, and
 * CheckSubscriptionStatusFromFenbetecWebService calls the service and passes the XML reply to
 * PopupSubscriptionStatus. That method reads the error code and active flag, then saves the
 * credentials and writes a flag file, shows a no-subscription dialog, or marks fields as wrong.
 * The productActive field and isInitiatedFromMainwindow together decide whether closing the window
 * ends the whole application.
 */
using DictaRouterInterface.garreRen;
using DictaRouterInterface.Slider;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static DictaRouterInterface.Logger;

namespace DictaRouterInterface
{
    /// <summary>
    /// Interaction logic for subscriptionwin.xaml
    /// </summary>
    public partial class SubscriptionWin : Window

    {
        #region Variables 

        /// <summary>
        /// Static, so one service client is shared by every instance of this window.
        /// </summary>
        private static zenvotor _aboServices = new zenvotor();
        /// <summary>
        /// These two match exactly one character: a digit, or a digit, slash or hyphen.
        /// </summary>
        private static readonly Regex _regexNumberChars = new Regex(@"^[0-9]$");
        private static readonly Regex _regexCustomerNumberChar = new Regex(@"^[0-9/-]$");
        /// <summary>
        /// Customer number format is digits, then a slash or hyphen, then exactly two digits:
        /// "12345-01" and "12345/01" match, while "12345-1" does not.
        /// </summary>
        private static readonly Regex _regexCustomerNumber = new Regex(@"^[0-9]+[/-][0-9]{2}$");
        /// <summary>
        /// Digits only, at least one; a sign or spaces fail.
        /// </summary>
        private static readonly Regex _regexUserNumber = new Regex("^[0-9]+$");
        private DialogWindow dw;
        public const string ProductID = "DNFLOWSRV";
        /// <summary>
        /// Static so the static helpers SaveFENBETECData and CreateAboFlagFile can read them; the
        /// service call uses these values, not the controls.
        /// </summary>
        public static String CustomerNumber { get; set; }
        /// <summary>
        /// Keeps its last loaded or parsed value when the user number box is empty at verify time.
        /// </summary>
        public static Int32 UserNumber { get; set; }
        public static String UserPassword { get; set; }


        Utils _utils = new Utils();
        /// <summary>
        /// Holds the PRODUKT_AKTIV text of the last reply. It starts empty, so the close logic
        /// treats the subscription as inactive until a reply says "true".
        /// </summary>
        string productActive = "";
        /// <summary>
        /// Set by CheckSubscriptionStatusFromFenbetecWebService; read by the close logic and by
        /// BtnInfoOK_Click.
        /// </summary>
        private bool isInitiatedFromMainwindow { get; set; }
        #endregion

        #region Constructors

        public SubscriptionWin()
        {
            _utils.setCurrentLang(this);
            InitializeComponent();

            // PopulateSubscriptionData writes into controls that InitializeComponent creates, so
            // it must run after it.
            PopulateSubscriptionData();
        }

        #endregion

        #region Event Handlers

        //  Event handler for CustomerNumber text box when got the focus
        private void TxtCustomerNumber_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        //  Event handler for CustomerNumber text box when prevwiew the text input
        private void LblCustomerNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void TxtCustomerNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a non-empty text re-runs the button check; clearing the box just shows the
            // placeholder label again.
            if (txtCustomerNumber.Text != "")
            {
                lblCustomerNumber.Visibility = Visibility.Hidden;
                EnableVerificationButton();
            }
            else
            {
                lblCustomerNumber.Visibility = Visibility.Visible;
            }
            // Setting the style to null drops any error style that ActivateErrorStyle applied once
            // the user edits the box.
            txtCustomerNumber.Style = null;
        }

        //  Event handler for UserNumber text box when text has changed
        private void TxtUserNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtUserNumber.Text != "")
            {
                lblUserNumber.Visibility = Visibility.Hidden;
                EnableVerificationButton();
            }
            else
            {
                lblUserNumber.Visibility = Visibility.Visible;
            }
            txtUserNumber.Style = null;
        }



        //  Event handler for UserPassword text box when password has changed
        private void PwdUserPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (pwdUserPassword.Password == "")
            {
                tbbenpwdPlaceholder.Visibility = Visibility.Visible;
                btnEyeUserPassword.Visibility = Visibility.Hidden;
            }
            else
            {
                // A non-empty password restores the normal border and styles, clearing the red
                // marking left by a "-1" error.
                BrdUserPassword.BorderBrush = Brushes.LightGray;
                txtpasswordtoggle.Style = (Style)this.TryFindResource("DNFlowTextBox");
                pwdUserPassword.Style = (Style)this.TryFindResource("DNFlowPasswordBox");
                tbbenpwdPlaceholder.Visibility = Visibility.Hidden;
                btnEyeUserPassword.Visibility = Visibility.Visible;

                EnableVerificationButton();
            }
        }

        // Click event of eye button for user password
        private void BtnEyeUserPassword_Click(object sender, RoutedEventArgs e)
        {
            // Reveals the password by copying it into the plain text box and hiding the password
            // controls; DisplayPWDField reverses this when the mouse leaves the box.
            String pwdstring = pwdUserPassword.Password;
            txtpasswordtoggle.Text = pwdstring;
            BrdUserPassword.Visibility = System.Windows.Visibility.Hidden;
            stckUserPassword.Visibility = System.Windows.Visibility.Hidden;
            txtpasswordtoggle.Visibility = System.Windows.Visibility.Visible;
        }

        // Mouse leave event of  text box for user password
        private void Txtpasswordtoggle_MouseLeave(object sender, MouseEventArgs e)
        {
            DisplayPWDField();
        }

        // Text changed event on text box for user password
        private void Txtpasswordtoggle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Edits in the visible box flow back into the PasswordBox. An empty text is not
            // copied, so clearing the visible box leaves the previous password in place.
            if (txtpasswordtoggle.Text.Length > 0)
            {
                pwdUserPassword.Password = txtpasswordtoggle.Text;
            }

        }

        // Click event on cancel button
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseWindowOrShutDownApplication();
        }

        // Click event on verify subscription button
        private void Btnverifysubscription_Click(object sender, RoutedEventArgs e)
        {
            // The static properties are set from the fields first, because the service call reads
            // them rather than the controls.
            CustomerNumber = txtCustomerNumber.Text;
            if (!string.IsNullOrEmpty(txtUserNumber.Text))
            {
                // The verify button is enabled only while IsValidUserNumber accepts the text, so
                // this text is normally digits within Int32 range.
                UserNumber = Int32.Parse(txtUserNumber.Text);
            }
            UserPassword = pwdUserPassword.Password;

            // If the user number or password is empty, the fields are marked instead of calling
            // the service. The customer number is checked again inside
            // CheckSubscriptionStatusFromFenbetecWebService.
            if (!string.IsNullOrEmpty(txtUserNumber.Text) && !string.IsNullOrEmpty(pwdUserPassword.Password))
            {
                // Without a network, the service is never called; NetworkErrorPopup shows an error
                // and shuts the application down.
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    Logger.Log(SeverityLevel.Info, $"Internetconnection status : {NetworkInterface.GetIsNetworkAvailable()}");
                    CheckSubscriptionStatusFromFenbetecWebService(isInitiatedFromMainwindow);
                }
                else
                {
                    Logger.Log(SeverityLevel.Info, $"Internetconnection status : {NetworkInterface.GetIsNetworkAvailable()}");
                    NetworkErrorPopup();
                }

            }
            else
            {
                ActivateErrorStyle(); 
            }
        }


        // Click on Information popup Ok button
        private void BtnInfoOK_Click(object sender, RoutedEventArgs e)
        {
            // This path applies only when the window was opened from the main window. The info
            // dialog is closed, and this window is hidden and then shown again modally so other
            // credentials can be entered.
            if (isInitiatedFromMainwindow)
            {
                dw?.Close();
                this.Hide();
                if (this != null) { this.ShowDialog(); }

            }
        }


        #endregion

        #region  Method

        //To call Fenbetec webservice for subscription check
        public String CheckSubscriptionStatusFromFenbetecWebService(bool isInitiatedFromMainWindow = false)
        {
            string IstProduktAktivErweitert_response = "";
            string message = "";
            // Storing the flag in the field lets PopupSubscriptionStatus and the close handlers
            // act on it later.
            isInitiatedFromMainwindow = isInitiatedFromMainWindow;

            try
            {
                if (isInitiatedFromMainWindow)
                {
                    this.ShowInTaskbar = true;
                }
                else
                {
                    this.ShowInTaskbar = false;
                }

                // Only the customer number and password are checked here. Without them, for
                // example when nothing is saved, the window is shown modally for entry instead of
                // calling the service.
                if (!string.IsNullOrEmpty(CustomerNumber) &&
                    !String.IsNullOrEmpty(UserPassword))
                {
                    ActivateSpinner();
                    Logger.Log(SeverityLevel.Info, $"Check abo status for {CustomerNumber}.");
                    // Hyphens become slashes, so "12345-01" is sent as "12345/01"; both forms pass
                    // the validator.
                    IstProduktAktivErweitert_response = _aboServices.IstProduktAktivErweitert(
                            productID: ProductID,
                            userNo: UserNumber,
                            userPass: UserPassword,
                            auftragNr: "",
                             kundenNr: CustomerNumber.Replace('-', '/'));

                    // An empty reply is treated like a network failure, which ends the application
                    // through NetworkErrorPopup.
                    if (!string.IsNullOrEmpty(IstProduktAktivErweitert_response))
                    {
                        message = PopupSubscriptionStatus(IstProduktAktivErweitert_response);
                    }
                    else
                    {
                        NetworkErrorPopup();
                    }

                }
                else
                {
                    ShowDialog();
                }

                // The returned message is the PRODUKT_AKTIV text from PopupSubscriptionStatus, or
                // empty on every other path.
                return message;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the service call, shows the network popup,
                // which requests shutdown, and is then logged.
                NetworkErrorPopup();
                Logger.Log(SeverityLevel.Error, $"CheckSubscriptionStatusFromFenbetecWebService : {ex.Message}.");
                return message;
            }
            finally
            {
                // The spinner is hidden on every path, including the early return and the
                // exception path.
                DeactivateSpinner();
            }
        }

        //  Network error popup
        private void NetworkErrorPopup()
        {
            // This local dw is separate from the field, so BtnInfoOK_Click never closes it. Once
            // the modal dialog is dismissed, shutdown is requested, so every caller of this method
            // ends the application.
            var dw = new DialogWindow(false);
            _utils.ActivatePopUp(dw,
                    (String)this.TryFindResource("networkerrormsg"),
                    (String)this.TryFindResource("errortitle"),
                    Brushes.Red,
                    Brushes.Red);
            dw.ShowDialog();
            Application.Current.Shutdown();
        }

        private String PopupSubscriptionStatus(String webservice_response)
        {
            if (!String.IsNullOrEmpty(webservice_response))
            {
                // CDATA markers and newlines are stripped so the service's error text shows as a
                // single line in the notification.
                String error_code = Global.GetXmlElementsTextByTagName(webservice_response, "<FEHLER_CODE>"),
                        error_text = Global.GetXmlElementsTextByTagName(webservice_response, "<FEHLER_TEXT>")
                                                    .Replace("<![CDATA[", "")
                                                    .Replace("]]>", "")
                                                    .Replace("\n", " ");
                var aboresult = Global.GetXmlElementsTextByTagName(webservice_response, "<PRODUKT_ABONNIERT>");
                var aboresult_date = Global.GetXmlElementsTextByTagName(webservice_response, "<PRODUKT_ABONNIERT_AM>");
                // Stored in the field because the close handlers and
                // CloseWindowOrShutDownApplication decide on it.
                productActive = Global.GetXmlElementsTextByTagName(webservice_response, "<PRODUKT_AKTIV>");
                DeactivateSpinner();
                var ns = new Notification();
                // Code "0" with PRODUKT_AKTIV "true" in any letter case counts as active, code "0"
                // with any other value shows the no-subscription dialog, "-1" reports wrong
                // credentials, and any other code shows the service's own error text.
                if (error_code == "0")
                {
                    if (productActive.ToLower() == "true")
                    {
                        Global.ABO_STATUS = productActive;
                        ConfigManager cm = new ConfigManager();
                        cm.LoadConfig();

                        //  To compare the existing user number and customer number with user number and customer number read from webservice
                        //  If the user number and customer number are different then save the data
                        //  Else there is some data stored locally so don't save it or there aren't any values so can make changes
                        if (cm.FENBETECUserNumber != UserNumber)
                        {
                            SaveFENBETECData(cm);
                        }
                        else if(string.IsNullOrEmpty(cm.FENBETECCustomerNumber))
                        {
                            SaveFENBETECData(cm);
                        }

                        // The success notification is shown only when the window was not opened
                        // from the main window.
                        if(!isInitiatedFromMainwindow)
                        { 
                            ns.displayNotification((String)this.TryFindResource("notificationTitleInfo"),
                                                    (String)this.TryFindResource("msgSubscriptionOK"), "success", "appicon");
                        }

                        // productActive is "true" here, so Window_Closing does not shut the
                        // application down.
                        this.Close();

                    }
                    else
                    {
                        // Assigned to the field so BtnInfoOK_Click can close this dialog.
                        dw = new DialogWindow(show_tb_aboinfo: true);
                        _utils.ActivatePopUp(dw,
                            (String)this.TryFindResource("msgWithoutSubscription"),
                            (String)this.TryFindResource("lblNoSubscription"),
                            Brushes.Black,
                            Brushes.Black);

                        if (isInitiatedFromMainwindow)
                        {
                            this.Show();
                        }

                        // The handler is attached before ShowDialog, which blocks until the dialog
                        // closes.
                        dw.btnInfoOK.Click += BtnInfoOK_Click;
                        dw.ShowDialog();
                        dw.Topmost = true;
                    }
                    Logger.Log(SeverityLevel.Info, $"{CustomerNumber} : {UserNumber} abo status IstProduktAktivErweitert : {productActive}.");
                    // Runs for both active and inactive code "0" replies, logging the result
                    // first.
                    CreateAboFlagFile(productActive);

                }
                else if (error_code.Equals("-1"))
                {
                    ns.displayNotification((String)this.TryFindResource("notificationTitleError"),
                                            (String)this.TryFindResource("wrongcreds"), "error", "appicon");
                    // "-1" marks the user number box, the reveal box and the password border in
                    // red, and re-runs the button check.
                    ActivateErrorStyle(error_code);
                    EnableVerificationButton();

                }
                else
                {
                    ns.displayNotification((String)this.TryFindResource("notificationTitleError"),
                                            error_text, "error", "appicon");
                    // Only "-4" among the other codes marks a field, the customer number box; any
                    // other code leaves the styles unchanged.
                    ActivateErrorStyle(error_code);
                    EnableVerificationButton();
                }
            }
            // Returns the PRODUKT_AKTIV text parsed from this reply, which may be empty on the
            // error branches.
            return productActive;
        }
        private static void SaveFENBETECData(ConfigManager cm)
        {
            cm.FENBETECCustomerNumber = CustomerNumber;
            cm.FENBETECUserNumber = UserNumber;
            // The password is stored encrypted; ReadFenbetecDataFromConfigFile decrypts it when
            // loading.
            cm.FENBETECUserPassword = Encryption.ValreRiaIniEncryption.Encrypt(UserPassword);
            cm.SaveConfig();
        }
        private static void CreateAboFlagFile(String abostatus)
        {
            try
            {
                // Content has the form customer|user|status, for example "12345-01|7|true", with
                // the status lower-cased and trimmed.
                string tmpData = $"{CustomerNumber}|{UserNumber}|{abostatus.ToLower().Trim()}";
                // The file is created only when it is absent, so later results never overwrite an
                // existing flag file.
                if (!File.Exists(Global.AboFlagPath))
                {
                    using (FileStream fs = File.Create(Global.AboFlagPath))
                    {
                        Byte[] title =
                        (new UTF8Encoding(true)).GetBytes(tmpData);
                        fs.Write(title, 0, title.Length);
                    }

                    Logger.Log(SeverityLevel.Info, $"Created file {Global.AboFlagPath}.");
                }

            }
            catch (Exception ex)
            {
                // Failures are only logged, so a failed file write does not interrupt the
                // subscription flow.
                Logger.Log(SeverityLevel.Info, $"CreateAboFlagFile {ex.Message}.");
            }
        }



        /// <summary>
        /// Loads the configuration and saves it again
        /// </summary>
        /// <param name="abostatus"></param>
        static private void SaveAboStatusIntoConfig(string abostatus)
        {
            ConfigManager cm = new ConfigManager();
            cm.LoadConfig();
            cm.SaveConfig();

        }
        //Fill the text in all *Userdata fields with the read Configuration
        public void PopulateSubscriptionData()
        {
            ReadFenbetecDataFromConfigFile();
            // The fields are filled only when a saved password exists; otherwise they stay empty
            // for manual entry.
            if (!string.IsNullOrEmpty(UserPassword))
            {
                txtCustomerNumber.Text = CustomerNumber;
                txtUserNumber.Text = UserNumber.ToString();
                pwdUserPassword.Password = UserPassword;
            }
        }

        public void ReadFenbetecDataFromConfigFile()
        {
            ConfigManager cm = new ConfigManager();
            cm.LoadConfig();
            UserNumber = cm.FENBETECUserNumber;
            // An empty stored password or customer number becomes null, which makes
            // CheckSubscriptionStatusFromFenbetecWebService show the dialog instead of calling the
            // service.
            UserPassword = !string.IsNullOrEmpty(cm.FENBETECUserPassword) ? Encryption.ValreRiaIniEncryption.Decrypt(cm.FENBETECUserPassword) : null;
            CustomerNumber = !string.IsNullOrEmpty(cm.FENBETECCustomerNumber) ? cm.FENBETECCustomerNumber : null;
        }
        #endregion

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // Lets the window be dragged by pressing the left button anywhere on it.
                this.DragMove();
            }
        }

        private void DisplayPWDField()
        {
            BrdUserPassword.Visibility = System.Windows.Visibility.Visible;
            stckUserPassword.Visibility = System.Windows.Visibility.Visible;
            pwdUserPassword.Visibility = System.Windows.Visibility.Visible;
            // The placeholder matches the current password content, and focus returns to the
            // password box.
            if (pwdUserPassword.Password == "")
            {
                tbbenpwdPlaceholder.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                tbbenpwdPlaceholder.Visibility = System.Windows.Visibility.Hidden;
            }
            txtpasswordtoggle.Visibility = System.Windows.Visibility.Hidden;
            pwdUserPassword.Focus();

        }

        //Enables the "Verify" button if all 3 fields are filled cannot send null values to webservice
        private void EnableVerificationButton()
        {
            //Must use Dispatcher as its called from different triggers/threads
            this.Dispatcher.Invoke(() =>
            {
                // The button is enabled only when all three validators pass: "12345-01", "7" and a
                // non-empty password enable it, while "12345-1" keeps it disabled.
                btnverifysubscription.IsEnabled = IsValidCustomerNumber(txtCustomerNumber.Text) &&
                                                  IsValidUserNumber(txtUserNumber.Text) &&
                                                  IsValidUserPassword(pwdUserPassword.Password);
            });
        }
        private static Boolean IsValidCustomerNumber(String customerNumber)
        {
            return _regexCustomerNumber.IsMatch(customerNumber);
        }
        private static Boolean IsValidUserNumber(String userNumber)
        {
            bool _isValidUserNumber = false;
            if (_regexUserNumber.IsMatch(userNumber))
            {
                // TryParse rejects digit strings beyond Int32 range such as "99999999999", and the
                // check below rejects zero, including "000".
                if (int.TryParse(userNumber, out var user_no))
                {
                    if (user_no > 0)
                    {
                        _isValidUserNumber = true;
                    }
                }
            }
            return _isValidUserNumber;
        }
        private static Boolean IsValidUserPassword(string password)
        {
            return password.Length > 0;
        }

        private void DeactivateSpinner()
        {
            //Must use Dispatcher as its called from different triggers/threads
            this.Dispatcher.Invoke(() =>
           {
               this.stck_spinner.Visibility = System.Windows.Visibility.Hidden;
               this.loader.Visibility = System.Windows.Visibility.Hidden;


           });
        }

        private void ActivateSpinner()
        {
            //Must use Dispatcher as its called from different triggers/threads
            this.Dispatcher.Invoke(() =>
           {

               this.loader.Visibility = System.Windows.Visibility.Visible;
               this.stck_spinner.Visibility = System.Windows.Visibility.Visible;

           });
        }
        private void ActivateErrorStyle(string errorcode = "")
        {
            //Must use Dispatcher as its called from different triggers/threads
            this.Dispatcher.Invoke(() =>
                {
                    // The error code picks which fields turn red; an empty or unknown code changes
                    // nothing.
                    if (errorcode == "-4")
                    {
                        txtCustomerNumber.Style = (Style)this.TryFindResource("DNFlowTextErrBox");
                    }
                    else if (errorcode == "-1")
                    {
                        txtUserNumber.Style = (Style)this.TryFindResource("DNFlowTextErrBox");
                        txtpasswordtoggle.Style = (Style)this.TryFindResource("DNFlowTextErrBox");
                        BrdUserPassword.BorderBrush = Brushes.Red;
                    }
                });
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The close command is always allowed.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            CloseWindowOrShutDownApplication();
        }

        private void CloseWindowOrShutDownApplication()
        {
            // When opened from the main window without an active subscription (productActive is
            // not "true", which includes before any check), closing ends the whole application;
            // otherwise only this window closes.
            if (isInitiatedFromMainwindow && productActive.ToLower() != "true")
            {
                Application.Current.Shutdown();
            }
            else
            {
                Close();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Applies the same rule to every way the window closes, such as the title bar, so a
            // main-window launch without an active subscription always ends the application.
            if (isInitiatedFromMainwindow && productActive.ToLower() != "true")
            {
                Application.Current.Shutdown();
            }
        }
    }
}
