/*
 * Wraps the e-mail account settings window as a COM property bag: the caller sets the properties,
 * calls LaunchModal, then reads them back. LaunchModal copies them into an EMailSettingsWindow and
 * copies the edited values back only when the window closes with a true result. Encryption modes
 * travel as strings, and the static helpers convert them to and from the enums.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace RalviDor
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach this class only through the
    /// IEMailSettingsDialog interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EMailSettingsDialog : IEMailSettingsDialog
    {
        public string EMailAddress { get; set; }
        public string Password { get; set; }

        public bool UseExchange { get; set; }
        public string ExchangeName { get; set; }

        public string IMAPServer { get; set; }
        public int IMAPPort { get; set; }
        public string IMAPName { get; set; }
        public string IMAPEncryption { get; set; }

        public string SMTPServer { get; set; }
        public int SMTPPort { get; set; }
        public string SMTPName { get; set; }
        public string SMTPEncryption { get; set; }
        public bool ShowKnownProviderData { get; set; }

        /// <summary>
        /// Result is set on every LaunchModal call, but TestSuccessful changes only when the dialog
        /// is accepted, so after a cancel it keeps the value from an earlier accepted call.
        /// </summary>
        public bool Result { get; private set; }
        public bool TestSuccessful { get; private set; }

        public EMailSettingsDialog()
        {
        }

        public bool LaunchModal(int ownerHwnd)
        {
            EMailSettingsWindow dialog = new EMailSettingsWindow
            {
                EMailAddress = EMailAddress,
                Password = Password,

                UseExchange = UseExchange,
                ExchangeName = ExchangeName,

                IMAPServer = IMAPServer,
                IMAPPort = IMAPPort,
                IMAPName = IMAPName,
                IMAPEncryption = ParseImapEncryption(IMAPEncryption),

                SMTPServer = SMTPServer,
                SMTPPort = SMTPPort,
                SMTPName = SMTPName,
                SMTPEncryption = ParseSmtpEncryption(SMTPEncryption),

                ShowKnownProviderData = ShowKnownProviderData
            };

            // A zero handle leaves the window without an owner.
            if (ownerHwnd != 0)
                new System.Windows.Interop.WindowInteropHelper(dialog).Owner = new IntPtr(ownerHwnd);

            // A null dialog result counts as cancelled, and on cancel none of the properties are
            // changed.
            Result = dialog.ShowDialog().GetValueOrDefault();

            if (Result)
            {
                EMailAddress = dialog.EMailAddress;
                Password = dialog.Password;

                UseExchange = dialog.UseExchange;
                ExchangeName = dialog.ExchangeName;

                IMAPServer = dialog.IMAPServer;
                IMAPPort = dialog.IMAPPort;
                IMAPName = dialog.IMAPName;
                IMAPEncryption = ImapEncryptionToString(dialog.IMAPEncryption);

                SMTPServer = dialog.SMTPServer;
                SMTPPort = dialog.SMTPPort;
                SMTPName = dialog.SMTPName;
                SMTPEncryption = SmtpEncryptionToString(dialog.SMTPEncryption);

                TestSuccessful = dialog.TestSuccessful;
                ShowKnownProviderData = dialog.ShowKnownProviderData;
            }

            return Result;
        }

        /// <summary>
        /// Enum member names match case-insensitively first. Otherwise any nonzero integer string
        /// gives SSL, and "0", null or non-numeric text gives None, because long.Parse throws and
        /// the exception is swallowed. So "ssl" and "5" both give SSL.
        /// </summary>
        public static IMAPEncryption ParseImapEncryption(string value)
        {
            if (Enum.GetNames(typeof(IMAPEncryption)).Contains(value, StringComparer.OrdinalIgnoreCase))
                return (IMAPEncryption)Enum.Parse(typeof(IMAPEncryption), value, true);

            try
            {
                if (long.Parse(value) != 0)
                    return RalviDor.IMAPEncryption.SSL;
            }
            catch { }

            return RalviDor.IMAPEncryption.None;
        }

        /// <summary>
        /// None is written as "0" rather than its name; ParseImapEncryption reads "0" back as None,
        /// and other members round-trip by name.
        /// </summary>
        public static string ImapEncryptionToString(IMAPEncryption value)
        {
            return value == RalviDor.IMAPEncryption.None ? "0" : value.ToString();
        }

        /// <summary>
        /// Same rules as ParseImapEncryption, applied to the SMTP enum.
        /// </summary>
        public static SMTPEncryption ParseSmtpEncryption(string value)
        {
            if (Enum.GetNames(typeof(SMTPEncryption)).Contains(value, StringComparer.OrdinalIgnoreCase))
                return (SMTPEncryption)Enum.Parse(typeof(SMTPEncryption), value, true);

            try
            {
                if (long.Parse(value) != 0)
                    return RalviDor.SMTPEncryption.SSL;
            }
            catch { }

            return RalviDor.SMTPEncryption.None;
        }

        public static string SmtpEncryptionToString(SMTPEncryption value)
        {
            return value == RalviDor.SMTPEncryption.None ? "0" : value.ToString();
        }
    }
}
