/*
 * Wraps the masking text box txtPassword with a show/hide button and with a background label that
 * shows while the box is empty. Text changes switch the label and are passed on through
 * PasswordChanged. Password reads and writes the real text and always leaves it masked. When
 * keyboard focus leaves the whole control, from either the text box or the button, the text is
 * masked again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalviDor.Subscribe2FENBETEC
{
    /// <summary>
    /// Interaction logic for PasswordBox.xaml
    /// </summary>
    public partial class ucPasswordBox : UserControl
    {
        public event TextChangedEventHandler PasswordChanged;

        public ucPasswordBox()
        {
            InitializeComponent();
            txtPassword.TextChanged += new TextChangedEventHandler(txtPassword_TextChanged);
            txtPassword.LostFocus += new RoutedEventHandler(txtPassword_LostFocus);
            btnShowOrHidePassword.LostFocus += new RoutedEventHandler(btnShowOrHidePassword_LostFocus);
        }

        private void txtPassword_TextChanged(object sender, TextChangedEventArgs e)
        {
            // backLabel acts as a placeholder: it hides as soon as any character is present and
            // shows again when the box is emptied.
            if (txtPassword.Text.Length > 0)
            {
                backLabel.Visibility = Visibility.Hidden;
            }
            else
            {
                backLabel.Visibility = Visibility.Visible;
            }

            // sender is the inner text box, not this user control.
            if (this.PasswordChanged != null)
            {
                this.PasswordChanged(sender, e);
            }
        }

        private void btnShowOrHidePassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // IsKeyboardFocusWithin covers the whole user control, so moving focus between the
            // text box and the button keeps the text visible; only leaving both masks it.
            if (!this.IsKeyboardFocusWithin)
            {
                txtPassword.ShowText = false;
            }
        }

        private void txtPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!this.IsKeyboardFocusWithin)
            {
                txtPassword.ShowText = false;
            }
        }


        /// <summary>
        /// Returns txtPassword.Text, which is the real password rather than the mask characters on
        /// screen.
        /// </summary>
        public string Password
        {
            get
            {
                return txtPassword.Text;
            }
            set
            {
                // Both branches end with the text masked, and a null value is stored as an empty
                // string.
                if (String.IsNullOrEmpty(value))
                {
                    txtPassword.Text = string.Empty;
                    this.ShowPassword = false;
                }
                else
                {
                    txtPassword.Text = value;
                    this.ShowPassword = false;
                }
            }
        }

        public bool ShowPassword
        {
            get
            {
                return txtPassword.ShowText;
            }
            set
            {
                txtPassword.ShowText = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return txtPassword.IsReadOnly;
            }
            set
            {
                txtPassword.IsReadOnly = value;
                // A read-only box also hides the show/hide button and its image, so the text
                // cannot be revealed.
                btnShowOrHidePassword.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                imgShowOrHidePassword.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string BackgroundText
        {
            get
            {
                return backLabel.Content.ToString();
            }
            set
            {
                backLabel.Content = value;
            }
        }

        private void btnShowOrHidePassword_Click(object sender, RoutedEventArgs e)
        {
            // Focus goes back to the text box with the caret at its end, so the user can keep
            // typing after toggling.
            txtPassword.ShowText = !txtPassword.ShowText;
            txtPassword.Focus();
            txtPassword.Select(txtPassword.Text.Length, 1);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the second grid column as wide as the control is tall, and the text box as
            // tall as the control.
            gridContent.ColumnDefinitions[1].Width = new GridLength(e.NewSize.Height);
            txtPassword.Height = e.NewSize.Height;
        }
    }
}
