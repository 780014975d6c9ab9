// Stand-in for LumiSoft.Net.IMAP and .IMAP.Client: the IMAP client calls RalviDor makes (connect,
// STARTTLS, LOGIN, LIST, SELECT, SEARCH, FETCH, STORE, EXPUNGE, CLOSE, NOOP, IDLE) handed to MailKit's
// ImapClient; fetch results and unsolicited EXISTS/EXPUNGE/FETCH are re-shaped into LumiSoft's response
// objects. Written from RalviDor's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LumiSoft.Net.IMAP.Client;
using LumiSoft.Net.MIME;
using LumiSoft.Net.TCP;
using MailKit;
using MailKit.Search;
using MailKit.Security;

namespace LumiSoft.Net.IMAP
{
    public enum IMAP_Flags_SetType { Add, Remove, Replace }

    public class IMAP_t_MsgFlags
    {
        public const string Seen = "\\Seen";
        public const string Answered = "\\Answered";
        public const string Flagged = "\\Flagged";
        public const string Deleted = "\\Deleted";
        public const string Draft = "\\Draft";
        public const string Recent = "\\Recent";
        private readonly string[] flags;
        public IMAP_t_MsgFlags(params string[] flags) { this.flags = flags ?? new string[0]; }
        public bool Contains(string flag) => flags.Any(f => string.Equals(f, flag, StringComparison.OrdinalIgnoreCase));
        public string[] ToArray() => (string[])flags.Clone();
        public override string ToString() => string.Join(" ", flags);

        internal static IMAP_t_MsgFlags From(MessageFlags f, IEnumerable<string> keywords)
        {
            var list = new List<string>();
            if (f.HasFlag(MessageFlags.Seen)) list.Add(Seen);
            if (f.HasFlag(MessageFlags.Answered)) list.Add(Answered);
            if (f.HasFlag(MessageFlags.Flagged)) list.Add(Flagged);
            if (f.HasFlag(MessageFlags.Deleted)) list.Add(Deleted);
            if (f.HasFlag(MessageFlags.Draft)) list.Add(Draft);
            if (f.HasFlag(MessageFlags.Recent)) list.Add(Recent);
            if (keywords != null) list.AddRange(keywords);
            return new IMAP_t_MsgFlags(list.ToArray());
        }
        /// <summary>
        /// \Recent and any keywords are dropped here, so a STORE only sends the system flags.
        /// LumiSoft sends every flag string it was given.
        /// </summary>
        internal MessageFlags ToMailKit()
        {
            MessageFlags f = MessageFlags.None;
            if (Contains(Seen)) f |= MessageFlags.Seen;
            if (Contains(Answered)) f |= MessageFlags.Answered;
            if (Contains(Flagged)) f |= MessageFlags.Flagged;
            if (Contains(Deleted)) f |= MessageFlags.Deleted;
            if (Contains(Draft)) f |= MessageFlags.Draft;
            return f;
        }
    }

    /// <summary>A sequence set such as "1:*", "5" or "3,7:9"; '*' is the highest number.</summary>
    public class IMAP_t_SeqSet
    {
        internal List<KeyValuePair<long, long>> Ranges { get; } = new List<KeyValuePair<long, long>>();
        public static IMAP_t_SeqSet Parse(string value)
        {
            var set = new IMAP_t_SeqSet();
            foreach (string item in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] ends = item.Split(':');
                long start = ParseNumber(ends[0]);
                long end = ends.Length > 1 ? ParseNumber(ends[1]) : start;
                set.Ranges.Add(new KeyValuePair<long, long>(Math.Min(start, end), Math.Max(start, end)));
            }
            return set;
        }
        private static long ParseNumber(string value) => value.Trim() == "*" ? long.MaxValue : long.Parse(value.Trim(), CultureInfo.InvariantCulture);
        public override string ToString() => string.Join(",", Ranges.Select(r => (r.Key == long.MaxValue ? "*" : r.Key.ToString()) + (r.Key == r.Value ? "" : ":" + (r.Value == long.MaxValue ? "*" : r.Value.ToString()))));
    }

    // ---- fetch items (what to fetch) ----

    public abstract class IMAP_t_Fetch_i { }
    public class IMAP_t_Fetch_i_Uid : IMAP_t_Fetch_i { }
    public class IMAP_t_Fetch_i_Flags : IMAP_t_Fetch_i { }
    public class IMAP_t_Fetch_i_InternalDate : IMAP_t_Fetch_i { }
    public class IMAP_t_Fetch_i_Rfc822Size : IMAP_t_Fetch_i { }
    public class IMAP_t_Fetch_i_BodyStructure : IMAP_t_Fetch_i { }

    /// <summary>BODY.PEEK[section]; the whole message when section is null or empty.</summary>
    public class IMAP_t_Fetch_i_BodyPeek : IMAP_t_Fetch_i
    {
        public IMAP_t_Fetch_i_BodyPeek() : this(null, -1, -1) { }
        /// <summary>Partial fetches (offset, maxCount) are not made: the whole section is read.</summary>
        public IMAP_t_Fetch_i_BodyPeek(string section, int offset, int maxCount) { Section = section; }
        public string Section { get; }
    }

    /// <summary>BODY[section]: as BODY.PEEK, and the message is flagged \Seen.</summary>
    public class IMAP_t_Fetch_i_Body : IMAP_t_Fetch_i_BodyPeek
    {
        public IMAP_t_Fetch_i_Body() : base() { }
        public IMAP_t_Fetch_i_Body(string section, int offset, int maxCount) : base(section, offset, maxCount) { }
    }

    // ---- responses ----

    public abstract class IMAP_r_u { }

    public class IMAP_r_u_List : IMAP_r_u
    {
        public IMAP_r_u_List(string folderName, char delimiter, string[] attributes) { FolderName = folderName; HierarchyDelimiter = delimiter; FolderAttributes = attributes; }
        public string FolderName { get; }
        public char HierarchyDelimiter { get; }
        public string[] FolderAttributes { get; }
    }

    public class IMAP_r_u_Exists : IMAP_r_u
    {
        public IMAP_r_u_Exists(int count) { MessageCount = count; }
        public int MessageCount { get; }
    }

    public class IMAP_r_u_Recent : IMAP_r_u
    {
        public IMAP_r_u_Recent(int count) { MessageCount = count; }
        public int MessageCount { get; }
    }

    public class IMAP_r_u_Expunge : IMAP_r_u
    {
        public IMAP_r_u_Expunge(int seqNo) { SeqNo = seqNo; }
        public int SeqNo { get; }
    }

    public abstract class IMAP_t_Fetch_r_i { }
    public class IMAP_t_Fetch_r_i_Uid : IMAP_t_Fetch_r_i { public IMAP_t_Fetch_r_i_Uid(long uid) { UID = uid; } public long UID { get; } }
    public class IMAP_t_Fetch_r_i_Flags : IMAP_t_Fetch_r_i { public IMAP_t_Fetch_r_i_Flags(IMAP_t_MsgFlags flags) { Flags = flags; } public IMAP_t_MsgFlags Flags { get; } }
    public class IMAP_t_Fetch_r_i_InternalDate : IMAP_t_Fetch_r_i { public IMAP_t_Fetch_r_i_InternalDate(DateTime date) { Date = date; } public DateTime Date { get; } }
    public class IMAP_t_Fetch_r_i_Rfc822Size : IMAP_t_Fetch_r_i { public IMAP_t_Fetch_r_i_Rfc822Size(int size) { Size = size; } public int Size { get; } }
    public class IMAP_t_Fetch_r_i_Body : IMAP_t_Fetch_r_i
    {
        public IMAP_t_Fetch_r_i_Body(string section, Stream stream) { BodySection = section; Stream = stream; }
        public string BodySection { get; }
        public Stream Stream { get; }
    }

    /// <summary>One part of a BODYSTRUCTURE.</summary>
    public class IMAP_t_Fetch_r_i_BodyStructure_e
    {
        public MIME_h_ContentType ContentType { get; internal set; }
        public MIME_h_ContentDisposition ContentDisposition { get; internal set; }
        public string PartSpecifier { get; internal set; }
        public string ContentID { get; internal set; }
        internal List<IMAP_t_Fetch_r_i_BodyStructure_e> Parts { get; } = new List<IMAP_t_Fetch_r_i_BodyStructure_e>();
        internal bool IsMultipart { get; set; }
    }

    public class IMAP_t_Fetch_r_i_BodyStructure : IMAP_t_Fetch_r_i
    {
        internal IMAP_t_Fetch_r_i_BodyStructure(IMAP_t_Fetch_r_i_BodyStructure_e root) { Message = root; }
        public IMAP_t_Fetch_r_i_BodyStructure_e Message { get; }

        private IEnumerable<IMAP_t_Fetch_r_i_BodyStructure_e> Leaves(IMAP_t_Fetch_r_i_BodyStructure_e e)
            => e.IsMultipart ? e.Parts.SelectMany(Leaves) : new[] { e };

        public IMAP_t_Fetch_r_i_BodyStructure_e[] Attachments => GetAttachments(false);

        /// <summary>Same rule as Mail_Message.GetAttachments: the parts that are files, inline ones when includeInline.</summary>
        public IMAP_t_Fetch_r_i_BodyStructure_e[] GetAttachments(bool includeInline)
        {
            return Leaves(Message).Where(e =>
            {
                var cd = e.ContentDisposition;
                bool isText = "text".Equals(e.ContentType?.Type, StringComparison.OrdinalIgnoreCase);
                if (cd != null && MIME_DispositionTypes.Attachment.Equals(cd.DispositionType, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (cd != null && MIME_DispositionTypes.Inline.Equals(cd.DispositionType, StringComparison.OrdinalIgnoreCase))
                    return includeInline && (e.ContentType?.Param_Name != null || cd.Param_FileName != null || !isText);
                if (e.ContentType?.Param_Name != null || MIME_MediaTypes.Message.rfc822.Equals(e.ContentType?.TypeWithSubtype, StringComparison.OrdinalIgnoreCase))
                    return true;
                return includeInline && e.ContentID != null && !isText;
            }).ToArray();
        }

        private IMAP_t_Fetch_r_i_BodyStructure_e BodyText(string subtype)
            => Leaves(Message).Except(GetAttachments(true)).FirstOrDefault(e => ("text/" + subtype).Equals(e.ContentType?.TypeWithSubtype, StringComparison.OrdinalIgnoreCase));
        public IMAP_t_Fetch_r_i_BodyStructure_e BodyTextEntity => BodyText("plain");
        public IMAP_t_Fetch_r_i_BodyStructure_e BodyTextHtmlEntity => BodyText("html");

        internal static IMAP_t_Fetch_r_i_BodyStructure From(BodyPart body) => body == null ? null : new IMAP_t_Fetch_r_i_BodyStructure(Convert(body));

        private static IMAP_t_Fetch_r_i_BodyStructure_e Convert(BodyPart part)
        {
            IMAP_t_Fetch_r_i_BodyStructure_e e;
            if (part is BodyPartMultipart multi)
            {
                e = new IMAP_t_Fetch_r_i_BodyStructure_e { IsMultipart = true };
                e.Parts.AddRange(multi.BodyParts.Select(Convert));
            }
            else
            {
                var basic = (BodyPartBasic)part;
                e = new IMAP_t_Fetch_r_i_BodyStructure_e { ContentID = basic.ContentId == null ? null : "<" + basic.ContentId.Trim('<', '>') + ">" };
                if (basic.ContentDisposition != null)
                {
                    var cd = new MIME_h_ContentDisposition(basic.ContentDisposition.Disposition);
                    foreach (MimeKit.Parameter p in basic.ContentDisposition.Parameters)
                        cd.Parameters[p.Name] = p.Value;
                    e.ContentDisposition = cd;
                }
            }
            var ct = new MIME_h_ContentType(part.ContentType.MediaType + "/" + part.ContentType.MediaSubtype);
            foreach (MimeKit.Parameter p in part.ContentType.Parameters)
                ct.Parameters[p.Name] = p.Value;
            e.ContentType = ct;
            e.PartSpecifier = part.PartSpecifier;
            return e;
        }
    }

    public class IMAP_r_u_Fetch : IMAP_r_u
    {
        public IMAP_r_u_Fetch(int seqNo) { SeqNo = seqNo; }
        public int SeqNo { get; }
        public IMAP_t_Fetch_r_i_Uid UID { get; internal set; }
        public IMAP_t_Fetch_r_i_Flags Flags { get; internal set; }
        public IMAP_t_Fetch_r_i_InternalDate InternalDate { get; internal set; }
        public IMAP_t_Fetch_r_i_Rfc822Size Rfc822Size { get; internal set; }
        public IMAP_t_Fetch_r_i_BodyStructure BodyStructure { get; internal set; }
        public IMAP_t_Fetch_r_i_Body[] Body { get; internal set; }
    }

    // ---- search keys ----

    public abstract class IMAP_Search_Key { internal abstract SearchQuery ToMailKit(); }
    public class IMAP_Search_Key_Group : IMAP_Search_Key
    {
        public List<IMAP_Search_Key> Keys { get; } = new List<IMAP_Search_Key>();
        internal override SearchQuery ToMailKit() => Keys.Count == 0 ? SearchQuery.All : Keys.Select(k => k.ToMailKit()).Aggregate((a, b) => a.And(b));
    }
    public class IMAP_Search_Key_Not : IMAP_Search_Key
    {
        public IMAP_Search_Key_Not(IMAP_Search_Key key) { SearchKey = key; }
        public IMAP_Search_Key SearchKey { get; }
        internal override SearchQuery ToMailKit() => SearchQuery.Not(SearchKey.ToMailKit());
    }
    public class IMAP_Search_Key_Deleted : IMAP_Search_Key { internal override SearchQuery ToMailKit() => SearchQuery.Deleted; }
    public class IMAP_Search_Key_Since : IMAP_Search_Key
    {
        public IMAP_Search_Key_Since(DateTime date) { Date = date; }
        public DateTime Date { get; }
        internal override SearchQuery ToMailKit() => SearchQuery.DeliveredAfter(Date.Date);
    }
}

namespace LumiSoft.Net.IMAP.Client
{
    public class IMAP_Client_SelectedFolder
    {
        internal IMAP_Client_SelectedFolder(IMailFolder folder) { Folder = folder; }
        internal IMailFolder Folder { get; }
        public string Name => Folder.FullName;
        public long UidValidity => Folder.UidValidity;
        public int MessagesCount => Folder.Count;
    }

    public class IMAP_Client_e_FetchGetStoreStream : EventArgs
    {
        internal IMAP_Client_e_FetchGetStoreStream(string section) { BodySection = section; }
        public string BodySection { get; }
        public Stream Stream { get; set; }
    }

    public class IMAP_Client : IDisposable
    {
        private MailKit.Net.Imap.ImapClient client;
        private Socket socket;
        private string host;
        private int port;
        private string[] capabilities = new string[0];

        public event EventHandler<EventArgs<IMAP_r_u>> UntaggedResponse;
        /// <summary>
        /// This stub never raises this event. LumiSoft raises it for untagged status responses such
        /// as OK, NO and BYE.
        /// </summary>
        public event EventHandler<EventArgs<IMAP_r_u>> UntaggedStatusResponse;
        public event EventHandler<EventArgs<IMAP_r_u_Expunge>> MessageExpunged;
        public event EventHandler<IMAP_Client_e_FetchGetStoreStream> FetchGetStoreStream;

        public bool IsConnected => client != null && client.IsConnected;
        public bool IsAuthenticated => client != null && client.IsAuthenticated;
        public bool IsDisposed { get; private set; }
        public IPEndPoint LocalEndPoint => socket?.LocalEndPoint as IPEndPoint;
        public IPEndPoint RemoteEndPoint => socket?.RemoteEndPoint as IPEndPoint;
        public string[] Capabilities => capabilities;
        public IMAP_Client_SelectedFolder SelectedFolder { get; private set; }
        public IdleAsyncOP IdleOP { get; private set; }

        public void Connect(string host, int port, bool ssl)
        {
            this.host = host;
            this.port = port;
            Open(ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }

        private void Open(SecureSocketOptions options)
        {
            client = new MailKit.Net.Imap.ImapClient { ServerCertificateValidationCallback = TcpRules.ValidateServerCertificate };
            socket = TcpRules.OpenSocket(host, port);
            client.Connect(socket, host, port, options);
            Capability();
        }

        /// <summary>MailKit starts TLS only while connecting, so the connection is opened again with STARTTLS.</summary>
        public void StartTls()
        {
            if (!IsConnected)
                throw new InvalidOperationException("You must connect first.");
            client.Disconnect(true);
            client.Dispose();
            socket.Dispose();
            Open(SecureSocketOptions.StartTls);
        }

        /// <summary>
        /// MailKit's Authenticate may pick a SASL mechanism the server offers. LumiSoft's Login
        /// always sends the LOGIN command.
        /// </summary>
        public void Login(string user, string password)
        {
            client.Authenticate(user, password);
            Capability();
        }

        /// <summary>The capability names as the server lists them (MailKit keeps them as flags).</summary>
        public void Capability()
        {
            var names = new List<string>();
            foreach (MailKit.Net.Imap.ImapCapabilities c in Enum.GetValues(typeof(MailKit.Net.Imap.ImapCapabilities)))
                if (c != MailKit.Net.Imap.ImapCapabilities.None && client.Capabilities.HasFlag(c))
                    names.Add(c.ToString().ToUpperInvariant());
            names.AddRange(client.AuthenticationMechanisms.Select(m => "AUTH=" + m));
            capabilities = names.Distinct().ToArray();
        }

        /// <summary>
        /// The filter is ignored, and only the first personal namespace is listed. LumiSoft sends
        /// it as the LIST pattern, and a null filter lists all folders.
        /// </summary>
        public IMAP_r_u_List[] GetFolders(string filter)
        {
            var result = new List<IMAP_r_u_List>();
            var folders = client.GetFolders(client.PersonalNamespaces[0]).ToList();
            if (!folders.Any(f => f.FullName.Equals("INBOX", StringComparison.OrdinalIgnoreCase)))
                folders.Insert(0, client.Inbox);
            foreach (IMailFolder f in folders)
                result.Add(new IMAP_r_u_List(f.FullName, f.DirectorySeparator, Attributes(f.Attributes)));
            return result.ToArray();
        }

        private static string[] Attributes(FolderAttributes a)
        {
            var names = new Dictionary<FolderAttributes, string>
            {
                { FolderAttributes.NoSelect, "\\Noselect" }, { FolderAttributes.NoInferiors, "\\Noinferiors" }, { FolderAttributes.HasChildren, "\\HasChildren" },
                { FolderAttributes.HasNoChildren, "\\HasNoChildren" }, { FolderAttributes.Marked, "\\Marked" }, { FolderAttributes.Unmarked, "\\Unmarked" },
                { FolderAttributes.All, "\\All" }, { FolderAttributes.Archive, "\\Archive" }, { FolderAttributes.Drafts, "\\Drafts" }, { FolderAttributes.Flagged, "\\Flagged" },
                { FolderAttributes.Junk, "\\Junk" }, { FolderAttributes.Sent, "\\Sent" }, { FolderAttributes.Trash, "\\Trash" },
            };
            return names.Where(n => a.HasFlag(n.Key)).Select(n => n.Value).ToArray();
        }

        public void SelectFolder(string folder)
        {
            if (SelectedFolder != null)
                Unhook(SelectedFolder.Folder);
            IMailFolder f = client.GetFolder(folder);
            f.Open(FolderAccess.ReadWrite);
            SelectedFolder = new IMAP_Client_SelectedFolder(f);
            f.CountChanged += Folder_CountChanged;
            f.RecentChanged += Folder_RecentChanged;
            f.MessageExpunged += Folder_MessageExpunged;
            f.MessageFlagsChanged += Folder_MessageFlagsChanged;
        }

        /// <summary>CLOSE: expunges the \Deleted messages and leaves the folder.</summary>
        public void CloseFolder()
        {
            IMAP_Client_SelectedFolder selected = SelectedFolder;
            if (selected == null)
                return;
            SelectedFolder = null;
            Unhook(selected.Folder);
            selected.Folder.Close(true);
        }

        private void Unhook(IMailFolder f)
        {
            f.CountChanged -= Folder_CountChanged;
            f.RecentChanged -= Folder_RecentChanged;
            f.MessageExpunged -= Folder_MessageExpunged;
            f.MessageFlagsChanged -= Folder_MessageFlagsChanged;
        }

        private void RaiseUntagged(IMAP_r_u response) => UntaggedResponse?.Invoke(this, new EventArgs<IMAP_r_u>(response));
        private void Folder_CountChanged(object sender, EventArgs e) => RaiseUntagged(new IMAP_r_u_Exists(((IMailFolder)sender).Count));
        private void Folder_RecentChanged(object sender, EventArgs e) => RaiseUntagged(new IMAP_r_u_Recent(((IMailFolder)sender).Recent));
        private void Folder_MessageExpunged(object sender, MessageEventArgs e)
        {
            var expunge = new IMAP_r_u_Expunge(e.Index + 1);
            RaiseUntagged(expunge);
            MessageExpunged?.Invoke(this, new EventArgs<IMAP_r_u_Expunge>(expunge));
        }
        private void Folder_MessageFlagsChanged(object sender, MessageFlagsChangedEventArgs e)
        {
            RaiseUntagged(new IMAP_r_u_Fetch(e.Index + 1)
            {
                UID = e.UniqueId.HasValue ? new IMAP_t_Fetch_r_i_Uid(e.UniqueId.Value.Id) : null,
                Flags = new IMAP_t_Fetch_r_i_Flags(IMAP_t_MsgFlags.From(e.Flags, e.Keywords)),
            });
        }

        private IMailFolder Selected => SelectedFolder?.Folder ?? throw new InvalidOperationException("Not folder selected, you need to select folder first.");

        /// <summary>Sequence numbers (1-based) or UIDs of the messages the set names, in folder order.</summary>
        private List<IMessageSummary> Resolve(bool uid, IMAP_t_SeqSet seqSet)
        {
            var all = Selected.Count == 0 ? new List<IMessageSummary>() : Selected.Fetch(0, -1, MessageSummaryItems.UniqueId).ToList();
            long max = uid ? (all.Count == 0 ? 0 : all.Max(s => (long)s.UniqueId.Id)) : all.Count;
            return all.Where(s =>
            {
                long n = uid ? s.UniqueId.Id : s.Index + 1;
                return seqSet.Ranges.Any(r => n >= (r.Key == long.MaxValue ? max : r.Key) && n <= (r.Value == long.MaxValue ? max : r.Value))
                    || (uid && seqSet.Ranges.Any(r => r.Key != long.MaxValue && r.Value == long.MaxValue && r.Key > max && n == max));
            }).ToList();
        }

        /// <summary>
        /// The charset is ignored, and MailKit picks the SEARCH charset itself. LumiSoft sends the
        /// given charset in the SEARCH command.
        /// </summary>
        public int[] Search(bool uid, Encoding charset, IMAP_Search_Key criteria)
        {
            IList<UniqueId> found = Selected.Search(criteria.ToMailKit());
            if (uid)
                return found.Select(u => (int)u.Id).ToArray();
            var set = new HashSet<uint>(found.Select(u => u.Id));
            return Resolve(false, IMAP_t_SeqSet.Parse("1:*")).Where(s => set.Contains(s.UniqueId.Id)).Select(s => s.Index + 1).ToArray();
        }

        /// <summary>
        /// FETCH: one response per message, to the callback, or to UntaggedResponse when there is none.
        /// Body sections go into the stream a FetchGetStoreStream handler gives, else into memory.
        /// </summary>
        public void Fetch(bool uid, IMAP_t_SeqSet seqSet, IMAP_t_Fetch_i[] items, EventHandler<EventArgs<IMAP_r_u>> callback)
        {
            IMailFolder folder = Selected;
            List<IMessageSummary> targets = Resolve(uid, seqSet);
            if (targets.Count == 0)
                return;
            MessageSummaryItems what = MessageSummaryItems.UniqueId;
            var headerFields = new List<string>();
            foreach (IMAP_t_Fetch_i item in items)
            {
                if (item is IMAP_t_Fetch_i_Flags) what |= MessageSummaryItems.Flags;
                else if (item is IMAP_t_Fetch_i_InternalDate) what |= MessageSummaryItems.InternalDate;
                else if (item is IMAP_t_Fetch_i_Rfc822Size) what |= MessageSummaryItems.Size;
                else if (item is IMAP_t_Fetch_i_BodyStructure) what |= MessageSummaryItems.BodyStructure;
            }
            var request = new MailKit.FetchRequest(what);
            var summaries = folder.Fetch(targets.Select(t => t.UniqueId).ToList(), request).OrderBy(s => s.Index).ToList();
            foreach (IMessageSummary s in summaries)
            {
                var response = new IMAP_r_u_Fetch(s.Index + 1) { UID = new IMAP_t_Fetch_r_i_Uid(s.UniqueId.Id) };
                if (s.Flags.HasValue) response.Flags = new IMAP_t_Fetch_r_i_Flags(IMAP_t_MsgFlags.From(s.Flags.Value, s.Keywords));
                if (s.InternalDate.HasValue) response.InternalDate = new IMAP_t_Fetch_r_i_InternalDate(s.InternalDate.Value.LocalDateTime);
                if (s.Size.HasValue) response.Rfc822Size = new IMAP_t_Fetch_r_i_Rfc822Size((int)s.Size.Value);
                if (s.Body != null) response.BodyStructure = IMAP_t_Fetch_r_i_BodyStructure.From(s.Body);
                var bodies = new List<IMAP_t_Fetch_r_i_Body>();
                foreach (IMAP_t_Fetch_i_BodyPeek peek in items.OfType<IMAP_t_Fetch_i_BodyPeek>())
                {
                    var e = new IMAP_Client_e_FetchGetStoreStream(peek.Section ?? "");
                    FetchGetStoreStream?.Invoke(this, e);
                    Stream store = e.Stream ?? new IO.MemoryStreamEx();
                    using (Stream content = ReadSection(folder, s.UniqueId, peek.Section))
                        content.CopyTo(store);
                    if (e.Stream == null)
                        store.Position = 0;
                    if (peek is IMAP_t_Fetch_i_Body)
                        folder.AddFlags(s.UniqueId, MessageFlags.Seen, true);
                    bodies.Add(new IMAP_t_Fetch_r_i_Body(peek.Section ?? "", store));
                }
                if (bodies.Count > 0)
                    response.Body = bodies.ToArray();
                var args = new EventArgs<IMAP_r_u>(response);
                if (callback != null) callback(this, args); else UntaggedResponse?.Invoke(this, args);
            }
        }

        /// <summary>The bytes of BODY.PEEK[section]: the whole message, its header, a header-field subset or a part.</summary>
        private static Stream ReadSection(IMailFolder folder, UniqueId uid, string section)
        {
            if (string.IsNullOrEmpty(section))
                return folder.GetStream(uid);
            string upper = section.ToUpperInvariant();
            if (upper == "HEADER" || upper.StartsWith("HEADER.FIELDS"))
            {
                MimeKit.HeaderList headers = folder.GetHeaders(uid);
                var memory = new MemoryStream();
                IEnumerable<MimeKit.Header> wanted = headers;
                int open = section.IndexOf('(');
                if (open >= 0)
                {
                    var names = section.Substring(open + 1).TrimEnd(')', ' ').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    bool not = upper.StartsWith("HEADER.FIELDS.NOT");
                    wanted = headers.Where(h => names.Contains(h.Field, StringComparer.OrdinalIgnoreCase) != not);
                }
                foreach (MimeKit.Header h in wanted)
                {
                    memory.Write(h.RawField, 0, h.RawField.Length);
                    memory.WriteByte((byte)':');
                    memory.Write(h.RawValue, 0, h.RawValue.Length);
                }
                memory.Write(new byte[] { 13, 10 }, 0, 2);
                memory.Position = 0;
                return memory;
            }
            return folder.GetStream(uid, section);
        }

        /// <summary>STORE without .SILENT: the server answers with the new flags, which come as untagged FETCH responses.</summary>
        public void StoreMessageFlags(bool uid, IMAP_t_SeqSet seqSet, IMAP_Flags_SetType setType, IMAP_t_MsgFlags flags)
        {
            IList<UniqueId> uids = Resolve(uid, seqSet).Select(s => s.UniqueId).ToList();
            if (uids.Count == 0)
                return;
            switch (setType)
            {
                case IMAP_Flags_SetType.Add: Selected.AddFlags(uids, flags.ToMailKit(), false); break;
                case IMAP_Flags_SetType.Remove: Selected.RemoveFlags(uids, flags.ToMailKit(), false); break;
                default: Selected.SetFlags(uids, flags.ToMailKit(), false); break;
            }
        }

        public void Expunge() => Selected.Expunge();

        public void Noop() => client.NoOp();

        /// <summary>Starts IDLE on a worker thread; returns true, as the operation completes asynchronously.</summary>
        public bool IdleAsync(IdleAsyncOP op)
        {
            if (IdleOP != null)
                throw new InvalidOperationException("IDLE is already running.");
            IdleOP = op;
            op.Start(this);
            return true;
        }

        internal void RunIdle(IdleAsyncOP op, CancellationToken done)
        {
            try { client.Idle(done); }
            catch (Exception x) { op.Error = x; }
            finally { IdleOP = null; }
        }

        public void Disconnect()
        {
            try { if (IsConnected) client.Disconnect(true); } catch (IOException) { }
            socket?.Dispose();
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            try { IdleOP?.Done(); } catch (ObjectDisposedException) { }
            client?.Dispose();
            socket?.Dispose();
        }

        public class IdleAsyncOP : IDisposable
        {
            private readonly CancellationTokenSource done = new CancellationTokenSource();
            public IdleAsyncOP(EventHandler<EventArgs<IdleAsyncOP>> callback) { }
            public AsyncOP_State State { get; private set; } = AsyncOP_State.WaitingForStart;
            public Exception Error { get; internal set; }
            public event EventHandler<EventArgs<IdleAsyncOP>> CompletedAsync;

            internal void Start(IMAP_Client owner)
            {
                State = AsyncOP_State.Active;
                Task.Factory.StartNew(() =>
                {
                    owner.RunIdle(this, done.Token);
                    State = AsyncOP_State.Completed;
                    CompletedAsync?.Invoke(this, new EventArgs<IdleAsyncOP>(this));
                }, TaskCreationOptions.LongRunning);
            }

            /// <summary>Sends DONE: ends the IDLE command.</summary>
            public void Done() => done.Cancel();

            public void Dispose() => done.Dispose();
        }
    }
}
