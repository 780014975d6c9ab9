using System;
using System.Windows;

namespace RalviDor
{
    /// <summary>
    /// Connects the app with a password (QRCodes.LaunchQRCodeConnectWithPW): once the password is
    /// entered twice (at least 6 characters) it is stored as connect password
    /// (ContactPasswordManager.AddConnectPassword) and the QR code of user, e-mail address, product code
    /// and "id^password" (Helper.GenerateConnectQRCode) is shown for the app to scan.
    /// </summary>
    public partial class QRCodeConnectWithPWWindow : Window
    {
        private readonly string userName;
        private readonly string emailAddress;
        private readonly string productCode;
        private string shownPassword = null;

        public QRCodeConnectWithPWWindow(string userName, string emailAddress, string productCode)
        {
            InitializeComponent();
            // Nulls become empty strings, so the QR code always gets strings.
            this.userName = userName ?? "";
            this.emailAddress = emailAddress ?? "";
            this.productCode = productCode ?? "";
            // Shown from the start, since both boxes are empty until the user types.
            tblError.Text = Localization.QRCodeConnect.ErrorMissingPassword;
        }

        /// <summary>Setting it fills both boxes, which shows the QR code.</summary>
        public string Password
        {
            get { return pwbPassword.Password; }
            // The repeat box is assigned first, so when the first box changes both boxes already
            // hold the same value.
            set { pwbPassword.Password = pwbRepeatPassword.Password = value ?? ""; }
        }

        private void Password_Changed(object sender, RoutedEventArgs e)
        {
            string password = pwbPassword.Password;
            string error = null;
            if (password == "")
                error = Localization.QRCodeConnect.ErrorMissingPassword;
            else if (password.Length < 6)
                error = Localization.QRCodeConnect.ErrorPasswordTooShort;
            else if (password != pwbRepeatPassword.Password)
                error = Localization.QRCodeConnect.ErrorPasswordsDifferent;
            else if (password != shownPassword)
            {
                // Only a password not yet shown creates a new connect password. Change events that
                // leave the password as it is keep the QR code already shown.
                string token = new ContactPasswordManager().AddConnectPassword(DateTime.Now, password);
                if (token == null)
                    error = Localization.QRCodeConnect.ErrorStoringConnectPassword;
                else
                {
                    imgQRCode.Source = Helper.GenerateConnectQRCode(userName, emailAddress, productCode, token);
                    shownPassword = password;
                }
            }
            // Forgetting the shown password means the same password, entered again after an error,
            // stores a new connect password.
            if (error != null)
                shownPassword = null;
            tblError.Text = error ?? "";
            imgQRCode.Visibility = tblScanPrompt.Visibility = error == null ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Empties both boxes, which hides the QR code again.
            Password = "";
            pwbPassword.Focus();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
