using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalviDor
{
    /// <summary>
    /// Lets the user pick the contact a dictation is sent to (SendToContactDialog.LaunchModal); closes
    /// with true and the chosen contact's key, name, e-mail address and file password.
    /// </summary>
    public partial class SendToContactWindow : Window
    {
        public string ContactKey { get; private set; }
        public string ContactName { get; private set; }
        public string EMailAddress { get; private set; }
        public string ContactPassword { get; private set; }

        public SendToContactWindow()
        {
            InitializeComponent();
        }

        public void AddContact(string key, string imagePath, string displayName, string eMailAddress, string filePassword)
        {
            lstContacts.Items.Add(new ContactInfo
            {
                Key = key,
                ImagePath = System.IO.File.Exists(imagePath ?? "") ? imagePath : null,
                DisplayName = displayName ?? eMailAddress ?? key,
                EMailAddress = eMailAddress,
                FilePassword = filePassword,
            });
        }

        private void lstContacts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnOK.IsEnabled = lstContacts.SelectedItem != null;
        }

        private void lstContacts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstContacts.SelectedItem != null)
                btnOK_Click(sender, e);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ContactInfo contact = lstContacts.SelectedItem as ContactInfo;
            if (contact == null)
                return;
            ContactKey = contact.Key;
            ContactName = contact.DisplayName;
            EMailAddress = contact.EMailAddress;
            ContactPassword = contact.FilePassword;
            DialogResult = true;
        }
    }
}
