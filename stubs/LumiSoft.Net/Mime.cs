// Stand-in for LumiSoft.Net.MIME: an entity tree (headers + body) built and read by RalviDor;
// parsing and writing are handed to MimeKit (MimeConvert). Written from RalviDor's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace LumiSoft.Net.MIME
{
    public static class MIME_MediaTypes
    {
        public static class Text { public const string plain = "text/plain"; public const string html = "text/html"; }
        public static class Multipart { public const string mixed = "multipart/mixed"; public const string alternative = "multipart/alternative"; public const string related = "multipart/related"; }
        public static class Message { public const string rfc822 = "message/rfc822"; public const string delivery_status = "message/delivery-status"; }
        public static class Application { public const string octet_stream = "application/octet-stream"; }
    }

    public static class MIME_TransferEncodings
    {
        public const string SevenBit = "7bit";
        public const string EightBit = "8bit";
        public const string Binary = "binary";
        public const string QuotedPrintable = "quoted-printable";
        public const string Base64 = "base64";
    }

    public static class MIME_DispositionTypes
    {
        public const string Inline = "inline";
        public const string Attachment = "attachment";
    }

    public enum MIME_EncodedWordEncoding { Q, B }

    /// <summary>Header-word encoding wish, not kept: MimeKit encodes non-ASCII header text as RFC 2047 words when writing.</summary>
    public class MIME_Encoding_EncodedWord
    {
        public MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding encoding, Encoding charset) { }
    }

    public static class MIME_Utils
    {
        public static string CreateMessageID() => "<" + MimeKit.Utils.MimeUtils.GenerateMessageId() + ">";
    }

    // ---- headers ----

    public abstract class MIME_h
    {
        public abstract string Name { get; }
        /// <summary>Unfolded, decoded value.</summary>
        public abstract string ValueToString();
    }

    public class MIME_h_Unstructured : MIME_h
    {
        private readonly string name;
        public MIME_h_Unstructured(string name, string value) { this.name = name; Value = value; }
        public override string Name => name;
        public string Value { get; set; }
        public override string ValueToString() => Value;
        public override string ToString() => name + ": " + Value;
    }

    public class MIME_h_ParameterCollection : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// This stub never reads the flag, unlike LumiSoft, which uses it to pick RFC 2047 encoding
        /// of parameter values when writing.
        /// </summary>
        public bool EncodeRfc2047 { get; set; }
        public string this[string name]
        {
            get { return items.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value; }
            set
            {
                items.RemoveAll(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
                if (value != null)
                    items.Add(new KeyValuePair<string, string>(name, value));
            }
        }
        public int Count => items.Count;
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class MIME_h_ContentType : MIME_h
    {
        public MIME_h_ContentType(string mediaType)
        {
            string[] parts = (mediaType ?? "").Split('/');
            Type = parts[0].Trim();
            SubType = parts.Length > 1 ? parts[1].Trim() : "";
        }
        public override string Name => "Content-Type";
        public string Type { get; set; }
        public string SubType { get; set; }
        public string TypeWithSubtype => Type + "/" + SubType;
        public MIME_h_ParameterCollection Parameters { get; } = new MIME_h_ParameterCollection();
        public string Param_Name { get { return Parameters["name"]; } set { Parameters["name"] = value; } }
        public string Param_Charset { get { return Parameters["charset"]; } set { Parameters["charset"] = value; } }
        public string Param_Boundary { get { return Parameters["boundary"]; } set { Parameters["boundary"] = value; } }
        public override string ValueToString() => TypeWithSubtype + string.Concat(Parameters.Select(p => "; " + p.Key + "=\"" + p.Value + "\""));
    }

    public class MIME_h_ContentDisposition : MIME_h
    {
        public MIME_h_ContentDisposition(string dispositionType) { DispositionType = dispositionType; }
        public override string Name => "Content-Disposition";
        public string DispositionType { get; set; }
        public MIME_h_ParameterCollection Parameters { get; } = new MIME_h_ParameterCollection();
        public string Param_FileName { get { return Parameters["filename"]; } set { Parameters["filename"] = value; } }
        /// <summary>-1 when the parameter is absent.</summary>
        public long Param_Size
        {
            get { long size; return long.TryParse(Parameters["size"], NumberStyles.Integer, CultureInfo.InvariantCulture, out size) ? size : -1; }
            set { Parameters["size"] = value < 0 ? null : value.ToString(CultureInfo.InvariantCulture); }
        }
        public DateTime Param_CreationDate { get { return GetDate("creation-date"); } set { SetDate("creation-date", value); } }
        public DateTime Param_ModificationDate { get { return GetDate("modification-date"); } set { SetDate("modification-date", value); } }
        public DateTime Param_ReadDate { get { return GetDate("read-date"); } set { SetDate("read-date", value); } }
        private DateTime GetDate(string name)
        {
            MimeKit.Utils.DateUtils.TryParse(Parameters[name] ?? "", out DateTimeOffset date);
            return Parameters[name] == null ? default(DateTime) : date.LocalDateTime;
        }
        private void SetDate(string name, DateTime value)
        {
            Parameters[name] = value == default(DateTime) ? null : MimeKit.Utils.DateUtils.FormatDate(new DateTimeOffset(value));
        }
        public override string ValueToString() => DispositionType + string.Concat(Parameters.Select(p => "; " + p.Key + "=\"" + p.Value + "\""));
    }

    public class MIME_h_Collection : IEnumerable<MIME_h>
    {
        private readonly List<MIME_h> items = new List<MIME_h>();
        public void Add(MIME_h header) { items.Add(header); }
        public void Remove(MIME_h header) { items.Remove(header); }
        public void RemoveAll(string name) { items.RemoveAll(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase)); }
        public MIME_h GetFirst(string name) => items.FirstOrDefault(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
        public MIME_h[] this[string name] => items.Where(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase)).ToArray();
        public int Count => items.Count;
        /// <summary>Replaces every header of that name with the given one, or removes them for null.</summary>
        internal void Set(string name, MIME_h header)
        {
            int index = items.FindIndex(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
            RemoveAll(name);
            if (header != null)
                items.Insert(index < 0 ? items.Count : index, header);
        }
        public IEnumerator<MIME_h> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    // ---- entities and bodies ----

    public class MIME_Entity : IDisposable
    {
        private MIME_b body;

        public MIME_h_Collection Header { get; } = new MIME_h_Collection();
        public MIME_Entity Parent { get; internal set; }

        public MIME_b Body
        {
            get { return body; }
            set
            {
                body = value;
                if (value == null)
                    return;
                value.Entity = this;
                Header.Set("Content-Type", value.ContentTypeHeader);
                if (value is MIME_b_SinglepartBase single && single.TransferEncoding != null)
                    ContentTransferEncoding = single.TransferEncoding;
                if (value is MIME_b_Multipart multi)
                    foreach (MIME_Entity part in multi.BodyParts)
                        part.Parent = this;
            }
        }

        public MIME_h_ContentType ContentType
        {
            get { return Header.GetFirst("Content-Type") as MIME_h_ContentType; }
            set { Header.Set("Content-Type", value); }
        }
        public MIME_h_ContentDisposition ContentDisposition
        {
            get { return Header.GetFirst("Content-Disposition") as MIME_h_ContentDisposition; }
            set { Header.Set("Content-Disposition", value); }
        }
        public string ContentID
        {
            get { return (Header.GetFirst("Content-ID") as MIME_h_Unstructured)?.Value; }
            set { Header.Set("Content-ID", value == null ? null : new MIME_h_Unstructured("Content-ID", value)); }
        }
        public string ContentTransferEncoding
        {
            get { return (Header.GetFirst("Content-Transfer-Encoding") as MIME_h_Unstructured)?.Value; }
            set { Header.Set("Content-Transfer-Encoding", value == null ? null : new MIME_h_Unstructured("Content-Transfer-Encoding", value)); }
        }

        /// <summary>A file attachment entity (base64, disposition attachment) named attachmentName.</summary>
        public static MIME_Entity CreateEntity_Attachment(string attachmentName, string filePath)
        {
            var entity = new MIME_Entity();
            var data = new MIME_b_Unknown(MIME_MediaTypes.Application.octet_stream);
            entity.Body = data;
            using (var file = File.OpenRead(filePath))
                data.SetData(file, MIME_TransferEncodings.Base64);
            entity.ContentType.Param_Name = attachmentName;
            entity.ContentDisposition = new MIME_h_ContentDisposition(MIME_DispositionTypes.Attachment) { Param_FileName = attachmentName };
            return entity;
        }

        /// <summary>This entity and all below it, depth first; embedded messages only when asked.</summary>
        internal IEnumerable<MIME_Entity> Walk(bool includeEmbbedMessage)
        {
            yield return this;
            if (body is MIME_b_Multipart multi)
            {
                foreach (MIME_Entity part in multi.BodyParts)
                    foreach (MIME_Entity e in part.Walk(includeEmbbedMessage))
                        yield return e;
            }
            else if (includeEmbbedMessage && body is MIME_b_MessageRfc822 rfc822 && rfc822.Message != null)
            {
                foreach (MIME_Entity e in rfc822.Message.Walk(true))
                    yield return e;
            }
        }

        public virtual void Dispose() { }
    }

    public class MIME_Message : MIME_Entity
    {
        public static MIME_Message ParseFromStream(Stream stream)
        {
            var message = new MIME_Message();
            MimeConvert.Fill(message, MimeKit.MimeEntity.Load(stream));
            return message;
        }

        public MIME_Entity[] AllEntities => Walk(false).ToArray();

        public MIME_Entity[] GetAllEntities(bool includeEmbbedMessage) => Walk(includeEmbbedMessage).ToArray();

        public void ToStream(Stream stream) => MimeConvert.ToMimeKit(this).WriteTo(stream);
    }

    public abstract class MIME_b
    {
        protected MIME_b(MIME_h_ContentType contentType) { ContentTypeHeader = contentType; }
        internal MIME_h_ContentType ContentTypeHeader { get; }
        internal MIME_Entity Entity { get; set; }
        public MIME_Entity Parent => Entity;
        public string MediaType => ContentTypeHeader.TypeWithSubtype;
    }

    public abstract class MIME_b_SinglepartBase : MIME_b
    {
        protected MIME_b_SinglepartBase(MIME_h_ContentType contentType) : base(contentType) { }
        /// <summary>The decoded content.</summary>
        internal byte[] Data { get; set; } = new byte[0];
        internal string TransferEncoding { get; set; }

        public Stream GetDataStream() => new MemoryStream(Data, false);

        public void SetData(Stream stream, string transferEncoding)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            Data = buffer.ToArray();
            TransferEncoding = transferEncoding;
            if (Entity != null)
                Entity.ContentTransferEncoding = transferEncoding;
        }
    }

    public class MIME_b_Unknown : MIME_b_SinglepartBase
    {
        public MIME_b_Unknown(string mediaType) : base(new MIME_h_ContentType(mediaType)) { }
        internal MIME_b_Unknown(MIME_h_ContentType contentType) : base(contentType) { }
    }

    public class MIME_b_Text : MIME_b_SinglepartBase
    {
        public MIME_b_Text(string mediaType) : base(new MIME_h_ContentType(mediaType)) { }
        internal MIME_b_Text(MIME_h_ContentType contentType) : base(contentType) { }

        public void SetText(string transferEncoding, Encoding charset, string text)
        {
            ContentTypeHeader.Param_Charset = charset.WebName;
            SetData(new MemoryStream(charset.GetBytes(text ?? "")), transferEncoding);
        }

        public Encoding GetCharset()
        {
            try { return ContentTypeHeader.Param_Charset == null ? Encoding.ASCII : Encoding.GetEncoding(ContentTypeHeader.Param_Charset); }
            catch (ArgumentException) { return Encoding.ASCII; }
        }

        public string Text => GetCharset().GetString(Data);
    }

    public class MIME_EntityCollection : IEnumerable<MIME_Entity>
    {
        private readonly List<MIME_Entity> items = new List<MIME_Entity>();
        internal MIME_b_Multipart Owner { get; set; }
        public void Add(MIME_Entity entity)
        {
            items.Add(entity);
            if (Owner?.Entity != null)
                entity.Parent = Owner.Entity;
        }
        public MIME_Entity this[int index] => items[index];
        public int Count => items.Count;
        public IEnumerator<MIME_Entity> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class MIME_b_Multipart : MIME_b
    {
        public MIME_b_Multipart(MIME_h_ContentType contentType) : base(contentType)
        {
            if (contentType.Param_Boundary == null)
                contentType.Param_Boundary = "_NextPart_" + Guid.NewGuid().ToString().Replace('-', '.');
            BodyParts = new MIME_EntityCollection { Owner = this };
        }
        public MIME_EntityCollection BodyParts { get; }
    }

    public class MIME_b_MultipartMixed : MIME_b_Multipart
    {
        public MIME_b_MultipartMixed() : this(new MIME_h_ContentType(MIME_MediaTypes.Multipart.mixed)) { }
        public MIME_b_MultipartMixed(MIME_h_ContentType contentType) : base(contentType) { }
    }

    public class MIME_b_MultipartAlternative : MIME_b_Multipart
    {
        public MIME_b_MultipartAlternative() : this(new MIME_h_ContentType(MIME_MediaTypes.Multipart.alternative)) { }
        public MIME_b_MultipartAlternative(MIME_h_ContentType contentType) : base(contentType) { }
    }

    public class MIME_b_MultipartRelated : MIME_b_Multipart
    {
        public MIME_b_MultipartRelated() : this(new MIME_h_ContentType(MIME_MediaTypes.Multipart.related)) { }
        public MIME_b_MultipartRelated(MIME_h_ContentType contentType) : base(contentType) { }
    }

    public class MIME_b_MessageRfc822 : MIME_b
    {
        public MIME_b_MessageRfc822() : base(new MIME_h_ContentType(MIME_MediaTypes.Message.rfc822)) { }
        public Mail.Mail_Message Message { get; set; }
    }

    public class MIME_b_MessageDeliveryStatus : MIME_b
    {
        public MIME_b_MessageDeliveryStatus() : base(new MIME_h_ContentType(MIME_MediaTypes.Message.delivery_status)) { }
        /// <summary>The per-message fields block, as text.</summary>
        public string MessageFields { get; internal set; }
        /// <summary>One text block per recipient.</summary>
        public List<string> RecipientBlocks { get; } = new List<string>();
    }

    /// <summary>Conversion between this entity tree and MimeKit's, which does the parsing and writing.</summary>
    internal static class MimeConvert
    {
        public static void Fill(MIME_Entity target, MimeKit.MimeEntity source)
        {
            MIME_b body = null;
            var ct = source.ContentType;
            var type = new MIME_h_ContentType(ct.MediaType + "/" + ct.MediaSubtype);
            foreach (MimeKit.Parameter p in ct.Parameters)
                type.Parameters[p.Name] = p.Value;
            if (source is MimeKit.Multipart multipart)
            {
                var multi = ct.MediaSubtype.ToLowerInvariant() == "mixed" ? new MIME_b_MultipartMixed(type)
                    : ct.MediaSubtype.ToLowerInvariant() == "alternative" ? new MIME_b_MultipartAlternative(type)
                    : ct.MediaSubtype.ToLowerInvariant() == "related" ? (MIME_b_Multipart)new MIME_b_MultipartRelated(type) : new MIME_b_Multipart(type);
                foreach (MimeKit.MimeEntity part in multipart)
                {
                    var child = new MIME_Entity();
                    Fill(child, part);
                    multi.BodyParts.Add(child);
                }
                body = multi;
            }
            else if (source is MimeKit.MessagePart messagePart)
            {
                var inner = new Mail.Mail_Message();
                if (messagePart.Message != null)
                    FillMessage(inner, messagePart.Message);
                body = new MIME_b_MessageRfc822 { Message = inner };
            }
            else if (source is MimeKit.MessageDeliveryStatus status)
            {
                var dsn = new MIME_b_MessageDeliveryStatus();
                var groups = status.StatusGroups.Select(g => string.Concat(g.Select(h => h.Field + ": " + h.Value + "\r\n"))).ToList();
                dsn.MessageFields = groups.FirstOrDefault();
                dsn.RecipientBlocks.AddRange(groups.Skip(1));
                body = dsn;
            }
            else if (source is MimeKit.MimePart part)
            {
                var single = ct.MediaType.Equals("text", StringComparison.OrdinalIgnoreCase) ? (MIME_b_SinglepartBase)new MIME_b_Text(type) : new MIME_b_Unknown(type);
                var data = new MemoryStream();
                part.Content?.DecodeTo(data);
                single.Data = data.ToArray();
                body = single;
            }
            foreach (MimeKit.Header header in source.Headers)
            {
                switch (header.Id)
                {
                    case MimeKit.HeaderId.ContentType:
                        break;
                    case MimeKit.HeaderId.ContentDisposition:
                        var cd = source.ContentDisposition;
                        if (cd == null || target.ContentDisposition != null)
                            break;
                        var disposition = new MIME_h_ContentDisposition(cd.Disposition);
                        foreach (MimeKit.Parameter p in cd.Parameters)
                            disposition.Parameters[p.Name] = p.Value;
                        target.Header.Add(disposition);
                        break;
                    default:
                        target.Header.Add(new MIME_h_Unstructured(header.Field, header.Value?.Trim()));
                        break;
                }
            }
            if (body != null)
            {
                string cte = target.ContentTransferEncoding;
                target.Body = body;
                target.ContentTransferEncoding = cte;
            }
        }

        public static void FillMessage(MIME_Entity target, MimeKit.MimeMessage source)
        {
            foreach (MimeKit.Header header in source.Headers)
                if (!header.Field.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    target.Header.Add(new MIME_h_Unstructured(header.Field, header.Value?.Trim()));
            var root = new MIME_Entity();
            Fill(root, source.Body ?? new MimeKit.TextPart("plain"));
            foreach (MIME_h h in root.Header)
                target.Header.Add(h);
            target.Body = root.Body;
            if (root.Body is MIME_b_Multipart multi)
                foreach (MIME_Entity part in multi.BodyParts)
                    part.Parent = target;
        }

        public static MimeKit.MimeMessage ToMimeKit(MIME_Entity message)
        {
            var result = new MimeKit.MimeMessage();
            result.Headers.Clear();
            foreach (MIME_h h in message.Header)
                if (!h.Name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    result.Headers.Add(h.Name, Encoding.UTF8, h.ValueToString());
            result.Body = ToMimeKitEntity(message);
            return result;
        }

        private static MimeKit.MimeEntity ToMimeKitEntity(MIME_Entity entity)
        {
            MIME_h_ContentType type = entity.ContentType ?? new MIME_h_ContentType(MIME_MediaTypes.Text.plain);
            MimeKit.MimeEntity result;
            if (entity.Body is MIME_b_Multipart multi)
            {
                var multipart = new MimeKit.Multipart(type.SubType);
                foreach (MIME_Entity part in multi.BodyParts)
                    multipart.Add(ToMimeKitEntity(part));
                result = multipart;
            }
            else if (entity.Body is MIME_b_MessageRfc822 rfc822)
                result = new MimeKit.MessagePart(type.SubType) { Message = ToMimeKit(rfc822.Message) };
            else
            {
                var part = new MimeKit.MimePart(type.Type, type.SubType);
                byte[] data = (entity.Body as MIME_b_SinglepartBase)?.Data ?? new byte[0];
                part.Content = new MimeKit.MimeContent(new MemoryStream(data));
                switch ((entity.ContentTransferEncoding ?? "").ToLowerInvariant())
                {
                    case MIME_TransferEncodings.Base64: part.ContentTransferEncoding = MimeKit.ContentEncoding.Base64; break;
                    case MIME_TransferEncodings.QuotedPrintable: part.ContentTransferEncoding = MimeKit.ContentEncoding.QuotedPrintable; break;
                    case MIME_TransferEncodings.EightBit: part.ContentTransferEncoding = MimeKit.ContentEncoding.EightBit; break;
                    case MIME_TransferEncodings.Binary: part.ContentTransferEncoding = MimeKit.ContentEncoding.Binary; break;
                    default: part.ContentTransferEncoding = MimeKit.ContentEncoding.SevenBit; break;
                }
                result = part;
            }
            foreach (var p in type.Parameters)
                result.ContentType.Parameters[p.Key] = p.Value;
            if (entity.Body is MIME_b_Multipart && type.Param_Boundary != null)
                ((MimeKit.Multipart)result).Boundary = type.Param_Boundary;
            var cd = entity.ContentDisposition;
            if (cd != null)
            {
                result.ContentDisposition = new MimeKit.ContentDisposition(cd.DispositionType);
                foreach (var p in cd.Parameters)
                    result.ContentDisposition.Parameters[p.Key] = p.Value;
            }
            foreach (MIME_h h in entity.Header)
                if (h is MIME_h_Unstructured u && !u.Name.Equals("Content-Transfer-Encoding", StringComparison.OrdinalIgnoreCase)
                    && (u.Name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) || entity.Parent != null))
                    result.Headers.Add(u.Name, u.Value);
            return result;
        }
    }
}
