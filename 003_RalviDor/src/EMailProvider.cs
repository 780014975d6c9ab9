/*
 * Describes a mail provider as SMTP and IMAP server names and port lists, each split into TLS, SSL
 * and plain variants, plus the mail domains it serves. The constructor fills in default ports, and
 * each static preset then overrides those values through an object initializer. Write-only setters
 * such as Server, SMTPServer and IMAPPort copy one value into all of their variants. Array
 * properties never return null, and each single-port property reads the first list entry or falls
 * back to a fixed default. The login-name methods are virtual, so subclasses can change how an
 * address is turned into a user name.
 */
using System;
namespace RalviDor
{
	public class EMailProvider
	{
		/// <summary>
		/// The backing arrays start empty, and every setter swaps null for an empty array, so
		/// Length checks never see null.
		/// </summary>
		private string[] domains = new string[0];

		private int[] smtpPortsTLS = new int[0];

		private int[] smtpPortsSSL = new int[0];

		private int[] smtpPortsPlain = new int[0];

		private int[] imapPortsTLS = new int[0];

		private int[] imapPortsSSL = new int[0];

		private int[] imapPortsPlain = new int[0];

		public string Name { get; set; }

		public string[] Domains
		{
			get
			{
				return domains;
			}
			set
			{
				domains = ((value == null) ? new string[0] : value);
			}
		}

		/// <summary>
		/// Each read of a preset builds a new instance, so changes to one returned object never
		/// reach the next read.
		/// </summary>
		public static EMailProvider AolCom => new EMailProvider
		{
			Name = "Aol.com",
			SMTPServer = "smtp.de.aol.com",
			IMAPServerSSL = "imap.de.aol.com",
			IMAPPortTLS = 143,
			MainDomain = "aol.com"
		};

		public static EMailProvider AolDe => new EMailProvider
		{
			Name = "Aol.de, aim.com",
			SMTPServer = "smtp.aim.com",
			IMAPServerSSL = "imap.aim.com",
			IMAPPortTLS = 143,
			Domains = new string[2]
			{
				"aol.de",
				"aim.com"
			}
		};

		public static EMailProvider Arcor => new EMailProvider
		{
			Name = "Arcor",
			SMTPServer = "mail.arcor.de",
			IMAPServerSSL = "imap.arcor.de",
			IMAPPortTLS = 143,
			MainDomain = "arcor.de"
		};

		/// <summary>
		/// Assigning null to a port list empties it: SMTPPortsSSL.Length becomes 0, yet SMTPPortSSL
		/// still returns its fallback of 465.
		/// </summary>
		public static EMailProvider DeSync => new EMailProvider
		{
			Name = "De-Sync",
			Server = "sync001.example",
			SMTPPortsSSL = null,
			IMAPPortsTLS = null,
			MainDomain = "sync001.example"
		};

		public static EMailProvider Freenet => new EMailProvider
		{
			Name = "freenet",
			Server = "mx.freenet.de",
			IMAPPortTLS = 143,
			MainDomain = "freenet.de"
		};

		public static EMailProvider Gmail => new EMailProvider
		{
			Name = "Gmail (Google Mail)",
			SMTPServer = "smtp.gmail.com",
			IMAPServerSSL = "imap.gmail.com",
			IMAPPortsTLS = null,
			Domains = new string[2]
			{
				"gmail.com",
				"googlemail.com"
			}
		};

		public static EMailProvider GMX => new EMailProvider
		{
			Name = "GMX",
			SMTPServer = "mail.gmx.net",
			IMAPServerSSL = "imap.gmx.net",
			IMAPPortTLS = 143,
			Domains = new string[8]
			{
				"gmx.de",
				"gmx.net",
				"gmx.biz",
				"gmx.com",
				"gmx.eu",
				"gmx.info",
				"gmx.org",
				"gmx.tm"
			}
		};

		public string SMTPServerTLS { get; set; }

		public int[] SMTPPortsTLS
		{
			get
			{
				return smtpPortsTLS;
			}
			set
			{
				smtpPortsTLS = ((value == null) ? new int[0] : value);
			}
		}

		/// <summary>
		/// After construction the list is [587, 25], so this returns 587; setting it replaces the
		/// whole list with one entry and drops 25.
		/// </summary>
		public int SMTPPortTLS
		{
			get
			{
				if (SMTPPortsTLS.Length != 0)
				{
					return SMTPPortsTLS[0];
				}
				// Reached only when the list is empty, for example after a preset assigns null to
				// it.
				return 587;
			}
			set
			{
				SMTPPortsTLS = new int[1]
				{
					value
				};
			}
		}

		public string SMTPServerSSL { get; set; }

		public int[] SMTPPortsSSL
		{
			get
			{
				return smtpPortsSSL;
			}
			set
			{
				smtpPortsSSL = ((value == null) ? new int[0] : value);
			}
		}

		public int SMTPPortSSL
		{
			get
			{
				if (SMTPPortsSSL.Length != 0)
				{
					return SMTPPortsSSL[0];
				}
				return 465;
			}
			set
			{
				SMTPPortsSSL = new int[1]
				{
					value
				};
			}
		}

		public string SMTPServerPlain { get; set; }

		public int[] SMTPPortsPlain
		{
			get
			{
				return smtpPortsPlain;
			}
			set
			{
				smtpPortsPlain = ((value == null) ? new int[0] : value);
			}
		}

		public int SMTPPortPlain
		{
			get
			{
				if (SMTPPortsPlain.Length != 0)
				{
					return SMTPPortsPlain[0];
				}
				return 25;
			}
			set
			{
				SMTPPortsPlain = new int[1]
				{
					value
				};
			}
		}

		public string IMAPServerTLS { get; set; }

		public int[] IMAPPortsTLS
		{
			get
			{
				return imapPortsTLS;
			}
			set
			{
				imapPortsTLS = ((value == null) ? new int[0] : value);
			}
		}

		public int IMAPPortTLS
		{
			get
			{
				if (IMAPPortsTLS.Length != 0)
				{
					return IMAPPortsTLS[0];
				}
				return 143;
			}
			set
			{
				IMAPPortsTLS = new int[1]
				{
					value
				};
			}
		}

		public string IMAPServerSSL { get; set; }

		public int[] IMAPPortsSSL
		{
			get
			{
				return imapPortsSSL;
			}
			set
			{
				imapPortsSSL = ((value == null) ? new int[0] : value);
			}
		}

		public int IMAPPortSSL
		{
			get
			{
				if (IMAPPortsSSL.Length != 0)
				{
					return IMAPPortsSSL[0];
				}
				return 993;
			}
			set
			{
				IMAPPortsSSL = new int[1]
				{
					value
				};
			}
		}

		public string IMAPServerPlain { get; set; }

		public int[] IMAPPortsPlain
		{
			get
			{
				return imapPortsPlain;
			}
			set
			{
				imapPortsPlain = ((value == null) ? new int[0] : value);
			}
		}

		public int IMAPPortPlain
		{
			get
			{
				if (IMAPPortsPlain.Length != 0)
				{
					return IMAPPortsPlain[0];
				}
				return 143;
			}
			set
			{
				IMAPPortsPlain = new int[1]
				{
					value
				};
			}
		}

		/// <summary>
		/// The first entry of Domains counts as the main domain; the getter returns null when there
		/// are no domains.
		/// </summary>
		public string MainDomain
		{
			get
			{
				if (Domains.Length != 0)
				{
					return Domains[0];
				}
				return null;
			}
			set
			{
				// A null value leaves the domains unchanged rather than clearing them.
				if (value == null)
				{
					return;
				}
				if (Domains.Length == 0)
				{
					Domains = new string[1]
					{
						value
					};
				}
				else if (Domains[0] != value)
				{
					// The search starts at index 1 because index 0 has already been compared with
					// value.
					int num = Array.IndexOf(Domains, value, 1);
					if (num == -1)
					{
						// For an unknown domain, the list ["a","b"] becomes [null,"a","b"] here,
						// and the value then fills slot 0.
						string[] array = new string[Domains.Length + 1];
						Domains.CopyTo(array, 1);
						Domains = array;
					}
					else
					{
						// For a known domain, the two entries swap in place: setting "c" on
						// ["a","b","c"] gives ["c","b","a"], so the list never holds duplicates
						// this way.
						Domains[num] = Domains[0];
					}
					Domains[0] = value;
				}
			}
		}

		public static EMailProvider ICloud => new EMailProvider
		{
			Name = "iCloud",
			SMTPServer = "smtp.mail.me.com",
			SMTPPortsSSL = null,
			IMAPServerSSL = "imap.mail.me.com",
			IMAPPortsTLS = null,
			Domains = new string[3]
			{
				"icloud.com",
				"me.com",
				"mac.com"
			}
		};

		/// <summary>
		/// IMAPServer writes the same host into the TLS, SSL and plain IMAP server names.
		/// </summary>
		public static EMailProvider Jaldelia => new EMailProvider
		{
			Name = "Jaldelia",
			SMTPServer = "smtp.office365.com",
			IMAPServer = "outlook.office365.com",
			MainDomain = "jaldelia.de"
		};

		public static EMailProvider MailDe => new EMailProvider
		{
			Name = "mail.de",
			SMTPServer = "smtp.mail.de",
			IMAPServerSSL = "imap.mail.de",
			IMAPPortsTLS = null,
			Domains = new string[16]
			{
				"mail.de",
				"e.mail.de",
				"elektronische-nachricht.de",
				"email-postfach.info",
				"meine.mail.de",
				"my.mail.de",
				"top-email.net",
				"feierfighter.de",
				"fun-mail.net",
				"ist-ein-knaller.de",
				"ist-ein-partygott.de",
				"ist-ein-rocker.de",
				"mag-keinen-spam.de",
				"servus-mail.de",
				"stille-post.com",
				"isteinknaller.de"
			}
		};

		/// <summary>
		/// The wildcard domain is stored as a literal string; this class does no pattern matching
		/// on domains.
		/// </summary>
		public static EMailProvider Onmicrosoft => new EMailProvider
		{
			Name = "onmicrosoft.com",
			SMTPServer = "smtp.office365.com",
			SMTPPortsSSL = null,
			IMAPServerSSL = "outlook.office365.com",
			IMAPPortsTLS = null,
			MainDomain = "*.onmicrosoft.com"
		};

		public static EMailProvider Outlook => new EMailProvider
		{
			Name = "Outlook, Hotmail",
			SMTPServer = "smtp-mail.outlook.com",
			SMTPPortsSSL = null,
			IMAPServerSSL = "imap-mail.outlook.com",
			IMAPPortsTLS = null,
			Domains = new string[3]
			{
				"outlook.de",
				"hotmail.com",
				"outlook.com"
			}
		};

		public static EMailProvider Posteo => new EMailProvider
		{
			Name = "Posteo",
			Server = "posteo.de",
			IMAPPortTLS = 143,
			Domains = new string[38]
			{
				"posteo.de",
				"posteo.net",
				"posteo.org",
				"posteo.us",
				"posteo.uk",
				"posteo.co.uk",
				"posteo.af",
				"posteo.at",
				"posteo.be",
				"posteo.ch",
				"posteo.cl",
				"posteo.co",
				"posteo.cr",
				"posteo.cz",
				"posteo.dk",
				"posteo.ee",
				"posteo.es",
				"posteo.eu",
				"posteo.gl",
				"posteo.gr",
				"posteo.hr",
				"posteo.ie",
				"posteo.in",
				"posteo.is",
				"posteo.jp",
				"posteo.la",
				"posteo.li",
				"posteo.lt",
				"posteo.lu",
				"posteo.me",
				"posteo.mx",
				"posteo.my",
				"posteo.nl",
				"posteo.nz",
				"posteo.pl",
				"posteo.pt",
				"posteo.ru",
				"posteo.se"
			}
		};

		public static EMailProvider SelvoLioApps => new EMailProvider
		{
			Name = "SELVOLIO-Apps",
			SMTPServer = "smtp.selvolio-apps.de",
			IMAPServer = "imap.selvolio-apps.de",
			IMAPPortsTLS = null,
			MainDomain = "selvolio-apps.de"
		};

		public static EMailProvider TOnline => new EMailProvider
		{
			Name = "T-Online",
			SMTPServer = "securesmtp.t-online.de",
			IMAPServerSSL = "secureimap.t-online.de",
			IMAPPortsTLS = null,
			MainDomain = "t-online.de"
		};

		public static EMailProvider WebDe => new EMailProvider
		{
			Name = "WEB.DE",
			SMTPServer = "smtp.web.de",
			SMTPPortsSSL = null,
			IMAPServerSSL = "imap.web.de",
			IMAPPortTLS = 143,
			MainDomain = "web.de"
		};

		public static EMailProvider Yahoo => new EMailProvider
		{
			Name = "Yahoo!",
			SMTPServer = "smtp.mail.yahoo.com",
			IMAPServerSSL = "imap.mail.yahoo.com",
			IMAPPortsTLS = null,
			MainDomain = "yahoo.com"
		};

		public string SMTPServer
		{
			set
			{
				// The chained assignment sets the TLS name first, then SSL, then plain, all to the
				// same value.
				string sMTPServerPlain = (SMTPServerSSL = (SMTPServerTLS = value));
				SMTPServerPlain = sMTPServerPlain;
			}
		}

		public int SMTPPort
		{
			set
			{
				// Each single-port setter replaces its list with one entry, so this also drops the
				// constructor's second TLS port.
				int sMTPPortPlain = (SMTPPortSSL = (SMTPPortTLS = value));
				SMTPPortPlain = sMTPPortPlain;
			}
		}

		public string IMAPServer
		{
			set
			{
				string iMAPServerPlain = (IMAPServerSSL = (IMAPServerTLS = value));
				IMAPServerPlain = iMAPServerPlain;
			}
		}

		public int IMAPPort
		{
			set
			{
				int iMAPPortPlain = (IMAPPortSSL = (IMAPPortTLS = value));
				IMAPPortPlain = iMAPPortPlain;
			}
		}

		public string Server
		{
			set
			{
				// Sets the IMAP names first, then the SMTP names, giving all six server names the
				// same host.
				SMTPServer = (IMAPServer = value);
			}
		}

		public EMailProvider()
		{
			// SMTP over TLS starts with two ports, and the other secure variants start with one
			// each. The plain lists stay empty, so their getters fall back to 25 and 143.
			SMTPPortsTLS = new int[2]
			{
				587,
				25
			};
			SMTPPortSSL = 465;
			IMAPPortTLS = 143;
			IMAPPortSSL = 993;
		}

		/// <summary>
		/// Returns the address unchanged by default; overrides can derive a different IMAP user
		/// name.
		/// </summary>
		public virtual string IMAPLoginName(string address)
		{
			return address;
		}

		/// <summary>
		/// Like IMAPLoginName, this passes the address through unless a subclass overrides it.
		/// </summary>
		public virtual string SMTPLoginName(string address)
		{
			return address;
		}
	}
}
