using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace RalviDor
{
    /// <summary>
    /// New or edited contact (NewContactDialog): head image, name, e-mail address, file password,
    /// FENBETEC customer and user number and the send mode; the Show*/…Optional properties choose the
    /// fields. Contact is the edited copy after OK and null after cancel. Opened with the own user,
    /// e-mail address and product code (LaunchModalWithQRCodeConnect) it offers to connect the app by
    /// QR code with the entered password. Opened with the own subscriptions and FENBETEC account
    /// (LaunchModal), FENBETEC numbers entered or changed make the contact a DeSync contact, which
    /// OK checks with the web service.
    /// </summary>
    public partial class NewContactWindow : Window
    {
        private Contact originalContact;
        private string ownUserName, ownEmailAddress, productCode;
        private bool withQRCodeConnect;
        private FENBETECSubscriptions ownSubscriptions;
        private string ownFENBETECCustNo, ownFENBETECPassword;
        private int ownFENBETECUserNo = -1;

        public string ImageDownloadDirPath { get; set; }
        public bool DisplayAsOwner { get; set; }
        public bool ShowHead { get; set; } = true;
        public bool ShowName { get; set; } = true;
        public bool NameOptional { get; set; }
        public bool ShowPasswords { get; set; } = true;
        public bool ShowEMail { get; set; } = true;
        public bool EmailOptional { get; set; }
        public bool ShowSendAutomatically { get; set; } = true;
        /// <summary>Names that can't be taken (existing users).</summary>
        public string[] HiddenUsers { get; set; }
        public Contact Contact { get; private set; }

        public NewContactWindow()
        {
            InitializeComponent();
        }

        public void Initialize(FENBETECSubscriptions ownSubscriptions, string ownFENBETECCustNo, int ownFENBETECUserNo, string ownFENBETECPassword, bool isPlayer, string mailAppExePath, Contact contact)
        {
            this.ownSubscriptions = ownSubscriptions;
            this.ownFENBETECCustNo = ownFENBETECCustNo;
            this.ownFENBETECUserNo = ownFENBETECUserNo;
            this.ownFENBETECPassword = ownFENBETECPassword;
            Initialize(contact);
        }

        public void Initialize(string ownUserName, string ownEmailAddress, string productCode, bool isPlayer, string mailAppExePath, Contact contact)
        {
            this.ownUserName = ownUserName;
            this.ownEmailAddress = ownEmailAddress;
            this.productCode = productCode;
            withQRCodeConnect = true;
            Initialize(contact);
        }

        private void Initialize(Contact contact)
        {
            originalContact = contact;
            // Works on a copy, so a cancelled dialog leaves the passed contact unchanged; with no
            // contact a new one is started.
            Contact = contact == null ? new Contact() : contact.Copy();
            txtName.Text = Contact.ShortName ?? "";
            txtEMail.Text = Contact.EMailAddress ?? "";
            // Both boxes get the stored password, so an unchanged password passes the repeat
            // check.
            pwbPassword.Password = pwbRepeatPassword.Password = Contact.CommPassword ?? "";
            txtFENBETECCustomerNumber.Text = Contact.FENBETECCustomerNumber ?? "";
            // A negative user number means none and shows as an empty box.
            txtFENBETECUserNumber.Text = Contact.FENBETECUserNumber >= 0 ? Contact.FENBETECUserNumber.ToString() : "";
            rdbSendAutomatically.IsChecked = Contact.SendAutomatically;
            rdbSendManually.IsChecked = !Contact.SendAutomatically;
            ShowImage(Contact.ImageFilePath);
            // Loaded replaces this title when DisplayAsOwner is set.
            if (!String.IsNullOrEmpty(Contact.ShortName))
                Title = Contact.ShortName;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            pnlHead.Visibility = Shown(ShowHead);
            lblName.Visibility = txtName.Visibility = Shown(ShowName);
            lblEMail.Visibility = txtEMail.Visibility = Shown(ShowEMail);
            lblPassword.Visibility = pwbPassword.Visibility = lblRepeatPassword.Visibility = pwbRepeatPassword.Visibility = Shown(ShowPasswords);
            pnlSend.Visibility = Shown(ShowSendAutomatically);
            // The QR button only appears when opened with the own user, e-mail address and product
            // code.
            btnConnectGoApp.Visibility = Shown(withQRCodeConnect);
            if (DisplayAsOwner)
            {
                Title = Localization.NewContact.DefaultTitle;
                lblName.Content = Localization.NewContact.UserNameLabel;
                lblEMail.Content = EmailOptional ? Localization.NewContact.UserEmailOptionalLabel : Localization.NewContact.UserEmailLabel;
                lblPassword.Content = Localization.NewContact.UserFilePasswordLabel;
                tblCaptionDeSync.Visibility = Visibility.Collapsed;
            }
            else if (EmailOptional)
                lblEMail.Content = Localization.NewContact.EmailOptionalLabel;
            (ShowName ? (UIElement)txtName : txtEMail).Focus();
        }

        /// <summary>The first error in the entries, or null.</summary>
        private string Validate(Contact c)
        {
            if (ShowName && !NameOptional && c.ShortName == "")
                return Localization.NewContact.ErrorNameMissing;
            // Keeping the original name, even with a different case, is not checked against
            // HiddenUsers, so editing a listed user doesn't fail on its own name.
            bool renamed = originalContact == null || !String.Equals(originalContact.ShortName, c.ShortName, StringComparison.OrdinalIgnoreCase);
            // A name with a character not allowed in file names is rejected whether or not it was
            // renamed.
            if (c.ShortName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                || (renamed && HiddenUsers != null && HiddenUsers.Any(u => String.Equals(u, c.ShortName, StringComparison.OrdinalIgnoreCase))))
                return Localization.NewContact.ErrorNameInvalid;
            // An e-mail address isn't required once FENBETEC numbers are entered.
            if (ShowEMail && !EmailOptional && c.EMailAddress == "" && !c.HasFENBETECData())
                return Localization.NewContact.ErrorEmailMissing;
            if (ShowPasswords && pwbPassword.Password != pwbRepeatPassword.Password)
                return Localization.NewContact.ErrorPasswordInconsistent;
            // An empty password is allowed; any other needs at least 6 characters, so "abcde"
            // fails and "abcdef" passes.
            if (ShowPasswords && pwbPassword.Password != "" && pwbPassword.Password.Length < 6)
                return Localization.NewContact.ErrorPasswordTooShort;
            // Text in the box that ReadEntries turned into -1, e.g. "abc" or "-3".
            if (txtFENBETECUserNumber.Text.Trim() != "" && c.FENBETECUserNumber < 0)
                return Localization.NewContact.ErrorFENBETECDetailsInvalid;
            return null;
        }

        /// <summary>
        /// FENBETEC numbers entered or changed for a contact (not the own user, DisplayAsOwner) make
        /// a DeSync contact: that needs the own DeSync subscription, the own customer number, and
        /// the contact's user having DeSync in the own FENBETEC account, as the web service tells.
        /// The contact then takes that user's data (DeSync address, picture, products), keeping a
        /// name and e-mail address typed here. The first error, or null.
        /// </summary>
        private string CheckDeSyncContact(ref Contact c)
        {
            // Unchanged FENBETEC numbers on an existing contact are not checked again.
            if (DisplayAsOwner || !c.HasFENBETECData() || (originalContact != null && originalContact.FENBETECCustomerNumber == c.FENBETECCustomerNumber && originalContact.FENBETECUserNumber == c.FENBETECUserNumber))
                return null;
            // Opened without the own FENBETEC account, ownFENBETECUserNo stays -1, so any new
            // FENBETEC numbers end here.
            if (!ownSubscriptions.HasFlag(FENBETECSubscriptions.DeSync) || ownFENBETECUserNo < 0)
                return Localization.NewContact.ErrorDeSyncNeeded;
            if (c.FENBETECCustomerNumber != ownFENBETECCustNo)
                return Localization.NewContact.ErrorFENBETECDetailsInvalid;
            // Kept before the call, which may overwrite c with the user's data.
            string name = c.ShortName, eMail = c.EMailAddress;
            try
            {
                if (!new FENBETECAboServices().CheckIfUserHasProduct(ownFENBETECUserNo, ownFENBETECPassword, "DESYNC", c.FENBETECUserNumber.ToString(), ref c))
                    return Localization.NewContact.ErrorDeSyncNeeded;
            }
            catch (Exception)
            {
                return Localization.DeSyncUsers.ErrorNetworkConnection;
            }
            // Empty entries keep the values the service filled in.
            if (name != "")
                c.ShortName = name;
            if (eMail != "")
                c.EMailAddress = eMail;
            return null;
        }

        private Contact ReadEntries()
        {
            // Starts from Contact so fields not edited here, such as the image, carry over;
            // Contact itself stays unchanged until OK succeeds.
            Contact c = Contact.Copy();
            c.ShortName = txtName.Text.Trim();
            c.EMailAddress = txtEMail.Text.Trim();
            if (ShowPasswords)
                c.CommPassword = pwbPassword.Password;
            c.FENBETECCustomerNumber = txtFENBETECCustomerNumber.Text.Trim();
            int userNo;
            // Text that isn't a non-negative integer becomes -1.
            c.FENBETECUserNumber = int.TryParse(txtFENBETECUserNumber.Text.Trim(), out userNo) && userNo >= 0 ? userNo : -1;
            // With the send option hidden the contact is always sent manually.
            c.SendAutomatically = ShowSendAutomatically && rdbSendAutomatically.IsChecked == true;
            return c;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Contact c = ReadEntries();
            // The web service is only asked once the local checks pass.
            string error = Validate(c) ?? CheckDeSyncContact(ref c);
            if (error != null)
            {
                MessageWindow.ShowMessage(this, error, Title);
                return;
            }
            Contact = c;
            DialogResult = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Any close other than OK, including the title bar button, leaves Contact null.
            if (DialogResult != true)
                Contact = null;
        }

        private void btnChooseImage_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = Localization.NewContact.OpenContactImageTitle,
                Filter = Localization.NewContact.OpenContactImageFilterImages + "|*.jpg;*.jpeg;*.png;*.bmp;*.gif|" + Localization.NewContact.OpenContactImageFilterAllFiles + "|*.*",
            };
            if (!String.IsNullOrEmpty(ImageDownloadDirPath) && Directory.Exists(ImageDownloadDirPath))
                dialog.InitialDirectory = ImageDownloadDirPath;
            // The path is only taken when the file loads as an image.
            if (dialog.ShowDialog(this) == true && ShowImage(dialog.FileName))
            {
                Contact.ImageFilePath = dialog.FileName;
                Contact.ImageFileIsTemporary = false;
            }
        }

        private void btnConnectGoApp_Click(object sender, RoutedEventArgs e)
        {
            QRCodeConnectWithPWWindow window = new QRCodeConnectWithPWWindow(ownUserName, ownEmailAddress, productCode) { Owner = this };
            // The password is only passed on when both boxes agree and aren't empty.
            if (pwbPassword.Password != "" && pwbPassword.Password == pwbRepeatPassword.Password)
                window.Password = pwbPassword.Password;
            window.ShowDialog();
        }

        private bool ShowImage(string path)
        {
            try
            {
                if (String.IsNullOrEmpty(path) || !File.Exists(path))
                    return false;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole file at EndInit, so the file isn't kept open.
                image.CacheOption = BitmapCacheOption.OnLoad;
                // Made absolute because this Uri constructor rejects a relative path.
                image.UriSource = new Uri(Path.GetFullPath(path));
                image.EndInit();
                imgHead.Source = image;
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static Visibility Shown(bool shown)
        {
            return shown ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
