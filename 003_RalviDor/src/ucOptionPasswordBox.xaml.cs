namespace RalviDor
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    ///     A password box (with a toggle button for show/hide).
    /// </summary>
    public partial class ucOptionPasswordBox : UserControl
    {
        /// <summary>
        ///     The UIElement which had the focus with mouse-clicking the last time (or null).
        /// </summary>
        private UIElement mouseFocusingOn;

        /// <summary>
        ///     Occurs when the password has changed (same as txtPassword.TextChanged).
        /// </summary>
        public event TextChangedEventHandler PasswordChanged;





        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="ucOptionPasswordBox"/> class.
        /// </summary>
        public ucOptionPasswordBox()
        {
            InitializeComponent();
        }

        #endregion





        #region Properties

        /// <summary>
        ///     Gets or sets the password.
        /// </summary>
        public string Password
        {
            get
            {
                return this.txtPassword.Text;
            }
            set
            {
                // A null password is stored as an empty string, so the getter never returns null
                // after this setter.
                this.txtPassword.Text = value ?? "";
                // A newly assigned password always starts hidden, whatever state the previous one
                // had.
                this.ShowPassword = false;
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the password should be shown or not.
        /// </summary>
        public bool ShowPassword
        {
            get
            {
                return this.txtPassword.ShowText;
            }
            set
            {
                this.txtPassword.ShowText = value;
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.txtPassword.IsReadOnly;
            }
            set
            {
                this.txtPassword.IsReadOnly = value;
                // Read-only boxes hide the toggle and its icon, so the password cannot be revealed
                // there.
                this.btnShowOrHidePassword.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                this.imgShowOrHidePassword.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        ///     Gets or sets the background text (a word in the box, not visible while entering a text by keyboard).
        /// </summary>
        public string BackgroundText
        {
            get
            {
                // Returns null when no background text is set; non-string content is returned via
                // ToString.
                if (this.backLabel.Content != null)
                {
                    return this.backLabel.Content.ToString();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this.backLabel.Content = value;
            }
        }

        #endregion





        #region Events

        /// <summary>
        ///     This control has resized.
        /// </summary>
        /// <remarks>
        ///     The height of the show/hide-button should always have the same size like the height of
        ///     this control.
        /// </remarks>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Column 1 gets the control's height as its width, which keeps the toggle area square,
            // e.g. a 30-high control gives a 30x30 button column.
            this.gridContent.ColumnDefinitions[1].Width = new GridLength(e.NewSize.Height);
            this.txtPassword.Height = e.NewSize.Height;
        }

        /// <summary>
        ///     This control has gotten the focus.
        /// </summary>
        private void UserControl_GotFocus(object sender, RoutedEventArgs routedeventargs)
        {
            this.txtPassword.Focus();
        }

        /// <summary>
        ///     The text (password) in the textbox has changed.
        /// </summary>
        /// <remarks>
        ///     Transfers the event to the PasswordChanged-event of this password box.
        /// </remarks>
        private void txtPassword_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.PasswordChanged != null)
            {
                this.PasswordChanged(sender, e);
            }
        }

        /// <summary>
        ///     The left mouse button has been pressed while the mouse was OVER the textbox.
        /// </summary>
        /// <remarks>
        ///     If the textbox has no focus, the mouse event is not tracked, but the keyboard-event is
        ///     (so the text can be selected after getting the focus).
        /// </remarks>
        private void txtPassword_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            // Only a click that brings focus into the box is tracked; clearing the selection lets
            // mouse-up decide whether to select everything.
            if (txtBox != null && !txtBox.IsKeyboardFocusWithin)
            {
                this.mouseFocusingOn = txtBox;
                txtBox.SelectionLength = 0;
            }
        }

        /// <summary>
        ///     The textbox has gotten the focus.
        /// </summary>
        /// <remarks>
        ///     If the focus is set manually (by keyboard or method), the text is selected.
        /// </remarks>
        private void txtPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus from keyboard or code selects all at once; a tracked click is handled on
            // mouse-up instead, otherwise the click would immediately replace the selection with a
            // caret.
            if (sender != this.mouseFocusingOn)
            {
                TextBox txtBox = (sender as TextBox);
                if (txtBox != null)
                {
                    txtBox.SelectAll();
                }
            }
        }

        /// <summary>
        ///     The left mouse button has been released while the mouse was OVER the textbox.
        /// </summary>
        /// <remarks>
        ///     If the text was NOT selected after getting the focus through this mouse event, it's done
        ///     afterwards.
        /// </remarks>
        private void txtPassword_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender == this.mouseFocusingOn)
            {
                // Cleared so only the focusing click selects all; later clicks place the caret
                // normally.
                this.mouseFocusingOn = null;
                TextBox txtBox = sender as TextBox;
                // A partial selection the user dragged during this click is kept.
                if (txtBox != null && txtBox.SelectionLength == 0)
                {
                    txtBox.SelectAll();
                }
            }
        }

        /// <summary>
        ///     The textbox has lost the focus.
        /// </summary>
        /// <remarks>
        ///     The password shouldn't be shown while this box has no focus (any more).
        /// </remarks>
        private void txtPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // Forget a click whose mouse-up never arrived, so it cannot suppress select-all on the
            // next focus.
            if (this.mouseFocusingOn == sender)
            {
                this.mouseFocusingOn = null;
            }
            // Clicking the toggle button moves focus inside this control; hiding happens only once
            // focus has left the whole control.
            if (!this.IsKeyboardFocusWithin)
            {
                this.txtPassword.ShowText = false;
            }
        }

        /// <summary>
        ///     The toggle-button has been clicked.
        /// </summary>
        /// <remarks>
        ///     Toggles the passwords visibility state.
        /// </remarks>
        private void btnShowOrHidePassword_Click(object sender, RoutedEventArgs e)
        {
            txtPassword.ShowText = !this.txtPassword.ShowText;
            txtPassword.Focus();
            // Focus() selected all through GotFocus; this replaces that selection with a caret
            // after the last character.
            txtPassword.Select(this.txtPassword.Text.Length, 1);
        }

        #endregion
    }
}
