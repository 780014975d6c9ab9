/*
 * Looks up IMAP and SMTP server names and ports for a mail address, and sends mail by handing a
 * request file to an external MailApp.exe process. CheckServer first tries a fixed list of known
 * providers by the address's domain. When none matches, it starts a MailProviderQuery_TB and
 * blocks, polling a flag that the query's Completed handler sets. SendEMail does not use the
 * lookup results: it takes server and port as arguments and judges success by which files the
 * process leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using RalviDor;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace DictaRouterInterface
{
    class MailProvider
    {
        public string IMAPServer { get; set; } = "";
        public int IMAPPort { get; set; }
        public string SMTPServer { get; set; } = "";
        public int SMTPPort { get; set; }
        public bool MailProviderQueryCompleted { get; set; } = false;
        public bool IMAP_SMTP_Authenticated { get; set; } = false;

        private Utils _utils = new Utils();

        public MailProvider()
        {
        }

        public void CheckServer(string email)
        {
            // A malformed address throws here before any property is reset, so values from an
            // earlier call survive a failed call.
            MailAddress addr = new MailAddress(email);
            string domain = addr.Host;

            // Reset so a lookup that finds nothing leaves empty values instead of the previous
            // address's servers.
            IMAPPort = 0;
            SMTPPort = 0;
            SMTPServer = "";
            IMAPServer = "";

            //if domain exists in EmailProvider
            if (PresetDomainsProvider(domain))
            {
                MailProviderQueryCompleted = true;
                return;
            }

            MailProviderQuery_TB _mpq = new MailProviderQuery_TB(domain);

            // Cleared before subscribing and starting, so the wait below cannot exit on a true
            // left over from an earlier call.
            MailProviderQueryCompleted = false;
            _mpq.Completed += Mpq_Completed;
            _mpq.Start();

            //wait upto 10 mins
            int counter = 0;
            // Each pass sleeps 500 ms. The loop ends when Completed sets the flag, or when counter
            // reaches 1201, about 600 s. On timeout the flag stays false.
            do
            {
                Thread.Sleep(500);
                counter = ++counter;
            }
            while (!(counter > 1200 || (MailProviderQueryCompleted == true)));

            // Without a detected provider the properties keep the empty values set above, and the
            // flag is forced false even if Completed fired.
            if (_mpq.DetectedProvider != null)
            {

                if (_mpq.DetectedProvider.IMAPPortSSL == 0)
                {
                    _mpq.DetectedProvider.IMAPPortsSSL = null;
                    _mpq.DetectedProvider.IMAPPort = _mpq.DetectedProvider.IMAPPortSSL;
                }

                if (_mpq.DetectedProvider.SMTPPortTLS == 0)
                {
                    _mpq.DetectedProvider.SMTPPortsTLS = null;
                    _mpq.DetectedProvider.SMTPPort = _mpq.DetectedProvider.SMTPPortTLS;
                }

                string SmtpServerSSL = _mpq.DetectedProvider.SMTPServerSSL;
                int SmtpPortSSL = _mpq.DetectedProvider.SMTPPortSSL;

                string SmtpServeTLS = _mpq.DetectedProvider.SMTPServerTLS;
                int SmtpPortTLS = _mpq.DetectedProvider.SMTPPortTLS;

                // Only the TLS server and port entries reach the public properties on this path.
                SMTPServer = _mpq.DetectedProvider.SMTPServerTLS;
                SMTPPort = _mpq.DetectedProvider.SMTPPortTLS;

                IMAPServer = _mpq.DetectedProvider.IMAPServerTLS;
                IMAPPort = _mpq.DetectedProvider.IMAPPortTLS;
            }
            else
            {
                MailProviderQueryCompleted = false;
            }
        }



        /// <summary>
        /// Raised by the query; it only sets the flag the wait loop in CheckServer polls.
        /// </summary>
        private void Mpq_Completed(MailProviderQuery_TB obj)
        {
            MailProviderQueryCompleted = true;
        }

        /// <summary>
        /// Stops at the first provider whose MainDomain equals the domain by exact, case-sensitive
        /// string comparison, and fills the properties from it.
        /// </summary>
        private bool PresetDomainsProvider(string domain)
        {

            EMailProvider[] array = new EMailProvider[] {
                EMailProvider.AolCom,
                EMailProvider.AolDe,
                EMailProvider.Arcor,
                EMailProvider.DeSync,
                EMailProvider.Freenet,
                EMailProvider.Gmail,
                EMailProvider.GMX,
                EMailProvider.ICloud,
                EMailProvider.Jaldelia,
                EMailProvider.MailDe,
                EMailProvider.Outlook,
                EMailProvider.Onmicrosoft,
                EMailProvider.Posteo,
                EMailProvider.SelvoLioApps,
                EMailProvider.TOnline,
                EMailProvider.WebDe,
                EMailProvider.Yahoo
            };

            foreach (EMailProvider item in array)
            {
                if (item.MainDomain == domain)
                {
                    // SSL is the IMAP default. TLS is chosen only when the provider lists no SSL
                    // IMAP ports and at least one TLS port, e.g. SSL ports empty and TLS ports
                    // {143}.
                    var logonWithTls = (item.IMAPPortsSSL.Length == 0 && item.IMAPPortsTLS.Length != 0);
                    IMAPServer = (logonWithTls) ? item.IMAPServerTLS : item.IMAPServerSSL;
                    IMAPPort = (logonWithTls) ? item.IMAPPortTLS : item.IMAPPortSSL;

                    // For SMTP the default is TLS. The SSL server and port are taken only when no
                    // TLS SMTP ports and some SSL ports are listed.
                    var smtpWithTls = (item.SMTPPortsTLS.Length == 0 && item.SMTPPortsSSL.Length != 0);
                    SMTPServer = (smtpWithTls) ? item.SMTPServerSSL : item.SMTPServerTLS;
                    SMTPPort = (smtpWithTls) ? item.SMTPPortSSL : item.SMTPPortTLS;

                    MailProviderQueryCompleted = true;

                    return true;
                }
            }
            return false;
        }

        public event System.EventHandler MailerFailedEvent;

        /// <summary>
        /// Returns true only when, after MailApp.exe exits, the .sent file exists and the request
        /// file is gone.
        /// </summary>
        public bool SendEMail(string Absender, string MailPass, string Empfaenger, string Subject, string body,
            string FileToSend, string smtpservername, int smtpport, List<string> Headers = null)
        {
            var FirstTry = false;

            var name = Path.Combine(Path.Combine(_utils.GetBasePath(),"_log"), "_newresp.txt");

            // CR and LF each become "<P>" so the body stays on its single body= line. A CRLF pair
            // yields two "<P>".
            body = body.Replace("\r", "<P>");
            body = body.Replace("\n", "<P>");
            var stream = new StreamWriter(name);
            var sentname = Path.ChangeExtension(name, ".sent");

            stream.WriteLine("send");
            stream.WriteLine("TLS");
            stream.WriteLine("to=" + Empfaenger);
            stream.WriteLine("from=" + Absender);
            stream.WriteLine("pass=" + MailPass);
            stream.WriteLine("subject=" + Subject);
            stream.WriteLine("body=" + body);

            // A zero port or an empty server name is left out of the request. A null server name
            // is not "", so it writes "smtphost=" with no value.
            if (smtpport != 0) stream.WriteLine("smtpport=" + smtpport);
            if (smtpservername != "") stream.WriteLine("smtphost=" + smtpservername);

            if (Headers != null)
            {
                foreach (var iHeader in Headers)
                {
                    // Headers are written verbatim, one line each, so each must already be in the
                    // form MailApp.exe reads.
                    stream.WriteLine(iHeader);
                }
            }

            if (!string.IsNullOrEmpty(FileToSend)) stream.WriteLine("attachments=" + FileToSend);

            stream.Close();

             var pi =new ProcessStartInfo( Path.Combine(new[] { "MailApp.exe" }));
            // The request path is quoted so it may contain spaces. WaitForExit below blocks the
            // caller until the process ends.
            pi.Arguments = "sendfile=\"" + name + "\" markFail";
            pi.UseShellExecute = false;

            var process = new Process();
            process.StartInfo = pi;
            process.Start();
            process.WaitForExit();

            if (File.Exists(sentname) && !File.Exists(name))
            {
                File.Delete(sentname);
                FirstTry = true;
            }
            // A request that was not sent still holds the mail password.
            if (File.Exists(name)) File.Delete(name);

            return FirstTry;
        }

    }
}
