// Stand-in for LumiSoft.Net.Mail: the mail message with its address and date headers, over the
// MIME entity tree of this stand-in (parsing and writing by MimeKit). Written from RalviDor's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LumiSoft.Net.MIME;

namespace LumiSoft.Net.Mail
{
    public abstract class Mail_t_Address
    {
    }

    public class Mail_t_Mailbox : Mail_t_Address
    {
        public Mail_t_Mailbox(string displayName, string address) { DisplayName = displayName; Address = address; }
        public string DisplayName { get; }
        public string Address { get; }
        public override string ToString() => string.IsNullOrEmpty(DisplayName) ? Address : new MimeKit.MailboxAddress(DisplayName, Address).ToString();
    }

    public class Mail_t_Group : Mail_t_Address
    {
        public Mail_t_Group(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; }
        public List<Mail_t_Mailbox> Members { get; } = new List<Mail_t_Mailbox>();
        public override string ToString() => DisplayName + ": " + string.Join(", ", Members) + ";";
    }

    public class Mail_t_MailboxList : IEnumerable<Mail_t_Mailbox>
    {
        private readonly List<Mail_t_Mailbox> items = new List<Mail_t_Mailbox>();
        public void Add(Mail_t_Mailbox mailbox) { items.Add(mailbox); }
        public int Count => items.Count;
        public Mail_t_Mailbox this[int index] => items[index];
        public static Mail_t_MailboxList Parse(string value)
        {
            var list = new Mail_t_MailboxList();
            foreach (Mail_t_Address a in Addresses.Parse(value))
                if (a is Mail_t_Mailbox m) list.Add(m); else list.items.AddRange(((Mail_t_Group)a).Members);
            return list;
        }
        public override string ToString() => string.Join(", ", items);
        public IEnumerator<Mail_t_Mailbox> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class Mail_t_AddressList : IEnumerable<Mail_t_Address>
    {
        private readonly List<Mail_t_Address> items = new List<Mail_t_Address>();
        public void Add(Mail_t_Address address) { items.Add(address); }
        public int Count => items.Count;
        public Mail_t_Address this[int index] => items[index];
        public static Mail_t_AddressList Parse(string value)
        {
            var list = new Mail_t_AddressList();
            list.items.AddRange(Addresses.Parse(value));
            return list;
        }
        public override string ToString() => string.Join(", ", items);
        public IEnumerator<Mail_t_Address> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    internal static class Addresses
    {
        public static IEnumerable<Mail_t_Address> Parse(string value)
        {
            foreach (MimeKit.InternetAddress a in MimeKit.InternetAddressList.Parse(value ?? ""))
                yield return Convert(a);
        }
        private static Mail_t_Address Convert(MimeKit.InternetAddress a)
        {
            if (a is MimeKit.GroupAddress g)
            {
                var group = new Mail_t_Group(g.Name);
                group.Members.AddRange(g.Members.Mailboxes.Select(m => new Mail_t_Mailbox(m.Name, m.Address)));
                return group;
            }
            var mb = (MimeKit.MailboxAddress)a;
            return new Mail_t_Mailbox(string.IsNullOrEmpty(mb.Name) ? null : mb.Name, mb.Address);
        }
    }

    public class Mail_h_Received
    {
        public Mail_h_Received(DateTime time) { Time = time; }
        public DateTime Time { get; }
    }

    public class Mail_Message : MIME_Message
    {
        public static new Mail_Message ParseFromStream(Stream stream)
        {
            var message = new Mail_Message();
            MimeConvert.FillMessage(message, MimeKit.MimeMessage.Load(stream));
            return message;
        }

        private string Get(string name) => (Header.GetFirst(name) as MIME_h_Unstructured)?.Value;
        private void Set(string name, object value)
        {
            string text = value?.ToString();
            Header.Set(name, string.IsNullOrEmpty(text) ? null : new MIME_h_Unstructured(name, text));
        }

        public string MimeVersion { get { return Get("MIME-Version"); } set { Set("MIME-Version", value); } }
        public string MessageID { get { return Get("Message-ID"); } set { Set("Message-ID", value); } }
        public string Subject { get { return Get("Subject"); } set { Set("Subject", value); } }

        /// <summary>DateTime.MinValue when there is no valid Date header.</summary>
        public DateTime Date
        {
            get { return MimeKit.Utils.DateUtils.TryParse(Get("Date") ?? "", out DateTimeOffset date) ? date.LocalDateTime : DateTime.MinValue; }
            set { Set("Date", value == DateTime.MinValue ? null : MimeKit.Utils.DateUtils.FormatDate(new DateTimeOffset(value))); }
        }

        public Mail_t_MailboxList From
        {
            get { string v = Get("From"); return v == null ? null : Mail_t_MailboxList.Parse(v); }
            set { Set("From", value); }
        }
        public Mail_t_Mailbox Sender
        {
            get { string v = Get("Sender"); return v == null ? null : Mail_t_MailboxList.Parse(v).FirstOrDefault(); }
            set { Set("Sender", value); }
        }
        public Mail_t_AddressList To { get { return GetList("To"); } set { Set("To", value); } }
        public Mail_t_AddressList Cc { get { return GetList("Cc"); } set { Set("Cc", value); } }
        public Mail_t_AddressList Bcc { get { return GetList("Bcc"); } set { Set("Bcc", value); } }
        public Mail_t_AddressList ReplyTo { get { return GetList("Reply-To"); } set { Set("Reply-To", value); } }
        private Mail_t_AddressList GetList(string name) { string v = Get(name); return v == null ? null : Mail_t_AddressList.Parse(v); }

        /// <summary>The Received headers; Time is the date after the last ';'.</summary>
        public Mail_h_Received[] Received => Header["Received"].OfType<MIME_h_Unstructured>().Select(h =>
        {
            int semi = h.Value.LastIndexOf(';');
            MimeKit.Utils.DateUtils.TryParse(semi < 0 ? "" : h.Value.Substring(semi + 1), out DateTimeOffset time);
            return new Mail_h_Received(semi < 0 ? default(DateTime) : time.LocalDateTime);
        }).ToArray();

        public MIME_Entity[] Attachments => GetAttachments(false, false);

        /// <summary>
        /// Entities that are files: disposition attachment, inline when includeInline, or without a
        /// disposition but named or not text. Multiparts and the text bodies are not attachments.
        /// </summary>
        public MIME_Entity[] GetAttachments(bool includeInline, bool includeEmbbed)
        {
            return GetAllEntities(includeEmbbed).Where(e =>
            {
                if (e.Body is MIME_b_Multipart || (e == this && !(e.Body is MIME_b_SinglepartBase)))
                    return false;
                var cd = e.ContentDisposition;
                if (cd != null && MIME_DispositionTypes.Attachment.Equals(cd.DispositionType, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (cd != null && MIME_DispositionTypes.Inline.Equals(cd.DispositionType, StringComparison.OrdinalIgnoreCase))
                    return includeInline && (e.ContentType?.Param_Name != null || cd.Param_FileName != null || !(e.Body is MIME_b_Text));
                if (e.ContentType?.Param_Name != null || e.Body is MIME_b_MessageRfc822)
                    return true;
                return includeInline && e.ContentID != null && !(e.Body is MIME_b_Text);
            }).ToArray();
        }

        /// <summary>
        /// Both encoder arguments are ignored in this stub, unlike LumiSoft, which uses them to
        /// encode header words and parameters. Here MimeKit applies its own header encoding when
        /// writing.
        /// </summary>
        public void ToStream(Stream stream, MIME_Encoding_EncodedWord headerWordEncoder, Encoding headerParmetersCharset)
        {
            MimeConvert.ToMimeKit(this).WriteTo(stream);
        }
    }
}
