/*
 * Runs a subscription dialog for one fixed product code against the web service client abo_funcs,
 * driven by its asynchronous completion events. On load it reads the user's info and then, unless
 * the product is already active, the product info, and shows a subscription view built from both.
 * Pressing Next copies the view's choices into the shared SetupData and sends either a direct
 * subscription or one made with admin credentials. After success the user info is read again to
 * confirm that the product is now active. Each handler detaches itself first, and a counter kept
 * in the settings tracks failed logins across openings of the dialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using RalviDor.raeWebService;
using System.Xml;

namespace RalviDor.Subscribe2FENBETEC
{
    /// <summary>
    /// Interaktionslogik für SubscribeToFENBETECWindow.xaml
    /// </summary>
    public partial class SubscribeToFENBETECWindow : Window, ISetupController
    {
        /// <summary>
        /// Shared state filled in order: login data from the constructor, UserInfo from the first
        /// user-info reply, ProductInfo from the product reply, then the payment choice and admin
        /// credentials from btnNext_Click.
        /// </summary>
        private SetupData SetupData;
        /// <summary>
        /// Product code sent in every request and searched for in the user's active-product list.
        /// </summary>
        private string subscriptionProduct = "DNDRAGON";
        /// <summary>
        /// Created in Window_Loaded, so no request is sent before the window has loaded. Every
        /// handler is attached to and removed from this one instance.
        /// </summary>
        private abo_funcs Client;

        /// <summary>
        /// Write-only switch. True disables Next and shows the progress bar; false re-enables Next
        /// and hides the bar, and Hidden keeps the bar's layout space.
        /// </summary>
        private bool AsyncTaskRunning
        {
            set
            {
                btnNext.IsEnabled = !value;
                prbWebService.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Only stores the credentials. No network call happens until the Loaded event.
        /// </summary>
        public SubscribeToFENBETECWindow(string fenbetecCustomerNumber, int fenbetecUserNumber, string fenbetecUserPassword)
        {
            InitializeComponent();

            SetupData = new SetupData { FENBETECCustomerNumber = fenbetecCustomerNumber, FENBETECUserNumber = fenbetecUserNumber, FENBETECUserPassword = fenbetecUserPassword };
        }

        /// <summary>
        /// Controller callback that enables Next exactly when the reported data is valid. A later
        /// AsyncTaskRunning write overrides this state.
        /// </summary>
        void ISetupController.DataValidChanged(bool bValid)
        {
            btnNext.IsEnabled = bValid;
        }

        /// <summary>
        /// Gives focus to Next first and falls back to Cancel. Focus is left unchanged when neither
        /// button is both enabled and visible.
        /// </summary>
        void ISetupController.SetButtonFocus()
        {
            if ((btnNext.IsEnabled) && (btnNext.Visibility == System.Windows.Visibility.Visible))
                btnNext.Focus();
            else if ((btnCancel.IsEnabled) && (btnCancel.Visibility == System.Windows.Visibility.Visible))
                btnCancel.Focus();
        }

        /// <summary>
        /// Null until LoadSubscribe2DMU runs. btnNext_Click reads the payment choice and the admin
        /// credentials back from this view.
        /// </summary>
        private ucSubscribe2DMU subscribe2DMU;

        private void LoadSubscribe2DMU()
        {
            // Removes children from the end so that each removal does not shift the indices still
            // to be visited. The grid is empty before the new view is added.
            for (var i = grdSubView.Children.Count - 1; i >= 0; i--)
                grdSubView.Children.RemoveAt(i);

            // Receives this window, which implements ISetupController.
            subscribe2DMU = new ucSubscribe2DMU(this);

            subscribe2DMU.FENBETECCustomerAdminNumber = SetupData.FENBETECCustomerAdminNumber;
            subscribe2DMU.FENBETECCustomerAdminPassword = SetupData.FENBETECCustomerAdminPassword;
            subscribe2DMU.FENBETECCustomerNoAdmin = SetupData.FENBETECCustomerNoAdmin;
            // Guarded against a null UserInfo, in which case the view receives a null user name.
            subscribe2DMU.FENBETECUserName = SetupData.UserInfo == null ? null : SetupData.UserInfo.UserName;
            subscribe2DMU.ProductInfo = SetupData.ProductInfo;

            subscribe2DMU.HorizontalAlignment = HorizontalAlignment.Stretch;
            grdSubView.Children.Add(subscribe2DMU);

            // The window title is taken from the view after it has been built and configured.
            Title = subscribe2DMU.Caption;
        }

        /// <summary>
        /// Sends nothing when no payment period is set. The user subscribes directly when the
        /// product does not need admin rights, or when the user is an admin and either no admin
        /// number (-1) or an empty admin password was given. Otherwise, an admin number other than
        /// -1 together with a password other than "" uses the admin-credential request. Example: a
        /// non-admin user on an admin-only product, with admin number 4711 and password "x", takes
        /// the second path. If neither case holds, no request is sent and Next keeps its current
        /// state.
        /// </summary>
        private void Subscribe()
        {
            if (SetupData.PaymentMethod != null)
            {
                string aboPeriod = null;

                if (SetupData.PaymentMethod.Value == SetupData.PaymentMethods.Month)
                    aboPeriod = "m";
                else if (SetupData.PaymentMethod.Value == SetupData.PaymentMethods.Year)
                    aboPeriod = "y";

                // Both enum values are mapped above, so this check only matters if PaymentMethod
                // holds some other value.
                if (aboPeriod != null)
                {
                    if ((!SetupData.ProductInfo.SubscriptionNeedAdminRights) ||
                        ((SetupData.UserInfo.IsAdmin) && ((SetupData.FENBETECCustomerAdminNumber == -1) || (SetupData.FENBETECCustomerAdminPassword == ""))))
                    {
                        // Set before the request, so Next cannot start a second subscription while
                        // this one is pending.
                        AsyncTaskRunning = true;
                        // Attached just before each call and removed by the handler itself, so a
                        // repeated click after a failure does not run the handler twice.
                        Client.ProduktAbonnierenUndAktivierenCompleted += new ProduktAbonnierenUndAktivierenCompletedEventHandler(Client_ProduktAbonnierenUndAktivierenCompleted);
                        Client.ProduktAbonnierenUndAktivierenAsync(subscriptionProduct, SetupData.FENBETECUserNumber,
                                                                   SetupData.FENBETECUserPassword, aboPeriod);
                    }
                    else if ((SetupData.FENBETECCustomerAdminNumber != -1) && (SetupData.FENBETECCustomerAdminPassword != ""))
                    {
                        AsyncTaskRunning = true;
                        Client.ProduktAbonnierenUndAktivierenAnderenNutzerCompleted += new ProduktAbonnierenUndAktivierenAnderenNutzerCompletedEventHandler(Client_ProduktAbonnierenUndAktivierenAnderenNutzerCompleted);
                        // Authenticates with the admin number and password and passes the user's
                        // own number as a separate argument.
                        Client.ProduktAbonnierenUndAktivierenAnderenNutzerAsync(subscriptionProduct,
                                                                                SetupData.FENBETECCustomerAdminNumber,
                                                                                SetupData.FENBETECCustomerAdminPassword,
                                                                                SetupData.FENBETECUserNumber, aboPeriod);
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads the user info after a reported subscription. The epilogue handler then checks
        /// that the product appears among the active products.
        /// </summary>
        private void RefreshUserInfo()
        {
            Client.LeseNutzerInfosCompleted += new LeseNutzerInfosCompletedEventHandler(Client_EpilogueLeseNutzerInfosCompleted);
            Client.LeseNutzerInfosAsync(SetupData.FENBETECUserNumber.ToString(), SetupData.FENBETECUserPassword);
        }

        #region Epilog

        /// <summary>
        /// Reply to the first request. On success it stores the user info and then either closes
        /// because the product is already active or chains the product-info request. Every failure
        /// shows a message and closes the window.
        /// </summary>
        private void Client_PrologueLeseNutzerInfosCompleted(object sender, LeseNutzerInfosCompletedEventArgs e)
        {
            // Detached first so that the later refresh, which uses the same event, is not routed
            // into this handler.
            Client.LeseNutzerInfosCompleted -= new LeseNutzerInfosCompletedEventHandler(Client_PrologueLeseNutzerInfosCompleted);

            if (e.Error != null)
            {
                MessageWindow.ShowMessage(this, Subscribe2FENBETEC.Resources.FENBETECError_WebServiceError, Subscribe2FENBETEC.Resources.FENBETECError_Title);
                Close();
            }
            else
            {
                var doc = new XmlDocument();
                // A reply that is not well-formed XML makes LoadXml throw inside this handler.
                doc.LoadXml(e.Result);
                // FEHLER_CODE is compared as text: "0" means success. A missing element yields ""
                // and takes the error branch.
                string strErrNr = GetValue(doc, "FEHLER_CODE");
                if (strErrNr == "0")
                {
                    var fenbetecUserNumber = GetValue(doc, "BENUTZERNR");
                    int intVal;
                    // When BENUTZERNR is missing or not an integer, the number from the
                    // constructor is kept. The raw string is still stored in UserInfo.
                    if (int.TryParse(fenbetecUserNumber, out intVal))
                    {
                        SetupData.FENBETECUserNumber = intVal;
                    }

                    bool isAdmin;
                    if (!bool.TryParse(GetValue(doc, "ADMIN"), out isAdmin))
                    {
                        isAdmin = false;
                    }
                    // FENBETECCustomerNoAdmin is the inverse of ADMIN. A missing or unparsable
                    // ADMIN counts as not admin, so the flag becomes true.
                    SetupData.FENBETECCustomerNoAdmin = !isAdmin;

                    // Built only when both IMAGE_PATH and IMAGENAME are non-empty, by plain
                    // concatenation. "img/" + "a.png" gives "img/a.png", but "img" + "a.png" gives
                    // "imga.png".
                    var imagePath = GetValue(doc, "IMAGE_PATH");
                    if (String.IsNullOrEmpty(imagePath))
                    {
                        imagePath = null;
                    }
                    else
                    {
                        var image = GetValue(doc, "IMAGENAME");
                        if (String.IsNullOrEmpty(image))
                        {
                            imagePath = null;
                        }
                        else
                        {

                                imagePath = imagePath + image;
                        }
                    }

                    var userInfo = UserInfo.Get(fenbetecUserNumber,
                                                GetValue(doc, "KDNR"),
                                                isAdmin,
                                                GetValue(doc, "VORNAME"),
                                                GetValue(doc, "NACHNAME"),
                                                GetValue(doc, "BENUTZERNAME"),
                                                GetValue(doc, "AKTIVEPRODUKTE"),
                                                GetValue(doc, "EMAIL"),
                                                GetValue(doc, "EMAILDESYNC"),
                                                imagePath);
                    SetupData.UserInfo = userInfo;

                    // Parts are not trimmed. With code "DNDRAGON", the list "X;dndragon" matches
                    // case-insensitively, but "X; DNDRAGON" does not. An empty list skips the
                    // check and goes straight to the product request.
                    if (!String.IsNullOrEmpty(userInfo.ActiveProducts))
                    {
                        if (userInfo.ActiveProducts.Split(';').Contains(subscriptionProduct, StringComparer.OrdinalIgnoreCase))
                        {
                            MessageWindow.ShowMessage(this, "Produkt ist bereits abonniert.", "Abonnieren");
                            Close();
                        }
                        else
                        {
                            // This branch and the one for an empty list send the same product-info
                            // request. Only an already active product stops the flow here.
                            Client.LeseProduktInfosCompleted += new LeseProduktInfosCompletedEventHandler(Client_LeseProduktInfosCompleted);
                            Client.LeseProduktInfosAsync(subscriptionProduct, SetupData.FENBETECUserNumber, SetupData.FENBETECUserPassword);
                        }
                    }
                    else
                    {
                        Client.LeseProduktInfosCompleted += new LeseProduktInfosCompletedEventHandler(Client_LeseProduktInfosCompleted);
                        Client.LeseProduktInfosAsync(subscriptionProduct, SetupData.FENBETECUserNumber, SetupData.FENBETECUserPassword);
                    }
                }
                else
                {
                    // A non-empty FEHLER_TEXT is reported as a user number/password mismatch
                    // rather than shown as received. An empty one gives the generic unknown-error
                    // message.
                    string strErrText = GetValue(doc, "FEHLER_TEXT");
                    if (String.IsNullOrEmpty(strErrText))
                    {
                        MessageWindow.ShowMessage(this, Subscribe2FENBETEC.Resources.FENBETECError_UnknownError, Subscribe2FENBETEC.Resources.FENBETECError_Title);
                        Close();
                    }
                    else
                    {
                        MessageWindow.ShowMessage(this, Subscribe2FENBETEC.Resources.FENBETECError_UserNumberPasswordMismatch, Subscribe2FENBETEC.Resources.FENBETECError_Title);
                        // UserActive counts failed attempts across openings. With a stored 5, on
                        // the sixth failure, the notification call runs, the warning appears and 6
                        // is stored. At 10, 15 and so on only the warning appears. The count goes
                        // back to 0 after a successful product-info reply.
                        int i = ValreRiaIni.UserActive;
                        if (i % 5 == 0 && i > 0)
                        {
                            if (i < 10)
                            {
                                // Reached only when the stored count is exactly 5, since counts of
                                // 10 and above fail this inner check.
                                Client.InterneEmailLogin("YOUR_LOGIN_NOTIFICATION_KEY", i, SetupData.FENBETECCustomerNumber, SetupData.FENBETECUserNumber, "ValreRia Go Recorder", DevicesRegistry.DeviceInfo.DeviceId, Environment.MachineName);
                            }
                            MessageWindow.ShowMessage(this, Subscribe2FENBETEC.Resources.FENBETECError_5TimesWrongPassword, Subscribe2FENBETEC.Resources.FENBETECError_5TimesWrongPassword_Title);
                        }
                        i = i + 1;
                        ValreRiaIni.UserActive = i;
                        Close();
                    }
                }
            }
        }

        /// <summary>
        /// Second step of the opening flow. It turns the product reply into a ProductInfo, resets
        /// the failed-attempt counter and shows the subscription view. Typed values that fail to
        /// parse default to false or 0 instead of stopping the flow.
        /// </summary>
        private void Client_LeseProduktInfosCompleted(object sender, LeseProduktInfosCompletedEventArgs e)
        {
            Client.LeseProduktInfosCompleted -= new LeseProduktInfosCompletedEventHandler(Client_LeseProduktInfosCompleted);

            if (e.Error != null)
            {
                MessageWindow.ShowMessage(this, Subscribe2FENBETEC.Resources.FENBETECError_WebServiceError, Subscribe2FENBETEC.Resources.FENBETECError_Title);
                Close();
            }
            else
            {
                var doc = new XmlDocument();
                doc.LoadXml(e.Result);
                string strErrNr = GetValue(doc, "FEHLER_CODE");
                if (strErrNr == "0")
                {
                    bool subsOnlyByAdmin;
                    if (!bool.TryParse(GetValue(doc, "ABO_NUR_DURCH_ADMIN"), out subsOnlyByAdmin))
                    {
                        subsOnlyByAdmin = false;
                    }

                    decimal priceMonth;
                    // decimal.TryParse uses the current culture. Under a German culture "12.50" is
                    // read with '.' as a group separator and gives 1250.
                    if (!decimal.TryParse(GetValue(doc, "PREIS"), out priceMonth))
                    {
                        priceMonth = 0m;
                    }

                    decimal priceYear;
                    if (!decimal.TryParse(GetValue(doc, "PREIS_PRO_JAHR"), out priceYear))
                    {
                        priceYear = 0m;
                    }

                    bool trialMonth;
                    if (!bool.TryParse(GetValue(doc, "PROBE_MONAT"), out trialMonth))
                    {
                        trialMonth = false;
                    }

                    uint monthMinTerm;
                    // Negative or non-numeric text fails uint parsing and becomes 0.
                    if (!uint.TryParse(GetValue(doc, "MONATE_MINDESTLAUFZEIT"), out monthMinTerm))
                    {
                        monthMinTerm = 0;
                    }

                    var productInfo = ProductInfo.Get(GetValue(doc, "PRODUKT_KUERZEL"),
                                                GetValue(doc, "PRODUKT_NAME"),
                                                GetValue(doc, "BESCHREIBUNG"),
                                                GetValue(doc, "BESCHREIBUNG_RTF"),
                                                subsOnlyByAdmin,
                                                priceMonth,
                                                priceYear,
                                                GetValue(doc, "URL_WEITERE_INFO"),
                                                GetValue(doc, "BEMERKUNG"),
                                                trialMonth,
                                                monthMinTerm,
                                                GetValue(doc, "MOEGLICHE_ZAHLUNGSWEISEN"),
                                                GetValue(doc, "MELDUNG_ABO_BESTAETIGUNG_UEBERSCHRIFT"),
                                                GetValue(doc, "MELDUNG_ABO_BESTAETIGUNG"),
                                                GetValue(doc, "TEL_BITTE_INFO"),
                                                GetValue(doc, "EMAIL_BITTE_INFO"),
                                                GetValue(doc, "TEXTABONNIEREN")
                        );
                    SetupData.ProductInfo = productInfo;

                    // Both replies were accepted with these credentials, so the failed-attempt
                    // counter restarts at 0.
                    ValreRiaIni.UserActive = 0;

                    // The view is built before AsyncTaskRunning re-enables Next.
                    LoadSubscribe2DMU();
                    AsyncTaskRunning = false;
                }
                else
                {
                    // Error handling matches the user-info step and updates the same
                    // failed-attempt counter.
                    string strErrText = GetValue(doc, "FEHLER_TEXT");
                    if (String.IsNullOrEmpty(strErrText))
                    {
                        MessageWindow.ShowMessage(this, Subscribe2FENBETEC.Resources.FENBETECError_UnknownError, Subscribe2FENBETEC.Resources.FENBETECError_Title);
                        Close();
                    }
                    else
                    {
                        MessageWindow.ShowMessage(this, Subscribe2FENBETEC.Resources.FENBETECError_UserNumberPasswordMismatch, Subscribe2FENBETEC.Resources.FENBETECError_Title);
                        int i = ValreRiaIni.UserActive;
                        if (i % 5 == 0 && i > 0)
                        {
                            if (i < 10)
                            {
                                Client.InterneEmailLogin("YOUR_LOGIN_NOTIFICATION_KEY", i, SetupData.FENBETECCustomerNumber, SetupData.FENBETECUserNumber, "ValreRia Go Recorder", DevicesRegistry.DeviceInfo.DeviceId, Environment.MachineName);
                            }
                            MessageWindow.ShowMessage(this, Subscribe2FENBETEC.Resources.FENBETECError_5TimesWrongPassword, Subscribe2FENBETEC.Resources.FENBETECError_5TimesWrongPassword_Title);
                        }
                        i = i + 1;
                        ValreRiaIni.UserActive = i;
                        Close();
                    }
                }
            }
        }

        /// <summary>
        /// Reply to the admin-credential subscription. A network error here keeps the window open
        /// and re-enables Next so the user can try again.
        /// </summary>
        private void Client_ProduktAbonnierenUndAktivierenAnderenNutzerCompleted(object sender, ProduktAbonnierenUndAktivierenAnderenNutzerCompletedEventArgs e)
        {
            Client.ProduktAbonnierenUndAktivierenAnderenNutzerCompleted -= new ProduktAbonnierenUndAktivierenAnderenNutzerCompletedEventHandler(Client_ProduktAbonnierenUndAktivierenAnderenNutzerCompleted);

            if (e.Error != null)
            {
                MessageWindow.ShowMessage(this, "Netzwerkfehler! Keine Verbindung zum Server.", "Abonnieren");
                AsyncTaskRunning = false;
                return;
            }

            var doc = new XmlDocument();
            doc.LoadXml(e.Result);
            var strErrNr = GetValue(doc, "FEHLER_CODE");
            // With code "0" and PRODUKT_ABONNIERT true, a confirmation is shown and the user info
            // is re-read. If that flag is missing or false, no message is shown and
            // AsyncTaskRunning is not reset.
            if (strErrNr == "0")
            {
                bool productSubscribed;
                if (bool.TryParse(GetValue(doc, "PRODUKT_ABONNIERT"), out productSubscribed) && productSubscribed)
                {
                    MessageWindow.ShowMessage(this, "Produkt wurde abonniert.", "Abonnieren");
                    RefreshUserInfo();
                }
            }
            else if (strErrNr == "1" && GetValue(doc, "INFO_BETREFF") == "ABONNIEREN")
            {
                MessageWindow.ShowMessage(this, "Produkt ist bereits abonniert.", "Abonnieren");
                Close();
                return;
            }
            else
            {
                var strErrText = GetValue(doc, "FEHLER_TEXT");
                if (!String.IsNullOrEmpty(strErrText))
                {
                    // This one server text is replaced by a fixed message; every other text is
                    // shown as received.
                    if (strErrText.Equals("nutzer ist kein admin.", StringComparison.OrdinalIgnoreCase))
                        strErrText = "Der Benutzer hat keine Verwalterrechte im FENBETEC-Store";

                    MessageWindow.ShowMessage(this, strErrText, "Abonnieren");
                }
                else
                {
                    MessageWindow.ShowMessage(this, "Unbekannter Fehler beim Abfragen des Webdienstes.", "Abonnieren");
                }

                AsyncTaskRunning = false;
            }
        }

        /// <summary>
        /// Handles the reply to the direct subscription request the same way as the
        /// admin-credential reply above.
        /// </summary>
        private void Client_ProduktAbonnierenUndAktivierenCompleted(object sender, ProduktAbonnierenUndAktivierenCompletedEventArgs e)
        {
            Client.ProduktAbonnierenUndAktivierenCompleted -= new ProduktAbonnierenUndAktivierenCompletedEventHandler(Client_ProduktAbonnierenUndAktivierenCompleted);

            if (e.Error != null)
            {
                MessageWindow.ShowMessage(this, "Netzwerkfehler! Keine Verbindung zum Server.", "Abonnieren");
                AsyncTaskRunning = false;
                return;
            }

            var doc = new XmlDocument();
            doc.LoadXml(e.Result);
            var strErrNr = GetValue(doc, "FEHLER_CODE");
            if (strErrNr == "0")
            {
                bool productSubscribed;
                if (bool.TryParse(GetValue(doc, "PRODUKT_ABONNIERT"), out productSubscribed) && productSubscribed)
                {
                    MessageWindow.ShowMessage(this, "Produkt wurde abonniert.", "Abonnieren");
                    RefreshUserInfo();
                }
            }
            else if (strErrNr == "1" && GetValue(doc, "INFO_BETREFF") == "ABONNIEREN")
            {
                MessageWindow.ShowMessage(this, "Produkt ist bereits abonniert.", "Abonnieren");
                Close();
                return;
            }
            else
            {
                var strErrText = GetValue(doc, "FEHLER_TEXT");
                if (!String.IsNullOrEmpty(strErrText))
                {
                    if (strErrText.Equals("nutzer ist kein admin.", StringComparison.OrdinalIgnoreCase))
                        strErrText = "Der Benutzer hat keine Verwalterrechte im FENBETEC-Store";

                    MessageWindow.ShowMessage(this, strErrText, "Abonnieren");
                }
                else
                {
                    MessageWindow.ShowMessage(this, "Unbekannter Fehler beim Abfragen des Webdienstes.", "Abonnieren");
                }

                AsyncTaskRunning = false;
            }
        }

        /// <summary>
        /// Check after subscribing: the window closes only when the refreshed active-product list
        /// contains the product. Otherwise an error naming the product is shown and Next is
        /// re-enabled.
        /// </summary>
        private void Client_EpilogueLeseNutzerInfosCompleted(object sender, LeseNutzerInfosCompletedEventArgs e)
        {
            Client.LeseNutzerInfosCompleted -= new LeseNutzerInfosCompletedEventHandler(Client_EpilogueLeseNutzerInfosCompleted);

            if (e.Error != null)
            {
                MessageWindow.ShowMessage(this, "Netzwerkfehler! Keine Verbindung zum Server.", "Abonnieren");
                AsyncTaskRunning = false;
                return;
            }

            var doc = new XmlDocument();
            doc.LoadXml(e.Result);
            var strErrNr = GetValue(doc, "FEHLER_CODE");
            if (strErrNr == "0")
            {
                bool isAdmin;
                if (!bool.TryParse(GetValue(doc, "ADMIN"), out isAdmin))
                {
                    isAdmin = false;
                }

                var imagePath = GetValue(doc, "IMAGE_PATH");
                if (String.IsNullOrEmpty(imagePath))
                {
                    imagePath = null;
                }
                else
                {
                    var image = GetValue(doc, "IMAGENAME");
                    if (String.IsNullOrEmpty(image))
                    {
                        imagePath = null;
                    }
                    else
                    {

                            imagePath = imagePath + image;
                    }
                }

                var userInfo = UserInfo.Get(GetValue(doc, "BENUTZERNR"),
                                            GetValue(doc, "KDNR"),
                                            isAdmin,
                                            GetValue(doc, "VORNAME"),
                                            GetValue(doc, "NACHNAME"),
                                            GetValue(doc, "BENUTZERNAME"),
                                            GetValue(doc, "AKTIVEPRODUKTE"),
                                            GetValue(doc, "EMAIL"),
                                            GetValue(doc, "EMAILDESYNC"),
                                            imagePath
                    );
                SetupData.UserInfo = userInfo;

                if (!String.IsNullOrEmpty(userInfo.ActiveProducts))
                {
                    if (userInfo.ActiveProducts.Split(';').Contains(subscriptionProduct, StringComparer.OrdinalIgnoreCase))
                    {
                        // Stored subscription settings change only when the refreshed user number
                        // equals the one saved in the settings, compared as an ordinal string.
                        if (ValreRiaIni.FENBETECUser == userInfo.UserNumber)
                        {
                            Helper.FENBETECSubscriptions fenbetecSubs = Helper.Subscriptions(userInfo.ActiveProducts);
                            // The flags value returned by Helper.Subscriptions is stored as its
                            // integer value.
                            ValreRiaIni.SubscribedProducts = (int)fenbetecSubs;
                            FENBETECAboServices.UpdateDragonSubscriptionValue(fenbetecSubs.HasFlag(Helper.FENBETECSubscriptions.Dragon));
                        }
                        Close();
                    }
                    else
                    {
                        // SetupData.ProductInfo was set before the view existed, so its product
                        // name is available here.
                        MessageWindow.ShowMessage(this, "Beim Abonnieren des Produkts " + SetupData.ProductInfo.ProductName + " ist ein Fehler aufgetreten. Bitte setzen Sie sich mit dem Support in Verbindung und lassen Sie prüfen, ob die notwendigen Kennzeichen gesetzt sind.\n", "Abonnieren");
                        AsyncTaskRunning = false;
                    }
                }
                else
                {
                    MessageWindow.ShowMessage(this, "Beim Abonnieren des Produkts " + SetupData.ProductInfo.ProductName + " ist ein Fehler aufgetreten. Bitte setzen Sie sich mit dem Support in Verbindung und lassen Sie prüfen, ob die notwendigen Kennzeichen gesetzt sind.\n", "Abonnieren");
                    AsyncTaskRunning = false;
                }
            }
            else
            {
                var strErrText = GetValue(doc, "FEHLER_TEXT");
                if (!String.IsNullOrEmpty(strErrText))
                {
                    if (strErrText.Equals("nutzer ist kein admin.", StringComparison.OrdinalIgnoreCase))
                        strErrText = "Der Benutzer hat keine Verwalterrechte im FENBETEC-Store";

                    MessageWindow.ShowMessage(this, strErrText, "Abonnieren");
                }
                else
                {
                    MessageWindow.ShowMessage(this, "Unbekannter Fehler beim Abfragen des Webdienstes.", "Abonnieren");
                }

                AsyncTaskRunning = false;
            }
        }

        #endregion Prolog

        /// <summary>
        /// Starts the network flow by creating the client and sending the first user-info request.
        /// Everything after this continues from completion handlers.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Client = new abo_funcs();

            Client.LeseNutzerInfosCompleted += new LeseNutzerInfosCompletedEventHandler(Client_PrologueLeseNutzerInfosCompleted);
            Client.LeseNutzerInfosAsync(SetupData.FENBETECUserNumber.ToString(), SetupData.FENBETECUserPassword);
        }

        /// <summary>
        /// Suche Wert im XML-Doc
        /// </summary>
        private string GetValue(XmlDocument document, string TagName)
        {
            // Takes the first element with this tag anywhere in the document, whatever its
            // nesting.
            var nodeSelect = document.GetElementsByTagName(TagName).OfType<XmlNode>().FirstOrDefault();
            if (nodeSelect != null)
            {
                // Returns trimmed text, or the empty string when the tag is absent. Callers never
                // receive null, and an empty element looks the same as a missing one.
                return nodeSelect.InnerText.Trim();
            }
            return String.Empty;
        }

        /// <summary>
        /// Copies the view's payment choice and admin credentials into SetupData on every click,
        /// replacing earlier values, then calls Subscribe.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            btnNext.Focus();

            SetupData.PaymentMethod = subscribe2DMU.PaymentMethod;
            SetupData.FENBETECCustomerAdminNumber = subscribe2DMU.FENBETECCustomerAdminNumber;
            SetupData.FENBETECCustomerAdminPassword = subscribe2DMU.FENBETECCustomerAdminPassword;

            Subscribe();
        }
    }
}
