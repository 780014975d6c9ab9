/*
 * A dialog that edits a copy of a contact's e-mail address, its send mode and, when the DeSync
 * subscription is present, a communication password that is typed twice. Callers call Initialize,
 * which copies the contact, sets the title and fills the controls through SetUp. Focus and text
 * events then keep the radio buttons and the password state in step with the fields. On OK the
 * edited copy is checked and kept with Result true. Any other close leaves Result false and
 * Contact null, and OriginalContact is never changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalviDor
{
  /// <summary>
  /// Interaktionslogik für ContactEMailWindow.xaml
  /// </summary>
  public partial class ContactEMailWindow : Window, System.Windows.Forms.IWin32Window
  {
    /// <summary>
    /// Read by SetUp, so it must be set before the contact is loaded; the one-argument Initialize
    /// keeps whatever value it already holds.
    /// </summary>
    private FENBETECSubscriptions ownSubscriptions;
    /// <summary>
    /// False while the clear text boxes are shown, true once a matching password has moved into the
    /// masked password boxes.
    /// </summary>
    private Boolean passwordHidden = false;
    /// <summary>
    /// Keeps the user's wanted send mode apart from the radio buttons, because automatic sending is
    /// not allowed while the address is empty.
    /// </summary>
    private Boolean isSendAutomaticallyDesired = false;

    public Contact OriginalContact { get; private set; } = null;
    public Contact Contact { get; private set; } = null;

    public Boolean? Result { get; protected set; } = null;

    public ContactEMailWindow()
    {
      InitializeComponent();
    }

    public void Initialize(FENBETECSubscriptions ownSubscriptions, Contact contact = null)
    {
      this.ownSubscriptions = ownSubscriptions;
      Initialize(contact);
    }

    public void Initialize(Contact contact)
    {
      OriginalContact = contact;
      // Edits go to a copy, so a cancelled dialog leaves the caller's contact as it was.
      Contact = (contact == null) ? new Contact() : contact.Copy();

      if (!String.IsNullOrEmpty(Contact.ShortName))
        Title = Contact.ShortName;
      else if (!String.IsNullOrEmpty(Contact.FolderPath))
      {
        string path = Contact.FolderPath;
        // GetFileName returns an empty string for a path ending in a backslash, so the trailing
        // separator is dropped first: "C:\Data\Box1\" becomes "C:\Data\Box1", which gives "Box1".
        if (path.EndsWith("\\"))
          path = System.IO.Path.GetDirectoryName(path);
        // GetDirectoryName gives null for a root such as "C:\", and in that case the title is left
        // unchanged.
        if (!String.IsNullOrEmpty(path))
          Title = Localization.NewContact.DictationFolder + " " + System.IO.Path.GetFileName(path);
      }

      SetUp();
    }

    private void SetUp()
    {
      if (!String.IsNullOrEmpty(Contact.EMailAddress))
        txtEMail.Text = Contact.EMailAddress;

      // no need to set anything if we don't have valreria
      if (!ownSubscriptions.HasFlag(FENBETECSubscriptions.DeSync))
      {
        // Without the DeSync subscription the password cannot be edited, and any stored password
        // is dropped from the copy.
        txtPW1Clear.IsEnabled = false;
        txtPW2Clear.IsEnabled = false;
        Contact.CommPassword = null;
      }
      if (!String.IsNullOrEmpty(Contact.CommPassword))
      {
        txtPW1Clear.Text = txtPW2Clear.Text = Contact.CommPassword;
        HandleEnteredPassword();
      }

      // An empty address counts as wanting automatic sending, so typing an address later selects
      // automatic sending through TextChanged.
      isSendAutomaticallyDesired = Contact.SendAutomatically || txtEMail.Text == ""
        || Contact.CommunicationChannel == CommunicationChannel.None;
      SetUpChkSendAutomatically();
    }

    private void SetUpChkSendAutomatically()
    {
      string eMailAddress = txtEMail.Text;
      rdbSendAutomatically.IsEnabled = eMailAddress != "";
      // Example: with an empty address the automatic option is disabled and manual is checked even
      // when automatic is wanted.
      if (eMailAddress != "" && isSendAutomaticallyDesired)
        rdbSendAutomatically.IsChecked = true;
      else
        rdbSendManually.IsChecked = true;
    }

    private void HandleEnteredPassword()
    {
      // When both clear entries match and are not empty, the password is stored and the view
      // switches to the masked boxes.
      if (!passwordHidden && !String.IsNullOrEmpty(txtPW1Clear.Text) && txtPW1Clear.Text == txtPW2Clear.Text)
      {
        Contact.CommPassword = pwbPW1.Password = pwbPW2.Password = txtPW1Clear.Text;
        passwordHidden = true;

        pwbPW1.Visibility = System.Windows.Visibility.Visible;
        txtPW1Clear.Visibility = Visibility.Hidden;
        pwbPW2.Visibility = System.Windows.Visibility.Visible;
        txtPW2Clear.Visibility = Visibility.Hidden;
      }
      else if (passwordHidden)
      {
        // Emptying both masked boxes clears the password and shows the clear text boxes again.
        if (pwbPW1.Password == "" && pwbPW2.Password == "")
        {
          txtPW1Clear.Text = txtPW2Clear.Text = Contact.CommPassword = "";
          passwordHidden = false;

          txtPW1Clear.Visibility = Visibility.Visible;
          pwbPW1.Visibility = Visibility.Hidden;
          txtPW2Clear.Visibility = Visibility.Visible;
          pwbPW2.Visibility = System.Windows.Visibility.Hidden;
        }
        else if (pwbPW1.Password == pwbPW2.Password)
          Contact.CommPassword = pwbPW1.Password;
      }
    }

    /// <summary>
    /// Lets WinForms message boxes take this WPF window as their owner.
    /// </summary>
    public IntPtr Handle => new System.Windows.Interop.WindowInteropHelper(this).Handle;

    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
      // Moving focus first runs the LostFocus handler of the field being edited, so its password
      // is stored before the copy is made.
      btnOK.Focus();

      Contact newContact = Contact.Copy();
      newContact.EMailAddress = txtEMail.Text;
      newContact.SendAutomatically = rdbSendAutomatically.IsChecked == true;
      // An empty address is only accepted when the contact has FENBETEC data.
      if (String.IsNullOrEmpty(newContact.EMailAddress) && !newContact.HasFENBETECData())
      {
        System.Windows.Forms.MessageBox.Show(this, Localization.NewContact.ErrorEmailMissing,
          this.Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        txtEMail.Focus();
        return;
      }
      // Only a valid copy replaces Contact; on a validation error the dialog stays open.
      Contact = newContact;

      Result = true;

      try
      {
        DialogResult = true;
      }
      catch (InvalidOperationException)
      {
        // When the window is called by ShowWindow instead of ShowDialog
      }
      Close();
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void Window_Closed(object sender, EventArgs e)
    {
      // A close without OK, by Cancel or the title bar, counts as a cancel and discards the edited
      // contact.
      if (Result == null)
        Result = false;
      if (Result == false)
        Contact = null;
    }

    private void txtEMail_TextChanged(object sender, TextChangedEventArgs e)
    {
      SetUpChkSendAutomatically();
    }

    private void txtEMail_GotFocus(object sender, RoutedEventArgs e)
    {
      txtEMail.SelectAll();
    }

    private void txtEMail_LostFocus(object sender, RoutedEventArgs e)
    {
      Contact.EMailAddress = txtEMail.Text;
    }

    private void txtPW1Clear_GotFocus(object sender, RoutedEventArgs e)
    {
      txtPW1Clear.SelectAll();
    }

    private void txtPW1Clear_LostFocus(object sender, RoutedEventArgs e)
    {
      HandleEnteredPassword();
    }

    private void pwbPW1_GotFocus(object sender, RoutedEventArgs e)
    {
      pwbPW1.SelectAll();
    }

    private void pwbPW1_LostFocus(object sender, RoutedEventArgs e)
    {
      HandleEnteredPassword();
    }

    private void txtPW2Clear_GotFocus(object sender, RoutedEventArgs e)
    {
      txtPW2Clear.SelectAll();
    }

    private void txtPW2Clear_LostFocus(object sender, RoutedEventArgs e)
    {
      HandleEnteredPassword();
    }

    private void pwbPW2_GotFocus(object sender, RoutedEventArgs e)
    {
      pwbPW2.SelectAll();
    }

    private void pwbPW2_LostFocus(object sender, RoutedEventArgs e)
    {
      HandleEnteredPassword();
    }

    private void rdbSend_Click(object sender, RoutedEventArgs e)
    {
      // Records the user's choice so that SetUpChkSendAutomatically can restore it after the
      // address is emptied and typed again.
      isSendAutomaticallyDesired = rdbSendAutomatically.IsChecked == true;
    }
  }
}
