using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LumiSoft.Net.AUTH;
using RalviDor.EmailClient;
using Xunit;

namespace RalviDor.Tests
{
    /// <summary>
    /// One server pair is started for all tests in the "MailServers" collection and disposed after
    /// the last one.
    /// </summary>
    [CollectionDefinition("MailServers")]
    public class MailServersCollection : ICollectionFixture<MailServerFixture> { }

    // The mail jobs of 003 against dovecot (IMAP) and aiosmtpd (SMTP with AUTH) on 127.0.0.1.
    [Collection("MailServers")]
    public class MailTests
    {
        private readonly MailServerFixture servers;

        public MailTests(MailServerFixture servers)
        {
            this.servers = servers;
        }

        private ImapSmtpTest RunAccountTest(string password)
        {
            // No encryption is given, and the assertions expect TLS to be found for both IMAP and
            // SMTP.
            var test = new ImapSmtpTest(MailServerFixture.Address, password, "localhost", servers.ImapPort, null,
                "localhost", servers.SmtpPort, null, null, TimeSpan.FromSeconds(30));
            using (var done = new ManualResetEventSlim())
            {
                test.Completed += t => done.Set();
                test.Start();
                // The wait of 90 s is well past the 30 s timeout given to the test, so a timeout
                // still ends in Completed.
                Assert.True(done.Wait(TimeSpan.FromSeconds(90)));
            }
            return test;
        }

        [Fact]
        public void ImapSmtpTestSendsATestMailAndFindsItInTheInbox()
        {
            ImapSmtpTest test = RunAccountTest(MailServerFixture.Password);

            Assert.Null(test.Error);
            Assert.Equal(ImapSmtpTestProgress.AccountTestCompleted, test.Progress);
            Assert.Null(test.FetchDifferences);
            Assert.Equal(SMTPEncryption.TLS, test.SMTPEncryption);
            // With the default order DIGEST-MD5, CRAM-MD5, LOGIN, PLAIN and a server offering only
            // LOGIN and PLAIN, LOGIN is chosen.
            Assert.Equal("LOGIN", test.SMTPUsedAuthMethod);
            Assert.Equal(IMAPEncryption.TLS, test.IMAPEncryption);
        }

        [Fact]
        public void ImapSmtpTestStopsAtAuthenticationWithAWrongPassword()
        {
            ImapSmtpTest test = RunAccountTest("wrong");

            Assert.NotNull(test.Error);
            // The SMTP server rejects the password, and the test is expected to stop at that step.
            Assert.Equal(ImapSmtpTestProgress.SMTP_Authenticating, test.Progress);
        }

        [Fact]
        public void ExchangeTestDropsAFailingKnownUrlAndReportsTheAutodiscoverError()
        {
            var test = new ExchangeTest(MailServerFixture.Address, MailServerFixture.Password, null, "https://127.0.0.1:1/EWS/Exchange.asmx", TimeSpan.FromSeconds(5));
            using (var done = new ManualResetEventSlim())
            {
                test.Completed += t => done.Set();
                test.Start();
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }

            Assert.Null(test.Url);
            Assert.Equal(ExchangeTestProgress.ConnectingUsingAutodiscover, test.Progress);
            Assert.NotNull(test.Error);
        }

        private const string Html = "<p>Anbei das <b>Diktat</b>.</p>";

        [Fact]
        public void AccountSendsListsReadsSavesAndDeletesADictationMail()
        {
            string folder = Path.Combine(servers.Root, "saved");
            string wave = Path.Combine(servers.Root, "Diktat 1.wav");
            File.WriteAllBytes(wave, Helper.emptyWaveData);
            var account = new ImapSmtpAccount(MailServerFixture.Address, MailServerFixture.Password, "Diktierer",
                "localhost", (ushort)servers.ImapPort, IMAPEncryption.TLS, null, "localhost", (ushort)servers.SmtpPort, SMTPEncryption.TLS, null, "", null, true);
            try
            {
                var draft = new MessageDraft { Subject = "Diktat 1", PlainText = "Anbei das Diktat.", HtmlText = Html };
                draft.To = new List<EmailAddress> { new EmailAddress(MailServerFixture.Address) };
                draft.AttachmentsList.Add(new DraftAttachment.FromFile(wave));
                account.SendMessageAsync(draft).Task.Wait();

                account.Connect();
                account.SetOpenFolderAsync(account.GetFolders(WellKnownFolder.Inbox).First());
                MessageLists lists = account.GetAllMessagesAsync().Task.Result;
                IMessage message = null;
                // Delivery runs on its own, so the same lists are polled (up to 100 × 100 ms = 10
                // s) rather than fetched again.
                for (int i = 0; i < 100 && message == null; i++, Thread.Sleep(100))
                    message = lists.HeaderCompleteMessages.FirstOrDefault(m => m.Subject == "Diktat 1");
                Assert.NotNull(message);
                Assert.Equal("Diktierer", message.From.Single().Name);
                Assert.False(message.IsRead);

                account.SetReadAsync(new[] { message }).Task.Wait();
                // The read flag is updated asynchronously; this waits up to 5 s.
                for (int i = 0; i < 50 && message.IsRead != true; i++)
                    Thread.Sleep(100);
                Assert.True(message.IsRead);

                IMessageBody body = message.GetBodyAsync().Task.Result;
                Assert.Equal(Html, body.HtmlText);
                Assert.Equal("Anbei das Diktat.", body.PlainText);

                IAttachment attachment = message.Attachments.Single();
                Assert.Equal("Diktat 1.wav", attachment.FileName);
                account.SaveAttachmentsAsync(message, folder).Task.Wait();
                Assert.Equal(Helper.emptyWaveData, File.ReadAllBytes(Path.Combine(folder, "Diktat 1.wav")));

                account.DeleteMessagesAsync(new[] { message }).Task.Wait();
                // Deletion shows up in FilteredMessages asynchronously; this waits up to 5 s.
                for (int i = 0; i < 50 && lists.FilteredMessages.Contains(message); i++)
                    Thread.Sleep(100);
                Assert.DoesNotContain(message, lists.FilteredMessages);
            }
            finally
            {
                account.Dispose();
            }
        }

        [Fact]
        public void AuthMethodsAreParsedAndChosenInPreferredOrder()
        {
            // Names are trimmed and matched regardless of case, unknown names are dropped and
            // duplicates are removed, with the first-seen order kept. null gives the full default
            // list, and only unknown names fall back to LOGIN, PLAIN.
            Assert.Equal(new[] { "PLAIN", "CRAM-MD5" }, ImapSmtpTest.ParseAuthMethods(" plain, CRAM-MD5, foo, PLAIN"));
            Assert.Equal(new[] { "DIGEST-MD5", "CRAM-MD5", "LOGIN", "PLAIN" }, ImapSmtpTest.ParseAuthMethods(null));
            Assert.Equal(new[] { "LOGIN", "PLAIN" }, ImapSmtpTest.ParseAuthMethods("XOAUTH2"));

            string[] preferred = ImapSmtpTest.ParseAuthMethods(null);
            // The first preferred method the server offers wins: CRAM-MD5 before LOGIN and PLAIN.
            // When nothing known is offered, NotSupportedException is thrown.
            Assert.IsType<AUTH_SASL_Client_CramMd5>(ImapSmtpTest.GetBestAuthMethod("u", "p", new[] { "PLAIN", "LOGIN", "CRAM-MD5" }, preferred, "smtp", "127.0.0.1"));
            Assert.IsType<AUTH_SASL_Client_Plain>(ImapSmtpTest.GetBestAuthMethod("u", "p", new[] { "PLAIN", "LOGIN" }, new[] { "PLAIN", "LOGIN" }, "smtp", "127.0.0.1"));
            Assert.Throws<NotSupportedException>(() => ImapSmtpTest.GetBestAuthMethod("u", "p", new string[0], preferred, "smtp", "127.0.0.1"));
            Assert.Throws<NotSupportedException>(() => ImapSmtpTest.GetBestAuthMethod("u", "p", new[] { "XOAUTH2" }, preferred, "smtp", "127.0.0.1"));
        }

        [Fact]
        public void EncryptionSettingsAndProviderPresetsReadAsStored()
        {
            Assert.Equal(IMAPEncryption.TLS, EMailSettingsDialog.ParseImapEncryption("tls"));
            // "1" reads as SSL, and any unknown value reads as None.
            Assert.Equal(IMAPEncryption.SSL, EMailSettingsDialog.ParseImapEncryption("1"));
            Assert.Equal(IMAPEncryption.None, EMailSettingsDialog.ParseImapEncryption("abc"));
            Assert.Equal(SMTPEncryption.SSL, EMailSettingsDialog.ParseSmtpEncryption(EMailSettingsDialog.SmtpEncryptionToString(SMTPEncryption.SSL)));
            Assert.Equal(SMTPEncryption.None, EMailSettingsDialog.ParseSmtpEncryption(EMailSettingsDialog.SmtpEncryptionToString(SMTPEncryption.None)));

            EMailProvider gmail = EMailProvider.Gmail;
            Assert.Contains("googlemail.com", gmail.Domains);
            Assert.Equal("imap.gmail.com", gmail.IMAPServerSSL);
            Assert.Equal(993, gmail.IMAPPortSSL);
        }

        [Fact]
        public void UniqueIdsAndMessageIdsKeepTheirFormats()
        {
            // A unique id is "uid/validity"; three parts fail to parse and leave validity null.
            Assert.Equal("42/7", ImapMessage.MakeUniqueId(42, 7));
            Assert.True(ImapMessage.TryParseUniqueId("42/7", out uint uid, out uint? validity));
            Assert.Equal(42u, uid);
            Assert.Equal(7u, validity);
            Assert.False(ImapMessage.TryParseUniqueId("1/2/3", out _, out validity));
            Assert.Null(validity);

            Assert.True(MessageDraft.IsValidMessageId(MessageDraft.CreateMessageId(null)));
            Assert.True(MessageDraft.IsValidMessageId("abc@host"));
            // An id is rejected when it contains a space or has no "@", angle brackets or not.
            Assert.False(MessageDraft.IsValidMessageId("<abc host>"));
            Assert.False(MessageDraft.IsValidMessageId("abc"));
        }
    }
}
