/*
 * Runs a mailbox check on a background thread. It builds a test mail with one attachment and
 * custom headers "88" and "89", sends it over SMTP to the account's own address, then polls the
 * IMAP inbox (plus a spam or junk folder if one is found) until that mail arrives. It then
 * compares the mail with what was sent and flags it deleted. For each protocol, an implicit-SSL
 * attempt and a STARTTLS attempt race on helper threads through Connect, and the first one that
 * finishes connected is used. Callers construct the test, call Start, and read ProgressChanged,
 * Error and FetchDifferences. Fetch callbacks collect matching sequence numbers into the shared
 * mailsToDelete list, which RunTest flags and clears.
 */
namespace RalviDor
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using LumiSoft.Net;
    using LumiSoft.Net.AUTH;
    using LumiSoft.Net.IMAP;
    using LumiSoft.Net.IMAP.Client;
    using LumiSoft.Net.Mail;
    using LumiSoft.Net.MIME;
    using LumiSoft.Net.SMTP.Client;
    using LumiSoft.Net.TCP;

    #endregion Using Directives

    /// <summary>
    /// Start does nothing while testingThread is set, and only the helper thread started by Cancel
    /// clears it. So a finished test can only be started again after a Cancel.
    /// </summary>
    public class ImapSmtpTest : AccountTest
    {
        /// <summary>
        /// Backing field for Progress. Stages are written through the property so each real change
        /// raises ProgressChanged once.
        /// </summary>
        private ImapSmtpTestProgress _progress;

        /// <summary>
        /// Worker thread running RunTest. It is created under threadLock in Start and reset to null
        /// by the joining thread that Cancel starts.
        /// </summary>
        private Thread testingThread = null;
        /// <summary>
        /// start is stamped in Start and duration in RunTest's finally block; the Duration property
        /// combines the two.
        /// </summary>
        private DateTime? start = null;
        private TimeSpan? duration = null;
        private bool cancel = false;
        /// <summary>
        /// Value of header "88" for the current run. FindOwnTestMail requires this exact value, and
        /// FindOldTestMails uses it to skip the current mail.
        /// </summary>
        private string testFileName88;
        /// <summary>
        /// Guards creation of testingThread in Start and the check-and-set of cancel in Cancel.
        /// </summary>
        private object threadLock = new object();
        /// <summary>
        /// Sequence numbers filled by the fetch callbacks for the folder currently selected.
        /// Sequence numbers only refer to the selected folder, so RunTest flags them before closing
        /// that folder.
        /// </summary>
        private List<int> mailsToDelete = new List<int>();

        public string EmailAddress { get; private set; }

        public string Password { get; private set; }

        public string IMAPServer { get; private set; }
        public int IMAPPort { get; private set; }

        public string IMAPName { get; private set; }

        public string SMTPServer { get; private set; }
        public int SMTPPort { get; private set; }

        public string SMTPName { get; private set; }
        /// <summary>
        /// Comma-separated list read by ParseAuthMethods. Null means all four supported methods in
        /// default order.
        /// </summary>
        public string SMTPPreferredAuthMethods { get; private set; }

        /// <summary>
        /// Zero, which is what the constructor leaves when it gets no timeout, means the polling
        /// loop has no time limit.
        /// </summary>
        public TimeSpan WaitTimeout { get; private set; }
        /// <summary>
        /// Pause between polling passes, 500 ms from the private constructor. It is also the amount
        /// added to TimeSpentWaiting per pass.
        /// </summary>
        public TimeSpan WaitInterval { get; private set; }

        /// <summary>
        /// Handlers run on whatever thread sets Progress. That is the test thread, or a connector
        /// thread when STARTTLS begins, so UI code must marshal to its own thread.
        /// </summary>
        public delegate void ProgressChangedEventHandler(ImapSmtpTest test, ImapSmtpTestProgress progress);
        public event ProgressChangedEventHandler ProgressChanged;
        public ImapSmtpTestProgress Progress
        {
            get
            {
                return _progress;
            }
            private set
            {
                // Setting the current stage again is silent; only an actual change notifies
                // listeners.
                if(value != _progress)
                {
                    _progress = value;
                    OnProgressChanged();
                }
            }
        }

        public SMTPEncryption SMTPEncryption { get; private set; }
        public string[] SMTPServerAuthMethods { get; private set; }
        public string SMTPUsedAuthMethod { get; private set; }

        public IMAPEncryption IMAPEncryption { get; private set; }

        /// <summary>
        /// True only when a cancel was requested before AccountTestCompleted was reached. This
        /// check, like the comparisons in RunTest, relies on the declaration order of
        /// ImapSmtpTestProgress.
        /// </summary>
        public bool Canceled { get { return cancel && Progress < ImapSmtpTestProgress.AccountTestCompleted; } }
        public Exception Error { get; private set; }
        public string FetchDifferences { get; private set; }
        /// <summary>
        /// Returns the final duration once RunTest has ended, the elapsed time while it runs, and
        /// null before Start.
        /// </summary>
        public TimeSpan? Duration { get { return duration ?? (start == null ? null : (DateTime.Now - start)); } }
        /// <summary>
        /// Sum of the sleep intervals, not measured time. For example, six polling passes at 500 ms
        /// give 3 s.
        /// </summary>
        public TimeSpan TimeSpentWaiting { get; private set; }

        /// <summary>
        /// Both encryption values start at None and are replaced by the encryption of whichever
        /// connector wins in RunTest.
        /// </summary>
        private ImapSmtpTest()
        {
            this.WaitInterval = TimeSpan.FromMilliseconds(500);
            this.SMTPEncryption = SMTPEncryption.None;
            this.IMAPEncryption = IMAPEncryption.None;
            this._progress = ImapSmtpTestProgress.None;
        }
        public ImapSmtpTest(
            string emailAddress, string password,
            string imapServer, int imapPort, string imapName,
            string smtpServer, int smtpPort, string smtpName, string smtpPreferredAuthMethods,
            TimeSpan waitTimeout = default(TimeSpan))
            : this()
        {
            this.EmailAddress = emailAddress;
            this.Password = password;
            this.IMAPServer = imapServer;
            this.IMAPPort = imapPort;
            this.IMAPName = imapName;
            this.SMTPServer = smtpServer;
            this.SMTPPort = smtpPort;
            this.SMTPName = smtpName;
            this.SMTPPreferredAuthMethods = smtpPreferredAuthMethods;
            // Only a non-default timeout is stored. Omitting it keeps WaitTimeout at zero, which
            // means no deadline.
            if(waitTimeout != default(TimeSpan))
                this.WaitTimeout = waitTimeout;
        }

        #region Override from AccountTest
        public override void Start()
        {
            // Only thread creation is locked. The null check turns repeated Start calls into
            // no-ops while a worker exists.
            lock(threadLock)
            {
                if(testingThread != null)
                    return;
                testingThread = new Thread(new ThreadStart(RunTest));
            }
            // Results of a previous run are reset before the worker starts, so readers never mix
            // old and new Error or FetchDifferences.
            start = DateTime.Now;
            cancel = false;
            Error = null;
            FetchDifferences = null;
            // The worker takes the caller's cultures because RunTest formats localized subject,
            // body and header texts. FindOwnTestMail and VerifyTestMail later compare against the
            // same resources.
            testingThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            testingThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            testingThread.Start();
        }
        public override void Cancel()
        {
            lock(threadLock)
            {
                // Check-and-set under the lock means only the first Cancel call starts a joining
                // thread.
                if(cancel)
                    return;
                cancel = true;
            }
            // Waiting happens on a separate thread so Cancel returns at once. The worker gets one
            // second to notice the flag between steps; after that it is aborted, and RunTest
            // catches the abort and resets it.
            new Thread(new ThreadStart(() =>
            {
                if(testingThread != null && testingThread.IsAlive)
                    if(!testingThread.Join(1000))
                    {
                        testingThread.Abort();
                        testingThread.Join();
                    }
                testingThread = null;
            })).Start();
        }
        #endregion Override from AccountTest

        protected void OnProgressChanged()
        {
            this.ProgressChanged?.Invoke(this, _progress);
        }

        /// <summary>
        /// Starts connectors one after another, staggered by staggerSeconds, and returns the first
        /// whose ConnectedAndFinished is true. With two connectors and 3.0, the first starts and is
        /// polled for up to 3 s; if its thread dies sooner, the second starts at once. Once the
        /// last connector has started there is no deadline: the loop runs until one connects, all
        /// threads end, or cancel is set. Null entries are dropped. The result is default for an
        /// empty list or a cancel.
        /// </summary>
        private TConnector Connect<TConnector>(double staggerSeconds, params TConnector[] connectors) where TConnector : Connector
        {
            TimeSpan stagger = TimeSpan.FromSeconds(staggerSeconds);
            TConnector[] cons = connectors.Where(c => c != null).ToArray();
            if(cons.Length == 0)
                return default(TConnector);
            for(int i = 0; i < cons.Length;)
            {
                if(cancel)
                    return default(TConnector);
                cons[i++].Start();
                // Take(i) captures the count of connectors started so far, so a connector whose
                // thread does not exist yet is never polled.
                IEnumerable<TConnector> xCons = cons.Take(i);
                DateTime start = DateTime.Now;
                while(!cancel && ((i == cons.Length) || ((DateTime.Now - start) < stagger)))
                {
                    TConnector res = xCons.FirstOrDefault(c => c.ConnectedAndFinished);
                    if(res != null)
                        return res;
                    // Joining the first live thread for at most 200 ms serves as the poll
                    // interval. A connector that succeeds on another thread is still seen on the
                    // next pass.
                    TConnector actCon = xCons.FirstOrDefault(c => c.Thread.IsAlive);
                    if(actCon == null)
                        break;
                    else actCon.Thread.Join(200);
                }
            }
            if(cancel)
                return default(TConnector);
            // If none connected, the first connector in preference order is returned, so callers
            // report that connector's Exception.
            TConnector result = cons.FirstOrDefault(c => c.ConnectedAndFinished);
            if(result == null)
                result = cons[0];
            return result;
        }

        private void RunTest()
        {
            try
            {
                // Each step checks cancel and simply returns. The outer finally still records the
                // duration and calls OnCompleted on every exit path: success, failure, timeout or
                // cancel.
                if(cancel)
                    return;

                Progress = ImapSmtpTestProgress.PreparingTestMail;
                DateTime now = DateTime.Now;
                // Header "88" is built through a localized format from machine, domain and user
                // names joined by backslashes, plus the start time. now is reused later as the
                // SINCE date of the search.
                testFileName88 = string.Format(Localization.EMailSettings.TestEmailFileName88_2Params, string.Join("\\", Environment.MachineName, Environment.UserDomainName, Environment.UserName), now);
                Mail_Message testMessage = null;
                // The attachment bytes come from Helper.emptyWaveData via a temporary file,
                // because CreateTestMessage attaches by path. The file is deleted whether or not
                // creation succeeds, and delete errors are ignored.
                string tempFile = Path.GetTempFileName();
                try
                {
                    File.WriteAllBytes(tempFile, Helper.emptyWaveData);
                    testMessage = CreateTestMessage(EmailAddress, Localization.EMailSettings.TestEmailSubject, Localization.EMailSettings.TestEmailBody, tempFile, testFileName88, Localization.EMailSettings.TestEmailSender89, Localization.EMailSettings.TestEmailAttachmentName);
                }
                finally
                {
                    try { FileSystemHelper.LoggedFileDelete(tempFile, "DTSL.ImapSmtpTest.RunTest", ""); } catch { }
                }
                if(cancel)
                    return;
                // The message is serialized once, before any connection is made; SendMessage reads
                // this stream from position 0.
                MemoryStream messageStream = MessageToStream(testMessage);

                Progress = ImapSmtpTestProgress.SMTP_Connecting;

                if(cancel)
                    return;
                SMTP_Client smtp = null;
                try
                {
                    SMTPConnector[] connectors = null;
                    try
                    {
                        // For a fixed list of hosts, a configured port 465 is replaced with 587
                        // before connecting. Because the property itself changes, the reconnect
                        // fallback and callers see 587.
                        if((SMTPPort == 465) && (new[] { "relay01.example", "hub.exchangebox.net", "mail.exchangebox.net", "smtp.web.de", "smtp-mail.outlook.com", "smtp.mail.me.com" }.Contains(SMTPServer, StringComparer.OrdinalIgnoreCase)))
                            SMTPPort = 587;
                        // Both variants use the same port; the port only decides the order. Port
                        // 465 tries implicit SSL first, any other port tries STARTTLS first, and
                        // the second variant starts 3 s later if the first has not connected.
                        SMTPConnector sslConnector = new SMTPConnector(SMTPServer, SMTPPort, SMTPEncryption.SSL);
                        SMTPConnector tlsConnector = new SMTPConnector(SMTPServer, SMTPPort, SMTPEncryption.TLS);
                        if(cancel)
                            return;
                        if(SMTPPort == 465)
                            connectors = new[] { sslConnector, tlsConnector };
                        else
                        {
                            connectors = new[] { tlsConnector, sslConnector };
                            // Securing progress is only reported when STARTTLS is the first
                            // choice, and it is raised on the connector's thread.
                            tlsConnector.Progress_Securing += () => { Progress = ImapSmtpTestProgress.SMTP_Securing; };
                        }

                        SMTPConnector connectedConnector = Connect(3.0, connectors);

                        if(cancel)
                            return;
                        // Connect may return the unconnected first connector. In that case its
                        // exception becomes Error and RunTest returns without throwing.
                        if(connectedConnector.ConnectedAndFinished)
                        {
                            smtp = connectedConnector.Client;
                            SMTPEncryption = connectedConnector.Encryption;
                        }
                        else
                        {
                            this.Error = connectedConnector.Exception;
                            return;
                        }
                    }
                    finally
                    {
                        // Connector threads still running, such as the slower variant, are aborted
                        // and awaited. Their Run catches the abort, disposes its client and resets
                        // the abort, so only the winning client stays open.
                        if(connectors != null)
                            foreach(SMTPConnector connector in connectors)
                                if((connector != null) && (connector.Thread != null) && (connector.Thread.IsAlive))
                                {
                                    connector.Thread.Abort();
                                    connector.Thread.Join();
                                }
                    }

                    Progress = ImapSmtpTestProgress.SMTP_Authenticating;

                    if(cancel)
                        return;
                    string[] preferredAuthMethods = ParseAuthMethods(SMTPPreferredAuthMethods);
                    try
                    {
                        // Reading the advertised SASL methods may throw. The exception is
                        // swallowed, so SMTPServerAuthMethods keeps whatever value it had.
                        SMTPServerAuthMethods = smtp.SaslAuthMethods;
                    }
                    catch { }
                    try
                    {
                        // The login name is SMTPName, or the email address when SMTPName is empty.
                        // The server address string is only used by the DIGEST-MD5 client.
                        AUTH_SASL_Client auth = GetBestAuthMethod((string.IsNullOrEmpty(SMTPName) ? EmailAddress : SMTPName), Password, SMTPServerAuthMethods, preferredAuthMethods, "smtp", smtp.RemoteEndPoint.Address.ToString());
                        SMTPUsedAuthMethod = auth.Name;
                        smtp.Auth(auth);
                    }
                    catch(ThreadAbortException)
                    {
                        // Aborts are rethrown untouched so the fallback login never runs while the
                        // thread is being cancelled.
                        throw;
                    }
                    catch
                    {
                        // Fallback for when no SMTP name was set but a distinct IMAP name exists.
                        // It reconnects with the encryption that already worked, repeats EHLO
                        // after STARTTLS, and logs in with the IMAP name. On success SMTPName
                        // takes that name, which also blocks the mirrored fallback in the IMAP
                        // login. Any other failure goes to the outer catch and ends up in Error.
                        if(string.IsNullOrEmpty(SMTPName) && (!string.IsNullOrEmpty(IMAPName)) && (IMAPName != EmailAddress))
                        {
                            if(smtp.IsConnected)
                                smtp.Disconnect(false);
                            smtp.Dispose();
                            smtp = new SMTP_Client();
                            smtp.Connect(SMTPServer, SMTPPort, (this.SMTPEncryption == SMTPEncryption.SSL));
                            smtp.EhloHelo("[" + smtp.LocalEndPoint.Address?.ToString() + "]");
                            if(this.SMTPEncryption == SMTPEncryption.TLS)
                            {
                                smtp.StartTLS();
                                smtp.EhloHelo("[" + smtp.LocalEndPoint.Address?.ToString() + "]");
                            }
                            AUTH_SASL_Client auth = GetBestAuthMethod(IMAPName, Password, SMTPServerAuthMethods, preferredAuthMethods, "smtp", smtp.RemoteEndPoint.Address.ToString());
                            SMTPUsedAuthMethod = auth.Name;
                            smtp.Auth(auth);
                            SMTPName = IMAPName;
                        }
                        else
                            throw;
                    }

                    Progress = ImapSmtpTestProgress.SMTP_SendingTestMail;

                    if(cancel)
                        return;
                    // Envelope sender and recipient are both the account address, so the mail must
                    // come back into the mailbox that IMAP then checks.
                    smtp.MailFrom(EmailAddress, -1);

                    if(cancel)
                        return;
                    smtp.RcptTo(EmailAddress);

                    if(cancel)
                        return;
                    smtp.SendMessage(messageStream);

                    Progress = ImapSmtpTestProgress.SMTP_Closing;
                }
                finally
                {
                    // The SMTP client is disconnected and disposed on every path, including early
                    // returns on cancel and exceptions.
                    if(smtp != null)
                    {
                        if(smtp.IsConnected)
                            smtp.Disconnect(false);
                        smtp.Dispose();
                    }
                }
                // Reached only after the message was sent; early returns skip this stage.
                Progress = ImapSmtpTestProgress.SMTPTestCompleted;

                if(cancel)
                    return;

                Progress = ImapSmtpTestProgress.IMAP_Connecting;

                if(cancel)
                    return;
                IMAP_Client imap = null;
                try
                {
                    IMAPConnector[] connectors = null;
                    try
                    {
                        IMAPConnector sslConnector = new IMAPConnector(IMAPServer, IMAPPort, IMAPEncryption.SSL);
                        IMAPConnector tlsConnector = new IMAPConnector(IMAPServer, IMAPPort, IMAPEncryption.TLS);

                        if(cancel)
                            return;
                        // Same ordering rule as SMTP: port 993 tries implicit SSL first, any other
                        // port tries STARTTLS first.
                        if(IMAPPort == 993)
                            connectors = new[] { sslConnector, tlsConnector };
                        else
                        {
                            connectors = new[] { tlsConnector, sslConnector };
                            tlsConnector.Progress_Securing += () => { Progress = ImapSmtpTestProgress.IMAP_Securing; };
                        }

                        IMAPConnector connectedConnector = Connect(3.0, connectors);

                        if(cancel)
                            return;
                        if(connectedConnector.ConnectedAndFinished)
                        {
                            imap = connectedConnector.Client;
                            this.IMAPEncryption = connectedConnector.Encryption;
                        }
                        else
                        {
                            this.Error = connectedConnector.Exception;
                            return;
                        }
                    }
                    finally
                    {
                        if(connectors != null)
                            foreach(IMAPConnector connector in connectors)
                                if((connector != null) && (connector.Thread != null) && (connector.Thread.IsAlive))
                                {
                                    connector.Thread.Abort();
                                    connector.Thread.Join();
                                }
                    }

                    Progress = ImapSmtpTestProgress.IMAP_Authenticating;

                    if(cancel)
                        return;
                    try
                    {
                        // The IMAP login name is IMAPName, or the email address when IMAPName is
                        // empty.
                        imap.Login((string.IsNullOrEmpty(IMAPName) ? EmailAddress : IMAPName), Password);
                    }
                    catch(ThreadAbortException)
                    {
                        throw;
                    }
                    catch
                    {
                        // Mirror of the SMTP fallback: a distinct SMTP name is tried on a fresh
                        // connection with the same encryption. On success it is stored as
                        // IMAPName.
                        if(string.IsNullOrEmpty(IMAPName) && (!string.IsNullOrEmpty(SMTPName)) && (SMTPName != EmailAddress))
                        {
                            imap.Dispose();
                            imap = new IMAP_Client();
                            imap.Connect(IMAPServer, IMAPPort, (this.IMAPEncryption == IMAPEncryption.SSL));
                            if(this.IMAPEncryption == IMAPEncryption.TLS)
                                imap.StartTls();
                            imap.Login(SMTPName, Password);
                            IMAPName = SMTPName;
                        }
                        else
                            throw;
                    }

                    Progress = ImapSmtpTestProgress.IMAP_RetrievingFolders;

                    if(cancel)
                        return;
                    // inbox defaults to "INBOX". spam stays null unless a junk-flagged folder or a
                    // folder whose name contains "spam" or "junk" is listed.
                    string inbox = "INBOX";
                    string spam = null;
                    string inboxAccent = null;
                    string spamJunk = null;
                    foreach(IMAP_r_u_List folder in imap.GetFolders("*"))
                    {
                        if(cancel)
                            return;
                        if(!folder.FolderAttributes.Any(att => string.Equals(att, @"\Noselect", StringComparison.OrdinalIgnoreCase))) // Ordner, in dem keine Nachrichten enthalten sein können
                        {
                            // Wrapping the name in delimiters lets "inbox" match only as a whole
                            // path segment. With delimiter "/", "INBOX/Work" becomes
                            // "/INBOX/Work/" and contains "/inbox/", while "Inboxes" does not.
                            // Such a folder is used only when no folder named exactly "inbox"
                            // exists, because the exact name overrides it after the loop.
                            string fn = folder.HierarchyDelimiter + folder.FolderName + folder.HierarchyDelimiter;
                            if("inbox".Equals(folder.FolderName, StringComparison.OrdinalIgnoreCase))
                                inboxAccent = folder.FolderName;
                            if((inboxAccent == null) && (fn.IndexOf(folder.HierarchyDelimiter + "inbox" + folder.HierarchyDelimiter, StringComparison.OrdinalIgnoreCase) != -1))
                                inbox = folder.FolderName;
                            // A folder carrying the \Junk attribute wins and stops the search.
                            // Until one is seen, the last folder whose name contains "spam" or
                            // "junk" is kept.
                            if(spamJunk == null)
                            {
                                if(folder.FolderAttributes.Any(att => @"\Junk".Equals(att, StringComparison.OrdinalIgnoreCase)))
                                    spamJunk = folder.FolderName;
                                if(spamJunk == null)
                                {
                                    if((folder.FolderName.IndexOf("spam", StringComparison.OrdinalIgnoreCase) != -1) || (folder.FolderName.IndexOf("junk", StringComparison.OrdinalIgnoreCase) != -1))
                                        spam = folder.FolderName;
                                }
                            }
                        }
                    }
                    if(inboxAccent != null)
                        inbox = inboxAccent;
                    if(spamJunk != null)
                        spam = spamJunk;
                    // The inbox comes first. The spam entry is null when none was found, and both
                    // folder loops skip null entries.
                    List<ImapFolder> folders = new List<ImapFolder>(new[] { new ImapFolder(inbox, ImapFolderPurpose.Inbox), (spam == null ? null : new ImapFolder(spam, ImapFolderPurpose.Spam)) });

                    // Cleanup: in each folder, non-deleted messages are fetched with headers and
                    // body structure. FindOldTestMails collects earlier test mails, which are then
                    // flagged \Deleted. Any error for a folder is swallowed, so cleanup never
                    // stops the test.
                    Progress = ImapSmtpTestProgress.IMAP_DeletingOldTestMails;
                    IMAP_Search_Key_Group searchKey = new IMAP_Search_Key_Group();
                    searchKey.Keys.Add(new IMAP_Search_Key_Not(new IMAP_Search_Key_Deleted()));
                    searchKey.Keys.Add(new IMAP_Search_Key_Since(DateTime.Now - TimeSpan.FromDays(31)));
                    foreach(ImapFolder folder in folders)
                    {
                        if(cancel)
                            return;
                        if(folder != null)
                        {
                            try
                            {
                                imap.SelectFolder(folder);
                                try
                                {
                                    if(cancel)
                                        return;
                                    int[] messageIdentifiers = imap.Search(false, Encoding.GetEncoding("us-ascii"), new IMAP_Search_Key_Not(new IMAP_Search_Key_Deleted()));
                                    if(cancel)
                                        return;

                                    if(messageIdentifiers.Length > 0)
                                    {
                                        // Sequence numbers joined with commas form the IMAP
                                        // sequence set, e.g. "3,7,12".
                                        imap.Fetch(false, IMAP_t_SeqSet.Parse(string.Join(",", messageIdentifiers)), new IMAP_t_Fetch_i[]
                                        {
                                            new IMAP_t_Fetch_i_BodyPeek("Header", -1, -1),
                                            new IMAP_t_Fetch_i_BodyStructure()
                                        }, FindOldTestMails);
                                    }
                                    if(cancel)
                                        return;
                                    if(mailsToDelete.Count > 0)
                                    {
                                        imap.StoreMessageFlags(false, IMAP_t_SeqSet.Parse(string.Join(",", mailsToDelete)), IMAP_Flags_SetType.Add, new IMAP_t_MsgFlags(new[] { IMAP_t_MsgFlags.Deleted }));
                                        mailsToDelete.Clear();
                                    }
                                }
                                finally
                                {
                                    // Clearing in finally stops numbers from one folder being
                                    // applied to the next after an error. The folder is only
                                    // closed while the connection is still usable.
                                    mailsToDelete.Clear();
                                    if(imap.IsConnected && !imap.IsDisposed && (imap.SelectedFolder != null))
                                        imap.CloseFolder();
                                }
                            }
                            catch { }
                        }
                    }

                    Progress = ImapSmtpTestProgress.IMAP_WaitingForTestMail;
                    // Polling: each pass searches every remaining folder for this run's mail, then
                    // sleeps WaitInterval until the mail is handled, the deadline passes, or
                    // cancel is set.
                    searchKey = new IMAP_Search_Key_Group();
                    searchKey.Keys.Add(new IMAP_Search_Key_Not(new IMAP_Search_Key_Deleted()));
                    // IMAP SINCE compares dates only, so this matches every non-deleted message
                    // from the start day. FindOwnTestMail narrows that to this run through header
                    // "88".
                    searchKey.Keys.Add(new IMAP_Search_Key_Since(now));
                    // The deadline leaves room for one more interval. With WaitTimeout 60 s and
                    // WaitInterval 500 ms it is 59.5 s after this point, so the final sleep ends
                    // near the 60 s mark.
                    DateTime? timeout = (WaitTimeout == TimeSpan.Zero) ? null : (DateTime.Now + WaitTimeout - WaitInterval);
                    while(Progress == ImapSmtpTestProgress.IMAP_WaitingForTestMail)
                    {
                        // Iterates over a copy because a failing spam folder is removed from
                        // folders inside the loop.
                        foreach(ImapFolder folder in folders.ToList())
                        {
                            if(Progress > ImapSmtpTestProgress.IMAP_TimedOutWaitingForTestMail)
                                break;
                            if(cancel)
                                return;
                            if(folder != null)
                            {
                                try
                                {
                                    imap.SelectFolder(folder);
                                    try
                                    {
                                        if(cancel)
                                            return;
                                        int[] messageIdentifiers = imap.Search(false, Encoding.GetEncoding("us-ascii"), searchKey);
                                        if(messageIdentifiers.Length > 0)
                                        {
                                            if(cancel)
                                                return;
                                            imap.Fetch(false, IMAP_t_SeqSet.Parse(string.Join(",", messageIdentifiers)), new IMAP_t_Fetch_i[]
                                            {
                                                new IMAP_t_Fetch_i_BodyPeek("Header", -1, -1),
                                                new IMAP_t_Fetch_i_BodyStructure()
                                            }, FindOwnTestMail);
                                            // FindOwnTestMail found at least one match. If there
                                            // are several, a note goes into FetchDifferences, and
                                            // all of them are verified and flagged deleted.
                                            if(mailsToDelete.Count > 0)
                                            {
                                                Progress = ImapSmtpTestProgress.IMAP_RetrievingTestMail;
                                                if(mailsToDelete.Count > 1)
                                                    FetchDifferences = "Mehr als eine aktuelle Testnachricht wurde gefunden." + Environment.NewLine;
                                                if(cancel)
                                                    return;
                                                IMAP_t_SeqSet seqSet = IMAP_t_SeqSet.Parse(string.Join(",", mailsToDelete));
                                                // The full body is fetched only for the matches, and
                                                // VerifyTestMail appends any difference it finds to
                                                // FetchDifferences.
                                                imap.Fetch(false, seqSet, new IMAP_t_Fetch_i[] { new IMAP_t_Fetch_i_BodyPeek() }, VerifyTestMail);
                                                Progress = ImapSmtpTestProgress.IMAP_DeletingTestMail;
                                                if(cancel)
                                                    return;
                                                imap.StoreMessageFlags(false, seqSet, IMAP_Flags_SetType.Add, new IMAP_t_MsgFlags(new[] { IMAP_t_MsgFlags.Deleted }));

                                                // IMAP_Closing ends the inner loop through the
                                                // greater-than check and the outer loop through its
                                                // equality condition.
                                                Progress = ImapSmtpTestProgress.IMAP_Closing;
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        // The folder is closed after every pass, so the next pass
                                        // selects it fresh and the search sees newly delivered
                                        // mail.
                                        imap.CloseFolder();
                                    }
                                }
                                catch(ThreadAbortException)
                                {
                                    throw;
                                }
                                catch(Exception)
                                {
                                    // falls der Inbox-Ordner keine Nachrichten oder Rechte enthält, wird auch im Spam-Folder nicht gesucht. Ist der Spam-Folder kaputt oder hat keine Rechte, wird er nicht beachtet.
                                    if((Progress > ImapSmtpTestProgress.IMAP_TimedOutWaitingForTestMail) || (folder.Purpose.HasFlag(ImapFolderPurpose.Inbox)))
                                        throw;
                                    else
                                        folders.Remove(folder);
                                }
                            }
                        }
                        // After a full pass: stop if the mail was handled, return if the deadline
                        // has passed, otherwise sleep and count the interval.
                        if(Progress > ImapSmtpTestProgress.IMAP_TimedOutWaitingForTestMail)
                            break;
                        if(timeout != null)
                            if(DateTime.Now > timeout)
                            {
                                // The return skips AccountTestCompleted. Progress stays at the
                                // timed-out stage and Error stays null.
                                Progress = ImapSmtpTestProgress.IMAP_TimedOutWaitingForTestMail;
                                return;
                            }
                        Thread.Sleep(WaitInterval);
                        TimeSpentWaiting += WaitInterval;
                    }
                }
                finally
                {
                    if(imap != null)
                        imap.Dispose();
                }
                // Reached only when the polling loop ended because the mail was found and handled.
                Progress = ImapSmtpTestProgress.AccountTestCompleted;
            }
            catch(ThreadAbortException)
            {
                // Abort caused by Cancel. ResetAbort lets the thread end normally; Error stays
                // null, and Canceled reports the cancel.
                Thread.ResetAbort();
                return;
            }
            catch(Exception ex)
            {
                // Any other failure, including rethrown login errors and inbox search errors, is
                // stored in Error instead of escaping the thread.
                Error = ex;
                return;
            }
            finally
            {
                // Also runs for early returns, so Duration and completion are reported on every
                // path.
                duration = DateTime.Now - start;
                OnCompleted();
            }
        }

        /// <summary>
        /// Keeps only the four supported method names, in the caller's order, ignoring case and
        /// dropping duplicates. For example " plain, CRAM-MD5 ,xoauth" gives PLAIN, CRAM-MD5. Null
        /// gives all four in default order. A list with no known names, such as "" or "xoauth",
        /// gives LOGIN, PLAIN.
        /// </summary>
        public static string[] ParseAuthMethods(string methodList)
        {
            string[] standardAvailableAuthMethods = new[] { "DIGEST-MD5", "CRAM-MD5", "LOGIN", "PLAIN" };
            if(methodList == null)
                return standardAvailableAuthMethods;
            List<string> result = new List<string>(standardAvailableAuthMethods);
            List<string> req = new List<string>(4);
            foreach(string name in methodList.Split(',').Select(m => m.Trim()))
            {
                string res = result.FirstOrDefault(s => s.Equals(name, StringComparison.OrdinalIgnoreCase));
                if(res != null)
                {
                    // Removing a matched name from result means a second mention of the same
                    // method finds nothing and is not added twice.
                    result.Remove(res);
                    req.Add(res);
                }
            }
            if(req.Count > 0)
                return req.ToArray();
            return new[] { "LOGIN", "PLAIN" };
        }

        public static AUTH_SASL_Client GetBestAuthMethod(string userName, string password, string[] availableMethods, string[] preferredMethods, string serviceName, string serverAddress)
        {
            // An empty server list throws NotSupportedException, which the SMTP login path turns
            // into the fallback attempt or into Error.
            if(availableMethods.Length == 0)
                throw new NotSupportedException("Server does not support authentication.");

            // The first preferred method that the server offers decides. Contains uses
            // case-sensitive equality here, so server names must match the upper-case spellings
            // exactly.
            switch(preferredMethods.FirstOrDefault(pm => availableMethods.Contains(pm)))
            {
                case "DIGEST-MD5":
                    return new AUTH_SASL_Client_DigestMd5(serviceName, serverAddress, userName, password);
                case "CRAM-MD5":
                    return new AUTH_SASL_Client_CramMd5(userName, password);
                case "LOGIN":
                    return new AUTH_SASL_Client_Login(userName, password);
                case "PLAIN":
                    return new AUTH_SASL_Client_Plain(userName, password);
                default:
                    throw new NotSupportedException("We don't prefer any of the server's authentication methods.");
            }
        }
        /// <summary>
        /// Builds a multipart/mixed message with From and To set to the same address. It contains a
        /// multipart/alternative part with the plain body and its AccountTest.ToHtml form, both
        /// quoted-printable UTF-8, plus one attachment taken from attachmentFilePath.
        /// </summary>
        private static Mail_Message CreateTestMessage(string fromTo, string subject, string body, string attachmentFilePath, string fileName88, string sender89, string attachmentName)
        {
            Mail_Message testMessage = new Mail_Message
            {
                MimeVersion = "1.0",
                Date = DateTime.Now,
                MessageID = MIME_Utils.CreateMessageID(),
                From = Mail_t_MailboxList.Parse(fromTo),
                To = Mail_t_AddressList.Parse(fromTo),
                Subject = subject,
            };
            MIME_b_MultipartMixed mixedBody = new MIME_b_MultipartMixed(new MIME_h_ContentType(MIME_MediaTypes.Multipart.mixed)
            {
                Param_Boundary = Guid.NewGuid().ToString().Replace('-', '.'),
            });
            testMessage.Body = mixedBody;
            // The custom headers are added only when non-null. FindOldTestMails treats
            // attachment-less mails that carry either header as not deletable.
            if(fileName88 != null)
                testMessage.Header.Add(new MIME_h_Unstructured("88", fileName88));
            if(sender89 != null)
                testMessage.Header.Add(new MIME_h_Unstructured("89", sender89));

            MIME_b_MultipartAlternative altMultipart = new MIME_b_MultipartAlternative(new MIME_h_ContentType(MIME_MediaTypes.Multipart.alternative)
            {
                Param_Boundary = Guid.NewGuid().ToString().Replace('-', '.'),
            });

            mixedBody.BodyParts.Add(new MIME_Entity
            {
                Body = altMultipart,
            });

            MIME_b_Text text = new MIME_b_Text(MIME_MediaTypes.Text.plain);
            altMultipart.BodyParts.Add(new MIME_Entity { Body = text });
            text.SetText(MIME_TransferEncodings.QuotedPrintable, Encoding.UTF8, body);

            MIME_b_Text html = new MIME_b_Text(MIME_MediaTypes.Text.html);
            altMultipart.BodyParts.Add(new MIME_Entity { Body = html });
            html.SetText(MIME_TransferEncodings.QuotedPrintable, Encoding.UTF8, AccountTest.ToHtml(body));

            // The attachment is skipped when the file is missing, which leaves a message that
            // FindOwnTestMail does not accept.
            if(File.Exists(attachmentFilePath))
                mixedBody.BodyParts.Add(MIME_Entity.CreateEntity_Attachment(attachmentName, attachmentFilePath));

            return testMessage;
        }

        private static MemoryStream MessageToStream(Mail_Message message)
        {
            // Turning on RFC 2047 encoding for Content-Disposition and Content-Type parameters
            // covers every entity, so an attachment name with non-ASCII characters is written as
            // encoded words.
            foreach(MIME_Entity entity in message.AllEntities)
            {
                if(entity != null && entity.ContentDisposition != null && entity.ContentDisposition.Parameters != null)
                    entity.ContentDisposition.Parameters.EncodeRfc2047 = true;
                if(entity != null && entity.ContentType != null && entity.ContentType.Parameters != null)
                    entity.ContentType.Parameters.EncodeRfc2047 = true;
            }
            MemoryStream messageStream = new MemoryStream();
            // Header words use Q encoding with UTF-8. The position is reset so SendMessage reads
            // from the first byte.
            message.ToStream(messageStream, new MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding.Q, Encoding.UTF8), Encoding.UTF8);
            messageStream.Position = 0;
            return messageStream;
        }

        /// <summary>
        /// Base for the racing connection attempts. Run runs on its own thread, and
        /// ConnectedAndFinished is set only when the whole connect, and STARTTLS where used,
        /// succeeded.
        /// </summary>
        private abstract class Connector
        {
            public Thread Thread { get; private set; }
            public bool ConnectedAndFinished { get; protected set; }

            protected Connector()
            {
                ConnectedAndFinished = false;
            }
            public void Start()
            {
                // Each call creates a new thread; Connect calls Start once per connector and polls
                // Thread.
                this.Thread = new Thread(new ThreadStart(this.Run));
                this.Thread.Start();
            }
            protected abstract void Run();
        }

        /// <summary>
        /// One SMTP connection attempt with a fixed encryption. It keeps the connected client, or
        /// the exception that ended the attempt.
        /// </summary>
        private class SMTPConnector : Connector
        {
            public string Server { get; private set; }
            public int Port { get; private set; }
            public SMTP_Client Client { get; private set; }
            public SMTPEncryption Encryption { get; private set; }
            public Exception Exception { get; private set; }

            public event Action Progress_Securing;

            public SMTPConnector(string server, int port, SMTPEncryption encryption)
                : base()
            {
                this.Server = server;
                this.Port = port;
                this.Encryption = encryption;
            }

            protected override void Run()
            {
                try
                {
                    this.Client = new SMTP_Client();
                    this.Client.Connect(this.Server, this.Port, (this.Encryption == SMTPEncryption.SSL));
                    // EHLO is sent with the local address in brackets. After STARTTLS it is sent
                    // again because the server forgets the earlier EHLO once TLS starts.
                    this.Client.EhloHelo("[" + this.Client.LocalEndPoint.Address?.ToString() + "]");
                    if(this.Encryption == SMTPEncryption.TLS)
                    {
                        OnProgress_Securing();
                        this.Client.StartTLS();
                        this.Client.EhloHelo("[" + this.Client.LocalEndPoint.Address?.ToString() + "]");
                    }
                    // Set as the last step so Connect never picks a client that has not finished
                    // securing.
                    base.ConnectedAndFinished = true;
                }
                catch(ThreadAbortException)
                {
                    // When RunTest aborts a losing attempt, the client is closed and the abort is
                    // reset, so the thread ends quietly.
                    if(this.Client.IsConnected)
                        this.Client.Disconnect(false);
                    this.Client.Dispose();
                    Thread.ResetAbort();
                }
                catch(Exception ex)
                {
                    // The exception is kept so RunTest can report it when this connector is the
                    // one Connect returns.
                    this.Exception = ex;
                    if(this.Client.IsConnected)
                        this.Client.Disconnect(false);
                    this.Client.Dispose();
                }
            }

            protected void OnProgress_Securing()
            {
                this.Progress_Securing?.Invoke();
            }
        }

        /// <summary>
        /// IMAP version of the connection attempt; it has no greeting step, and STARTTLS follows
        /// the plain connect.
        /// </summary>
        private class IMAPConnector : Connector
        {
            public string Server { get; private set; }
            public int Port { get; private set; }
            public IMAP_Client Client { get; private set; }
            public IMAPEncryption Encryption { get; private set; }
            public Exception Exception { get; private set; }

            public event Action Progress_Securing;

            public IMAPConnector(string server, int port, IMAPEncryption encryption)
                : base()
            {
                this.Server = server;
                this.Port = port;
                this.Encryption = encryption;
            }

            protected override void Run()
            {
                try
                {
                    this.Client = new IMAP_Client();
                    this.Client.Connect(this.Server, this.Port, (this.Encryption == IMAPEncryption.SSL));
                    if(this.Encryption == IMAPEncryption.TLS)
                    {
                        OnProgress_Securing();
                        this.Client.StartTls();
                    }
                    base.ConnectedAndFinished = true;
                }
                catch(ThreadAbortException)
                {
                    this.Client.Dispose();
                    Thread.ResetAbort();
                }
                catch(Exception ex)
                {
                    this.Exception = ex;
                    this.Client.Dispose();
                }
            }

            protected void OnProgress_Securing()
            {
                this.Progress_Securing?.Invoke();
            }
        }

        /// <summary>
        /// Flags, so one folder could carry several purposes. The polling error handler uses
        /// HasFlag(Inbox) to decide whether a failure is fatal.
        /// </summary>
        [Flags]
        private enum ImapFolderPurpose
        {
            Unknown = 0,
            Inbox = 1,
            Spam = 2,
            Trash = 4,
        }

        private class ImapFolder
        {
            public string Name { get; private set; }
            public ImapFolderPurpose Purpose { get; private set; }

            public ImapFolder(string name, ImapFolderPurpose purpose = ImapFolderPurpose.Unknown)
            {
                Name = name;
                Purpose = purpose;
            }

            public override string ToString()
            {
                return Name;
            }
            /// <summary>
            /// Lets an ImapFolder be passed where a folder name string is expected, as in
            /// SelectFolder.
            /// </summary>
            public static implicit operator string(ImapFolder folder)
            {
                return folder.Name;
            }
        }

        /// <summary>
        /// Fetch callback for cleanup. It adds a message's sequence number only if the subject
        /// matches the test subject in either of two resource cultures and the sender is the
        /// account address. It also requires either no attachment and neither custom header, or
        /// exactly one attachment whose headers match an earlier run's.
        /// </summary>
        private void FindOldTestMails(object eventSender, EventArgs<IMAP_r_u> e)
        {
            IMAP_r_u_Fetch fetch = e.Value as IMAP_r_u_Fetch;
            if((fetch != null) && (fetch.BodyStructure != null) && (fetch.Body != null) && (fetch.Body.Length > 0) && (fetch.Body[0] != null) && (fetch.Body[0].Stream != null))
            {
                fetch.Body[0].Stream.Position = 0;
                Mail_Message message = Mail_Message.ParseFromStream(fetch.Body[0].Stream);
                if(message.Header == null)
                    return;
                // Comparing against both the German and English resource texts removes old test
                // mails created under either culture.
                if((Localization.EMailSettings.ResourceManager.GetString("TestEmailSubject", new CultureInfo("de-DE")) != message.Subject) && (Localization.EMailSettings.ResourceManager.GetString("TestEmailSubject", new CultureInfo("en")) != message.Subject))
                    return;
                string sender = message.Sender?.Address ?? message.From?.FirstOrDefault()?.Address;
                if(!EmailAddress.Equals(sender, StringComparison.OrdinalIgnoreCase))
                    return;
                if((fetch.BodyStructure.Attachments == null) || (fetch.BodyStructure.Attachments.Length == 0))
                {
                    if((message.Header.GetFirst("88") != null) || (message.Header.GetFirst("89") != null))
                        return;
                }
                else if(fetch.BodyStructure.Attachments.Length != 1)
                    return;
                else
                {
                    MIME_h_Unstructured hdr88 = message.Header.GetFirst("88") as MIME_h_Unstructured;
                    MIME_h_Unstructured hdr89 = message.Header.GetFirst("89") as MIME_h_Unstructured;
                    if((hdr88 == null) || (hdr89 == null))
                        return;
                    // The current run's mail is never collected here, so cleanup cannot delete the
                    // mail the test is waiting for.
                    if(hdr88.Value == testFileName88)
                        return;
                    if(hdr89.Value != Localization.EMailSettings.TestEmailSender89)
                        return;
                    if(hdr88.Value == null)
                        return;
                    // The localized format is split at '{' and each piece is cut after its '}',
                    // leaving only the literal text. A format "A{0}B{1}C" yields A, B, C.
                    string[] twoParamsParts = Localization.EMailSettings.TestEmailFileName88_2Params.Split('{');
                    for(int i = 1; i < twoParamsParts.Length; i++)
                    {
                        int closingBrace88 = twoParamsParts[i].IndexOf('}');
                        if(closingBrace88 > -1)
                            twoParamsParts[i] = twoParamsParts[i].Substring(closingBrace88 + 1);
                    }
                    if(!hdr88.Value.StartsWith(twoParamsParts[0]))
                        return;
                    if(!hdr88.Value.EndsWith(twoParamsParts[twoParamsParts.Length - 1]))
                        return;
                    // The +2 requires at least two characters for each placeholder. With
                    // "A{0}B{1}C", "AxxByyC" passes, while "AxByyC" fails because B must start at
                    // index 3 or later.
                    int index = twoParamsParts[0].Length + 2;
                    for(int i = 1; i < twoParamsParts.Length - 1; i++)
                    {
                        int index88 = hdr88.Value.IndexOf(twoParamsParts[i], index);
                        if(index88 == -1)
                            return;
                        index = index88 + twoParamsParts[i].Length + 2;
                    }
                    // Same rule for the last placeholder: at least two characters must remain
                    // before the closing literal.
                    if(index > hdr88.Value.Length - twoParamsParts[twoParamsParts.Length - 1].Length)
                        return;
                }
                mailsToDelete.Add(fetch.SeqNo);
            }
        }

        /// <summary>
        /// Fetch callback for polling. It accepts only a mail with the current-culture subject, the
        /// account address as sender, exactly one attachment, header "89" equal to the localized
        /// sender text and header "88" equal to this run's value.
        /// </summary>
        private void FindOwnTestMail(object eventSender, EventArgs<IMAP_r_u> e)
        {
            IMAP_r_u_Fetch fetch = e.Value as IMAP_r_u_Fetch;
            if((fetch != null) && (fetch.BodyStructure != null) && (fetch.Body != null) && (fetch.Body.Length > 0) && (fetch.Body[0] != null) && (fetch.Body[0].Stream != null))
            {
                fetch.Body[0].Stream.Position = 0;
                Mail_Message message = Mail_Message.ParseFromStream(fetch.Body[0].Stream);
                if(message.Header == null)
                    return;
                if(Localization.EMailSettings.TestEmailSubject != message.Subject)
                    return;
                string sender = message.Sender?.Address ?? message.From?.FirstOrDefault()?.Address;
                if(!EmailAddress.Equals(sender, StringComparison.OrdinalIgnoreCase))
                    return;

                if((fetch.BodyStructure.Attachments == null) || (fetch.BodyStructure.Attachments.Length != 1))
                    return;
                else
                {
                    // Header 88 und 89 sind Pflicht. Der Nachweissender 89 muss identisch sein. Der Anhang muss 1x enthalten sein.
                    MIME_h_Unstructured hdr88 = message.Header.GetFirst("88") as MIME_h_Unstructured;
                    MIME_h_Unstructured hdr89 = message.Header.GetFirst("89") as MIME_h_Unstructured;
                    if((hdr88 == null) || (hdr89 == null))
                        return;
                    if(hdr89.Value != Localization.EMailSettings.TestEmailSender89)
                        return;
                    if(hdr88.Value != testFileName88)
                        return;
                }
                mailsToDelete.Add(fetch.SeqNo);
            }
        }
        /// <summary>
        /// Fetch callback that compares the full received mail with what was sent and appends
        /// readable differences to FetchDifferences. A mail that cannot be read or parsed adds one
        /// line and returns early.
        /// </summary>
        private void VerifyTestMail(object eventSender, EventArgs<IMAP_r_u> e)
        {
            IMAP_r_u_Fetch fetch = e.Value as IMAP_r_u_Fetch;
            if((fetch == null) || (fetch.Body == null) || (fetch.Body.Length == 0) || (fetch.Body[0] == null) || (fetch.Body[0].Stream == null))
            {
                FetchDifferences += "Die empfangene Nachricht ist nicht wohlgeformt." + Environment.NewLine;
                return;
            }
            Mail_Message message;
            try
            {
                fetch.Body[0].Stream.Position = 0;
                message = Mail_Message.ParseFromStream(fetch.Body[0].Stream);
            }
            catch(Exception ex)
            {
                FetchDifferences += ex.GetType().Name + " beim Parsen der Nachricht: " + ex.Message + Environment.NewLine;
                return;
            }
            if(message == null)
            {
                FetchDifferences += "Die empfangene Nachricht konnte nicht geparst werden." + Environment.NewLine;
                return;
            }
            string senderAddress = message.Sender?.Address ?? message.From?.FirstOrDefault()?.Address ?? null;
            // The first To entry is turned into its string form. A null or empty To list leaves
            // null, which is then reported as a recipient difference.
            string toAddress = message.To?.Count > 0 && message.To?.FirstOrDefault() != null ? message.To?.FirstOrDefault().ToString() : null;
            string subject = message.Subject;
            MIME_h_Unstructured mh88 = message.Header != null ? message.Header.GetFirst("88") as MIME_h_Unstructured : null;
            string header88 = mh88?.Value;
            MIME_h_Unstructured mh89 = message.Header != null ? message.Header.GetFirst("89") as MIME_h_Unstructured : null;
            string header89 = mh89?.Value;
            MIME_Entity[] attachments = message.Attachments;
            MIME_Entity attachment = (attachments?.Length > 0 ? attachments[0] : null);
            string attachedFileName = attachment?.ContentDisposition?.Param_FileName;
            MIME_b_SinglepartBase attachmentBody = attachment?.Body as MIME_b_SinglepartBase;
            Stream attachmentStream = attachmentBody?.GetDataStream();
            byte[] wavBytes = null;
            int attachmentLength = -1;
            if(attachmentStream != null)
            {
                // The buffer is the expected attachment size. If it fills and another byte
                // remains, the length is raised by one so the mismatch shows. With an expected 100
                // bytes and a 120-byte attachment, the reported length is 101. A missing data
                // stream leaves the length at -1.
                wavBytes = new byte[Helper.emptyWaveData.Length];
                attachmentLength = attachmentStream.Read(wavBytes, 0, wavBytes.Length);
                if((attachmentLength == wavBytes.Length) && (attachmentStream.ReadByte() != -1))
                    attachmentLength++;
            }
            StringBuilder differences = new StringBuilder();
            if(senderAddress != EmailAddress)
                differences.AppendLine("Absender: \"" + EmailAddress + "\" =/= \"" + senderAddress + "\"");
            if(toAddress != EmailAddress)
                differences.AppendLine("Empfänger: \"" + EmailAddress + "\" =/= \"" + toAddress + "\"");
            if(subject != Localization.EMailSettings.TestEmailSubject)
                differences.AppendLine("Betreff: \"" + Localization.EMailSettings.TestEmailSubject + "\" =/= \"" + subject + "\"");
            if(header88 != testFileName88)
                differences.AppendLine("Diktatname im Header: \"" + testFileName88 + "\" =/= \"" + header88 + "\"");
            if(header89 != Localization.EMailSettings.TestEmailSender89)
                differences.AppendLine("Absender im Header: \"" + Localization.EMailSettings.TestEmailSender89 + "\" =/= \"" + header89 + "\"");
            if(attachment == null)
                differences.AppendLine("Anhang fehlt");
            else
            {
                if(attachedFileName != Localization.EMailSettings.TestEmailAttachmentName)
                    differences.AppendLine("Anhangname: \"" + Localization.EMailSettings.TestEmailAttachmentName + "\" =/= \"" + attachedFileName + "\"");
                if(attachmentLength != Helper.emptyWaveData.Length)
                    differences.AppendLine("Anhanglänge: " + Helper.emptyWaveData.Length.ToString() + " =/= " + attachmentLength.ToString());
                if(wavBytes == null)
                    differences.AppendLine("Anhangdaten fehlen");
                else
                {
                    int diffCount = 0;
                    int diffIndex1 = -1;
                    int diffIndex2 = -1;
                    // Bytes are compared only over the shorter length. The count and the first and
                    // last differing index are reported, e.g. differences at bytes 4 and 9 give "2
                    // … 4 … 9".
                    int minLength = attachmentLength;
                    if(minLength > wavBytes.Length)
                        minLength = wavBytes.Length;
                    for(int i = 0; i < minLength; i++)
                    {
                        if(wavBytes[i] != Helper.emptyWaveData[i])
                        {
                            diffCount++;
                            if(diffIndex1 == -1)
                                diffIndex1 = i;
                            diffIndex2 = i;
                        }
                    }
                    if(diffCount > 0)
                        differences.AppendLine(string.Format("Anhangdaten: {0} Unterschiede im Bereich von Byte {1} bis Byte {2}", diffCount, diffIndex1, diffIndex2));
                }
            }
            // Nothing is appended when everything matched, so FetchDifferences stays null for a
            // clean single match.
            if(differences.Length > 0)
                FetchDifferences += differences.ToString();
        }
    }
}
