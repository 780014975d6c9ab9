/*
 * Asks the user what to do with a legacy password found on a folder or a file during an encrypt or
 * add operation, offering to apply, ignore or discard it. Setting FolderPath, UserName or
 * Operation rebuilds all texts, so these can be assigned in any order after construction. The
 * caller reads Choice once OK hides the dialog.
 */
using System;
using System.Windows.Forms;

namespace RalviDor
{
    public partial class LegacyPasswordPrompt : Form
    {
        private string _FolderPath;
        private PasswordOperation _Operation;
        private string _UserName;

        /// <summary>
        /// Keeps the enum's default value until OK is clicked.
        /// </summary>
        public LegacyPasswordChoice Choice { get; private set; }

        public string FolderPath
        {
            get { return _FolderPath; }
            set { _FolderPath = value; UpdateTexts(); }
        }
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; UpdateTexts(); }
        }
        public PasswordOperation Operation
        {
            get { return _Operation; }
            set { _Operation = value; UpdateTexts(); }
        }


        public LegacyPasswordPrompt(PasswordOperation operation)
        {
            InitializeComponent();
            _Operation = operation;
            UpdateTexts();
        }

        private void UpdateTexts()
        {
            // A non-empty FolderPath selects the folder wording and shows the bottom label with
            // the path. Otherwise the file wording is used and that label is hidden. Operations
            // other than Encrypt and Add leave the ignore and discard texts as they were.
            if (!string.IsNullOrEmpty(FolderPath))
            {
                lblTop.Text = Localization.Passwords.LegacyFolderPWIntro_1Param;
                rdbApply.Text = Localization.Passwords.LegacyFolderPWApplyOption;
                switch (Operation)
                {
                    case PasswordOperation.Encrypt:
                        rdbIgnore.Text = Localization.Passwords.LegacyFolderPWIgnoreOptionOnEncrypt;
                        rdbDiscard.Text = Localization.Passwords.LegacyFolderPWDiscardOptionOnEncrypt;
                        break;
                    case PasswordOperation.Add:
                        rdbIgnore.Text = Localization.Passwords.LegacyFolderPWIgnoreOptionOnAdd;
                        rdbDiscard.Text = Localization.Passwords.LegacyFolderPWDiscardOptionOnAdd;
                        break;
                }
                lblBottom.Text = Localization.Passwords.LegacyFolderPWFolderLabel_1Param.Replace("#FolderPath#", FolderPath);
                lblBottom.Visible = true;
            }
            else
            {
                lblTop.Text = Localization.Passwords.LegacyFilePWIntro_1Param;
                rdbApply.Text = Localization.Passwords.LegacyFilePWApplyOption_1Param;
                switch (Operation)
                {
                    case PasswordOperation.Encrypt:
                        rdbIgnore.Text = Localization.Passwords.LegacyFilePWIgnoreOptionOnEncrypt_1Param;
                        rdbDiscard.Text = Localization.Passwords.LegacyFilePWDiscardOptionOnEncrypt_1Param;
                        break;
                    case PasswordOperation.Add:
                        rdbIgnore.Text = Localization.Passwords.LegacyFilePWIgnoreOptionOnAdd_1Param;
                        rdbDiscard.Text = Localization.Passwords.LegacyFilePWDiscardOptionOnAdd_1Param;
                        break;
                }
                lblBottom.Visible = false;
            }
            // Runs after both branches, so the #UserName# placeholder is filled in whichever texts
            // were chosen. A null UserName removes the placeholder.
            lblTop.Text    = lblTop.Text.Replace("#UserName#", UserName);
            rdbApply.Text  = rdbApply.Text.Replace("#UserName#", UserName);
            rdbIgnore.Text = rdbIgnore.Text.Replace("#UserName#", UserName);
            rdbDiscard.Text = rdbDiscard.Text.Replace("#UserName#", UserName);
        }

        /// <summary>
        /// Apply starts checked and the three radio buttons share one panel, so one of them is
        /// normally selected here. Hide is used instead of Close, which keeps the form and its
        /// Choice available to the caller.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (rdbApply.Checked)
                Choice = LegacyPasswordChoice.Apply;
            if (rdbIgnore.Checked)
                Choice = LegacyPasswordChoice.Ignore;
            if (rdbDiscard.Checked)
                Choice = LegacyPasswordChoice.Discard;
            Hide();
        }
    }
}
