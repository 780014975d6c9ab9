using System;
using System.Windows;
using System.Windows.Input;

namespace RalviDor.ContactManagement
{
    /// <summary>
    /// Lists ContactManager.Contacts (online ones first) for choosing one; a double click or OK chooses the
    /// selected contact, closes the dialog with true and raises ItemSelected.
    /// </summary>
    public partial class IrcContactList : Window
    {
        public event Action<UniversalContact> ItemSelected;

        public UniversalContact SelectedContact { get; private set; }

        public IrcContactList()
        {
            InitializeComponent();
            lstContacts.ItemsSource = ContactManager.Contacts;
        }

        private void Choose()
        {
            var contact = lstContacts.SelectedItem as UniversalContact;
            // Without a selection nothing happens and the dialog stays open.
            if (contact == null)
                return;
            SelectedContact = contact;
            // This closes the window only when it was shown with ShowDialog; WPF throws otherwise.
            // ItemSelected is raised after that.
            DialogResult = true;
            ItemSelected?.Invoke(contact);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Choose();
        }

        private void lstContacts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Choose();
        }
    }
}
