/*
 * Runs an end-to-end mailbox test against an Exchange server on a background thread. It connects
 * through a given URL or through Autodiscover, sends a test mail with one attachment and several
 * custom internet headers to the configured address itself, and polls Inbox and Junk E-mail until
 * that mail arrives, hard-deleting earlier test mails it recognizes on the way. It then compares
 * the received mail with what was sent and deletes it. Start creates the worker once and resets
 * state, and Cancel sets a flag that the worker checks between steps, aborting the worker if it
 * has not ended within one second. Progress, Error, FetchDifferences and the timing properties
 * carry the results, and OnCompleted is called from the worker's finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using RalviDor.Localization;
using Microsoft.Exchange.WebServices.Data;

namespace RalviDor
{
    /// <summary>
    /// Configuration comes from the constructor and is read only when RunTest runs. Url is the
    /// exception: RunTest clears it when the given URL fails and overwrites it with the service URL
    /// after a passing run.
    /// </summary>
    public class ExchangeTest : AccountTest
    {
        /// <summary>
        /// Handlers get the test and its new progress value. They run synchronously on the thread
        /// that changed Progress, which during a run is the worker thread, not the caller of Start.
        /// </summary>
        public delegate void ProgressChangedEventHandler(ExchangeTest test, ExchangeTestProgress progress);

        /// <summary>
        /// E-Mailadresse, die für dem Test verwendet wird
        /// </summary>
        public string EmailAddress { get; private set; }

        /// <summary>
        /// Passwort, das für den Test verwendet wird
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Loginname, der für den Test verwendet wird
        /// </summary>
        public string LoginName { get; private set; }

        /// <summary>
        /// URL des Exchange Servers, die für den Test verwendet wird; falls <see langword="null"/>
        /// oder leer wird AutoDiscover verwendet um URL des Exchange-Servers für die angegebe
        /// E-Mailadresse zu ermitteln.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// Timeout beim Warten auf dein Ereignis; falls <see cref="System.TimeSpan.Zero"/> wird
        /// zeitlich unbegrenzt gewartet (dh ohne Timeout).
        /// </summary>
        public TimeSpan WaitTimeout { get; private set; }

        /// <summary>
        /// Intervall zur Überprüfung, ob das angeforderte Ereignis abgelaufen ist
        /// </summary>
        public TimeSpan WaitInterval { get; private set; }

        /// <summary>
        /// Written only through the Progress setter so that every real change raises
        /// ProgressChanged.
        /// </summary>
        private ExchangeTestProgress _progress;

        /// <summary>
        /// Liefert den Test-Fortschritt
        /// </summary>
        public ExchangeTestProgress Progress
        {
            get { return _progress; }
            // Setting the value it already holds raises nothing, so resetting to None in Start
            // fires only if an earlier run left another stage.
            private set
            {
                if (value != _progress)
                {
                    _progress = value;
                    OnProgressChanged();
                }
            }
        }

        /// <summary>
        /// Relies on the enum order: any stage declared at or after AccountTestCompleted counts as
        /// passed.
        /// </summary>
        public bool Passed { get { return Progress >= ExchangeTestProgress.AccountTestCompleted; } }

        /// <summary>
        /// True only when Cancel was called and the run had not reached the completed stage. A
        /// Cancel after a pass still reports Passed, not Canceled.
        /// </summary>
        public bool Canceled { get { return cancel && !Passed; } }

        /// <summary>
        /// Fehler, die während des Tests auftreten
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// Unterschiede der (empfangene) Test-Mail mit der (gesendeten) Test-Mail.
        /// </summary>
        public string FetchDifferences { get; private set; }

        /// <summary>
        /// Non-null from the first Start until Cancel's helper thread clears it. While it is set,
        /// further Start calls do nothing.
        /// </summary>
        private Thread testingThread;
        /// <summary>
        /// Set by Cancel and cleared by Start. RunTest reads it only during connection; the mail
        /// polling loop does not, so a Cancel there takes effect through the abort in Cancel.
        /// </summary>
        private bool cancel;
        /// <summary>
        /// Value written into the "88" header of the most recently sent test mail. The evaluation
        /// compares the received header against it.
        /// </summary>
        private string testFileName88;
        /// <summary>
        /// Static text pieces of the EMailSettings.TestEmailFileName88_2Params template with the
        /// placeholders removed. They are used to recognize "88" headers that were produced from
        /// the same template by earlier runs.
        /// </summary>
        private string[] parts88;

        /// <summary>
        /// start is stamped by Start and duration by RunTest's finally block, so Duration counts
        /// live while the test runs and is fixed after it ends.
        /// </summary>
        private DateTime? start;
        private TimeSpan? duration;
        /// <summary>
        /// Dauer des Tests; falls er noch nicht gestartet würde wurde bzw. noch nicht beendet
        /// wurde, wird <see langword="null"/> zurück gegeben.
        /// </summary>
        public TimeSpan? Duration { get { return duration ?? (start == null ? null : (DateTime.Now - start)); } }

        /// <summary>
        /// Zeit, die beim Auto-Discover gebraucht wurde
        /// </summary>
        public TimeSpan TimeSpentAutodiscovering { get; private set; }

        /// <summary>
        /// Zeit, die beim Warten auf das Eintreffen der Test-Mail verbraucht wurde
        /// </summary>
        public TimeSpan TimeSpentWaiting { get; private set; }

        public event ProgressChangedEventHandler ProgressChanged;

        private object threadLock = new object(); // threadLock is ONLY used in methods Start() and Cancel() to provide a separate lock object for threadLock (it's not used in the background thread itself)!

        /// <summary>
        /// A polling interval of 500 ms is the default. WaitTimeout stays TimeSpan.Zero, which
        /// RunTest treats as waiting without limit.
        /// </summary>
        private ExchangeTest()
        {
            WaitInterval = TimeSpan.FromMilliseconds(500);
        }

        /// <summary>
        /// Initialisiert den Diktat-Test mit den angegebenen Parametern.
        /// Die übergebenen Optionen werden erst beim <see cref="Start"/> verwendet.
        /// </summary>
        /// <param name="emailAddress">E-Mailadresse, die für Test verwendet werden soll</param>
        /// <param name="password">Passwort, das verwendet wird</param>
        /// <param name="loginName">Loginname, der verwendet wird</param>
        /// <param name="url">Exchange-Url, die verwendet wird; falls nicht angegeben oder
        /// <see langword="null"/> wird über Autodiscover die URL ermittelt</param>
        /// <param name="waitTimeout">Zeitüberschreitung bei Abwarten auf ein Ereignis; wird eine</param>
        public ExchangeTest(string emailAddress, string password, string loginName, string url = null, TimeSpan waitTimeout = default(TimeSpan))
            : this()
        {
            EmailAddress = emailAddress;
            Password = password;
            LoginName = loginName;
            Url = url;
            // A zero waitTimeout is indistinguishable from an omitted one, so both leave the wait
            // unbounded.
            if (waitTimeout != default(TimeSpan))
                WaitTimeout = waitTimeout;
        }

        /// <summary>
        /// Only the first call creates a worker; later calls return until Cancel's helper clears
        /// testingThread. The state reset happens outside the lock, before the thread is started,
        /// so the worker sees fresh values.
        /// </summary>
        public override void Start()
        {
            lock (threadLock)
            {
                if (testingThread != null)
                {
                    return;
                }
                testingThread = new Thread(RunTest);
            }

            start = DateTime.Now;
            cancel = false;
            Progress = ExchangeTestProgress.None;
            Error = null;

            // The worker inherits the caller's cultures, so culture-dependent work on it, such as
            // formatting the date in the header template, matches the caller's.
            testingThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            testingThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            testingThread.Start();
        }

        /// <summary>
        /// Only the first call after a Start proceeds. Waiting and aborting happen on a separate
        /// thread so the caller is not blocked.
        /// </summary>
        public override void Cancel()
        {
            lock (threadLock)
            {
                if (cancel)
                    return;
                cancel = true;
            }
            new Thread(() =>
            {
                if (testingThread != null && testingThread.IsAlive)
                {
                    // The worker gets one second to return on its own. Otherwise Abort raises
                    // ThreadAbortException in it, which RunTest catches and resets so that its
                    // finally block still reports completion.
                    if (!testingThread.Join(1000))
                    {
                        testingThread.Abort();
                        testingThread.Join();
                    }
                }
                // Clearing the reference lets a later Start create a new worker.
                testingThread = null;
            }).Start();
        }

        /// <summary>
        /// Worker body with these stages in order: connect, build the search filter, send up to two
        /// test mails and wait for each, evaluate the last one, then delete it. Every exit path,
        /// including an early return, a timeout, an error or an abort, ends in the finally block.
        /// </summary>
        private void RunTest()
        {
            Folder inbox = null;
            string loginNameOrAddress;
            ExchangeService service;

            ExtendedPropertyDefinition testFileName88Prop, testEmailSender89Prop, testEmailSender91Prop, testEmailSender92Prop, testEmailSender93Prop;

            try
            {
                // Without a login name, the e-mail address doubles as the user name for the
                // credentials.
                loginNameOrAddress = (string.IsNullOrEmpty(LoginName) ? EmailAddress : LoginName);
                if (cancel) return;

                var s2 = new ExchangeService(ExchangeVersion.Exchange2007_SP1)
                {
                    Credentials = new WebCredentials(loginNameOrAddress, Password)
                };
                service = s2;

                if (cancel) return;

                // A configured URL is tried first. Any failure other than an abort is swallowed
                // and clears Url, so the Autodiscover branch below runs and the bad URL is not
                // kept.
                if (!string.IsNullOrEmpty(Url))
                {
                    try
                    {
                        Progress = ExchangeTestProgress.ConnectingToKnownUrl;
                        service.Url = new Uri(Url);
                        inbox = Folder.Bind(service, WellKnownFolderName.Inbox, new PropertySet(FolderSchema.DisplayName, FolderSchema.TotalCount));
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch
                    {
                        Url = null;
                    }
                }

                // Reached when no URL was configured or the configured one failed to open the
                // Inbox.
                if (inbox == null)
                {
                    Progress = ExchangeTestProgress.ConnectingUsingAutodiscover;
                    // according to recommendation of MS in http://msdn.microsoft.com/en-us/library/hh352638(v=exchg.80).aspx
                    DateTime start = DateTime.Now;
                    // Up to two attempts with growing timeouts: service.Timeout is in
                    // milliseconds, so 8 gives 8000 and 60 gives 60000. Success clears Error and
                    // leaves the loop. If both attempts fail, Error keeps the second exception and
                    // the method returns just after the loop.
                    foreach (int timeout in new[] { 8, 60 })
                    {
                        try
                        {
                            if (cancel) return;
                            service.Timeout = timeout * 1000;
                            // Autodiscover redirections are followed only when the redirect URL
                            // uses https.
                            service.AutodiscoverUrl(EmailAddress, (redirectionUrl) =>
                            {
                                Uri redirectionUri = new Uri(redirectionUrl);

                                return (redirectionUri.Scheme == "https");
                            });
                            // Measured from the local start taken before the first attempt, so a
                            // success on the second try also counts the failed first one.
                            TimeSpentAutodiscovering += (DateTime.Now - start);
                            inbox = Folder.Bind(service, WellKnownFolderName.Inbox, new PropertySet(FolderSchema.DisplayName, FolderSchema.TotalCount));
                            Error = null;
                            break;
                        }
                        catch (ThreadAbortException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            Error = ex;
                        }
                    }
                }
                // An Autodiscover failure ends the run without throwing. Progress stays at
                // ConnectingUsingAutodiscover and Error holds the cause.
                if (Error != null) return;
                if (inbox == null)
                    throw new Exception("Unknown problem connecting to Exchange server: unable to open Inbox folder");

                Progress = ExchangeTestProgress.PreparingTest;

                // Five string properties in the internet-headers set are written on the outgoing
                // mail, used by the search filter and the scan below, and compared after arrival.
                testFileName88Prop = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.InternetHeaders, "88", MapiPropertyType.String);
                testEmailSender89Prop = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.InternetHeaders, "89", MapiPropertyType.String);
                testEmailSender91Prop = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.InternetHeaders, "91", MapiPropertyType.String);
                testEmailSender92Prop = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.InternetHeaders, "92", MapiPropertyType.String);
                testEmailSender93Prop = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.InternetHeaders, "93", MapiPropertyType.String);

                var selfEmailAddress = new EmailAddress(EmailAddress);

                // Candidates are notes whose subject equals the test subject in either the de-DE
                // or the en resource text and that come from the mailbox's own address, via Sender
                // or, when Sender is absent, via From. They must also either lack both the 88 and
                // 89 headers or have attachments. The scan below decides which candidates are
                // deleted and which one is the current test mail.
                var searchFilter = new SearchFilter.SearchFilterCollection(LogicalOperator.And,
                    new SearchFilter.IsEqualTo(ItemSchema.ItemClass, "IPM.Note"),
                    new SearchFilter.ExcludesBitmask(new ExtendedPropertyDefinition(0x0E07, MapiPropertyType.Integer), 8),
                    new SearchFilter.SearchFilterCollection(LogicalOperator.Or, // for some clients we have to search with other subject
                        new SearchFilter.IsEqualTo(ItemSchema.Subject, EMailSettings.ResourceManager.GetString("TestEmailSubject", new System.Globalization.CultureInfo("de-DE"))),
                        new SearchFilter.IsEqualTo(ItemSchema.Subject, EMailSettings.ResourceManager.GetString("TestEmailSubject", new System.Globalization.CultureInfo("en")))),
                    new SearchFilter.SearchFilterCollection(LogicalOperator.Or, // for some clients we have to search other ways
                        new SearchFilter.IsEqualTo(EmailMessageSchema.Sender, selfEmailAddress),
                        new SearchFilter.SearchFilterCollection(LogicalOperator.And,
                            new SearchFilter.Not(new SearchFilter.Exists(EmailMessageSchema.Sender)),
                            new SearchFilter.IsEqualTo(EmailMessageSchema.From, selfEmailAddress))),
                    new SearchFilter.SearchFilterCollection(LogicalOperator.Or, // for some clients we have to ignore custom email sender in findition in inbox, because its only optional and can be empty or just set to user
                        new SearchFilter.SearchFilterCollection(LogicalOperator.And,
                            new SearchFilter.Not(new SearchFilter.Exists(testFileName88Prop)),
                            new SearchFilter.Not(new SearchFilter.Exists(testEmailSender89Prop))),
                        new SearchFilter.IsEqualTo(ItemSchema.HasAttachments, true)));

                // FindItems fetches only HasAttachments. The heavier properties are loaded per
                // item, and only for items with attachments.
                var propertySet = new PropertySet(ItemSchema.HasAttachments);
                var propertySetForEvaluatingTestMail = new PropertySet(ItemSchema.Attachments, ItemSchema.Body, testFileName88Prop, testEmailSender89Prop, testEmailSender91Prop, testEmailSender92Prop, testEmailSender93Prop);

                // For example, a template "A{0}B{1:x}C" splits into ["A", "0}B", "1:x}C"], and the
                // loop cuts everything up to each '}', giving ["A", "B", "C"].
                parts88 = EMailSettings.TestEmailFileName88_2Params.Split('{');
                for (int i = 1; i < parts88.Length; i++)
                {
                    // remove formatter parts and leave only static text order in expected email
                    int end = parts88[i].IndexOf('}');
                    if (end > -1)
                        parts88[i] = parts88[i].Substring(end + 1);
                }

                // Junk E-mail is searched as well, so a test mail or an older copy that landed
                // there is found too.
                Folder junkEmail = Folder.Bind(service, WellKnownFolderName.JunkEmail, new PropertySet());
                Folder[] folders = (junkEmail == null ? new[] { inbox } : new[] { inbox, junkEmail });
                EmailMessage testMail = null;
                // At most two rounds, with i = 1 and then i = 0. The code below sets i to 0 when a
                // mail carrying all five headers is seen, which makes the current round the last
                // one.
                for (int i = 1; i >= 0; i--)
                {
                    Progress = (i == 1 ? ExchangeTestProgress.PreparingTestMail1 : ExchangeTestProgress.PreparingTestMail2);
                    DateTime now = DateTime.Now;
                    testFileName88 = string.Format(EMailSettings.TestEmailFileName88_2Params, string.Join("\\", new[] { Environment.MachineName, Environment.UserDomainName, Environment.UserName }), now);

                    // The arriving mail is recognized by this text in its body, which lets round
                    // two tell its own mail from the one sent in round one.
                    string testId = "ID=" + testFileName88;

                    testMail = new EmailMessage(service)
                    {
                        Subject = EMailSettings.TestEmailSubject,
                        Body = new MessageBody(BodyType.HTML, ToHtml(EMailSettings.TestEmailBody + Environment.NewLine + Environment.NewLine + testId))
                    };
                    // Sent to the same address it is sent from, so the mail should arrive in this
                    // mailbox.
                    testMail.ToRecipients.Add(EmailAddress);
                    testMail.SetExtendedProperty(testFileName88Prop, testFileName88);
                    // The same EMailSettings.TestEmailSender89 value goes into four headers, and
                    // the evaluation checks each of them separately.
                    testMail.SetExtendedProperty(testEmailSender89Prop, EMailSettings.TestEmailSender89);
                    testMail.SetExtendedProperty(testEmailSender91Prop, EMailSettings.TestEmailSender89);
                    testMail.SetExtendedProperty(testEmailSender92Prop, EMailSettings.TestEmailSender89);
                    testMail.SetExtendedProperty(testEmailSender93Prop, EMailSettings.TestEmailSender89);

                    // Provide WAV file with headers as attachment of test file
                    string tempDictationFile = Path.GetTempFileName();
                    try
                    {
                        File.WriteAllBytes(tempDictationFile, Helper.emptyWaveData);
                        using (var file = File.Open(tempDictationFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete))
                        {
                            testMail.Attachments.AddFileAttachment(EMailSettings.TestEmailAttachmentName, file);
                            Progress = (i == 1 ? ExchangeTestProgress.SendingTestMail1 : ExchangeTestProgress.SendingTestMail2);
                            testMail.Send();
                        }
                    }
                    finally
                    {
                        // The temp file is removed whether or not sending succeeded, and a failing
                        // delete cannot replace an exception thrown by Send.
                        try
                        {
                            FileSystemHelper.LoggedFileDelete(tempDictationFile, "DTSL.ExchangeTest.RunTest", "");
                        }
                        catch { } // ignore error (e.g. I/O error if waveheaderplayer was active at this time)
                    }
                    testMail = null; // will be set below when it arrives in Inbox

                    Progress = (i == 1 ? ExchangeTestProgress.WaitingForTestMail1 : ExchangeTestProgress.WaitingForTestMail2);
                    // The deadline is WaitTimeout minus one interval. For example, WaitTimeout 30
                    // s with WaitInterval 500 ms gives now + 29.5 s. A null deadline means polling
                    // continues until the mail arrives or the thread is aborted.
                    DateTime? endOfTimeout = WaitTimeout == TimeSpan.Zero ? (DateTime?)null : (DateTime.Now + WaitTimeout - WaitInterval);
                    while (true)
                    {
                        // Find and delete all test e-mails
                        var selfEmails = new List<ItemId>();
                        foreach (Folder folder in folders)
                        {
                            // Pages of 20 items are fetched until the server reports no more.
                            var view = new ItemView(20) { PropertySet = propertySet };
                            while (true)
                            {
                                var result = folder.FindItems(searchFilter, view);
                                foreach (EmailMessage itemEmail in result.OfType<EmailMessage>())
                                {
                                    // Items without attachments skip every check below and are
                                    // deleted; they passed the filter only because both the 88 and
                                    // 89 headers are absent.
                                    if (itemEmail.HasAttachments)
                                    {
                                        itemEmail.Load(propertySetForEvaluatingTestMail);
                                        // Items with zero or several attachments are left in
                                        // place.
                                        if (itemEmail.Attachments.Count != 1) continue;

                                        // The body holds this round's ID, so this is the current
                                        // test mail. It is kept out of the delete list and deleted
                                        // after evaluation.
                                        if (itemEmail.Body != null && itemEmail.Body.Text != null && itemEmail.Body.Text.Contains(testId))
                                        {
                                            testMail = itemEmail;
                                            continue;
                                        }

                                        // For an older test mail that carries all five headers, i
                                        // is set to 0 so that no second round follows. Exceptions
                                        // while reading the headers are ignored.
                                        string fileName88 = null, fromAdress89 = null;
                                        try
                                        {
                                            string testEmailSender;
                                            if (itemEmail.TryGetProperty(testFileName88Prop, out fileName88) && itemEmail.TryGetProperty(testEmailSender89Prop, out fromAdress89) && fileName88 != null && fromAdress89 != null &&
                                                itemEmail.TryGetProperty(testEmailSender91Prop, out testEmailSender) && testEmailSender != null &&
                                                itemEmail.TryGetProperty(testEmailSender92Prop, out testEmailSender) && testEmailSender != null &&
                                                itemEmail.TryGetProperty(testEmailSender93Prop, out testEmailSender) && testEmailSender != null)
                                                i = 0;
                                        }
                                        catch { }

                                        // A different 89 header value marks a mail from another
                                        // sender; it is left in place.
                                        if (fromAdress89 != null && fromAdress89 != EMailSettings.TestEmailSender89) continue; // not our test mail

                                        // The 88 header must fit the template: it must start with
                                        // the first part, end with the last, and contain the inner
                                        // parts in order, each searched two characters past the
                                        // previous one. With parts ["A","B","C"], "A12B34C"
                                        // matches (B found at 3, start becomes 6, and 6 is not
                                        // greater than 6), while "A1B2C" does not, because B is
                                        // searched from 3 and is not found.
                                        if (fileName88 != null)
                                        {
                                            if (!fileName88.StartsWith(parts88[0]) || !fileName88.EndsWith(parts88[parts88.Length - 1]))
                                                continue;
                                            bool notMatch = false;
                                            int start = parts88[0].Length + 2; // start is 2 because of parenthesis { }
                                            for (int j = 1; j < parts88.Length - 1; j++)
                                            {
                                                int pos = fileName88.IndexOf(parts88[j], start);
                                                if (pos == -1)
                                                {
                                                    notMatch = true;
                                                    break;
                                                }
                                                start = pos + parts88[j].Length + 2; // start is 2 because of parenthesis { }
                                            }
                                            // The final check leaves room for the last static part
                                            // after the last inner part that was found.
                                            if (notMatch || start > fileName88.Length - parts88[parts88.Length - 1].Length)
                                                continue;
                                        }
                                    }
                                    // Reached for mails without attachments and for
                                    // single-attachment mails that passed the header checks,
                                    // including those with no 88 header.
                                    selfEmails.Add(itemEmail.Id);
                                }
                                if (!result.MoreAvailable)
                                    break;
                                // The server's next offset is used when given; otherwise the
                                // offset advances by the page size.
                                view.Offset = result.NextPageOffset ?? (view.Offset + view.PageSize);
                            }
                        }
                        // Hard deletion removes the items permanently instead of moving them to
                        // Deleted Items, so they cannot match a later search.
                        if (selfEmails.Any())
                            service.DeleteItems(selfEmails, DeleteMode.HardDelete, null, null);

                        // The loop ends only after a cleanup pass that found the current mail, so
                        // older copies seen in that pass are already deleted.
                        if (testMail != null) break;

                        // A timeout ends the run with Error still null, so the test is neither
                        // passed nor failed by an exception.
                        if (endOfTimeout != null && DateTime.Now > endOfTimeout)
                        {
                            Progress = ExchangeTestProgress.TimedOutWaitingForTestMail;
                            return;
                        }
                        Thread.Sleep(WaitInterval);
                        // Only sleep time is counted, not search time. For example, six sleeps of
                        // 500 ms add 3 s.
                        TimeSpentWaiting += WaitInterval;
                    }
                    // After round one, a received mail that kept all five headers sets i to 0 and
                    // ends the loop. A missing header or a read error leads to a second round with
                    // a new mail.
                    if (i > 0)
                    {
                        try
                        {
                            string value;
                            if (testMail.TryGetProperty(testFileName88Prop, out value) && value != null && testMail.TryGetProperty(testEmailSender89Prop, out value) && value != null &&
                                testMail.TryGetProperty(testEmailSender91Prop, out value) && value != null && testMail.TryGetProperty(testEmailSender92Prop, out value) && value != null && testMail.TryGetProperty(testEmailSender93Prop, out value) && value != null)
                                i = 0;
                        }
                        catch { }
                    }
                }
                #region evaluate test mail
                Progress = ExchangeTestProgress.EvaluatingTestMail;

                // Reloads the fields the comparison needs. The evaluated mail is the one from the
                // last round that ran.
                testMail.Load(new PropertySet(EmailMessageSchema.From, EmailMessageSchema.ToRecipients, ItemSchema.Subject, testFileName88Prop, testEmailSender89Prop, testEmailSender91Prop, testEmailSender92Prop, testEmailSender93Prop, ItemSchema.Attachments));
                var sender = testMail.From.Address;
                // Takes the first recipient as the one to compare.
                var recipient = testMail.ToRecipients[0].Address;
                var subject = testMail.Subject;

                // Before deletion we have to evaluate Mailfetch results
                StringBuilder errortext = new StringBuilder();
                // The addresses are compared case-insensitively, while the subject and the header
                // values below must match exactly.
                if (!EmailAddress.Equals(sender, StringComparison.OrdinalIgnoreCase)) errortext.AppendLine("Absender: \"" + EmailAddress + "\" =/= \"" + sender + "\"");
                if (!EmailAddress.Equals(recipient, StringComparison.OrdinalIgnoreCase)) errortext.AppendLine("Empfänger: \"" + EmailAddress + "\" =/= \"" + recipient + "\"");
                if (subject != EMailSettings.TestEmailSubject) errortext.AppendLine("Betreff: \"" + EMailSettings.TestEmailSubject + "\" =/= \"" + subject + "\"");
                string val;
                // A missing header and a header with a different value produce different messages.
                if (!testMail.TryGetProperty(testFileName88Prop, out val)) errortext.AppendLine("Diktatname im Header fehlt");
                else if (val != testFileName88) errortext.AppendLine("Diktatname im Header: \"" + testFileName88 + "\" =/= \"" + val + "\"");
                if (!testMail.TryGetProperty(testEmailSender89Prop, out val)) errortext.AppendLine("Absender im Header fehlt");
                else if (val != EMailSettings.TestEmailSender89) errortext.AppendLine("Absender im Header: \"" + EMailSettings.TestEmailSender89 + "\" =/= \"" + val + "\"");
                if (!testMail.TryGetProperty(testEmailSender91Prop, out val)) errortext.AppendLine("Absender (91) im Header fehlt");
                else if (val != EMailSettings.TestEmailSender89) errortext.AppendLine("Absender (91) im Header: \"" + EMailSettings.TestEmailSender89 + "\" =/= \"" + val + "\"");
                if (!testMail.TryGetProperty(testEmailSender92Prop, out val)) errortext.AppendLine("Absender (92) im Header fehlt");
                else if (val != EMailSettings.TestEmailSender89) errortext.AppendLine("Absender (92) im Header: \"" + EMailSettings.TestEmailSender89 + "\" =/= \"" + val + "\"");
                if (!testMail.TryGetProperty(testEmailSender93Prop, out val)) errortext.AppendLine("Absender (93) im Header fehlt");
                else if (val != EMailSettings.TestEmailSender89) errortext.AppendLine("Absender (93) im Header: \"" + EMailSettings.TestEmailSender89 + "\" =/= \"" + val + "\"");
                // The checks run in order: attachments present, exactly one, a file attachment,
                // then its name and content.
                if (testMail.Attachments == null) errortext.AppendLine("Anhang fehlt");
                else if (testMail.Attachments.Count != 1) errortext.AppendLine("Anzahl der Anhänge: 1 =/= " + testMail.Attachments.Count);
                else if (!(testMail.Attachments[0] is FileAttachment)) errortext.AppendLine("Anhang ist kein Dateianhang");
                else
                {
                    FileAttachment attachment = testMail.Attachments[0] as FileAttachment;
                    attachment.Load(); // otherwise attachment.Content may be null
                    string attachmentName = attachment.Name;
                    byte[] content = attachment.Content;
                    if (attachmentName != EMailSettings.TestEmailAttachmentName) errortext.AppendLine("Anhangname: \"" + EMailSettings.TestEmailAttachmentName + "\" =/= \"" + attachmentName + "\"");
                    if (content == null) errortext.AppendLine("Anhangdaten fehlen");
                    else
                    {
                        // A length mismatch is reported, and bytes are then compared over the
                        // shorter length. If only bytes 10 and 40 differ, the line reads "2
                        // Unterschiede im Bereich von Byte 10 bis Byte 40".
                        if (content.Length != Helper.emptyWaveData.Length) errortext.AppendLine("Anhanglänge: " + Helper.emptyWaveData.Length + " =/= " + content.Length);
                        int differences = 0, firstDifference = -1, lastDifference = -1;
                        for (int i = 0; i < content.Length && i < Helper.emptyWaveData.Length; i++)
                        {
                            if (content[i] != Helper.emptyWaveData[i])
                            {
                                differences++;
                                if (firstDifference == -1) firstDifference = i;
                                lastDifference = i;
                            }
                        }
                        if (differences > 0)
                            errortext.AppendLine(string.Format("Anhangdaten: {0} Unterschiede im Bereich von Byte {1} bis Byte {2}", differences, firstDifference, lastDifference));
                    }
                }
                // Differences are appended to earlier text, and the run still reaches
                // AccountTestCompleted, so Passed can be true while FetchDifferences is not empty.
                if (errortext.Length > 0)
                    FetchDifferences += errortext.ToString();
                #endregion
                #region DeleteTestMail
                Progress = ExchangeTestProgress.DeletingTestMail;
                testMail.Delete(DeleteMode.HardDelete);
                #endregion

                Progress = ExchangeTestProgress.AccountTestCompleted;
                // A later Start on this object tries the URL stored here first, skipping
                // Autodiscover when it works.
                Url = service.Url.ToString(); // saved url may be more resilient agains disconnects
            }
            catch (ThreadAbortException)
            {
                // Clearing the abort lets the finally block finish and the thread end normally
                // after a Cancel.
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                // Any other failure is stored rather than thrown, leaving Progress at the stage
                // where it happened.
                Error = ex;
            }
            finally
            {
                // Fixing duration here stops Duration from growing.
                duration = DateTime.Now - start;
                OnCompleted();
            }
        }

        protected void OnProgressChanged()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            ProgressChangedEventHandler pc = ProgressChanged;
            if(pc != null)
                pc(this, _progress);
        }
    }
}
