using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RalviDor.Tests
{
    /// <summary>
    /// Starts Debian's dovecot (IMAP with STARTTLS and SSL) and an aiosmtpd SMTP server (STARTTLS, AUTH
    /// LOGIN/PLAIN) on 127.0.0.1. SMTP delivers into the maildir dovecot serves. The certificates come
    /// from a test CA that is added to the user's trusted roots, as the mail client accepts trusted
    /// certificates only.
    /// </summary>
    public sealed class MailServerFixture : IDisposable
    {
        public const string Address = "dict@mail.test";
        public const string Password = "secret";
        /// <summary>
        /// Eight hex characters of a GUID keep each fixture's folder, and the CA name taken from
        /// it, apart.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "h8mail-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        public readonly int ImapPort = FreePort(), ImapsPort = FreePort(), SmtpPort = FreePort();
        public string Maildir => Path.Combine(Root, "mail", Address, "Maildir");
        private readonly Process dovecot, smtpd;
        private readonly string trustedCa;

        public MailServerFixture()
        {
            Directory.CreateDirectory(Root);
            foreach (string sub in new[] { "cur", "new", "tmp" })
                Directory.CreateDirectory(Path.Combine(Maildir, sub));
            // dovecot's user runs as uid 65534 and the SMTP script as the test user, so both need
            // write access to the maildir. The script's umask(0) keeps its new files open too.
            Run("chmod", "-R 777 " + Path.Combine(Root, "mail"));
            // The CA certificate is valid for two days. It carries CA:TRUE and keyCertSign so that
            // chains through it verify, and its CN includes the folder name to stay distinct per
            // run.
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=RalviDorTestCA-" + Path.GetFileName(Root) + " -addext basicConstraints=critical,CA:TRUE -addext keyUsage=keyCertSign,cRLSign -keyout ca.key -out ca.crt");
            Run("openssl", "req -newkey rsa:2048 -nodes -subj /CN=localhost -keyout server.key -out server.csr");
            File.WriteAllText(Path.Combine(Root, "ext.cnf"), "subjectAltName=DNS:localhost,IP:127.0.0.1\nextendedKeyUsage=serverAuth\n");
            Run("openssl", "x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 2 -extfile ext.cnf -out server.crt");
            // Mono's TLS (BTLS) reads the roots that cert-sync puts into the user's store.
            Run("cert-sync", "--user ca.crt");
            // This is the path of the copy cert-sync makes, named by the CA's subject hash plus
            // ".0", so that Dispose can remove it from the user's trusted roots.
            trustedCa = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust", Run("openssl", "x509 -hash -noout -in ca.crt").Trim() + ".0");
            // This is a passwd-file entry with a plain-text password and the remaining fields
            // empty.
            File.WriteAllText(Path.Combine(Root, "passwd"), Address + ":{PLAIN}" + Password + "::::::\n");
            // All runtime, state and log files stay under Root. Plain auth is allowed on the
            // STARTTLS port, mailboxes live in the maildir above, and Junk and Trash are created
            // on first login.
            File.WriteAllText(Path.Combine(Root, "dovecot.conf"), $@"base_dir = {Root}/run
state_dir = {Root}/state
log_path = {Root}/dovecot.log
protocols = imap
listen = 127.0.0.1
ssl = yes
ssl_cert = <{Root}/server.crt
ssl_key = <{Root}/server.key
disable_plaintext_auth = no
auth_mechanisms = plain login
first_valid_uid = 1
default_internal_user = dovecot
default_login_user = dovenull
mail_location = maildir:{Root}/mail/%u/Maildir
passdb {{
  driver = passwd-file
  args = {Root}/passwd
}}
userdb {{
  driver = static
  args = uid=65534 gid=65534 home={Root}/mail/%u
}}
namespace inbox {{
  inbox = yes
  separator = /
  mailbox Junk {{
    special_use = \Junk
    auto = create
  }}
  mailbox Trash {{
    special_use = \Trash
    auto = create
  }}
}}
service imap-login {{
  inet_listener imap {{
    port = {ImapPort}
  }}
  inet_listener imaps {{
    port = {ImapsPort}
    ssl = yes
  }}
}}
");
            File.WriteAllText(Path.Combine(Root, "smtpd.py"), SmtpdScript);
            // -F keeps dovecot in the foreground, so this process is the one Dispose signals.
            dovecot = Start("/usr/sbin/dovecot", "-F -c " + Path.Combine(Root, "dovecot.conf"));
            // stdin is redirected because the script blocks on reading it until Dispose closes it.
            smtpd = Start("/usr/bin/python3", $"{Root}/smtpd.py {Root} {SmtpPort} {Address} {Password}");
            foreach (int port in new[] { ImapPort, ImapsPort, SmtpPort })
                WaitForPort(port);
        }

        /// <summary>
        /// Only the fixture's address is accepted as a recipient. Each message is written to tmp
        /// and then renamed into new, so dovecot never sees a half-written file. AUTH is required
        /// and allowed only after STARTTLS.
        /// </summary>
        private const string SmtpdScript = @"import os, ssl, sys, time
from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult, LoginPassword
root, port, user, password = sys.argv[1], int(sys.argv[2]), sys.argv[3], sys.argv[4]
os.umask(0)
ctx = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
ctx.load_cert_chain(root + '/server.crt', root + '/server.key')
class Handler:
    async def handle_RCPT(self, server, session, envelope, address, rcpt_options):
        if address.lower() != user:
            return '550 unknown user'
        envelope.rcpt_tos.append(address)
        return '250 OK'
    async def handle_DATA(self, server, session, envelope):
        d = os.path.join(root, 'mail', user, 'Maildir')
        name = '%d.%d.smtpd' % (time.time() * 1000000, os.getpid())
        with open(os.path.join(d, 'tmp', name), 'wb') as f:
            f.write(envelope.original_content)
        os.rename(os.path.join(d, 'tmp', name), os.path.join(d, 'new', name))
        return '250 OK'
def auth(server, session, envelope, mechanism, data):
    ok = isinstance(data, LoginPassword) and data.login.decode() == user and data.password.decode() == password
    return AuthResult(success=ok, handled=False)
c = Controller(Handler(), hostname='127.0.0.1', port=port, tls_context=ctx, require_starttls=True, authenticator=auth, auth_required=True, auth_require_tls=True)
c.start()
sys.stdin.read()
c.stop()
";

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private string Run(string file, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true }))
            {
                string output = p.StandardOutput.ReadToEnd();
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                // A failing command throws with its stderr, which aborts the fixture.
                if (p.ExitCode != 0)
                    throw new InvalidOperationException(file + " " + args + ": " + err);
                return output;
            }
        }

        private Process Start(string file, string args)
            => Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardInput = true });

        private static void WaitForPort(int port)
        {
            // Retries for up to 20 s; after that the exception filter lets the SocketException
            // through.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (true)
            {
                try
                {
                    using (var c = new TcpClient())
                    {
                        c.Connect(IPAddress.Loopback, port);
                        return;
                    }
                }
                catch (SocketException) when (DateTime.Now < end)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            // Closing stdin ends the script's read and stops the controller; it is killed after 3
            // s. InvalidOperationException is raised when the process has already gone.
            try { smtpd.StandardInput.Close(); if (!smtpd.WaitForExit(3000)) smtpd.Kill(); } catch (InvalidOperationException) { }
            // dovecot receives SIGTERM and gets 5 s to exit.
            try { Process.Start("kill", "-TERM " + dovecot.Id).WaitForExit(); dovecot.WaitForExit(5000); } catch (InvalidOperationException) { }
            try { Directory.Delete(Root, true); File.Delete(trustedCa); } catch (IOException) { }
        }
    }
}
