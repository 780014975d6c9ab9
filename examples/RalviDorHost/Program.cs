// Example host for 003 RalviDor: does what the native host does (creates the COM classes through
// their public parameterless constructors and calls them), one job per run:
//   RalviDorHost.exe <job> [arguments...]
// Each job is one case of the switch.
using System;
using RalviDor;

namespace RalviDorHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: RalviDorHost <job> [arguments...]; jobs: encrypt, decrypt, ini, wlan, language, contactpassword, connectpassword, dictationinfo, editdictationinfo, filelocked, fieldlist, barcode, transcribe, desyncusers, contacts, chatnotify, vmodepath, importinfos, convertsound, decryptcip, osecheck, chunks, device, mailtest, inbox, encryptfile, decryptfile, folderencrypt, userlist, abocheck, processes, decryption, progress, sendmail, downloadmail, ownuser, dpi, silhouette, cleanupcloud, deletesent, logdelete, logmove, exists, stereocheck, channelmessage, samepath");
                return 2;
            }
            try
            {
                HostSetup.Prepare();
                Console.WriteLine(Run(args[0], args));
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return 1;
            }
        }

        internal static string Run(string job, string[] args)
        {
            switch (job)
            {
                // encrypt <password> <text>: Base64 cipher text
                case "encrypt":
                    {
                        IEncryption encryption = new Encryption();
                        encryption.Initialize(args[1]);
                        return encryption.Encrypt(args[2]);
                    }
                // decrypt <password> <base64>: clear text
                case "decrypt":
                    {
                        IEncryption encryption = new Encryption();
                        encryption.Initialize(args[1]);
                        return encryption.Decrypt(args[2]);
                    }
                // ini <setting> [value]: a ValreRia.ini setting (a property of ValreRiaIni), after writing the value when one is given
                case "ini":
                    {
                        System.Reflection.PropertyInfo setting = typeof(ValreRiaIni).GetProperty(args[1]);
                        if (args.Length > 2)
                            setting.SetValue(null, Convert.ChangeType(args[2], setting.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
                        return Convert.ToString(setting.GetValue(null), System.Globalization.CultureInfo.InvariantCulture);
                    }
                // wlan <folder> <timeout seconds>: WLAN send markers finished (.sent) or timed out (.send again); the folder's files after the check
                case "wlan":
                    {
                        IEMailWLanFunctions wlan = new EMailWLanFunctions();
                        wlan.CheckForWLANFiles(System.IO.Path.GetFullPath(args[1]), int.Parse(args[2]));
                        return string.Join(Environment.NewLine, System.Linq.Enumerable.Select(System.IO.Directory.GetFiles(System.IO.Path.GetFullPath(args[1])), System.IO.Path.GetFileName));
                    }
                // language <culture>: the UI language set, then the one restored
                case "language":
                    {
                        ILanguageSelector selector = new LanguageSelector();
                        selector.Language = args[1];
                        string set = selector.Language;
                        selector.RestoreLanguage();
                        return set + " (restored: " + selector.Language + ")";
                    }
                // contactpassword <contact> <password>: stores the contact's file password once, then queries it
                case "contactpassword":
                    {
                        IContactPasswordManager contacts = new ContactPasswordManager();
                        bool added = contacts.AddContact(args[1], args[2]);
                        return "added: " + added + ", exists: " + contacts.ContactPasswordExists(args[1])
                            + ", password: " + contacts.GetFilePassword(args[1]) + ", checks: " + contacts.CheckFilePassword(args[1], args[2]);
                    }
                // connectpassword <password>: stores a connect password (QR connection of the app), returns the QR token
                case "connectpassword":
                    {
                        var contacts = new ContactPasswordManager();
                        string token = contacts.AddConnectPassword(DateTime.Now, args[1]);
                        string id = token.Substring(0, token.IndexOf('^'));
                        return "token: " + token + ", queried: " + contacts.QueryConnectPassword(id);
                    }
                // dictationinfo <file>: the dictation infos the grid reads from a dictation's file name
                case "dictationinfo":
                    {
                        GridViewHelper.DictationInfos info = GridViewHelper.FilterDictationInfos(args[1]);
                        return "status: " + info.DictationStatus + ", author: " + info.AuthorName + ", due: " + info.ScheduleTime.ToString("dd.MM.yyyy")
                            + ", priority: " + info.Priority + ", length: " + info.Length + ", created: " + info.CreateDate.ToString("dd.MM.yyyy HH:mm:ss")
                            + ", file: " + info.File + ", notes: " + info.Notes + ", id: " + info.DictationID + ", encrypted: " + info.Encrypted;
                    }
                // editdictationinfo <column> <value> <file>: a grid cell edit written into the file name (the file is renamed), the new name
                case "editdictationinfo":
                    return GridViewHelper.EditDictationInfo(args[1], args[2], args[3]);
                // filelocked <file>: whether the grid treats the file as locked (read-only, open elsewhere or missing)
                case "filelocked":
                    return GridViewHelper.IsFileLocked(args[1]).ToString();
                // fieldlist <list>: a field list (AuthorList, TypistList, Column1List, ...) as the host reads it from
                // <LocalBasePath>\_DNData\dn<list>.dn through DotNet.ReadFromDataFile, one entry a line
                case "fieldlist":
                    {
                        IDotNet dotNet = new DotNet();
                        return string.Join(Environment.NewLine, dotNet.ReadFromDataFile(args[1]));
                    }
                // barcode <code>: initialises the DPM barcode scanner (stand-in) and scans a code on it
                case "barcode":
                    {
                        var scanner = new DPMBarcodeScan();
                        var events = new System.Collections.Generic.List<string>();
                        scanner.DeviceConnected += () => events.Add("connected");
                        scanner.DeviceReady += () => events.Add("ready");
                        scanner.DeviceBarcodeScanned += code => events.Add("scanned " + code);
                        ((IDPMBarcodeScan)scanner).Initialize();
                        PIA.DpmCtrlLib.DPMControl.Created.Scan(0, args[1]);
                        return string.Join(", ", events);
                    }
                // transcribe <file> <speaker> [topic]: queues a file at the running transcription server, starts the queue
                case "transcribe":
                    {
                        ValreRia.BgndTranscription.IBgndTranscriptionClient client = new ValreRia.BgndTranscription.BgndTranscriptionClient();
                        client.Initialize(0);
                        bool added = client.Add(args[1], args[2], args.Length > 3 ? args[3] : null);
                        string queued = client.List();
                        bool started = client.StartQueue();
                        return "added: " + added + ", queue: " + queued + ", started: " + started + ", status: " + client.Status();
                    }
                // desyncusers <FENBETEC user no.> <password> [user names to hide...]: the DeSync recipient picker
                // (WinForms, needs a display and a user); the picked contact
                case "desyncusers":
                    {
                        IDESyncUsers users = new DeSyncUsers();
                        string[] hide = new string[Math.Max(0, args.Length - 3)];
                        Array.Copy(args, 3, hide, 0, hide.Length);
                        users.HideUsers(ref hide);
                        Contact picked = users.Show(int.Parse(args[1]), args[2]);
                        return picked == null ? "(none)" : picked.ShortName + " " + picked.FENBETECCustomerNumber + " " + picked.RMOEMailAddress;
                    }
                // contacts <seconds>: connects to the IRC contact server (ini: FENBETECCustomer, FENBETECUser, TypistShortcut,
                // ChannelIRCActivated; environment IRCCOMMUNICATOR_HOSTS points the server name here), lists the contacts after
                // the given time; files contacts send meanwhile land in LocalBasePath\_sclipmail
                case "contacts":
                    {
                        ContactManager.Initiate();
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(double.Parse(args[1])));
                        var list = new System.Text.StringBuilder("self: " + (ContactManager.Self == null ? "(none)" : ContactManager.Self.IrcContact.RealName));
                        foreach (var contact in ContactManager.Contacts)
                            list.Append("\ncontact: " + contact.DisplayName + (contact.DNContact == null ? "" : " [address book: " + contact.DNContact.ImagePath + "]"));
                        ContactManager.IrcDisconnect();
                        System.Threading.Thread.Sleep(500);
                        return list.ToString();
                    }
                // chatnotify <author> <recipient> <dictation id> <message>: stores the chat notification in NetBasePath\_DNData\chmsginfo.xml,
                // then polls it as the recipient (AutoWrite) until the notification is raised
                case "chatnotify":
                    {
                        AutoWriteChatMessage.SetMessageInfo(args[1], args[2], args[3], args[2], args[4]);
                        var raised = new System.Threading.ManualResetEvent(false);
                        ChatMessagingUserInfo info = null;
                        AutoWriteChatMessage.ProcessingKey += (key, value) => { info = (ChatMessagingUserInfo)value; raised.Set(); return null; };
                        AutoWriteChatMessage.Username = args[2];
                        bool got = raised.WaitOne(TimeSpan.FromSeconds(20));
                        AutoWriteChatMessage.EndCheckingMessages = true;
                        return got ? "notified " + info.Recipient + ": dictation " + info.DictationID + " from " + info.CreatorOfMessage + ": " + info.MessagePreview : "no notification";
                    }
                // vmodepath <source file> <target folder>: the folder a file goes to in V-mode (files from _cloud or the
                // local backup go to the local typist folder, made if missing; others keep the target)
                case "vmodepath":
                    {
                        IDotNet dotNet = new DotNet();
                        return dotNet.SetVModePath(args[1], args[2]);
                    }
                // importinfos <device code> <source file> <imported WAV> [author]: adds the dictation infos (RIFF chunks, DSS
                // header, <source>.xml sidecar) to the imported WAV; the info trailer written to it
                case "importinfos":
                    {
                        IDotNet dotNet = new DotNet();
                        string[] sources = { args[2] };
                        string[] wavs = { args[3] };
                        string[] values = { args.Length > 4 ? args[4] : "", "", "", "" };
                        dotNet.AddDictationInfos(args[1], ref sources, ref wavs, ref values);
                        byte[] bytes = System.IO.File.ReadAllBytes(args[3]);
                        int length = Math.Min(260, bytes.Length);
                        return System.Text.Encoding.GetEncoding(1252).GetString(bytes, bytes.Length - length, length).Trim();
                    }
                // convertsound <sound file> <WAV file>: converts MP3/WAV to 16 kHz mono 16-bit WAV (converter stand-in; DSS, DS2,
                // DVR, VMO and AMR give the error result with a message, WPF); error flag and the WAV's format
                case "convertsound":
                    {
                        IDotNet dotNet = new DotNet();
                        bool error = dotNet.ConvertSoundFile(args[1], args[2]);
                        if (error || !System.IO.File.Exists(args[2]))
                            return "error: " + error;
                        using (var wav = new NAudio.Wave.WaveFileReader(args[2]))
                            return "error: False, " + wav.WaveFormat.SampleRate + " Hz, " + wav.WaveFormat.Channels + " channel(s), "
                                + wav.WaveFormat.BitsPerSample + " bit, " + wav.TotalTime.TotalSeconds.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " s";
                    }
                // decryptcip <file>...: .cip files decrypted into <LocalBase>/_cloud/cip (import date added to the name), other files
                // kept; the resulting files
                case "decryptcip":
                    {
                        IDotNet dotNet = new DotNet();
                        string[] files = new string[args.Length - 1];
                        Array.Copy(args, 1, files, 0, files.Length);
                        dotNet.DecryptCIPFiles(ref files);
                        return string.Join(Environment.NewLine, files);
                    }
                // osecheck <author's FENBETEC user no.> <author> <e-mail>: the OSE subscription check of an author through the web service
                // (ini: FENBETECUser, FENBETECPassword; the config's web service URL), then whether the author counts as verified
                case "osecheck":
                    {
                        IOSEAccess ose = new OSEAccess();
                        ose.ActivateOse();
                        var checks = new[] { new OSETasks.OSESubscriptionCheck { FenbetecUserNumber = int.Parse(args[1]), AuthorName = args[2], EmailAddress = args[3] } };
                        ose.StartSubscriptionChecks(ref checks);
                        while (ose.CountPendingSubscriptionChecks() > 0)
                            System.Threading.Thread.Sleep(200);
                        var check = ose.FetchFinishedSubscriptionChecks()[0];
                        return "passed: " + check.Passed + ", error: " + check.ErrorMessage + ", verified: " + ose.DNOSEVerifiedRecently(check.FenbetecUserNumber, check.AuthorName, check.EmailAddress);
                    }
                // chunks <WAV file> [tag=text | n=text ...]: opens the dictation file as the host does (SoundOpenFile makes a new one with
                // the dictation chunks; it answers 255 where Windows audio is missing, after the file is made), writes the texts into the
                // file's chunks by path (a number n is the info chunk i00n; a tag the file lacks is inserted before the audio), reads them back
                case "chunks":
                    {
                        IDotNet dotNet = new DotNet();
                        var lines = new System.Collections.Generic.List<string> { "open: " + dotNet.SoundOpenFile(args[1]) };
                        var tags = new System.Collections.Generic.List<string> { "lang", "dvid", "dvna", "auto", "coor", "labl", "time", "guid", "akte" };
                        for (int i = 2; i < args.Length; i++)
                        {
                            string tag = args[i].Substring(0, args[i].IndexOf('=')), text = args[i].Substring(tag.Length + 1);
                            int result = int.TryParse(tag, out int index) ? dotNet.SoundSetInfoChunkText(index, text, args[1]) : dotNet.SoundSetChunkTextData(tag, text, args[1]);
                            lines.Add("set " + tag + ": " + result);
                            if (index == 0 && !tags.Contains(tag))
                                tags.Add(tag);
                        }
                        foreach (string tag in tags)
                            lines.Add(tag + ": " + dotNet.SoundGetChunkTextData(tag, args[1]));
                        for (int i = 1; i <= 3; i++)
                            lines.Add("i00" + i + ": " + dotNet.SoundGetInfoChunkText(i, args[1]));
                        dotNet.SoundCloseFile();
                        return string.Join(Environment.NewLine, lines);
                    }
                // device <ext. device id> <button>...: opens the dictation device (device stand-in) as the host does, presses its buttons
                // (DNDeviceMessageID names) and lists the texts the model's adapter sends to the host window (WM_SETTEXT; here read from
                // the device log, LocalBasePath\_DNData\DNFramework.log). A console host pumps no window messages, so the device runs
                // synchronously meanwhile (ini DNFrameworkDevices=3).
                case "device":
                    {
                        IDNFrameworkDevice device = new DNFrameworkDevice();
                        string log = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, "_DNData");
                        ValreRia.Core.Device.Logging.SetLogging(log, ValreRia.Core.Device.Logging.Level.Diagnostic, ValreRia.Core.Device.Logging.Topic.Info, null, null);
                        log = System.IO.Path.Combine(log, "DNFramework.log");
                        string mode = ValreRiaIni.DNFrameworkDevices_Value;
                        ValreRiaIni.DNFrameworkDevices_Value = "3";
                        try
                        {
                            if (!device.Open(int.Parse(args[1]), "", 1, 0))
                                return "not opened";
                            var lines = new System.Collections.Generic.List<string> { "opened: " + device.OpenDevice + " (" + ValreRia.Core.Device.DNDevice.Opened.UsedDevice + ")" };
                            for (int i = 2; i < args.Length; i++)
                            {
                                long from = System.IO.File.Exists(log) ? new System.IO.FileInfo(log).Length : 0;
                                ValreRia.Core.Device.DNDevice.Opened.Raise((ValreRia.Core.Device.DNDeviceMessageID)Enum.Parse(typeof(ValreRia.Core.Device.DNDeviceMessageID), args[i]));
                                string added = System.IO.File.Exists(log) ? System.IO.File.ReadAllText(log).Substring((int)from) : "";
                                var sent = System.Text.RegularExpressions.Regex.Matches(added, "Sending \"([^\"]*)\"");
                                lines.Add(args[i] + " -> " + string.Join(", ", System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<System.Text.RegularExpressions.Match>(sent), m => m.Groups[1].Value)));
                            }
                            try { device.Close(); } catch (NotImplementedException) { }    // Mono: the LED thread's dispatcher cannot shut down
                            return string.Join(Environment.NewLine, lines);
                        }
                        finally
                        {
                            ValreRiaIni.DNFrameworkDevices_Value = mode;
                        }
                    }
                // mailtest <address> <password> <imap host> <imap port> <smtp host> <smtp port>: the IMAP/SMTP account test (a test mail sent by SMTP with AUTH, found in the IMAP inbox)
                case "mailtest":
                    {
                        var test = new ImapSmtpTest(args[1], args[2], args[3], int.Parse(args[4]), null, args[5], int.Parse(args[6]), null, null, TimeSpan.FromMinutes(2));
                        using (var done = new System.Threading.ManualResetEventSlim())
                        {
                            test.Completed += t => done.Set();
                            test.Start();
                            done.Wait();
                        }
                        return test.Progress + " smtp=" + test.SMTPEncryption + "/" + test.SMTPUsedAuthMethod + " imap=" + test.IMAPEncryption
                            + (test.Error == null ? "" : " error=" + test.Error.Message) + (test.FetchDifferences == null ? "" : " differences=" + test.FetchDifferences);
                    }
                // inbox <address> <password> <host> <imap port> <smtp port>: the inbox as the mail client lists it (STARTTLS), one line per mail: unique id, read, sender, subject, attachments
                case "inbox":
                    {
                        var account = new RalviDor.EmailClient.ImapSmtpAccount(args[1], args[2], null, args[3], ushort.Parse(args[4]), IMAPEncryption.TLS, null,
                            args[3], ushort.Parse(args[5]), SMTPEncryption.TLS, null, "", null, true);
                        try
                        {
                            account.Connect();
                            account.SetOpenFolderAsync(System.Linq.Enumerable.First(account.GetFolders(RalviDor.EmailClient.WellKnownFolder.Inbox)));
                            RalviDor.EmailClient.MessageLists lists = account.GetAllMessagesAsync().Task.Result;
                            // Header completion runs after the list arrives; waits until every listed mail is complete.
                            for (int i = 0; i < 100 && lists.HeaderCompleteMessages.Count < lists.FilteredMessages.Count; i++)
                                System.Threading.Thread.Sleep(100);
                            var lines = new System.Text.StringBuilder();
                            foreach (RalviDor.EmailClient.IMessage m in lists.HeaderCompleteMessages)
                                lines.AppendLine(m.UniqueId + "\t" + (m.IsRead == true ? "read" : "unread") + "\t" + m.DeFactoSender + "\t" + m.Subject + "\t"
                                    + string.Join(", ", System.Linq.Enumerable.Select(m.Attachments, a => a.DisplayName)));
                            return lines.ToString() + lists.HeaderCompleteMessages.Count + " mail(s)";
                        }
                        finally
                        {
                            account.Dispose();
                        }
                    }
                // encryptfile <password> <source> <target>: encrypts a dictation file (source kept)
                case "encryptfile":
                    return new FileEncryption().EncryptFile(args[2], args[1], args[3], false) ? "encrypted: " + args[3] : "failed";
                // decryptfile <password> <source> <target>: decrypts it (source kept)
                case "decryptfile":
                    return new FileEncryption().DecryptFile(args[2], args[1], args[3], false) ? "decrypted: " + args[3] : "wrong password or no encrypted file";
                // folderencrypt <folder> <password>: makes the folder encrypted, then reads its password back
                case "folderencrypt":
                    {
                        IFolderPasswordManager folders = new FolderPasswordManager();
                        bool made = folders.MakeFolderEncrypted(args[1], args[2]);
                        return "made: " + made + ", encrypted: " + folders.IsFolderEncrypted(args[1]) + ", known: " + folders.FolderPasswordKnown(args[1]) + ", password: " + folders.GetFolderPassword(args[1]);
                    }
                // userlist <FENBETEC user no.> <password>: the complete user list of the user's customer (web service; the config's URL)
                case "userlist":
                    {
                        IRMOUsers users = new FENBETECUsers();
                        var lines = new System.Collections.Generic.List<string>();
                        foreach (Contact user in users.GetCompleteUserList(int.Parse(args[1]), args[2]))
                            lines.Add(user.FENBETECCustomerNumber + "/" + user.FENBETECUserNumber + " " + user.ShortName + (user.Subscriptions == 2 ? " (DeSync)" : "") + (user.FENBETECImageURL == "" ? "" : " " + user.FENBETECImageURL));
                        return string.Join(Environment.NewLine, lines);
                    }
                // abocheck <FENBETEC user no.> <password>: the subscription check as the host runs it (web service: the config's URL):
                // whether a check is due (ini TitleCheck), the DNOffice check (device registration of this PC), whether the service
                // lists the user with the DNOFFICE product, the Dragon seats; then whether a check is still due
                case "abocheck":
                    {
                        IRMOAboServices abo = new FENBETECAboServices();
                        bool due = abo.GetCheckAboDate();
                        CentralFENBETECStoreProducts? subscribed = FENBETECAboServices.DNOfficeSubscriptionsCheck(args[1], args[2]);
                        Contact contact = new Contact();
                        bool hasProduct = abo.CheckIfUserHasProduct(int.Parse(args[1]), args[2], DevicesRegistry.ProductIdDNOffice, args[1], ref contact);
                        int seats = FENBETECAboServices.CountDragonSeats(int.Parse(args[1]), args[2]);
                        return "check due: " + due + ", subscribed: " + (subscribed == null ? "(not checked)" : subscribed.ToString()) + ", has DNOFFICE: " + hasProduct
                            + ", Dragon seats: " + seats + ", check due now: " + abo.GetCheckAboDate();
                    }
                // processes <name>: the host's process check: DotNet.GetUserNameOfExe ("pid#*#session#+#" of the caller's
                // session) and FileEncryption.IsProcessRunning
                case "processes":
                    {
                        IDotNet dotNet = new DotNet();
                        IFileEncryption files = new FileEncryption();
                        return "same session: " + dotNet.GetUserNameOfExe(args[1], "", 0) + ", running: " + files.IsProcessRunning(args[1]);
                    }
                // decryption <encrypted file> <from contact> [to contact]: a received file decrypted with the password the
                // contact's store knows (the prompt for an unknown password is WPF); the file written beside it
                case "decryption":
                    {
                        IFileEncryption files = new FileEncryption();
                        bool done = files.Decryption(System.IO.Path.GetFullPath(args[1]), args[2], args.Length > 3 ? args[3] : null);
                        string target = System.IO.Path.GetFullPath(args[1]).EndsWith(".enc", StringComparison.OrdinalIgnoreCase) ? System.IO.Path.GetFullPath(args[1]).Substring(0, System.IO.Path.GetFullPath(args[1]).Length - 4) : null;
                        return "decrypted: " + done + (target != null && System.IO.File.Exists(target) ? ", " + target + ": " + System.IO.File.ReadAllText(target) : "");
                    }
                // progress <title> <files>: the import progress window driven by its keys as the host does (initialize,
                // setcancelbutton, addMainTitle, show, addprogress/addfilecount per file, getiscanceled, close); the window's texts
                case "progress":
                    {
                        IDotNet dotNet = new DotNet();
                        int count = int.Parse(args[2]);
                        dotNet.ProgressBarWindow("initialize", args[1], 0, count);
                        dotNet.ProgressBarWindow("setcancelbutton", "1", 0, 0);
                        dotNet.ProgressBarWindow("addMainTitle", "Import", 0, 0);
                        dotNet.ProgressBarWindow("show", "", 0, 0);
                        for (int i = 1; i <= count; i++)
                        {
                            dotNet.ProgressBarWindow("addprogress", "file" + i + ".wav", i, count);
                            dotNet.ProgressBarWindow("addfilecount", i + "/" + count, i, count);
                        }
                        bool canceled = dotNet.ProgressBarWindow("getiscanceled", "", 0, 0);
                        var texts = new System.Collections.Generic.List<string>();
                        foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                        {
                            texts.Add("window: " + form.Text);
                            foreach (System.Windows.Forms.Control control in form.Controls)
                                if (control.Visible)
                                    texts.Add(control is System.Windows.Forms.ProgressBar bar ? bar.Value + "%" : control.Text);
                        }
                        dotNet.ProgressBarWindow("close", "", 0, 0);
                        return string.Join(" | ", texts) + " | canceled: " + canceled + ", open after close: " + System.Windows.Forms.Application.OpenForms.Count;
                    }
                // sendmail <subject> <note> <recipient> [file=attachment name ...]: the mail handed to the Outlook Redemption tool:
                // the XML written to LocalBasePath\_sndredemp (the tool, dpb\MailRedemption.exe, is started when installed)
                case "sendmail":
                    {
                        IDotNet dotNet = new DotNet();
                        string[] attachments = new string[args.Length - 4];
                        for (int i = 4; i < args.Length; i++)
                            attachments[i - 4] = args[i].Replace('=', '\0');
                        string folder = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, "_sndredemp");
                        var before = new System.Collections.Generic.HashSet<string>(System.IO.Directory.GetFiles(folder));
                        dotNet.SendMailRedemption(args[1], args[2], args[3], ref attachments);
                        foreach (string xml in System.IO.Directory.GetFiles(folder))
                            if (!before.Contains(xml))
                                return xml + Environment.NewLine + System.IO.File.ReadAllText(xml);
                        return "(no XML)";
                    }
                // downloadmail <folder>: the attachments of the selected Outlook mail, downloaded by the Redemption tool into
                // the folder (its XML answer in LocalBasePath\_dwnredemp); false where the tool is not installed
                case "downloadmail":
                    {
                        IDotNet dotNet = new DotNet();
                        string[] files = new string[0];
                        string senders = "";
                        bool got = dotNet.DownloadEMailRedemption(ref files, ref senders, System.IO.Path.GetFullPath(args[1]));
                        return "downloaded: " + got + (got ? ", from: " + senders + ", files: " + string.Join(", ", files) : "");
                    }
                // ownuser: the own user's picture in LocalBasePath\_dnsclip (name *@@*@@98$ownuser@@*.jpg/png/bmp)
                case "ownuser":
                    return new DotNet().GetOwnUser();
                // dpi <VB6 screen ratio>: the host's DPI set-up, the DPI-unaware switch (Shcore.dll, Windows 8.1+) and the
                // working-area width of all screens
                case "dpi":
                    {
                        IDotNet dotNet = new DotNet();
                        dotNet.SetupDPI(float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture));
                        return "VB6ScreenMod: " + DotNetStatic.VB6ScreenMod.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", ScreenMod: " + DotNetStatic.ScreenMod.ToString(System.Globalization.CultureInfo.InvariantCulture)
                            + ", DPI unaware: " + dotNet.TurnOffDpiAwareness() + ", screens width: " + dotNet.GetAllScreenWidth();
                    }
                // silhouette <image>: 1 when the image's metadata names it a silhouette (the blank contact picture), 0 if not, -1 on error
                case "silhouette":
                    return new DotNet().IsImageSilhouette(args[1]).ToString();
                // cleanupcloud: empties LocalBasePath\_cloud (only for a Windows-style base path: drive or UNC; under Mono with
                // MONO_IOMAP=all the UNC form \\tmp\... of a local folder); what is left in it
                case "cleanupcloud":
                    {
                        new DotNet().CleanUpCloudFolder();
                        string cloud = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, "_cloud");
                        return "left in " + cloud + ": " + string.Join(", ", System.Linq.Enumerable.Select(System.IO.Directory.GetFileSystemEntries(cloud), System.IO.Path.GetFileName));
                    }
                // deletesent: deletes the sent dictations (NetBasePath\<folder>\send) older than ini DelSendedDicInMonths months,
                // once a day (ini ProvedDeleteSendedDate); the sent dictations left
                case "deletesent":
                    {
                        new DotNet().DeleteSendedFilesInMonths();
                        var left = new System.Collections.Generic.List<string>();
                        foreach (string folder in System.IO.Directory.GetDirectories(ValreRiaIni.NetBasePath))
                            if (System.IO.Directory.Exists(System.IO.Path.Combine(folder, "send")))
                                left.AddRange(System.Linq.Enumerable.Select(System.IO.Directory.GetFiles(System.IO.Path.Combine(folder, "send")), System.IO.Path.GetFileName));
                        return "months: " + ValreRiaIni.DelSendedDicInMonths + ", checked on day: " + ValreRiaIni.ProvedDeleteSendedDate + ", left: " + string.Join(", ", left);
                    }
                // logdelete <path> <routine> <caller> [text] / logmove <path> <routine> <caller> <destination> [text]: the removal
                // log line (Net/Loc by the path; <base>\_DNData\RemovalsLog yyyy-MM.txt); the logger's error or the line written
                case "logdelete":
                case "logmove":
                    {
                        IDotNet dotNet = new DotNet();
                        string error = job == "logdelete" ? dotNet.LogDeletion(args[1], args[2], args[3], args.Length > 4 ? args[4] : null)
                            : dotNet.LogMove(args[1], args[2], args[3], args[4], args.Length > 5 ? args[5] : null);
                        if (error != null)
                            return "error: " + error;
                        string log = null;
                        foreach (string basePath in new[] { ValreRiaIni.NetBasePath, ValreRiaIni.LocalBasePath })
                        {
                            string file = System.IO.Path.Combine(basePath, "_DNData", "RemovalsLog " + DateTime.Now.ToString("yyyy\\-MM") + ".txt");
                            if (System.IO.File.Exists(file) && (log == null || System.IO.File.GetLastWriteTime(file) > System.IO.File.GetLastWriteTime(log)))
                                log = file;
                        }
                        return log + ": " + System.Linq.Enumerable.Last(System.IO.File.ReadAllLines(log));
                    }
                // exists <path>: the timed (2 s) existence checks: file (wildcards allowed), file by pattern, folder, drive
                case "exists":
                    {
                        IDotNet dotNet = new DotNet();
                        return "file: " + dotNet.FileExists(args[1]) + ", specific file: " + dotNet.SpecificFileExists(args[1]) + ", folder: " + dotNet.DirectoryExists(args[1]) + ", drive: " + dotNet.DriveExists(args[1]);
                    }
                // stereocheck: reverts the stereo conference recording settings (ini StereoConferenceMode "previous ...") when the
                // recording device is not stereo; the recording settings after
                case "stereocheck":
                    {
                        string before = ValreRiaIni.StereoConferenceMode;
                        new DotNet().CheckRevertStereoConferenceMode();
                        return "was: \"" + before + "\", now: \"" + ValreRiaIni.StereoConferenceMode + "\", RecFormat=" + ValreRiaIni.RecFormat + " ConferenceRecord=" + ValreRiaIni.ConferenceRecord + " ConferenceSplitingTime=" + ValreRiaIni.ConferenceSplitingTime;
                    }
                // channelmessage <last checked> <user> <folder> <auto send>: the send-mode box of a folder; the usage note
                // (WPF) is shown unless ini DontShowSendAutomaticallyMsgAgain/DontShowSendManuallyMsgAgain suppresses it
                case "channelmessage":
                    return new DotNet().SetChannelMessage(bool.Parse(args[1]), args[2], args[3], bool.Parse(args[4])).ToString();
                // samepath <path 1> <path 2>: path identity as the host asks it, and the ini's base folders compared
                case "samepath":
                    {
                        IDotNet dotNet = new DotNet();
                        return "identical: " + dotNet.ArePathsIdentical(args[1], args[2]) + ", local=net: " + dotNet.IsLocalNetPathIdentical
                            + ", local=normal net: " + dotNet.IsLocalNormalNetPathIdentical + ", net=normal net: " + dotNet.IsNetNormalNetPathIdentical;
                    }
                default:
                    throw new ArgumentException("unknown job: " + job);
            }
        }
    }
}
