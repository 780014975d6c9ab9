using System.Windows.Controls;
using System.Windows.Input;

namespace RalviDor.UserControls
{
    /// <summary>
    /// Password entry of the settings windows (EMailSettingsWindow): a PasswordBox whose Password the
    /// window reads and sets; focusing the control focuses the box.
    /// </summary>
    public partial class DNPasswordBox : UserControl
    {
        public DNPasswordBox()
        {
            InitializeComponent();
        }

        public string Password
        {
            get { return passwordBox.Password; }
            set { passwordBox.Password = value ?? ""; }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
                passwordBox.Focus();
        }
    }
}
