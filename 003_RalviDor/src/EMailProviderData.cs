/*
 * Holds one e-mail account's settings: address, account name, password, server names, ports and
 * encryption choices. The IMAP and SMTP encryption values are kept as strings and converted
 * through EMailSettingsDialog on every get and set.
 */
namespace RalviDor
{
	public class EMailProviderData
	{
		public string EMailAdress { get; set; }
		public string EMailAccountName { get; set; }

		private string emailAccountPassword = "";
		public string EMailAccountPassword { 
			get {
				return emailAccountPassword;
			}
			set {
				emailAccountPassword = value;
			}		
		}

		public bool UseExchange { get; set; }

		public string YourPOPServer { get; set; }

		private int	portPOP3 = 993;
		public int PortPOP3
		{
			get
			{
				return portPOP3;
			}
			set
			{
				portPOP3 = value;
			}
		}

		public string YourIMAPName { get; set; }

		/// <summary>
		/// Stored as text, and each read parses it anew, so setting and then reading the value
		/// passes through both EMailSettingsDialog conversions.
		/// </summary>
		private string imapSSL = "";
		public IMAPEncryption IMAPSSL {
			get {
				return EMailSettingsDialog.ParseImapEncryption(this.imapSSL);
			}
			set {
				this.imapSSL = EMailSettingsDialog.ImapEncryptionToString(value);
			}
		}

		public string YourSMTPServer {get;set;}

		private int portSMTP = 465; 
		public int PortSMTP
		{
			get
			{
				return portSMTP;
			}
			set
			{
				portSMTP = value;
			}
		}
		
		public string YourSMTPName { get; set;	 }

		private string smtpSSL = "";
		public SMTPEncryption SMTPSSL {
			get {
				return EMailSettingsDialog.ParseSmtpEncryption(smtpSSL);
			}
			set {
				this.smtpSSL = EMailSettingsDialog.SmtpEncryptionToString(value);
			}
		}
	}
}
