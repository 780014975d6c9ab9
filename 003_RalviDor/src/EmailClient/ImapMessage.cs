/*
 * Represents one message in an IMAP folder, identified by its UID and optional UIDVALIDITY. Its
 * header data, body section texts and attachment lists are filled in later through internal
 * setters, which raise PropertyChanged only when a value actually changes. Operations such as
 * marking read, saving as EML, copying, downloading and saving attachments delegate to the owning
 * account after CheckConnected confirms two things: the folder is open, and the account's message
 * list holds this very instance. Once a raw stream has been handed over through DownloadedStream,
 * several of those operations work on that local copy instead. The copy is parsed into a MIME
 * message on a background task, and every reader of the stream locks it and rewinds it to position
 * zero first.
 */
using LumiSoft.Net.IMAP;
using LumiSoft.Net.IMAP.Client;
using LumiSoft.Net.Mail;
using LumiSoft.Net.MIME;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace RalviDor.EmailClient {
    /// <summary>
    /// Implements both the connected message interface and IDownloadedMessage. The
    /// IDownloadedMessage members are explicit and only work after a download, while the public
    /// ones fall back to the account.
    /// </summary>
    public class ImapMessage : IDownloadedMessage, IMessage, INotifyPropertyChanged, IDisposable {

        #region PUBLIC

        #region Properties

        /// <summary>
        /// Sender, recipient and date data come from the complementary header, so all of these read
        /// null until SetComplementaryInfo has run.
        /// </summary>
        public EmailAddress DeFactoSender => this.Complement?.DeFactoSender;
        public EmailAddress Sender => this.Complement?.Sender;
        public IReadOnlyList<EmailAddress> From => this.Complement?.From;
        public IReadOnlyList<EmailAddress> ReplyTo => this.Complement?.ReplyTo;
        public IReadOnlyList<EmailAddress> To => this.Complement?.To;
        public IReadOnlyList<EmailAddress> Cc => this.Complement?.Cc;
        public IReadOnlyList<EmailAddress> Bcc => this.Complement?.Bcc;
        public DateTime? Date => this.Complement?.Date;
        public DateTime? SentDate => this.Complement?.SentDate;
        public DateTime? ReceivedDate { get; }
        public string Subject => this.Essentials?.Subject;
        /// <summary>
        /// Null means SetBodySections has never run. Otherwise it tells whether an HTML section
        /// string was supplied, and an empty string counts as supplied.
        /// </summary>
        public bool? HasHtmlBody => this.BodySections is null ? null as bool? : this.BodySections.Html != null;
        public bool? HasTextBody => this.BodySections is null ? null as bool? : this.BodySections.Text != null;
        /// <summary>
        /// The three lists are views over one shared array built by SetAttachments, and they stay
        /// null until it first runs.
        /// </summary>
        public IReadOnlyList<IAttachment> Attachments { get; private set; }
        public IReadOnlyList<IAttachment> InlineAttachments { get; private set; }
        public IReadOnlyList<IAttachment> AllAttachments { get; private set; }
        public int? Size { get; }
        /// <summary>
        /// The setter is internal so the account can reflect server flag changes. The event is
        /// raised only when the value differs, so repeated updates with the same flag stay silent.
        /// </summary>
        public bool? IsRead {
            get => this._IsRead;
            internal set {
                if (value != this._IsRead) {
                    this._IsRead = value;
                    this.OnPropertyChanged();
                }
            }
        }
        public bool? MarkedAsDeleted {
            get => this._MarkedAsDeleted;
            internal set {
                if (value != this._MarkedAsDeleted) {
                    this._MarkedAsDeleted = value;
                    this.OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Read from the essential header, whose constructor has already removed one pair of
        /// enclosing angle brackets.
        /// </summary>
        public string MessageId => this.Essentials?.MessageId;
        public string MessageIdFixed => this.Essentials?.MessageIdFixed;
        /// <summary>
        /// Built once from Uid and UidValidity by MakeUniqueId. IsAccountMessage uses this key to
        /// look the message up in the account.
        /// </summary>
        public string UniqueId { get; }
        public string UniqueIdName => "imap:UID";
        public uint Uid { get; }
        public uint? UidValidity { get; }
        public IAccount Account => this.Folder.Account;
        public IFolder Folder { get; }
        /// <summary>
        /// True only while the folder is open and the account still returns this same object for
        /// UniqueId.
        /// </summary>
        public bool IsConnected => this.Folder.IsOpen && this.IsAccountMessage();
        /// <summary>
        /// Needs both the complementary header and a completed SetAttachments call, since
        /// SetAttachments is what creates the backing array.
        /// </summary>
        public bool IsHeaderComplete => this.Complement != null && this._AllAttachments != null;
        public bool IsDownloaded => this.Downloaded != null;
        public bool IsDisposed => this.Downloaded == null;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Leaves header, body and attachment data empty; they arrive later through the internal
        /// Set methods.
        /// </summary>
        public ImapMessage(IFolder folder, uint uid, uint? uidValidity, DateTime? receivedDate, int? size, bool? isRead, bool? markedAsDeleted) {

            this.Folder = folder;
            this.Uid = uid;
            this.UidValidity = uidValidity;
            this.UniqueId = MakeUniqueId(this.Uid, this.UidValidity);
            this.ReceivedDate = receivedDate;
            this.Size = size;
            this._IsRead = isRead;
            this._MarkedAsDeleted = markedAsDeleted;
        }

        /// <summary>
        /// Assigns the backing field rather than the Essentials property, so no PropertyChanged is
        /// raised while the object is still being built.
        /// </summary>
        public ImapMessage(IFolder folder, uint uid, uint? uidValidity, DateTime? receivedDate, int? size, bool? isRead, bool? markedAsDeleted, string messageId, string subject) :
            this(folder, uid, uidValidity, receivedDate, size, isRead, markedAsDeleted) =>
            this._Essentials = new EssentialHeader(messageId, subject);
        /// <summary>
        /// Interlocked.Exchange clears the local copy before disposing it, so concurrent or
        /// repeated calls dispose it only once.
        /// </summary>
        public void Dispose() =>
            Interlocked.Exchange(ref this._Downloaded, null)?.Dispose();
        public bool IsHidden() =>
            this.Account.IsHidden(this);
        /// <summary>
        /// Wraps the message in a one-element array because the folder marks messages in batches.
        /// CheckConnected throws before any folder call when the message is not connected.
        /// </summary>
        public void SetRead(bool isRead) {
            var account = this.CheckConnected("SetRead");
            if (isRead)
                this.Folder.SetRead(new IMessage[] { this });
            else
                this.Folder.SetUnread(new IMessage[] { this });
        }
        public IQueuedOperation SetReadAsync(bool isRead) {
            var account = this.CheckConnected("SetRead");
            return isRead ? this.Folder.SetReadAsync(new IMessage[] { this }) : this.Folder.SetUnreadAsync(new IMessage[] { this });
        }
        /// <summary>
        /// With no local copy, the account performs the save after the connection check. With a
        /// local copy, the file is written from the downloaded stream and no connection is needed.
        /// </summary>
        public void SaveAsEml(string emlFilePath) {
            var downloaded = this.Downloaded;
            if (downloaded is null) {
                var account = this.CheckConnected("SaveAsEml");
                account.SaveAsEml(this, emlFilePath);
            } else {
                if (emlFilePath is null)
                    throw new ArgumentNullException(nameof(emlFilePath));
                var stream = downloaded.Stream;
                // Locks the stream because the background parser in DownloadedMessage and the
                // other copy operations also reposition it.
                lock (stream) {
                    stream.Position = 0L;
                    using (var file = new FileStream(emlFilePath, FileMode.Create))
                        stream.CopyTo(file);
                }
            }
        }
        /// <summary>
        /// A downloaded message skips the connection check and hands the work to its account
        /// directly, so it can be saved even when the folder is closed.
        /// </summary>
        public IQueuedOperation SaveAsEmlAsync(string emlFilePath) {
            var account = this.IsDownloaded ? this.Account : this.CheckConnected("SaveAsEml");
            return account.SaveAsEmlAsync(this, emlFilePath);
        }

        public void CopyTo(Stream destination) {
            var downloaded = this.Downloaded;
            if (downloaded is null) {
                var account = this.CheckConnected("CopyTo");
                account.CopyToStream((IMessage) this, destination);
            } else {
                if (destination is null)
                    throw new ArgumentNullException(nameof(destination));
                // Checked before the lock is taken, so an unwritable destination throws without
                // the downloaded stream being touched.
                if (!destination.CanWrite)
                    throw new ArgumentOutOfRangeException(nameof(destination), "The destination Stream does not support writing.");
                var stream = downloaded.Stream;
                lock (stream) {
                    stream.Position = 0L;
                    stream.CopyTo(destination);
                }
            }
        }
        public IQueuedOperation CopyToAsync(Stream destination) {
            var account = this.IsDownloaded ? this.Account : this.CheckConnected("CopyTo");
            return account.CopyToStreamAsync((IMessage) this, destination);
        }
        /// <summary>
        /// Returns this instance itself when already downloaded, because the class also implements
        /// IDownloadedMessage.
        /// </summary>
        public IDownloadedMessage Download() =>
            this.IsDownloaded ? this : this.CheckConnected("Download").Download(this);
        public IQueuedOperation<IDownloadedMessage> DownloadAsync() {
            var account = this.IsDownloaded ? this.Account : this.CheckConnected("Download");
            return account.DownloadAsync(this);
        }
        /// <summary>
        /// When downloaded, the cast selects the explicit IDownloadedMessage implementation below,
        /// which reads the parsed local copy instead of asking the account.
        /// </summary>
        public IMessageBody GetBody() =>
            this.IsDownloaded ? ((IDownloadedMessage) this).GetBody() : this.CheckConnected("GetBody").GetBody(this);
        public IQueuedOperation<IMessageBody> GetBodyAsync() {
            var account = this.IsDownloaded ? this.Account : this.CheckConnected("GetBody");
            return account.GetBodyAsync(this);
        }
        /// <summary>
        /// Unlike the IDownloadedMessage variants, these public save methods always require a
        /// connection, even when a local copy exists.
        /// </summary>
        public void SaveAttachments(string folderPath) {
            var account = this.CheckConnected("SaveAttachments");
            account.SaveAttachments((IMessage) this, folderPath);
        }
        public void SaveAttachments(string folderPath, Func<IAttachment, string> filenameMapping) {
            var account = this.CheckConnected("SaveAttachments");
            account.SaveAttachments((IMessage) this, folderPath, filenameMapping);
        }
        public IQueuedOperation SaveAttachmentsAsync(string folderPath) {
            var account = this.CheckConnected("SaveAttachments");
            return account.SaveAttachmentsAsync((IMessage) this, folderPath);
        }
        public IQueuedOperation SaveAttachmentsAsync(string folderPath, Func<IAttachment, string> filenameMapping) {
            var account = this.CheckConnected("SaveAttachments");
            return account.SaveAttachmentsAsync((IMessage) this, folderPath, filenameMapping);
        }
        public void SaveInlineAttachments(string folderPath) {
            var account = this.CheckConnected("SaveInlineAttachments");
            account.SaveInlineAttachments((IMessage) this, folderPath);
        }
        public void SaveInlineAttachments(string folderPath, Func<IAttachment, string> filenameMapping) {
            var account = this.CheckConnected("SaveInlineAttachments");
            account.SaveInlineAttachments((IMessage) this, folderPath, filenameMapping);
        }
        public IQueuedOperation SaveInlineAttachmentsAsync(string folderPath) {
            var account = this.CheckConnected("SaveInlineAttachments");
            return account.SaveInlineAttachmentsAsync((IMessage) this, folderPath);
        }
        public IQueuedOperation SaveInlineAttachmentsAsync(string folderPath, Func<IAttachment, string> filenameMapping) {
            var account = this.CheckConnected("SaveInlineAttachments");
            return account.SaveInlineAttachmentsAsync((IMessage) this, folderPath, filenameMapping);
        }
        public void SaveAllAttachments(string folderPath) {
            var account = this.CheckConnected("SaveAllAttachments");
            account.SaveAllAttachments((IMessage) this, folderPath);
        }
        public void SaveAllAttachments(string folderPath, Func<IAttachment, string> filenameMapping) {
            var account = this.CheckConnected("SaveAllAttachments");
            account.SaveAllAttachments((IMessage) this, folderPath, filenameMapping);
        }
        public IQueuedOperation SaveAllAttachmentsAsync(string folderPath) {
            var account = this.CheckConnected("SaveAllAttachments");
            return account.SaveAllAttachmentsAsync((IMessage) this, folderPath);
        }
        public IQueuedOperation SaveAllAttachmentsAsync(string folderPath, Func<IAttachment, string> filenameMapping) {
            var account = this.CheckConnected("SaveAllAttachments");
            return account.SaveAllAttachmentsAsync((IMessage) this, folderPath, filenameMapping);
        }
        /// <summary>
        /// Throws through CheckDownloaded when no local copy exists. Reading downloaded.Message may
        /// block until background parsing has finished.
        /// </summary>
        IMessageBody IDownloadedMessage.GetBody() {
            var downloaded = this.CheckDownloaded("IDownloadedMessage.GetBody");
            var multipartHtml = default(string);
            var multipartText = default(string);
            // Walks every entity of the parsed message and keeps the first text/plain and the
            // first text/html part, comparing media types case-insensitively. All other parts
            // reach the continue.
            foreach (var part in downloaded.Message.GetAllEntities(false)) {
                if (multipartText is null && MIME_MediaTypes.Text.plain.Equals(part.Body.MediaType, StringComparison.OrdinalIgnoreCase))
                    multipartText = ((MIME_b_Text) part.Body).Text;
                else if (multipartHtml is null && MIME_MediaTypes.Text.html.Equals(part.Body.MediaType, StringComparison.OrdinalIgnoreCase))
                    multipartHtml = ((MIME_b_Text) part.Body).Text;
                else
                    continue;
                // Stops once both are found, so later alternatives cannot replace them. If neither
                // exists, both stay null.
                if (!(multipartText is null) && !(multipartHtml is null))
                    break;
            }
            // The last argument tells MessageBody whether a plain-text part was found.
            return new MessageBody(this, multipartHtml, multipartText, multipartText != null);
        }
        /// <summary>
        /// These explicit implementations share SaveDownloadedAttachments. The nullable flag is
        /// false for regular attachments, true for inline only and null for all.
        /// </summary>
        string[] IDownloadedMessage.SaveAttachments(string folderPath) =>
            this.SaveDownloadedAttachments(folderPath, null, false, "IDownloadedMessage.SaveAttachments");
        string[] IDownloadedMessage.SaveAttachments(string folderPath, Func<IAttachment, string> filenameMapping) =>
            this.SaveDownloadedAttachments(folderPath, filenameMapping, false, "IDownloadedMessage.SaveAttachments");
        string[] IDownloadedMessage.SaveInlineAttachments(string folderPath) =>
            this.SaveDownloadedAttachments(folderPath, null, true, "IDownloadedMessage.SaveInlineAttachments");
        string[] IDownloadedMessage.SaveInlineAttachments(string folderPath, Func<IAttachment, string> filenameMapping) =>
            this.SaveDownloadedAttachments(folderPath, filenameMapping, true, "IDownloadedMessage.SaveInlineAttachments");
        string[] IDownloadedMessage.SaveAllAttachments(string folderPath) =>
            this.SaveDownloadedAttachments(folderPath, null, null, "IDownloadedMessage.SaveAllAttachments");
        string[] IDownloadedMessage.SaveAllAttachments(string folderPath, Func<IAttachment, string> filenameMapping) =>
            this.SaveDownloadedAttachments(folderPath, filenameMapping, null, "IDownloadedMessage.SaveAllAttachments");
        /// <summary>
        /// Example: uid 42 with validity 7 gives "42/7", and without a validity it is just "42".
        /// TryParseUniqueId reverses this.
        /// </summary>
        public static string MakeUniqueId(uint uid, uint? uidValidity) =>
            uidValidity is null ? uid.ToString() : $"{uid}/{uidValidity.Value}";
        public static bool TryParseUniqueId(string value, out uint uid, out uint? uidValidity) {
            uid = 0U;
            uidValidity = null;
            if (value is null)
                return false;
            // Splits at the first slash only. For example, "42/7/9" yields "42" and "7/9", and the
            // second part then fails to parse.
            var split = value.Split(new[] { '/' }, 2);
            // NumberStyles.None accepts plain digits only, so signs, spaces or thousands
            // separators make parsing fail.
            const NumberStyles digits = NumberStyles.None;
            var invariant = NumberFormatInfo.InvariantInfo;
            if (split.Length == 1)
                return uint.TryParse(split[0], digits, invariant, out uid);
            // Parses the validity first, then the uid. The tuple expression assigns uidValidity
            // only when both parse, so on failure it stays null. Example: "42/7" gives uid 42 and
            // uidValidity 7, while "42/x" returns false with uid 0.
            return uint.TryParse(split[1], digits, invariant, out var ValidityUid) && uint.TryParse(split[0], digits, invariant, out uid) && (uidValidity = ValidityUid, true).Item2;
        }

        #endregion Methods

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #endregion PUBLIC

        #region INTERNAL

        /// <summary>
        /// Wrapping the given stream starts background parsing. Through the Downloaded setter, the
        /// previous copy is disposed, and assigning null simply discards the local copy.
        /// </summary>
        internal Stream DownloadedStream {
            set => this.Downloaded = value is null ? null : new DownloadedMessage(value);
        }

        #region Methods

        /// <summary>
        /// Replaces both values at once; the Essentials setter then announces only the ones that
        /// differ.
        /// </summary>
        internal void SetEssentialInfo(string messageId, string subject) =>
            this.Essentials = new EssentialHeader(messageId, subject);
        internal void SetComplementaryInfo(EmailAddress sender, IReadOnlyList<EmailAddress> from, IReadOnlyList<EmailAddress> replyTo, IReadOnlyList<EmailAddress> to, IReadOnlyList<EmailAddress> cc, IReadOnlyList<EmailAddress> bcc, DateTime? date, DateTime? sentDate) => this.Complement = new ComplementaryHeader(sender, from, replyTo, to, cc, bcc, date, sentDate);
        internal void SetBodySections(string text, string html) =>
            this.BodySections = new BodyPartSections { Text = text, Html = html };
        /// <summary>
        /// Returns false with both outputs null when the sections were never set. When it returns
        /// true, either string may still be null.
        /// </summary>
        internal bool TryGetBodySections(out string text, out string html) {
            text = this.BodySections?.Text;
            html = this.BodySections?.Html;
            return this.BodySections != null;
        }
        /// <summary>
        /// Rebuilds all three attachment views from one sequence, with regular attachments placed
        /// before inline ones in a single backing array.
        /// </summary>
        internal void SetAttachments(IEnumerable<IAttachment> allAttachments) {
            var oldAttachmentsCount = this.Attachments?.Count;
            var oldInlineAttachmentsCount = this.InlineAttachments?.Count;
            var oldAllAttachmentsCount = this.AllAttachments?.Count;
            var wasComplete = this.IsHeaderComplete;
            // Drops null entries and groups the rest by IsInline. A null sequence makes Where
            // throw ArgumentNullException.
            var attachments = allAttachments.Where(attachment => attachment != null).GroupBy(attachment => attachment.IsInline).ToDictionary(group => group.Key, group => group.ToArray());

            if (!attachments.TryGetValue(false, out var attachmentsOnly))
                attachmentsOnly = null;
            if (!attachments.TryGetValue(true, out var inlineAttachments))
                inlineAttachments = null;
            if (attachmentsOnly != null) {
                if (inlineAttachments is null) {
                    // With no inline items, the regular array itself becomes the backing array,
                    // and Attachments and AllAttachments are the same segment.
                    this._AllAttachments = attachmentsOnly;
                    this.InlineAttachments = new ArraySegment<IAttachment>(Array.Empty<IAttachment>());
                    this.AllAttachments = this.Attachments = new ArraySegment<IAttachment>(this._AllAttachments);
                } else {
                    // Example: two regular attachments and one inline give a three-slot array.
                    // Attachments covers slots 0–1, InlineAttachments slot 2, and AllAttachments
                    // all three.
                    this._AllAttachments = new IAttachment[attachmentsOnly.Length + inlineAttachments.Length];
                    attachmentsOnly.CopyTo(this._AllAttachments, 0);
                    inlineAttachments.CopyTo(this._AllAttachments, attachmentsOnly.Length);
                    this.Attachments = new ArraySegment<IAttachment>(this._AllAttachments, 0, attachmentsOnly.Length);
                    this.InlineAttachments = new ArraySegment<IAttachment>(this._AllAttachments, attachmentsOnly.Length, inlineAttachments.Length);
                    this.AllAttachments = new ArraySegment<IAttachment>(this._AllAttachments);
                }
            } else {
                // With no regular attachments, an empty input leaves one empty array behind all
                // three lists. Inline-only input gives an empty Attachments and lets
                // InlineAttachments and AllAttachments share one segment over the inline array.
                this._AllAttachments = inlineAttachments ?? new IAttachment[0];
                this.Attachments = new ArraySegment<IAttachment>(inlineAttachments is null ? this._AllAttachments : new IAttachment[0]);
                this.AllAttachments = this.InlineAttachments = inlineAttachments is null ?
                                                               this.Attachments :
                                                               new ArraySegment<IAttachment>(this._AllAttachments);
            }

            // Notifications compare only counts, so replacing the lists with the same number of
            // different attachments raises nothing. The first call raises all three, since the old
            // counts were null.
            if (oldAttachmentsCount != this.Attachments.Count)
                this.OnPropertyChanged(nameof(this.Attachments));
            if (oldInlineAttachmentsCount != this.InlineAttachments.Count)
                this.OnPropertyChanged(nameof(this.InlineAttachments));
            if (oldAllAttachmentsCount != this.AllAttachments.Count)
                this.OnPropertyChanged(nameof(this.AllAttachments));
            // IsHeaderComplete depends on the backing array, so the first call completes the
            // header if the complementary header is already set.
            if (!wasComplete && this.IsHeaderComplete)
                this.OnPropertyChanged(nameof(this.IsHeaderComplete));
        }

        #endregion Methods

        #endregion INTERNAL

        #region PRIVATE

        /// <summary>
        /// Null until SetBodySections runs; HasHtmlBody and HasTextBody report null while it is.
        /// </summary>
        private BodyPartSections BodySections;
        private bool? _IsRead;
        private bool? _MarkedAsDeleted;
        private EssentialHeader _Essentials;

        #region Nested Type(s)

        /// <summary>
        /// Immutable pair replaced as a whole, so readers never see a message id from one call and
        /// a subject from another.
        /// </summary>
        private class EssentialHeader {

            public readonly string MessageId, Subject;

            /// <summary>
            /// Computed on every read from the stripped id through MathD.IdToPath.
            /// </summary>
            public string MessageIdFixed => MathD.IdToPath(this.MessageId);

            public EssentialHeader(string messageId, string subject) {
                // Example: "<abc@host>" becomes "abc@host". Ids without both brackets, empty
                // strings and null are kept unchanged.
                this.MessageId = messageId?.Length > 0 && messageId[0] == '<' && messageId[messageId.Length - 1] == '>' ? messageId.Substring(1, messageId.Length - 2) : messageId;
                this.Subject = subject;
            }

        }
        /// <summary>
        /// Immutable snapshot of address and date headers, replaced as a whole by
        /// SetComplementaryInfo.
        /// </summary>
        private class ComplementaryHeader {

            public readonly EmailAddress Sender;
            public readonly IReadOnlyList<EmailAddress> From, ReplyTo, To, Cc, Bcc;
            public readonly DateTime? Date, SentDate;

            /// <summary>
            /// Falls back to the first From address when no Sender is set, and is null if From is
            /// also null or empty.
            /// </summary>
            public EmailAddress DeFactoSender => this.Sender ?? this.From?.FirstOrDefault();

            public ComplementaryHeader(EmailAddress sender, IReadOnlyList<EmailAddress> from, IReadOnlyList<EmailAddress> replyTo, IReadOnlyList<EmailAddress> to, IReadOnlyList<EmailAddress> cc, IReadOnlyList<EmailAddress> bcc, DateTime? date, DateTime? sentDate) {
                this.Sender = sender;
                this.From = from;
                this.ReplyTo = replyTo;
                this.To = to;
                this.Cc = cc;
                this.Bcc = bcc;
                this.Date = date;
                this.SentDate = sentDate;
            }

        }
        /// <summary>
        /// Holds the text and HTML section strings recorded by SetBodySections; either may be null.
        /// </summary>
        private class BodyPartSections {

            public string Text, Html;

        }
        /// <summary>
        /// Owns the raw message stream and the MIME message parsed from it. Dispose releases both
        /// through Interlocked.Exchange, so each is disposed at most once.
        /// </summary>
        private class DownloadedMessage : IDisposable {

            #region Fields

            private Stream _Stream;
            private Mail_Message _Message;

            #endregion Fields

            #region Private

            public Stream Stream => this._Stream;
            /// <summary>
            /// Returns the parsed message if present; otherwise it blocks on the parsing task's
            /// Result, where a parse failure surfaces as an AggregateException. The second read of
            /// _Message covers the moment the task has stored its result and cleared MessageParser.
            /// </summary>
            public Mail_Message Message => this._Message ?? this.MessageParser?.Result ?? this._Message;

            #endregion Stream

            #region Task<Mail_Message>

            private Task<Mail_Message> MessageParser;

            #endregion Task<Mail_Message>

            #region Methods

            public DownloadedMessage(Stream stream) {
                this._Stream = stream;
                // Parsing runs on the thread pool so that taking over a stream returns at once.
                // Like the copy methods, it locks the stream and rewinds it.
                this.MessageParser = Task.Run(() => {
                    Mail_Message message;
                    lock (stream) {
                        stream.Position = 0L;
                        message = Mail_Message.ParseFromStream(stream);
                    }

                    // If Dispose ran during parsing, _Stream is already null, so the fresh message
                    // is disposed instead of being kept.
                    if (this._Stream == null)
                        message.Dispose();
                    else
                        this._Message = message;
                    // Clearing the task lets Message read _Message directly from then on.
                    this.MessageParser = null;
                    return message;
                });
            }

            #endregion Methods

            #region IDisposable Support

            /// <summary>
            /// Nulls each field before disposing it, so a parse that finishes afterwards sees
            /// _Stream as null and disposes its own result.
            /// </summary>
            public void Dispose() {
                Interlocked.Exchange(ref this._Stream, null)?.Dispose();
                Interlocked.Exchange(ref this._Message, null)?.Dispose();
            }

            #endregion IDisposable Support

        }

        #endregion Nested Type(s)

        #region Private

        #region Methods

        /// <summary>
        /// Replacing the value disposes the previous copy, including when null is assigned.
        /// </summary>
        private DownloadedMessage Downloaded {
            get => this._Downloaded;
            set => Interlocked.Exchange(ref this._Downloaded, value)?.Dispose();
        }
        /// <summary>
        /// Announces MessageId and Subject separately, comparing string values, so only the fields
        /// that differ raise events.
        /// </summary>
        private EssentialHeader Essentials {
            get => this._Essentials;
            set {
                var old = this._Essentials;
                this._Essentials = value;
                if ((value?.MessageId) != (old?.MessageId))
                    this.OnPropertyChanged(nameof(this.MessageId));
                if ((value?.Subject) != (old?.Subject))
                    this.OnPropertyChanged(nameof(this.Subject));
            }
        }
        /// <summary>
        /// List properties are compared by reference, so a new list with equal addresses still
        /// raises its event.
        /// </summary>
        private ComplementaryHeader Complement {
            get => this._Complement;
            set {
                var wasComplete = this.IsHeaderComplete;
                var old = this._Complement;
                this._Complement = value;
                // When the header is cleared, the IsHeaderComplete change is raised before any
                // field event. When the header is first completed, that event comes last, so
                // handlers can already read the new field values.
                if (wasComplete && !this.IsHeaderComplete)
                    this.OnPropertyChanged(nameof(this.IsHeaderComplete));
                if (value?.DeFactoSender != old?.DeFactoSender)
                    this.OnPropertyChanged(nameof(this.DeFactoSender));
                if ((value?.Sender) != (old?.Sender))
                    this.OnPropertyChanged(nameof(this.Sender));
                if ((value?.From) != (old?.From))
                    this.OnPropertyChanged(nameof(this.From));
                if ((value?.ReplyTo) != (old?.ReplyTo))
                    this.OnPropertyChanged(nameof(this.ReplyTo));
                if ((value?.To) != (old?.To))
                    this.OnPropertyChanged(nameof(this.To));
                if ((value?.Cc) != (old?.Cc))
                    this.OnPropertyChanged(nameof(this.Cc));
                if ((value?.Bcc) != (old?.Bcc))
                    this.OnPropertyChanged(nameof(this.Bcc));
                if ((value?.Date) != (old?.Date))
                    this.OnPropertyChanged(nameof(this.Date));
                if ((value?.SentDate) != (old?.SentDate))
                    this.OnPropertyChanged(nameof(this.SentDate));
                if (!wasComplete && this.IsHeaderComplete)
                    this.OnPropertyChanged(nameof(this.IsHeaderComplete));
            }
        }

        /// <summary>
        /// Returns the account so callers can chain the delegated call. The two checks give
        /// separate messages for a closed folder and for a message no longer held in the account's
        /// list.
        /// </summary>
        private IAccount CheckConnected(string nameOfOperation) {
            if (!this.Folder.IsOpen)
                throw new InvalidOperationException($"{nameOfOperation} requires this Message's Folder being open, i.e. Folder.IsOpen. Try calling Folder.Open first.");
            if (!this.IsAccountMessage())
                throw new InvalidOperationException($"{nameOfOperation} requires this Message residing in the open Folder, i.e. IsConnected. Try calling Account.GetFilteredMessages first.");
            return this.Account;
        }
        private bool IsAccountMessage() {
            // Requires the account to keep a message list and to return this same instance for
            // UniqueId. A different object with the same id counts as not connected.
            return this.Account.MaintainsMessageList && this.Account.GetMessage(this.UniqueId) == this;
        }
        /// <summary>
        /// CallerMemberName supplies the calling property's name when invoked from a setter. Any
        /// exception thrown by a handler is caught and discarded, so it never reaches the setter.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            try { this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); } catch {  }
        }

        /// <summary>
        /// Saves attachments of the parsed local copy into folderPath and returns the full paths
        /// written. The flag is false for regular, true for inline only, and null for all.
        /// </summary>
        private string[] SaveDownloadedAttachments(string folderPath, Func<IAttachment, string> filenameMapping, bool? inlineOnlyOrBoth, string operationName) {
            // Replaces each listed character with an underscore, e.g. "a:b?.txt" becomes
            // "a_b_.txt"; null stays null so the next fallback applies.
            string ReplaceInvalidChars(string value) => value is null ? null : ":\\/\"*?<|>".Aggregate(value, (l, p) => l.Replace(p, '_'));

            var downloaded = this.CheckDownloaded(operationName);
            // Creates the folder, including missing parents, and does nothing if it already
            // exists.
            Directory.CreateDirectory(folderPath);
            var mail = downloaded.Message;
            // The first argument is true for the inline-only and all cases, and false only when
            // regular attachments alone are wanted.
            var all = mail.GetAttachments(inlineOnlyOrBoth != false, false);
            var allAttachments = new List<string>(all.Length);
            var multiSections = new Dictionary<MIME_Entity, string>();
            // Computes the IMAP section number of an entity from its position among its parent's
            // parts, caching each parent's number in multiSections. It returns null when an
            // ancestor is not multipart.
            string GetBodySection(MIME_Entity entity) {
                if (entity.Parent is null) // This is a top-level entity
                    return "";
                if (!(entity.Parent.Body is MIME_b_Multipart multi))
                    return null;
                for (int i = 0; i < multi.BodyParts.Count; ++i) {
                    if (multi.BodyParts[i] == entity) {
                        if (!multiSections.TryGetValue(entity.Parent, out var sec))
                            multiSections[entity.Parent] = sec = GetBodySection(entity.Parent);
                        // Example: the second child of the root's first part gets "1.2". The root
                        // yields "", its first child "1", and then ".2" is appended.
                        return sec is null ? null : sec + (sec.Length == 0 ? "" : ".") + (i + 1);
                    }
                }
                return null;
            }
            foreach (var entity in all) {
                // Skips entities whose body is neither singlepart, message/rfc822 nor a delivery
                // status; a null entity is skipped too.
                if (!(entity?.Body is MIME_b_SinglepartBase) && !(entity?.Body is MIME_b_MessageRfc822) && !(entity?.Body is MIME_b_MessageDeliveryStatus))
                    continue; // Neither a singlepart, nor a message nor delivery statut => Junk
                // In inline-only mode, entities without an inline disposition are skipped even if
                // the library returned them.
                if (inlineOnlyOrBoth == true && entity.ContentDisposition?.DispositionType != MIME_DispositionTypes.Inline)
                    continue; // Seeking for inline but not inline => skip
                var attachmentFilename = entity.ContentDisposition?.Param_FileName;
                var filename = default(string);
                if (filenameMapping != null) {
                    var attachment = default(IAttachment);
                    // Matching by body section finds the attachment object the account built for
                    // this entity, so the mapping receives the same IAttachment the caller sees in
                    // AllAttachments.
                    var bodySection = GetBodySection(entity);
                    if (bodySection != null)
                        attachment = this.AllAttachments.OfType<ImapAttachment>().FirstOrDefault(att => att.BodySection == bodySection);
                    if (attachment is null) {
                        var attachmentName = entity.ContentType?.Param_Name;
                        var attachmentContentId = entity.ContentID;
                        // Falls back to matching content id, name and file name together, but only
                        // when at least one of them is present.
                        attachment = attachmentName is null && attachmentFilename is null && attachmentContentId is null ? null :
                            this.AllAttachments.FirstOrDefault(att => att.ContentId == attachmentContentId && att.Name == attachmentName && att.FileName == attachmentFilename);
                    }
                    if (attachment != null)
                        filename = filenameMapping(attachment);
                }
                // Order of preference: the mapping's result, the sanitized disposition file name,
                // then a numbered name. For example, the third saved file without a name becomes
                // "Attachment_3".
                filename = filename ?? ReplaceInvalidChars(attachmentFilename) ?? $"Attachment_{allAttachments.Count + 1}";
                filename = Path.Combine(folderPath, filename);
                using (var file = new FileStream(filename, FileMode.Create)) {
                    // Single parts are decoded to raw data, embedded messages are serialized
                    // whole, and delivery status reports are written as ASCII text lines.
                    if (entity.Body is MIME_b_SinglepartBase content)
                        Helper.DrainFullStream(content.GetDataStream(), file);
                    else if (entity.Body is MIME_b_MessageRfc822 message)
                        message.Message.ToStream(file);
                    else if (entity.Body is MIME_b_MessageDeliveryStatus notification) {
                        using (var writer = new StreamWriter(file, System.Text.Encoding.ASCII)) {
                            writer.WriteLine(notification.MessageFields);
                            foreach (var recipient in notification.RecipientBlocks)
                                writer.WriteLine(recipient);
                        }
                    }
                }
                // Records the full path; the returned array lists the saved files in the order
                // they were written.
                allAttachments.Add(filename);
            }
            return allAttachments.ToArray();
        }
        /// <summary>
        /// Returns the local copy or throws InvalidOperationException naming the requested
        /// operation.
        /// </summary>
        private DownloadedMessage CheckDownloaded(string operationName) {
            var downloaded = this.Downloaded;
            return downloaded ?? throw new InvalidOperationException($"{operationName} requires the Message having been downloaded, i.e. IsDownloaded. Try calling Download first.");
        }

        #endregion Methods

        #region Fields

        private ComplementaryHeader _Complement;
        /// <summary>
        /// Backing array behind all three attachment lists. It is non-null once SetAttachments has
        /// run, which is what IsHeaderComplete checks.
        /// </summary>
        private IAttachment[] _AllAttachments;
        /// <summary>
        /// Swapped only through Interlocked.Exchange in Dispose and in the Downloaded setter.
        /// </summary>
        private DownloadedMessage _Downloaded;

        #endregion Fields

        #endregion Private

        #endregion PRIVATE

    }

}
