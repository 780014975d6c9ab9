/*
 * Collects a customer number, a user number and a user name, checks that the mailbox built from
 * them exists, and on success returns a new Contact in DeSyncUser with DialogResult OK. Grey hint
 * labels lie over the empty text boxes and let mouse clicks pass through. Key filters restrict
 * what each box accepts, and Enter moves focus to the next control. OK passes the mailbox to
 * DeSync.CheckMailbox, and the MailboxValid event then completes or rejects the dialog. The
 * subscription made on Load is removed on FormClosed.
 */
using System;
using System.Windows.Forms;

namespace RalviDor
{
    public partial class frmNewDeSyncContact : Form
    {

        private DeSync DeSync;

        /// <summary>
        /// Trimmed inputs saved on OK so that the MailboxValid handler can build the contact. They
        /// are cleared when the mailbox is rejected.
        /// </summary>
        private string _CustomerNr;
        private string _UserNumber;
        private string _UserName;

        //Is set when user clicks on OK if mailbox is sucessfully validated. Null otherwise (the default)
        public Contact DeSyncUser { get; private set; } = null;

        public frmNewDeSyncContact()
        {
            InitializeComponent();
        }

        private void frmNewDeSyncContact_Load(object sender, EventArgs e)
        {
            //https://docs.microsoft.com/en-us/dotnet/framework/winforms/controls/how-to-make-controls-on-a-form-ignore-mouse-clicks
            MoveLabel(lblCustomerNr, txtCustomerNr);
            MoveLabel(lblUserNumber, txtUserNumber);
            MoveLabel(lblUserName, txtUserName);

            // Created once per form and subscribed once; FormClosed removes this handler again.
            DeSync = new DeSync();
            DeSync.MailboxValid += DeSync_MailboxValid;
        }

        private void frmNewDeSyncContact_FormClosed(object sender, FormClosedEventArgs e)
        {
            DeSync.MailboxValid -= DeSync_MailboxValid;
        }

        private void txtCustomerNr_TextChanged(object sender, EventArgs e)
        {
            // The hint label shows only while the box is empty. Every edit also refreshes the
            // OK/Cancel text of the button.
            lblCustomerNr.Visible = txtCustomerNr.Text.Length == 0;
            ValidateInput();
        }

        private void txtUserNumber_TextChanged(object sender, EventArgs e)
        {
            lblUserNumber.Visible = txtUserNumber.Text.Length == 0;
            ValidateInput();
        }

        private void txtUserName_TextChanged(object sender, EventArgs e)
        {
            lblUserName.Visible = txtUserName.Text.Length == 0;
            ValidateInput();
        }

        //https://docs.microsoft.com/en-us/dotnet/framework/winforms/controls/how-to-make-controls-on-a-form-ignore-mouse-clicks
        private void MoveLabel(Label ForegroundLabel, TextBox BackgroundTextBox)
        {
            // Centres the label on the text box. For example, a 100-wide box at Left 20 with a
            // 40-wide label gives Left 20 + (100 - 40) / 2 = 50.
            ForegroundLabel.Left = BackgroundTextBox.Left + (BackgroundTextBox.Width - ForegroundLabel.Width) / 2;
            ForegroundLabel.Top = BackgroundTextBox.Top + (BackgroundTextBox.Height - ForegroundLabel.Height) / 2;
        }

        /// <summary>
        /// Input that is only whitespace counts as empty. The same button acts as OK when all three
        /// fields have text and as Cancel otherwise, and the return value tells btnOk_Click which
        /// one applies.
        /// </summary>
        private bool ValidateInput()
        {
            bool Success = false;

            if (txtCustomerNr.Text.Trim().Length > 0 &&
                txtUserNumber.Text.Trim().Length > 0 &&
                txtUserName.Text.Trim().Length > 0)
            {
                btnOk.Text = Localization.Common.ButtonOK;
                Success = true;
            }
            else
            {
                btnOk.Text = Localization.Common.ButtonCancel;
            }

            return Success;
        }

        //Validation is done either by this method or when the DeSyncMailbox of those
        //inputs is actually used.
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (ValidateInput())
            {
                _CustomerNr = txtCustomerNr.Text.Trim();
                _UserNumber = txtUserNumber.Text.Trim();
                _UserName = txtUserName.Text.Trim();
                // Slashes in the customer number become dashes. For example, customer 10/001, user
                // 5 and name abc give 10-001_5_abc@ followed by the domain.
                string DeSyncMailbox = _CustomerNr.Replace('/','-') + "_" + _UserNumber + "_" + _UserName + "@" +
                    Localization.Common.DeSyncDomain;
                // The result arrives through DeSync_MailboxValid, and the dialog stays open until
                // then.
                DeSync.CheckMailbox(DeSyncMailbox);
            }
            else
            {
                Close();
            }
        }

        private void DeSync_MailboxValid(bool Success, string MailboxName)
        {
            if (Success)
            {
                // BeginInvoke runs the contact creation and the closing on the form's UI thread.
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    DeSyncUser = new Contact();
                    DeSyncUser.FENBETECCustomerNumber = _CustomerNr;
                    // If the number does not parse, for example because it has too many digits for
                    // an int, FENBETECUserNumber keeps its default.
                    if (int.TryParse(_UserNumber, out int FENBETECUserNumber))
                        DeSyncUser.FENBETECUserNumber = FENBETECUserNumber;
                    DeSyncUser.ShortName = _UserName;
                    DeSyncUser.EMailAddress = MailboxName;

                    DialogResult = DialogResult.OK;
                    Close();
                }));
            }
            else
            {
                // Clearing the saved inputs leaves the form open for another attempt.
                _CustomerNr = string.Empty;
                _UserNumber = string.Empty;
                _UserName = string.Empty;
                MessageBox.Show(this, RalviDor.Localization.DeSyncUsers.ErrorMailboxDoesNotExist, Text);
            }
        }

        //https://stackoverflow.com/questions/463299/how-do-i-make-a-textbox-that-only-accepts-numbers
        private void txtCustomerNr_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Digits, Backspace and Ctrl+A pass unchanged, and '.', '/' and '-' become a single
            // '/'. Enter moves focus to the user number box, and any other key is swallowed.
            if ((e.KeyChar < 48) || (e.KeyChar > 57))//Numeric ["0" - "9"]
                if (e.KeyChar != 8) //Backspace
                    if (e.KeyChar != 1) //Ctrl + A
                        if (e.KeyChar == 46 ||  //".", "/" and "-" are all entered as a single "/"
                            e.KeyChar == 47 ||
                            e.KeyChar == 45)
                            if (txtCustomerNr.Text.Contains("/")) //But we don't want 10.000.001 (for example) to get converted to 10///001
                                e.Handled = true;
                            else
                                e.KeyChar = (char)47;
                        else
                            if (e.KeyChar == 13) //Enter = 13
                            {
                                txtUserNumber.Focus();
                                e.Handled = true;
                            }
                            else
                                e.Handled = true;
        }

        private void txtUserNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits, Backspace and Ctrl+A get through, and Enter moves focus to the user
            // name box.
            if ((e.KeyChar < 48) || (e.KeyChar > 57))//Numeric ["0" - "9"]
                if (e.KeyChar != 8) //Backspace
                    if (e.KeyChar != 1) //Ctrl + A
                        if (e.KeyChar == 13) //Enter = 13
                        {
                            txtUserName.Focus();
                            e.Handled = true;
                        }
                        else
                            e.Handled = true;
        }

        private void txtUserName_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Typed spaces are blocked, Enter moves focus to the OK button, and other keys pass
            // unchanged.
            if (e.KeyChar == 32) //Space
                e.Handled = true;
            else
                if (e.KeyChar == 13) //Enter
                {
                    btnOk.Focus();
                    e.Handled = true;
                }
        }

        private void frmNewDeSyncContact_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyPreview is on, so Esc reaches this handler from whichever box has focus and
            // closes the form without setting DeSyncUser.
            if (e.KeyChar == 27) //Esc
            {
                Close();
            }
        }
    }
}
