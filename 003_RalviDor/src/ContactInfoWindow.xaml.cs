/*
 * Collects a name and phone number, enables sending only when the input looks like a phone number,
 * and on send starts an external mail program with the details as command-line arguments. Every
 * text change re-checks the input, and the dialog result reports whether the mail process started.
 */
using RalviDor.Localization;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace RalviDor
{
	/// <summary>
	/// Interaktionslogik für ContactInfoWindow.xaml
	/// </summary>
	public partial class ContactInfoWindow : Window
	{
		private string MailAppPath;

		public ContactInfoWindow(string mailAppPath)
		{
			MailAppPath = mailAppPath;

			this.InitializeComponent();

			// Any language other than English, such as "de" or "fr", shows the German paragraphs.
			bool isUIlanguageEnglish = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en";
			if (isUIlanguageEnglish)
			{
				txtParagraph1German.Visibility = txtParagraph1Bullet1.Visibility = txtParagraph1BulletPoint1.Visibility
					= txtParagraph1Bullet2.Visibility = txtParagraph1BulletPoint2.Visibility = Visibility.Collapsed;
			}
			else
			{
				txtParagraph1English.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// The name must not be blank, counting non-breaking spaces as blank. The phone needs at
		/// least three digits and only allowed characters: "+49 (30) 1" passes, "12a4" fails.
		/// </summary>
		private void RefreshBtnSendIsEnabled()
		{
			string phoneChars = " +0123456789-/\\\u00A0–—()[]{}<>|";
			string digits = "0123456789";
			int count = 0;

			btnSend.IsEnabled = txtName.Text.Replace('\u00A0', ' ').Trim() != ""
				&& txtPhone.Text.Any(c => {
					if (digits.Contains(c)) count++;
					return count >= 3;
				})
				&& txtPhone.Text.All(c => phoneChars.Contains(c));

			// While sending is disabled, Enter triggers OK instead.
			btnOK.IsDefault = !btnSend.IsEnabled;
		}

		private void txt_TextChanged(object sender, TextChangedEventArgs e)
		{
			RefreshBtnSendIsEnabled();
		}

		private void btnSend_Click(object sender, RoutedEventArgs e)
		{
			// Dashes and non-breaking spaces become ASCII before formatting.
			string name = txtName.Text.Replace('\u00A0', ' ').Replace('–', '-').Replace('—', '-').Trim();
			string phone = txtPhone.Text.Replace('\u00A0', ' ').Replace('–', '-').Replace('—', '-').Trim();

			string mailSubject = Message.ContactInfoMailSubject;
			string mailBody = string.Format(Message.ContactInfoMailBodyTemplate_2Params, phone, name);

			try
			{
				// Each value is quoted so spaces stay within one argument. "logremovals" joins
				// three settings with "?".
				var p = Process.Start(MailAppPath,
					"send host=smtp.mailhost.example from=xxxxxxxx subject=" + Helper.QuoteCommandLineArgument(mailSubject)
					+ " pass=\"xxxxxx\" body=" + Helper.QuoteCommandLineArgument(mailBody)
					+ " to=" + Helper.QuoteCommandLineArgument(Message.ContactInfoMailRecipient)
					+ " logremovals=" + Helper.QuoteCommandLineArgument(ValreRiaIni.TypistShortcut + "?" + ValreRiaIni.NetBasePath + "?" + ValreRiaIni.LocalBasePath));
				// An exception from starting the process sets false instead.
				DialogResult = (p != null);
			}
			catch
			{
				DialogResult = false;
			}
		}

		private void WebLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			var link = sender as Hyperlink;
			if (link == null) return;
			// Opens the link's Tag rather than its NavigateUri.
			Process.Start(new ProcessStartInfo(link.Tag as string));
			e.Handled = true;
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
