/*
 * Pairs a received message and/or a draft with a view type, and builds the HTML and plain text
 * that are shown or quoted when the mail is edited. The constructors link each message back to
 * this object through SetParent and fix MailType. Initiate or InitiateAsync then prepares the
 * received message for display and calls PrepareTexts. PrepareTexts picks a branch from which of
 * Received, Draft and Description are set. For replies it loads the received HTML into
 * HtmlTextHandler and inserts header paragraphs, blank lines and separators into the body.
 * Equality depends only on the Received message.
 */
using RalviDor.Localization;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows;

namespace RalviDor.EmailClient
{
    public class MailContent : IEquatable<MailContent>
    {
        /// <summary>
        /// Order matters: Initiate tests MailType &gt;= Reply, so Reply, ReplyAll and Forward count
        /// as responses, and any value added after Forward would too.
        /// </summary>
        public enum ContentType
        {
            Show, Draft, Reply, ReplyAll, Forward
        }

        private const string SEPARATOR = "<hr>";
        private const string BREAK = "<br>";
        private const string PARA_START = "<p>";
        private const string PARA_END = "</p>";

        //Props

        public MessageReceived Received { get; private set; }
        public MessageDraft Draft { get; private set; }
        public DraftDescription Description { get; set; }
        public ContentType MailType { get; }
        /// <summary>
        /// True whenever a draft exists, even with no received message, so IsReceived can only be
        /// true for a content without a draft.
        /// </summary>
        public bool IsResponse => Draft != null;
        public bool IsReceived => !IsResponse && Received != null;
        public string PlainTextGenerated { get; private set; }
        public string HtmlTextGenerated { get; private set; }
        /// <summary>
        /// The plain text is passed through ConvertToHtml so that FinalText can use it as an HTML
        /// fallback.
        /// </summary>
        public string FinalPlainText => MailConverter.ConvertToHtml(PlainTextGenerated);
        public string FinalHtmlText => HtmlTextGenerated;
        public string FinalText
        {
            get
            {
                // FormatGeneratedText turns whitespace-only text into null, so ?? falls through.
                // For example, a whitespace-only HTML body with plain text "Hi" yields the
                // converted "Hi".
                string final = FinalHtmlText ?? FinalPlainText;
                if (string.IsNullOrWhiteSpace(final))
                {
                    return MailConverter.GetEmptyHtml();
                }
                else
                {
                    return final;
                }
            }
        }
        /// <summary>
        /// Shared across calls to PrepareTexts; each branch that produces HTML calls Load on it
        /// before inserting nodes.
        /// </summary>
        public HtmlHandler HtmlTextHandler { get; } = new HtmlHandler();
        public List<AttachmentInfo> TempAttachments { get; set; } = new List<AttachmentInfo>();

        //Konstruktoren

        public MailContent(MessageReceived content)
        {
            Received = content;
            content.SetParent(this);
            MailType = ContentType.Show;
        }

        public MailContent(MessageDraft draft)
        {
            Draft = draft;
            draft.SetParent(this);
            MailType = ContentType.Draft;
        }

        public MailContent(MessageReceived content, MessageDraft draft, ContentType type)
        {
            Received = content;
            Draft = draft;
            content.SetParent(this);
            draft.SetParent(this);
            MailType = type;
        }

        //Methoden

        public void Initiate()
        {
            // Replies and forwards mark the received content as external-content-safe, and this
            // flag is set before PrepareForDisplay runs.
            if (Received != null && MailType >= ContentType.Reply)
            {
                Received.ExternalContentSafe = true;
            }
            Received?.PrepareForDisplay();
            PrepareTexts();
        }

        /// <summary>
        /// Same sequence as Initiate, but it awaits the asynchronous display preparation before
        /// building the texts.
        /// </summary>
        public async Task InitiateAsync()
        {
            if (Received != null && MailType >= ContentType.Reply)
            {
                Received.ExternalContentSafe = true;
            }
            if (Received != null)
            {
                await Received.PrepareForDisplayAsync();
            }
            PrepareTexts();
        }

        /// <summary>
        /// Received with a Description but no Draft matches no branch, so the previously generated
        /// texts stay as they are.
        /// </summary>
        public void PrepareTexts()
        {
            // Builds the quoted header. From, Sent, To and Cc are each added only when present,
            // and their values are HTML-encoded. A separator and a break always close the header.
            // The sent date falls back to ReceivedDate when SentDate is null.
            string[] AddReplyInfo()
            {
                List<string> replyInfo = new List<string>();
                if(Received == null)
                {
                    return replyInfo.ToArray();
                }
                if (Received.Sender != null)
                {
                    replyInfo.Add(string.Join(" ", new string[] { PARA_START, Localization.MailWindow.From + ":", MailConverter.HtmlEncode(Received.Sender.ToString()), PARA_END }));
                }
                DateTime? sendDate = Received.SentDate ?? Received.ReceivedDate;
                if (sendDate != null)
                {
                    replyInfo.Add(string.Join(" ", new string[] { PARA_START, Localization.MailWindow.Sent + ":", MathD.FormatDateTime(sendDate.Value, "dd.MM.yyyy HH:mm"), PARA_END }));
                }
                if (Received.To != null && Received.To.Count > 0)
                {
                    replyInfo.Add(PARA_START + Localization.MailWindow.To + ":" + " " + string.Join(", ", Received.To.Select((j) => MailConverter.HtmlEncode(j.ToString()))) + " </p>");
                }
                if (Received.Cc != null && Received.Cc.Count > 0)
                {
                    replyInfo.Add(PARA_START + Localization.MailWindow.CC + ":" + " " + string.Join(", ", Received.Cc.Select((j) => MailConverter.HtmlEncode(j.ToString()))) + " </p>");
                }
                replyInfo.Add(SEPARATOR);
                replyInfo.Add(BREAK);
                return replyInfo.ToArray();
            }
            //Nur Content vorhanden
            if (Received != null && Draft == null && Description == null)
            {
                PlainTextGenerated = FormatGeneratedText(Received.PlainText);
                HtmlTextHandler.Load(Received.HtmlTextHandler);
                HtmlTextGenerated = FormatGeneratedText(HtmlTextHandler.Text);
            }
            //Nur Draft Vorhanden
            else if (Received == null && Draft != null && Description == null)
            {
                // A bare draft quotes nothing, so both generated texts are cleared.
                PlainTextGenerated = null;
                HtmlTextGenerated = null;
            }
            //Antwort
            else if (Received != null && Draft != null && Description == null)
            {
                PlainTextGenerated = FormatGeneratedText(Received.PlainText);
                HtmlTextHandler.Load(Received.HtmlTextHandler);
                // The reply header is inserted before the block of five breaks and a separator.
                // Both calls pass the same flag.
                HtmlTextHandler.AddNodesToBody(true, AddReplyInfo());
                HtmlTextHandler.AddNodesToBody(true, new string[] { BREAK, BREAK, BREAK, BREAK, BREAK, SEPARATOR });
                HtmlTextGenerated = FormatGeneratedText(HtmlTextHandler.Text);
            }
            //Neuer Diktatmailcomposer
            else if (Received == null && Draft != null && Description != null)
            {
                PlainTextGenerated = FormatGeneratedText(Description.AdditionalPlainTextPrefix);
                // The dictated prefix is HTML-encoded before conversion, so characters such as <
                // appear literally instead of being read as markup.
                HtmlTextHandler.Load(MailConverter.ConvertToHtml(MailConverter.HtmlEncode(Description.AdditionalPlainTextPrefix)));
                HtmlTextGenerated = FormatGeneratedText(HtmlTextHandler.Text);
            }
            //Antwort iwe Diktatmailcomposer
            else if (Received != null && Draft != null && Description != null)
            {
                PlainTextGenerated = FormatGeneratedText(Received.PlainText);
                HtmlTextHandler.Load(Received.HtmlTextHandler);
                HtmlTextHandler.AddNodesToBody(true, AddReplyInfo());
                // Only a null prefix is skipped; an empty string still adds an empty paragraph and
                // a separator.
                if (Description.AdditionalPlainTextPrefix != null)
                {
                    HtmlTextHandler.AddNodesToBody(true, new string[] { PARA_START, MailConverter.HtmlEncode(Description.AdditionalPlainTextPrefix), PARA_END, SEPARATOR });
                }
                HtmlTextHandler.AddNodesToBody(true, new string[] { BREAK, BREAK, BREAK, BREAK, BREAK, SEPARATOR });
                HtmlTextGenerated = FormatGeneratedText(HtmlTextHandler.Text);
            }
        }

        /// <summary>
        /// Returns null for null, empty or whitespace-only input, which lets the Final properties
        /// fall back with ??.
        /// </summary>
        private string FormatGeneratedText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            else
            {
                return text;
            }
        }

        public bool Equals(MailContent other)
        {
            // Two contents without a received message are never equal, and that includes an
            // instance compared with itself.
            return !ReferenceEquals(other, null) && Received != null && other.Received != null && Received == other.Received;
        }

        public override bool Equals(object obj)
        {
            return obj is MailContent && Equals(obj as MailContent);
        }

        public override int GetHashCode()
        {
            // Only Received feeds the hash, which matches Equals. A null Received gives the
            // constant alone.
            return -2040624478 + EqualityComparer<MessageReceived>.Default.GetHashCode(Received);
        }

        public static bool operator ==(MailContent a, MailContent b)
        {
            // When a is null, the result is whether b is also null, so null == null is true, while
            // a non-null content whose Received is null is unequal even to itself.
            return a?.Equals(b) ?? ReferenceEquals(b, null);
        }

        public static bool operator !=(MailContent a, MailContent b)
        {
            return !(a == b);
        }
    }
}
