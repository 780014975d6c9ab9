using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using IrcCommunicator;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    /// <summary>
    /// Debian's ngircd on a free port of 127.0.0.1 with TLS, its certificate (for the name the contact code
    /// uses) signed by a test CA that Mono's user store trusts; the IRC client's host setting resolves that
    /// name to this machine.
    /// </summary>
    public sealed class IrcServerFixture : IDisposable
    {
        public const string ServerName = "irc.contacts.example";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "h13irc-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        public readonly int Port = AboStandIn.FreePort();
        private readonly Process ngircd;
        private readonly string trustedCa;

        public IrcServerFixture()
        {
            Directory.CreateDirectory(Root);
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=IrcTestCA-" + Path.GetFileName(Root) + " -addext basicConstraints=critical,CA:TRUE -addext keyUsage=keyCertSign,cRLSign -keyout ca.key -out ca.crt");
            Run("openssl", "req -newkey rsa:2048 -nodes -subj /CN=" + ServerName + " -keyout server.key -out server.csr");
            File.WriteAllText(Path.Combine(Root, "ext.cnf"), "subjectAltName=DNS:" + ServerName + "\nextendedKeyUsage=serverAuth\n");
            Run("openssl", "x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 2 -extfile ext.cnf -out server.crt");
            Run("openssl", "genpkey -genparam -algorithm DH -pkeyopt dh_param:ffdhe2048 -out dh.pem");
            Run("chmod", "644 server.key");
            Run("cert-sync", "--user ca.crt");
            trustedCa = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust", Run("openssl", "x509 -hash -noout -in ca.crt").Trim() + ".0");
            File.WriteAllText(Path.Combine(Root, "ngircd.conf"), $@"[Global]
	Name = {ServerName}
	Info = RalviDor tests
	Listen = 127.0.0.1
	Ports =
	PidFile = {Root}/ngircd.pid
	MotdPhrase = tests
[Limits]
	MaxNickLength = 30
[Options]
	PAM = no
	Ident = no
	DNS = no
[SSL]
	CertFile = {Root}/server.crt
	KeyFile = {Root}/server.key
	DHFile = {Root}/dh.pem
	Ports = {Port}
");
            ngircd = Process.Start(new ProcessStartInfo("ngircd", "-n -f " + Path.Combine(Root, "ngircd.conf")) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            ngircd.OutputDataReceived += (s, e) => { };
            ngircd.BeginOutputReadLine();
            ngircd.BeginErrorReadLine();
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        break;
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
            // The contact code connects to its server by name; the IRC client's setting points the name here.
            Environment.SetEnvironmentVariable("IRCCOMMUNICATOR_HOSTS", ServerName + "=127.0.0.1:" + Port);
        }

        private string Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = p.StandardOutput.ReadToEnd();
            p.StandardError.ReadToEnd();
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, file + " " + args + " failed");
            return output;
        }

        public void Dispose()
        {
            try { ngircd.Kill(); ngircd.WaitForExit(); } catch (InvalidOperationException) { }
            File.Delete(trustedCa);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    // Contacts over IRC (ContactManager against ngircd), OSE checks against the web service stand-in,
    // AutoWrite chat notifications.
    public class ContactsChatTests : IClassFixture<IrcServerFixture>
    {
        private readonly IrcServerFixture irc;

        public ContactsChatTests(IrcServerFixture irc)
        {
            this.irc = irc;
        }

        private static void WaitFor(Func<bool> condition, int seconds, string what)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "timed out waiting for " + what);
                Thread.Sleep(200);
            }
        }

        [Fact]
        public void ContactsConnectListContactsAndReceiveDictationFiles()
        {
            string root = Path.Combine(irc.Root, "contacts");
            string net = Path.Combine(root, "net"), local = Path.Combine(root, "local");
            Directory.CreateDirectory(Path.Combine(net, "BO"));
            Directory.CreateDirectory(Path.Combine(net, "_DNData"));
            Directory.CreateDirectory(local);
            // The address book: pictures named "display name^mail" in the users' folders.
            File.WriteAllBytes(Path.Combine(net, "BO", "Bob^bob@kanzlei.example.jpg"), new byte[] { 1 });
            File.WriteAllBytes(Path.Combine(net, "_DNData", "Hidden^x@kanzlei.example.jpg"), new byte[] { 1 });
            using var folders = HostEnvironment.BaseFolders(net, local);
            ValreRiaIni.FENBETECCustomer = "10-001";
            ValreRiaIni.FENBETECUser = "7";
            ValreRiaIni.TypistShortcut = "AB";
            ValreRiaIni.ChannelIRCOptionVisible = true;
            ValreRiaIni.ChannelIRCActivated = true;
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = root;

            // The other side: Bob's client in the same channel.
            string bobNick = IrcNameGenerator.GenerateNickName(new[] { "10-001", "8", "Bob" }, DeviceType.TalneVan, out string bobFull);
            var bob = IrcFactory.IrcMain(IrcFactory.IrcCredentials(IrcServerFixture.ServerName, 6697, true, "Bob", "syncuser", bobNick, bobFull, null), 1L, "#alpha", DeviceType.TalneVan, null);
            bob.SetupContactManagementMode(IrcMain.ContactManagementMode.UserCard);
            bob.SetupZippingMode(IrcMain.ZipMode.All);
            bob.ContactsRootFolder = Path.Combine(root, "bob", "Contacts");
            bob.ConnectAsync().Wait();
            Assert.True(bob.IsConnected);
            bob.Start().Wait();

            ContactManager.Initiate();
            Environment.CurrentDirectory = cwd;
            try
            {
                Assert.Equal(new[] { "Bob" }, ContactManager.ValreRiaContacts.Select(c => c.DisplayName));
                WaitFor(() => ContactManager.Self != null && ContactManager.Contacts.Any(c => c.Name == "Bob" && c.IrcContact.IsOnline), 40, "Bob in the contact list");
                var contact = ContactManager.Contacts.Single(c => c.Name == "Bob");
                Assert.Equal("bob@kanzlei.example", contact.DNContact.EMailAddress);
                Assert.Equal("Bob (direkt senden)", contact.DisplayName);
                Assert.Equal("AB", ContactManager.Self.IrcContact.RealName);
                Assert.True(Directory.GetFiles(Path.Combine(root, "_IRC", "Contacts")).Length >= 2);

                // Bob sends a dictation and a file whose name leads out of the download folder.
                var self = bob.ValidOtherPersons.Single(p => p.RealName == "AB");
                byte[] audio = Enumerable.Range(0, 50000).Select(i => (byte)(i % 251)).ToArray();
                foreach (var name in new[] { "../outside.wav", "Sclip_10.30-05.11h_BO~AB^irc^.wav" })
                {
                    var stream = new MemoryStream(audio);
                    bob.SendFile(self, IrcFactory.ToSendFile(stream, true, name, stream.Length, null, name, bob.PrimaryCoreName, self.CoreName, DeviceType.TalneVan, 5000, false), true);
                }
                string received = Path.Combine(local, "_sclipmail", "Sclip_10.30-05.11h_BO~AB^irc^.wav");
                WaitFor(() => File.Exists(Path.Combine(local, "_sclipmail", "Sclip_10.30-05.11h_BO~AB^irc^.fin")), 20, "the .fin marker");
                Assert.Equal(audio, File.ReadAllBytes(received));
                Assert.False(File.Exists(Path.Combine(local, "outside.wav")));

                // Bob leaves: he stays a contact, offline.
                bob.Finish().Wait();
                WaitFor(() => ContactManager.Contacts.Any(c => c.Name == "Bob" && !c.IrcContact.IsOnline), 20, "Bob offline");
                Assert.Equal("Bob (offline)", ContactManager.Contacts.Single(c => c.Name == "Bob").DisplayName);
            }
            finally
            {
                ContactManager.IrcDisconnect();
                bob.DisconnectAsync().Wait();
            }
        }

        [Fact]
        public void OseChecksEndInTheServiceRefusalAndProfileQueriesFinishOnTheAnswer()
        {
            using (var abo = new AboStandIn())
            {
                ValreRiaIni.FENBETECUser = "7";
                ValreRiaIni.FENBETECPassword = "geheim";
                var ose = new OSEAccess();
                Assert.True(ose.ActivateOse());
                var registration = new OSETasks.OSEDeviceRegistration { DeviceId = "PC-1", DeviceName = "Diktat-PC" };
                var checks = new[] {
                    new OSETasks.OSESubscriptionCheck { AuthorName = "Bert", EmailAddress = "bert@kanzlei.example", FenbetecUserNumber = 8, DeviceRegistrations = new[] { registration } },
                };
                ose.StartSubscriptionChecks(ref checks);
                WaitFor(() => ose.CountPendingSubscriptionChecks() == 0, 30, "the subscription check");
                var finished = ose.FetchFinishedSubscriptionChecks().Single();
                Assert.False(finished.Passed);
                Assert.Equal(Localization.OSE.SubscriptionCheck_ErrorProductInactive, finished.ErrorMessage);
                Assert.False(finished.HasPassed(registration));
                Assert.False(ose.DNOSEVerifiedRecently(8, "Bert", "bert@kanzlei.example"));
                Assert.Empty(ose.FetchFinishedSubscriptionChecks());

                // A wrong own password: the service's error code is reported.
                ValreRiaIni.FENBETECPassword = "falsch";
                checks = new[] { new OSETasks.OSESubscriptionCheck { AuthorName = "Bert", EmailAddress = "bert@kanzlei.example", FenbetecUserNumber = 8 } };
                ose.StartSubscriptionChecks(ref checks);
                WaitFor(() => ose.CountPendingSubscriptionChecks() == 0, 30, "the second check");
                finished = ose.FetchFinishedSubscriptionChecks().Single();
                Assert.Equal(string.Format(Localization.OSE.SubscriptionCheck_FENBETECErrorCode_1param, 2), finished.ErrorMessage);
                Assert.Empty(finished.DeviceRegistrations);
            }

            // Speech-profile queries wait for the answer about the author's profile.
            string author = "Carl" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var access = new OSEAccess();
            var paths = new[] { "/net/CA/diktat1.wav" };
            access.EnterSpeechProfileQuery(author, "carl@kanzlei.example", ref paths);
            Assert.Empty(access.FetchFinishedSpeechProfileQueries());
            access.UpdateHasSpeechProfile(author, "carl@kanzlei.example", true, DateTime.Now);
            var query = access.FetchFinishedSpeechProfileQueries().Single();
            Assert.Equal(paths, query.DictationPaths);
            Assert.True(access.HasSpeechProfile(author, "carl@kanzlei.example"));

            // The OSE transcription list.
            access.EnterOseTranscription("/net/CA/diktat1.wav");
            Assert.NotEqual("", access.RemoveOseTranscription("/net/CA/diktat1.wav"));
            Assert.Equal("", access.RemoveOseTranscription("/net/CA/diktat1.wav"));
        }

        [Fact]
        public void AutoWriteChatNotifiesTheRecipientOnce()
        {
            string net = Path.Combine(irc.Root, "chat");
            Directory.CreateDirectory(Path.Combine(net, "_DNData"));
            using var folders = HostEnvironment.BaseFolders(net);
            ValreRiaIni.AWChatNewMessage = false;
            string index = Path.Combine(net, "_DNData", "chmsginfo.xml");

            AutoWriteChatMessage.SetMessageInfo("AB", "CD", "4711", "CD", "Bitte Seite 2 prüfen");
            AutoWriteChatMessage.SetMessageInfo("AB", "CD", "4711", "CD", "und Seite 3");
            Assert.Contains("Bitte Seite 2 prüfen##@@##und Seite 3", File.ReadAllText(index));
            // Another program keeps the index from being read (it may still be written): the new entry is not
            // written, the others stay.
            using (new FileStream(index, FileMode.Open, FileAccess.Read, FileShare.Write))
                AutoWriteChatMessage.SetMessageInfo("EF", "GH", "4712", "GH", "gesperrt");
            Assert.Contains("und Seite 3", File.ReadAllText(index));

            var notified = new System.Collections.Concurrent.ConcurrentQueue<object>();
            AutoWriteChatMessage.ProcessingKey += (key, value) => { notified.Enqueue(value); return null; };
            AutoWriteChatMessage.Username = "cd";
            try
            {
                WaitFor(() => notified.Count > 0, 20, "the notification");
                Assert.Equal("4711", ((ChatMessagingUserInfo)notified.Single()).DictationID);
                Assert.DoesNotContain("Bitte Seite 2", File.ReadAllText(index));
                Thread.Sleep(6000);
                Assert.Single(notified);

                AutoWriteChatMessage.RemoveMessageInfo("4711", "CD");
                Assert.DoesNotContain("4711", File.ReadAllText(index));
            }
            finally
            {
                AutoWriteChatMessage.EndCheckingMessages = true;
            }
        }
    }
}
