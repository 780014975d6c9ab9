using System;
using System.IO;
using System.Windows;

namespace RalviDor
{
    /// <summary>
    /// Asks for the name and password of a new encrypted dictation folder below parentDirectoryPath
    /// (FolderPasswordManager.NewFolderDialog). Closes with true once the name is a new, valid folder
    /// name and the password has at least 6 characters and was repeated; the folder is not created here.
    /// </summary>
    public partial class NewFolderWithPasswordWindow : Window
    {
        private readonly string parentDirectoryPath;

        public string FolderName { get; private set; }
        public string Password { get; private set; }

        public NewFolderWithPasswordWindow(string parentDirectoryPath)
        {
            InitializeComponent();
            // With no parent, the name is checked relative to the current directory.
            this.parentDirectoryPath = parentDirectoryPath ?? "";
            Loaded += (s, e) => txtFolderName.Focus();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            string name = txtFolderName.Text.Trim();
            string error = null;
            // The name must be non-empty, a valid file name and not an existing folder; each
            // failure stops at the first error.
            if (name == "" || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || Directory.Exists(Path.Combine(parentDirectoryPath, name)))
                error = Localization.NewContact.ErrorNameInvalid;
            else if (pwbPassword.Password.Length < 6)
                error = Localization.FolderEncryption.ErrorPasswordTooShort;
            else if (pwbPassword.Password != pwbRepeatPassword.Password)
                error = Localization.NewContact.ErrorPasswordInconsistent;
            if (error != null)
            {
                // The error shows in the window, which stays open for correction.
                tblError.Text = error;
                tblError.Visibility = Visibility.Visible;
                return;
            }
            FolderName = name;
            Password = pwbPassword.Password;
            DialogResult = true;
        }
    }
}
