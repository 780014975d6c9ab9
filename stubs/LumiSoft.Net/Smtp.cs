// Stand-in for LumiSoft.Net.SMTP.Client, .AUTH and .DNS.Client: the SMTP client steps RalviDor takes
// (connect, EHLO, STARTTLS, AUTH, MAIL/RCPT/DATA) handed to MailKit's SmtpClient, SASL methods to
// MailKit's mechanisms, the MX lookup to DnsClient. Written from RalviDor's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LumiSoft.Net.TCP;
using MailKit.Security;

namespace LumiSoft.Net.AUTH
{
    public abstract class AUTH_SASL_Client
    {
        protected AUTH_SASL_Client(string userName, string password) { UserName = userName; Password = password; }
        public abstract string Name { get; }
        public string UserName { get; }
        protected string Password { get; }
        internal abstract SaslMechanism ToMailKit();
    }

    public class AUTH_SASL_Client_DigestMd5 : AUTH_SASL_Client
    {
        public AUTH_SASL_Client_DigestMd5(string protocol, string server, string userName, string password) : base(userName, password) { }
        public override string Name => "DIGEST-MD5";
        internal override SaslMechanism ToMailKit() => new SaslMechanismDigestMd5(new NetworkCredential(UserName, Password));
    }

    public class AUTH_SASL_Client_CramMd5 : AUTH_SASL_Client
    {
        public AUTH_SASL_Client_CramMd5(string userName, string password) : base(userName, password) { }
        public override string Name => "CRAM-MD5";
        internal override SaslMechanism ToMailKit() => new SaslMechanismCramMd5(new NetworkCredential(UserName, Password));
    }

    public class AUTH_SASL_Client_Login : AUTH_SASL_Client
    {
        public AUTH_SASL_Client_Login(string userName, string password) : base(userName, password) { }
        public override string Name => "LOGIN";
        internal override SaslMechanism ToMailKit() => new SaslMechanismLogin(new NetworkCredential(UserName, Password));
    }

    public class AUTH_SASL_Client_Plain : AUTH_SASL_Client
    {
        public AUTH_SASL_Client_Plain(string userName, string password) : base(userName, password) { }
        public override string Name => "PLAIN";
        internal override SaslMechanism ToMailKit() => new SaslMechanismPlain(new NetworkCredential(UserName, Password));
    }
}

namespace LumiSoft.Net.SMTP.Client
{
    using LumiSoft.Net.AUTH;

    public class SMTP_Client : IDisposable
    {
        private MailKit.Net.Smtp.SmtpClient client;
        private Socket socket;
        private string host;
        private int port;
        private string localHostName;
        private string from;
        private readonly List<string> recipients = new List<string>();

        public bool IsConnected => client != null && client.IsConnected;
        public bool IsAuthenticated => client != null && client.IsAuthenticated;
        public IPEndPoint LocalEndPoint => socket?.LocalEndPoint as IPEndPoint;
        public IPEndPoint RemoteEndPoint => socket?.RemoteEndPoint as IPEndPoint;
        public string[] SaslAuthMethods => client == null ? new string[0] : client.AuthenticationMechanisms.ToArray();

        public void Connect(string host, int port, bool ssl)
        {
            this.host = host;
            this.port = port;
            Open(ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }

        private void Open(SecureSocketOptions options)
        {
            client = new MailKit.Net.Smtp.SmtpClient { ServerCertificateValidationCallback = TcpRules.ValidateServerCertificate };
            if (localHostName != null)
                client.LocalDomain = localHostName.Trim('[', ']');
            socket = TcpRules.OpenSocket(host, port);
            client.Connect(socket, host, port, options);
        }

        /// <summary>MailKit greets with EHLO when connecting; the name given here is used for the next greeting.</summary>
        public void EhloHelo(string hostName)
        {
            if (!IsConnected)
                throw new InvalidOperationException("You must connect first.");
            localHostName = hostName;
        }

        /// <summary>MailKit starts TLS only while connecting, so the connection is opened again with STARTTLS.</summary>
        public void StartTLS()
        {
            if (!IsConnected)
                throw new InvalidOperationException("You must connect first.");
            client.Disconnect(true);
            client.Dispose();
            socket.Dispose();
            Open(SecureSocketOptions.StartTls);
        }

        public void Auth(AUTH_SASL_Client sasl) => client.Authenticate(sasl.ToMailKit());

        public void MailFrom(string from, long messageSize)
        {
            this.from = from;
            recipients.Clear();
        }

        public void RcptTo(string to) => recipients.Add(to);

        /// <summary>Sends the message read from the stream to the recipients given with RcptTo.</summary>
        public void SendMessage(Stream stream)
        {
            var message = MimeKit.MimeMessage.Load(stream);
            client.Send(message, MimeKit.MailboxAddress.Parse(from), recipients.Select(MimeKit.MailboxAddress.Parse));
            recipients.Clear();
        }

        public void Disconnect(bool sendQuit)
        {
            try { client?.Disconnect(sendQuit); } catch (IOException) { }
            socket?.Dispose();
        }

        public void Disconnect() => Disconnect(true);

        public void Dispose()
        {
            client?.Dispose();
            socket?.Dispose();
        }
    }
}

namespace LumiSoft.Net.DNS.Client
{
    public class HostEntry
    {
        public HostEntry(string hostName, IPAddress[] addresses) { HostName = hostName; Addresses = addresses; }
        public string HostName { get; }
        public IPAddress[] Addresses { get; }
    }

    public class Dns_Client : IDisposable
    {
        /// <summary>The mail hosts of a domain by MX preference; the domain itself when it has no MX record.</summary>
        public HostEntry[] GetEmailHosts(string domain)
        {
            var lookup = new DnsClient.LookupClient();
            var mx = lookup.Query(domain, DnsClient.QueryType.MX).Answers.MxRecords().OrderBy(r => r.Preference)
                .Select(r => new HostEntry(r.Exchange.Value.TrimEnd('.'), new IPAddress[0])).ToArray();
            if (mx.Length > 0)
                return mx;
            var a = lookup.Query(domain, DnsClient.QueryType.A).Answers.ARecords().Select(r => r.Address).ToArray();
            return a.Length > 0 ? new[] { new HostEntry(domain, a) } : new HostEntry[0];
        }

        public void Dispose() { }
    }
}
