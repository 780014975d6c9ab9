/*
 * Page of a setup flow where the user accepts a product subscription and picks monthly or yearly
 * payment. The caller sets the admin properties and then ProductInfo, whose setter fills the
 * links, payment choice, agreement text and labels. With no admin it also shows fields for an
 * admin number and password. Checking or unchecking the subscribe box reports ValidateInput to the
 * ISetupController. The admin number and password are read back from their fields when those lose
 * focus.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace RalviDor.Subscribe2FENBETEC
{
	/// <summary>
	/// Interaction logic for ucSubscribe2DMU.xaml
	/// </summary>
	public partial class ucSubscribe2DMU : UserControl
	{
		#region Fields

		/// <summary>
		/// Receives validity updates, and is asked to move focus to its button when Enter is
		/// pressed in the password field.
		/// </summary>
		private ISetupController _Controller;

        private ProductInfo _ProductInfo;

        #endregion  //Fields

        #region Constructor

        public ucSubscribe2DMU(ISetupController Controller)
        {
			this.InitializeComponent();
			this._Controller = Controller;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Text comes from the resources, not from ProductInfo.
        /// </summary>
        internal String Caption
        {
            get
            {
                return RalviDor.Subscribe2FENBETEC.Resources.ucSubscribe2DMU_Caption;
            }
        }

        internal Boolean IsValid
        {
			get
			{
				return this.ValidateInput();
			}
        }

        /// <summary>
        /// Fills the page straight away. FENBETECCustomerNoAdmin, FENBETECUserName and the admin number and
        /// password must be set before this, because ShowProductInfo reads them.
        /// </summary>
        internal ProductInfo ProductInfo
        {
            set
            {
                this._ProductInfo = value;
                this.ShowProductInfo(this._ProductInfo);
            }
        }

        /// <summary>
        /// Null until set; only radioPaymentMethodMonth_Checked and radioPaymentMethodYear_Checked
        /// write it.
        /// </summary>
        internal SetupData.PaymentMethods? PaymentMethod
        {
            private set;
            get;
        }

        internal String FENBETECUserName
        {
            private get;
            set;
        }

        /// <summary>
        /// -1 means the number in txtUserNumber could not be parsed, as set in
        /// txtUserNumber_LostFocus.
        /// </summary>
        internal Int32 FENBETECCustomerAdminNumber
        {
            get;
            set;
        }

        internal String FENBETECCustomerAdminPassword
        {
            get;
            set;
        }

        internal Boolean FENBETECCustomerNoAdmin
        {
            get;
            set;
        }

        #endregion  //Properties

        #region Private Methods

        private Boolean ValidateInput()
        {
            // Valid only when a payment method is chosen and the box is checked; IsChecked is a
            // nullable bool, so == true treats an indeterminate box as unchecked.
            if (this.PaymentMethod.HasValue == true)
            {
                if (this.chkSubscribe.IsChecked == true)
                {
                    return true;
                }
            }

            return false;
        }

        private void ShowProductInfo(ProductInfo productInfo)
        {
            if (productInfo == null)
            {
                return;
            }

            // Each optional item is collapsed when its text is empty, or else gets a fresh
            // hyperlink routed through link_RequestNavigate. Inlines are cleared first so that
            // setting ProductInfo again does not append a second link.
            if (String.IsNullOrEmpty(productInfo.AdditionalInfosURL))
            {
                this.txtAdditionalInfos.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Add click event

                Hyperlink hyperlink = new Hyperlink();
                hyperlink.RequestNavigate += new RequestNavigateEventHandler(link_RequestNavigate);
                hyperlink.Inlines.Add(RalviDor.Subscribe2FENBETEC.Resources.ucSubscribe2DMU_AdditionalInfos);
                hyperlink.NavigateUri = new Uri(productInfo.AdditionalInfosURL);
                this.txtAdditionalInfos.Inlines.Clear();
                this.txtAdditionalInfos.Inlines.Add(hyperlink);
                this.txtAdditionalInfos.Visibility = Visibility.Visible;
            }

            //
            // Payment
            //

            this.PaymentGrid.Visibility = Visibility.Collapsed;

            // PaymentMethods is a string of letters read case-insensitively. "MJ" preselects month
            // and shows the grid so the user can switch to year. "M" means month only and "J" year
            // only, with the grid hidden. With neither letter no button is checked here, so
            // PaymentMethod keeps its previous value.
            if (productInfo.PaymentMethods.ToLower().Contains('m'))
            {
                // Month

                this.radioPaymentMethodMonth.IsChecked = true;

                if (productInfo.PaymentMethods.ToLower().Contains('j'))
                {
                    // Year
                    this.PaymentGrid.Visibility = Visibility.Visible;
                }
            }
            else if (productInfo.PaymentMethods.ToLower().Contains('j'))
            {
                // Year: "J" = 4A HEX

                this.radioPaymentMethodYear.IsChecked = true;
            }

            //
            // Subscription Agreement
            //

            this.lblSubscriptionTitle.Content = productInfo.SubscriptionTitle;
            // SubscriptionMessage is placed into the markup as it is, shown in the control's font
            // at 14pt; returning false from oncontextmenu suppresses the context menu.
            this.webSubscriptionMessage.NavigateToString(@"<body overflow:visible oncontextmenu=""return false;""><span style=""font-family: "
                + this.FontFamily.ToString()
                + @";font-size:14pt;"">"
                + productInfo.SubscriptionMessage
                + "</span>");

            //
            // Info("Phone" and "E-Mail")
            //

            if (String.IsNullOrEmpty(productInfo.InfoPhoneNumber))
            {
                this.txtInfoPhoneNumber.Visibility = Visibility.Collapsed;
            }
            else
            {
                Hyperlink hyperlink = new Hyperlink();
                hyperlink.RequestNavigate += new RequestNavigateEventHandler(link_RequestNavigate);
                hyperlink.Inlines.Add(RalviDor.Subscribe2FENBETEC.Resources.ucSubscribe2DMU_InfoPhone + productInfo.InfoPhoneNumber);
                hyperlink.NavigateUri = new Uri("tel:" + productInfo.InfoPhoneNumber);

                this.txtInfoPhoneNumber.Inlines.Clear();
                this.txtInfoPhoneNumber.Inlines.Add(hyperlink);
                this.txtInfoPhoneNumber.Visibility = Visibility.Visible;
            }

            if (String.IsNullOrEmpty(productInfo.InfoEMail))
            {
                this.txtInfoEMail.Visibility = Visibility.Collapsed;
            }
            else
            {
                Hyperlink hyperlink = new Hyperlink();
                hyperlink.RequestNavigate += new RequestNavigateEventHandler(link_RequestNavigate);
                hyperlink.Inlines.Add(RalviDor.Subscribe2FENBETEC.Resources.ucSubscribe2DMU_InfoEMail + productInfo.InfoEMail);
                hyperlink.NavigateUri = new Uri("mailto:" + productInfo.InfoEMail);

                this.txtInfoEMail.Inlines.Clear();
                this.txtInfoEMail.Inlines.Add(hyperlink);
                this.txtInfoEMail.Visibility = Visibility.Visible;
            }

            //
            // Button to subscribe
            //

            if (String.IsNullOrEmpty(productInfo.ButtonAbo))
            {
                this.chkSubscribe.Content = RalviDor.Subscribe2FENBETEC.Resources.ucSubscribe2DMU_Subscribe;
            }
            else
            {
                this.chkSubscribe.Content = productInfo.ButtonAbo;
            }

            //
            // If customer has no FENBETEC administrator, ask the user for a admin-user-name and -password
            //

            if (this.FENBETECCustomerNoAdmin == true)
            {
                // adminInfo holds a ### placeholder that is replaced with the user name. After the
                // first replacement none is left, so a later call leaves the text unchanged.
                this.adminInfo.Text = this.adminInfo.Text.Replace("###", this.FENBETECUserName);
                this.FENBETECCustomerAdmin.Visibility = Visibility.Visible;
                this.aboField.Visibility = Visibility.Hidden;

                this.aboField.IsEnabled = false;
                this.FENBETECCustomerAdmin.IsEnabled = true;
                // The subscribe box is checked for the user here, so in this mode validity rests
                // on the payment method alone.
                this.chkSubscribe.IsChecked = true;

                // Earlier entries are put back only when a number was parsed (not -1) and the
                // password is not an empty string.
                if (this.FENBETECCustomerAdminNumber != -1 && this.FENBETECCustomerAdminPassword != "")
                {
                    this.txtUserNumber.Text = this.FENBETECCustomerAdminNumber.ToString();
                    this.txtUserPassword.txtPassword.Text = this.FENBETECCustomerAdminPassword;
                    this.txtUserNumber.SelectAll();
                }

                this.txtUserNumber.Focus();
            }

            return;
        }

        void link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Only absolute http, https, mailto and tel links are opened with the system
                // handler. Any exception from starting it is discarded, so a failed launch leaves
                // the page as it is.
                if (e.Uri != null && IsLaunchableLink(e.Uri))
                {
                    Process.Start(e.Uri.AbsoluteUri);
                }
            }
            catch (Exception)
            {
            }
        }

        private static Boolean IsLaunchableLink(Uri uri)
        {
            if (!uri.IsAbsoluteUri)
            {
                return false;
            }

            String scheme = uri.Scheme;
            return String.Equals(scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
                || String.Equals(scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
                || String.Equals(scheme, Uri.UriSchemeMailto, StringComparison.OrdinalIgnoreCase)
                || String.Equals(scheme, "tel", StringComparison.OrdinalIgnoreCase);
        }

        #endregion  //Private Methods

        private void chkSubscribe_Checked(object sender, RoutedEventArgs e)
        {
			this._Controller.DataValidChanged(this.ValidateInput());
        }

        private void chkSubscribe_Unchecked(object sender, RoutedEventArgs e)
        {
			this._Controller.DataValidChanged(this.ValidateInput());
        }

        private void radioPaymentMethodMonth_Checked(object sender, RoutedEventArgs e)
        {
            this.PaymentMethod = SetupData.PaymentMethods.Month;
        }

        private void radioPaymentMethodYear_Checked(object sender, RoutedEventArgs e)
        {
            this.PaymentMethod = SetupData.PaymentMethods.Year;
        }

        /// <summary>
        /// Sets overflow to hidden on the loaded document body to hide the browser scrollbars.
        /// </summary>
        private void webSubscriptionMessage_LoadCompleted(object sender, NavigationEventArgs e)
        {
            ((System.Windows.Controls.WebBrowser)sender).InvokeScript("execScript", new Object[] { "document.body.style.overflow ='hidden'", "JavaScript" });
        }

        private void webSubscriptionMessage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F5 is swallowed so the browser control is not refreshed.
            if (e.Key == Key.F5)
            {
                e.Handled = true;
            }
        }

        private void txtUserNumber_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (e.KeyboardDevice.Modifiers == ModifierKeys.None))
            {
                String s = this.txtUserNumber.Text.Trim();

                // Focus moves on only for an empty entry or for digits alone after trimming: "123"
                // and "" pass, while "12a" keeps focus in the number field. The length check is
                // needed because IsNumeric rejects an empty string.
                if ((s.Length == 0) || s.IsNumeric() == true)
                {
                    this.txtUserPassword.txtPassword.Focus();
                }
            }
        }

        private void txtUserPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (e.KeyboardDevice.Modifiers == ModifierKeys.None))
            {
                this._Controller.SetButtonFocus();
            }
        }

        private void txtUserNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            Int32 fenbetecCustomerAdminNumber;

            // "42" stores 42, while "abc", an empty box or a value beyond the Int32 range stores
            // -1. TryParse also accepts a sign, so "-5" is stored as -5.
            if (Int32.TryParse(txtUserNumber.Text.Trim(), out fenbetecCustomerAdminNumber)== true)
            {
                this.FENBETECCustomerAdminNumber = fenbetecCustomerAdminNumber;
            }
            else
            {
                this.FENBETECCustomerAdminNumber = -1;
            }
        }

        private void txtUserPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // Stores the real password, because Text on the masking box returns its unmasked
            // content.
            this.FENBETECCustomerAdminPassword = txtUserPassword.txtPassword.Text;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Repeats the focus request from ShowProductInfo once the control has loaded, since
            // focus does not go to an element that is not yet visible.
            if (this.FENBETECCustomerNoAdmin == true)
            {
                this.txtUserNumber.Focus();
            }
        }
    }
}
