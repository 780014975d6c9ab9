/*
 * Keeps an account's message collections in the order given by MessagePresorting, computes signed
 * per-message deltas for FolderStats, converts LumiSoft address headers to EmailAddress lists, and
 * builds outgoing MIME messages from drafts. Insertion, filtering and stats all rely on the same
 * ordering: PresortMessages sorts a batch, CompareMessages defines the order, and BinarySearch
 * locates positions in lists already kept in that order. Shared lists are locked while they are
 * searched or changed. CreateMessage picks a MIME tree (plain text, multipart/mixed,
 * multipart/alternative or multipart/related) from which draft texts and attachment lists are
 * present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using LumiSoft.Net.Mail;
using LumiSoft.Net.MIME;

namespace RalviDor.EmailClient {
    public sealed partial class ImapSmtpAccount: AccountBase, IAccount, IDisposable {
        /// <summary>
        /// Merges a batch that is already sorted by MessagePresorting into the sorted collection
        /// and returns the messages actually inserted. The cursor start only moves forward, so each
        /// binary search covers just the rest of the list. Example with Natural order: UIDs [2,5,9]
        /// merged with [3,7] gives the search result ~1 for 3 and ~3 for 7, so the list becomes
        /// [2,3,5,7,9].
        /// </summary>
        private IList<ImapMessage> MergeSortedMessages_cE_internal(ObservableCollection<IMessage> messages, IEnumerable<ImapMessage> sortedMessagesToMerge) {
            if(sortedMessagesToMerge is null || !sortedMessagesToMerge.Any()) {
                return Array.Empty<ImapMessage>();
            }
            int start = 0;
            var newMessages = new List<ImapMessage>(sortedMessagesToMerge.Count());
            lock(messages) {
                foreach(var m in sortedMessagesToMerge) {
                    // A search is needed only when m does not sort before the element at the
                    // cursor. Otherwise m belongs exactly at start, so it is inserted there with
                    // no search.
                    if(start != messages.Count && CompareMessages(m, (ImapMessage)messages[start], MessagePresorting) >= 0) {
                        // Taking the complement turns BinarySearch's not-found result into an
                        // insertion index. Starting at start + 1 is valid because m already
                        // compares at or after messages[start].
                        start = ~BinarySearch(messages, m, MessagePresorting, fromIndex: start + 1);
                    }
                    try {
                        messages.Insert(start, m);
                        // Advancing past the inserted message keeps the next message of the sorted
                        // batch after it.
                        start++;
                        newMessages.Add(m);
                    } catch { } // Sollte niemals vorkommen.
                }
            }
            return newMessages;
        }

        /// <summary>
        /// Unlike the merge, this places the whole batch as one contiguous block at the position
        /// found for its first message. That is only correct when no existing message falls between
        /// the batch's members in the sort order.
        /// </summary>
        private IList<ImapMessage> InsertSortedMessages_cE_internal(ObservableCollection<IMessage> messages, IEnumerable<ImapMessage> sortedMessagesToInsert) {
            if(sortedMessagesToInsert is null || !sortedMessagesToInsert.Any()) {
                return Array.Empty<ImapMessage>();
            }

            var newMessages = new List<ImapMessage>(sortedMessagesToInsert.Count());
            lock(messages) {
                // The position comes from the first message alone, and later messages follow it
                // one index at a time.
                int index = ~BinarySearch(messages, sortedMessagesToInsert.First(), MessagePresorting);
                foreach(var insertMessage in sortedMessagesToInsert) {
                    try {
                        messages.Insert(index, insertMessage);
                        index++;
                        newMessages.Add(insertMessage);
                    } catch {
                        // When insertion fails but the same instance already sits at index, it is
                        // counted as present and the cursor moves past it.
                        if(messages[index] == insertMessage) {
                            index++;
                            newMessages.Add(insertMessage);
                        }
                    } // Sollte niemals vorkommen.
                }
            }
            return newMessages;
        }

        /// <summary>
        /// Splits messages into those shown (returned) and those filtered out, and accumulates
        /// FolderStats in stats. With determineStatsOrOnlyForFilteredOut true every non-null
        /// message is counted. With null only the filtered-out ones are counted, and with false
        /// nothing is counted. Null entries are skipped and never counted.
        /// </summary>
        private List<ImapMessage> FilterMessages(IList<ImapMessage> messages, string operatingFolderId, out FolderStats stats, bool? determineStatsOrOnlyForFilteredOut = true) {
            // With no folder id, or no entry for the folder, no message is treated as hidden.
            if(operatingFolderId is null || !HiddenMessageIdsByFolder.TryGetValue(operatingFolderId, out var hiddenMessageIds)) {
                hiddenMessageIds = null;
            }
            stats = default;
            var filteredMessages = new List<ImapMessage>(messages.Count);
            foreach(var message in messages) {
                if(message is null) {
                    continue;
                }
                var isHiddenMessage = hiddenMessageIds?.Contains(new HiddenMessageIds(message)) == true;
                // A message is shown when it is not marked deleted, is not hidden, and either has
                // no subject or passes the subject rules. The two "!DNGo!" prefixes always exclude
                // it. The exact subject and the two contained markers keep it even if it also
                // starts with one of the later prefixes. Otherwise any of the listed prefixes
                // excludes it. All checks ignore case.
                bool isNormalMessage = message.MarkedAsDeleted != true && !isHiddenMessage && (message.Subject is not string subject || !subject.StartsWith("!DNGo!dn", StringComparison.OrdinalIgnoreCase) && !subject.StartsWith("!DNGo!sc", StringComparison.OrdinalIgnoreCase) && (subject.Equals("Sclip Sprachnachricht", StringComparison.OrdinalIgnoreCase) || subject.Contains("#dnpc:", StringComparison.OrdinalIgnoreCase) || subject.Contains("#exchanger#", StringComparison.OrdinalIgnoreCase) || !subject.StartsWith("sclip\\", StringComparison.OrdinalIgnoreCase) && !subject.StartsWith("desync", StringComparison.OrdinalIgnoreCase) && !subject.StartsWith("de-sync", StringComparison.OrdinalIgnoreCase) && !subject.StartsWith("sclip ", StringComparison.OrdinalIgnoreCase) && !subject.StartsWith("sclip:", StringComparison.OrdinalIgnoreCase) && !subject.StartsWith("!sclip:", StringComparison.OrdinalIgnoreCase)));
                // The filtering result is passed as isFilteredIn, so stats agree with what is put
                // in the returned list.
                if(determineStatsOrOnlyForFilteredOut == true || determineStatsOrOnlyForFilteredOut is null && !isNormalMessage) {
                    stats += GetStats(message, isHiddenMessage, isNormalMessage, true);
                }
                if(isNormalMessage) {
                    filteredMessages.Add(message);
                }
            }
            return filteredMessages;
        }

        /// <summary>
        /// The sort keys must match CompareMessages so that BinarySearch works on the result. In
        /// both date orders, messages without ReceivedDate come first, because false sorts before
        /// true. Equal dates are then ordered by UID in the same direction as the dates.
        /// </summary>
        private IEnumerable<ImapMessage> PresortMessages(IEnumerable<ImapMessage> messages)
            => MessagePresorting switch {
                MessageOrder.Natural => messages.OrderBy(message => message.Uid),
                MessageOrder.Reverse => messages.OrderByDescending(message => message.Uid),
                MessageOrder.ReceivedDate => messages.OrderBy(message => message.ReceivedDate.HasValue).ThenBy(message => message.ReceivedDate).ThenBy(message => message.Uid),
                MessageOrder.ReceivedDateDesc => messages.OrderBy(message => message.ReceivedDate.HasValue).ThenByDescending(message => message.ReceivedDate).ThenByDescending(message => message.Uid),
                _ => throw new NotImplementedException($"– presorting messages by {MessagePresorting}"),
            };

        // All of the returned element's components are guaranteed to be 0 or -1 or 1.
        private FolderStats GetStats(ImapMessage message, bool positive = true) {
            // A null message passes a null folder id on, and the core overload then returns
            // default stats.
            return GetStats(message, GetHiddenMessageIds(message?.Folder.Id), FilteredMessages, positive);
        }
        // Until FilteredMessages list is fully populated, the header completeness of message cannot be determined accurately (HeaderCompleteUnreadMessages).
        private FolderStats GetStats(ImapMessage message, HashSet<HiddenMessageIds> hiddenMessages) => GetStats(message, hiddenMessages, FilteredMessages);
        // Until FilteredMessages list is fully populated, the header completeness of message cannot be determined accurately (HeaderCompleteUnreadMessages). Use positive = false to cancel out this change in an existing instance (ImapSmtpAccount.HeaderCompleteFolderStats).
        private FolderStats GetStats(ImapMessage message, IList filteredMessages, bool positive = true) {
            return GetStats(message, GetHiddenMessageIds(message?.Folder.Id), filteredMessages, positive);
        }
        private FolderStats GetStats(ImapMessage message, HashSet<HiddenMessageIds> hiddenMessages, IList filteredMessages, bool positive = true) {
            return GetStats(message, hiddenMessages.Contains(new HiddenMessageIds(message)), filteredMessages, positive);
        }
        /// <summary>
        /// Whether the message counts as filtered in is decided by finding this exact instance in
        /// filteredMessages. A null list means it counts as not filtered in.
        /// </summary>
        private FolderStats GetStats(ImapMessage message, bool isHidden, IList filteredMessages, bool positive = true) {
            if(filteredMessages is null) {
                return GetStats(message, isHidden, false, positive);
            }
            lock(filteredMessages) {
                // BinarySearch returns a non-negative index only when the element at the matching
                // position is the same instance, so an equal-sorting copy does not count.
                var messageHitBinarySearch = BinarySearch(filteredMessages, message, MessagePresorting) >= 0;
                return GetStats(message, isHidden, messageHitBinarySearch, positive);
            }
        }
        // Until FilteredMessages list is fully populated, the header completeness of message cannot be determined accurately (HeaderCompleteUnreadMessages). Use positive = false to cancel out this change in an existing instance (ImapSmtpAccount.HeaderCompleteFolderStats).
        private static FolderStats GetStats(ImapMessage message, HashSet<HiddenMessageIds> hiddenMessages, bool isFilteredIn, bool positive = true) => GetStats(message, hiddenMessages.Contains(new HiddenMessageIds(message)), isFilteredIn, positive);
        // Until FilteredMessages list is fully populated, the header completeness of message cannot be determined accurately (HeaderCompleteUnreadMessages). Use positive = false to cancel out this change in an existing instance (ImapSmtpAccount.HeaderCompleteFolderStats).
        private static FolderStats GetStats(ImapMessage message, bool isHidden, bool isFilteredIn, bool positive = true) {
            if(message is null) {
                return default;
            }
            // Each count is set to p, so adding a result built with positive false takes back an
            // earlier positive one.
            int p = positive ? 1 : -1;
            var result = new FolderStats {
                UnfilteredMessages = p,
            };
            if(isHidden) {
                result.HiddenMessages = p;
            }
            if(message.MarkedAsDeleted == true) {
                result.MessagesMarkedDeleted = p;
            } else {
                if(!isHidden && isFilteredIn) {
                    result.FilteredMessages = p;
                    if(message.IsHeaderComplete) {
                        result.HeaderCompleteMessages = p;
                    }
                }
            }
            // The read and unread counters copy the category values already set above, so the
            // signs and the hidden, filtered and header-complete rules carry over. A message with
            // IsRead null adds to neither group. Example: a visible, read, header-complete message
            // gives 1 for Unfiltered, Filtered, HeaderComplete, UnfilteredRead, Read and
            // HeaderCompleteRead, and 0 for everything else.
            if(message.IsRead == true) {
                result.UnfilteredReadMessages = p;
                result.HiddenReadMessages = result.HiddenMessages;
                result.ReadMessages = result.FilteredMessages;
                result.HeaderCompleteReadMessages = result.HeaderCompleteMessages;
            } else if(message.IsRead == false) {
                result.UnfilteredUnreadMessages = p;
                result.HiddenUnreadMessages = result.HiddenMessages;
                result.UnreadMessages = result.FilteredMessages;
                result.HeaderCompleteUnreadMessages = result.HeaderCompleteMessages;
            }
            return result;
        }

        /// <summary>
        /// Without ChangedEventsSync the action runs inline on the calling thread. Otherwise it is
        /// handed to that object's Post, so it may run after this method returns.
        /// </summary>
        private void WithChangedEvents(Action action) {
            if(ChangedEventsSync is null) {
                action();
            } else {
                ChangedEventsSync.Post(state => action(), null);
            }
        }

        /// <summary>
        /// Recursive binary search over [fromIndex, toIndex) that compares UIDs only, so it suits
        /// lists ordered by UID. A negative toIndex means the list's Count. It returns the index of
        /// a match or the complement of the insertion point. Example: for UIDs [2,5,9] and uid 6,
        /// the range narrows through index 1 and then 2 to an empty range at 2, giving ~2 (-3).
        /// </summary>
        private static int BinarySearch(IList listOfImapMessages, uint uid, MessageOrder order = MessageOrder.Natural, int fromIndex = 0, int toIndex = -1) {
            if(toIndex < 0) {
                toIndex = listOfImapMessages.Count;
            }
            if(toIndex <= fromIndex) {
                return ~toIndex;
            }
            // The addition binds tighter than the shift, so this is the midpoint (fromIndex +
            // toIndex) / 2.
            var index = fromIndex + toIndex >> 1;
            var comp = uid.CompareTo(((ImapMessage)listOfImapMessages[index]).Uid);
            // Any order carrying the Reverse flag flips the comparison, which matches a descending
            // list.
            if(order.HasFlag(MessageOrder.Reverse)) {
                comp = -comp;
            }
            if(comp != 0) {
                if(comp >= 0) {
                    return BinarySearch(listOfImapMessages, uid, order, index + 1, toIndex);
                } else {
                    return BinarySearch(listOfImapMessages, uid, order, fromIndex, index);
                }
            } else {
                return index;
            }
        }
        /// <summary>
        /// Same search as above, but ordered by CompareMessages.
        /// </summary>
        private static int BinarySearch(IList listOfImapMessages, ImapMessage message, MessageOrder order = MessageOrder.Natural, int fromIndex = 0, int toIndex = -1) {
            if(toIndex < 0) {
                toIndex = listOfImapMessages.Count;
            }
            if(toIndex <= fromIndex) {
                return ~toIndex;
            }
            var index = fromIndex + toIndex >> 1;
            var comp = CompareMessages(message, (ImapMessage)listOfImapMessages[index], order);
            if(comp != 0) {
                if(comp >= 0) {
                    return BinarySearch(listOfImapMessages, message, order, index + 1, toIndex);
                } else {
                    return BinarySearch(listOfImapMessages, message, order, fromIndex, index);
                }
            } else {
                // An element that sorts equal but is a different instance is reported as not
                // found, with its index as the insertion point. A caller that takes the complement
                // then places the new message before that element.
                if(!ReferenceEquals(message, listOfImapMessages[index])) {
                    return ~index;
                }
                return index;
            }
        }

        /// <summary>
        /// With a date order, a message without ReceivedDate always sorts before one with a date in
        /// both directions. Two dated messages with different dates compare by date, with the
        /// result negated for descending order. Equal dates, or both dates missing, fall back to a
        /// UID comparison that keeps only the Reverse flag of order.
        /// </summary>
        private static int CompareMessages(ImapMessage messageA, ImapMessage messageB, MessageOrder order) {
            return order switch {
                MessageOrder.Natural => messageA.Uid.CompareTo(messageB.Uid),
                MessageOrder.Reverse => -messageA.Uid.CompareTo(messageB.Uid),
                _ when order == MessageOrder.ReceivedDate || order == MessageOrder.ReceivedDateDesc => 
                    messageA.ReceivedDate.HasValue == messageB.ReceivedDate.HasValue
                    ? messageA.ReceivedDate.HasValue && messageA.ReceivedDate != messageB.ReceivedDate
                        ? (order == MessageOrder.ReceivedDate ? 1 : -1) * messageA.ReceivedDate.Value.CompareTo(messageB.ReceivedDate.Value)
                        : CompareMessages(messageA, messageB, order & MessageOrder.Reverse)
                    : messageA.ReceivedDate.HasValue ? 1 : -1,
                _ => throw new NotImplementedException($"– Message comparison by {order}")
            };
        }

        private static EmailAddress ToEmailAddress(Mail_t_Mailbox mailbox) {
            if(mailbox is null) {
                return null;
            }
            return new EmailAddress(mailbox.Address, mailbox.DisplayName);
        }
        private static IReadOnlyList<EmailAddress> ToEmailAddress(Mail_t_MailboxList mailboxList) {
            if(mailboxList is null) {
                return null;
            }
            return ToEmailAddress(mailboxList.Cast<Mail_t_Mailbox>());
        }
        /// <summary>
        /// Null mailboxes are dropped. A null sequence gives null, not an empty list.
        /// </summary>
        private static IReadOnlyList<EmailAddress> ToEmailAddress(IEnumerable<Mail_t_Mailbox> mailboxList) {
            if(mailboxList is null) {
                return null;
            }
            return (from mailbox in mailboxList
                    where mailbox is not null
                    select new EmailAddress(mailbox.Address, mailbox.DisplayName))
                   .ToList();
        }
        /// <summary>
        /// Flattens every address, whether a single mailbox or a group's members, into one list in
        /// header order.
        /// </summary>
        private static IReadOnlyList<EmailAddress> ToEmailAddress(Mail_t_AddressList addressList) {
            if(addressList is null) {
                return null;
            }
            return (from address in addressList.Cast<Mail_t_Address>()
                    where address is not null
                    select ToEmailAddress(address))
                   .Aggregate(new List<EmailAddress>(), (list, next) => { list.AddRange(next); return list; });
        }
        /// <summary>
        /// A group is expanded to its members. Any Mail_t_Address subtype other than a mailbox or a
        /// group throws NotSupportedException.
        /// </summary>
        private static IEnumerable<EmailAddress> ToEmailAddress(Mail_t_Address address) {
            IReadOnlyList<EmailAddress> emailAddresses;
            if(address is null) {
                emailAddresses = null;
            } else if(address is Mail_t_Mailbox mailbox) {
                emailAddresses = new[] { ToEmailAddress(mailbox) };
            } else if(address is Mail_t_Group group) {
                emailAddresses = ToEmailAddress(group.Members);
            } else {
                throw new NotSupportedException("Unknown subtype of Mail_t_Address encountered: " + address.GetType().AssemblyQualifiedName + ".");
            }
            return emailAddresses;
        }
        /// <summary>
        /// Builds the headers first and then the body tree. Attachments and inline attachments are
        /// lazy queries, so every use re-reads the draft lists.
        /// </summary>
        private Mail_Message CreateMessage(MessageDraft draft, EmailAddress[] from, EmailAddress[] replyTo, EmailAddress[] to, EmailAddress[] cc, DateTime date, string validMessageId) {
            Mail_Message msg = new Mail_Message();
            // An empty author list, or a single author equal to the account's EmailAddress, makes
            // From the only originator header. Other authors are listed in From, and the account
            // itself goes in Sender.
            if(from.Length == 0) {
                msg.From = new Mail_t_MailboxList() { new Mail_t_Mailbox(UserName, EmailAddress) };
            } else if(from.Length == 1 && Equals(from[0], EmailAddress)) {
                msg.From = new Mail_t_MailboxList() { new Mail_t_Mailbox(from[0].Name, from[0].Address) };
            } else {
                msg.Sender = new Mail_t_Mailbox(UserName, EmailAddress);
                msg.From = from.Aggregate(new Mail_t_MailboxList(), (list, author) => { list.Add(new Mail_t_Mailbox(author.Name, author.Address)); return list; });
            }
            // An empty ReplyTo, To or Cc array leaves that header null.
            msg.ReplyTo = replyTo.Length == 0 ? null : replyTo.Aggregate(new Mail_t_AddressList(), (list, reply) => { list.Add(new Mail_t_Mailbox(reply.Name, reply.Address)); return list; });
            msg.To = to.Length == 0 ? null : to.Aggregate(new Mail_t_AddressList(), (list, recipient) => { list.Add(new Mail_t_Mailbox(recipient.Name, recipient.Address)); return list; });
            msg.Cc = cc.Length == 0 ? null : cc.Aggregate(new Mail_t_AddressList(), (list, recipient) => { list.Add(new Mail_t_Mailbox(recipient.Name, recipient.Address)); return list; });

            msg.Date = date;
            msg.Subject = draft.Subject;
            // The identifier is wrapped in angle brackets unless it already starts with '<'.
            msg.MessageID = validMessageId[0] == '<' ? validMessageId : "<" + validMessageId + ">";
            msg.MimeVersion = "1.0";

            var attachments = draft.AttachmentsList.Where(a => a is not null);
            var inlineAttachments = draft.HtmlInlineAttachmentsList.Where(a => a is not null);

            // Puts an optional first part, then the regular attachments, into a multipart/mixed
            // body. Inline attachments join them with inline disposition only when there is no
            // HTML text to refer to them.
            void MakeMultipartMixedWithAttachments(MIME_Entity @base, MIME_Entity firstPart) {
                var mixed = new MIME_b_MultipartMixed();
                @base.Body = mixed;
                if(firstPart is not null) {
                    mixed.BodyParts.Add(firstPart);
                }
                foreach(var attachment in attachments) {
                    mixed.BodyParts.Add(MakeAttachment(new MIME_Entity(), attachment, false));
                }

                if(draft.HtmlText is null) {
                    foreach(var inlineAttachment in inlineAttachments) {
                        mixed.BodyParts.Add(MakeAttachment(new MIME_Entity(), inlineAttachment, true));
                    }
                }
            }

            // Plain-only and HTML-only drafts get a single part. Drafts with both texts get
            // multipart/alternative, with the plain text listed before the HTML.
            MIME_Entity MakeContentPart(MIME_Entity @base) {
                if(draft.HtmlText is null) {
                    return MakeText(@base, false);
                } else if(draft.PlainText is null) {
                    return MakeHtmlPart(@base);
                } else {
                    var alternative = new MIME_b_MultipartAlternative();
                    @base.Body = alternative;
                    alternative.BodyParts.Add(MakeText(new MIME_Entity(), false));
                    alternative.BodyParts.Add(MakeHtmlPart(new MIME_Entity()));
                    return @base;
                }
            }

            // With inline attachments present, the HTML goes first inside multipart/related,
            // followed by those attachments. The boundary comes from a new GUID with its dashes
            // replaced by dots.
            MIME_Entity MakeHtmlPart(MIME_Entity @base) {
                if(!inlineAttachments.Any()) {
                    return MakeText(@base, true);
                }
                var related = new MIME_b_MultipartRelated(new MIME_h_ContentType(MIME_MediaTypes.Multipart.related) {
                    Param_Boundary = Guid.NewGuid().ToString().Replace('-', '.')
                });
                @base.Body = related;
                related.BodyParts.Add(MakeText(new MIME_Entity(), true));
                foreach(var inlineAttachment in inlineAttachments) {
                    related.BodyParts.Add(MakeAttachment(new MIME_Entity(), inlineAttachment, true));
                }
                return @base;
            }

            MIME_Entity MakeText(MIME_Entity @base, bool html) {
                var text = new MIME_b_Text(
                    html ? MIME_MediaTypes.Text.html : MIME_MediaTypes.Text.plain
                );
                @base.Body = text;
                // The text is encoded as quoted-printable. HTML uses HtmlCharset, or UTF-8 when
                // that is null, and plain text always uses UTF-8. A missing text becomes an empty
                // body.
                text.SetText(MIME_TransferEncodings.QuotedPrintable, html ? draft.HtmlCharset ?? Encoding.UTF8 : Encoding.UTF8, (html ? draft.HtmlText : draft.PlainText) ?? "");
                return @base;
            }

            // Fills @base with one attachment's data and headers. A Content-ID that
            // MessageDraft.IsValidMessageId rejects throws FormatException, and the message names
            // the draft list the attachment came from.
            MIME_Entity MakeAttachment(MIME_Entity @base, DraftAttachment attachment, bool inline) {
                string contentId = attachment.ContentId;
                if(contentId is not null && !MessageDraft.IsValidMessageId(contentId)) {
                    throw new FormatException("Invalid Content-Id encountered in " + (inline ? nameof(draft.HtmlInlineAttachments) : nameof(draft.Attachments)) + ": " + contentId);
                }

                // A missing media type becomes application/octet-stream.
                var data = new MIME_b_Unknown(attachment.MediaType ?? MIME_MediaTypes.Application.octet_stream);
                @base.Body = data;
                using(var dataStream = attachment.GetDataStream()) {
                    // Media types starting with "message/" are encoded as 7bit and all others as
                    // Base64. The data stream is disposed once SetData returns.
                    data.SetData(dataStream, attachment.MediaType?.StartsWith("message/", StringComparison.OrdinalIgnoreCase) ?? false ? MIME_TransferEncodings.SevenBit : MIME_TransferEncodings.Base64);
                }
                var ct = @base.ContentType;
                // Turning on RFC 2047 encoding lets non-ASCII names and file names appear in the
                // parameters.
                ct.Parameters.EncodeRfc2047 = true;
                ct.Param_Name = attachment.Name;
                if(contentId is not null) {
                    @base.ContentID = contentId[0] == '<' ? contentId : "<" + contentId + ">";
                }
                var cd = @base.ContentDisposition = new MIME_h_ContentDisposition(inline ? MIME_DispositionTypes.Inline : MIME_DispositionTypes.Attachment);
                cd.Parameters.EncodeRfc2047 = true;
                var fileName = attachment.FileName;
                if(fileName is not null) {
                    cd.Param_FileName = fileName;
                }
                // A size is written only when it is known and not negative. Each date parameter is
                // written only when present.
                if(attachment.Size is { } size) {
                    if(size >= 0) {
                        cd.Param_Size = size;
                    }
                }
                if(attachment.CreationDate is { } creationDate) {
                    cd.Param_CreationDate = creationDate;
                }
                if(attachment.ModificationDate is { } modificationDate) {
                    cd.Param_ModificationDate = modificationDate;
                }
                if(attachment.ReadDate is { } readDate) {
                    cd.Param_ReadDate = readDate;
                }
                return @base;
            }

            var allAttachments = attachments.Concat(inlineAttachments);
            // With no text at all: no attachments gives an empty text/plain body, and exactly one
            // attachment becomes the whole message body. That single attachment is inline only if
            // it came from the inline list. Two or more attachments give multipart/mixed with no
            // text part.
            if(draft.PlainText is null && draft.HtmlText is null) {
                if(!allAttachments.Any()) {
                    MakeText(msg, false);
                } else if(!allAttachments.Skip(1).Any()) {
                    MakeAttachment(msg, allAttachments.First(), !attachments.Any());
                } else {
                    MakeMultipartMixedWithAttachments(msg, null);
                }
            } else if(draft.HtmlText is null ? allAttachments.Any() : attachments.Any()) {
                MakeMultipartMixedWithAttachments(msg, MakeContentPart(new MIME_Entity()));
            } else {
                // With no attachments needed at the top level, the content part is built directly
                // on the message itself.
                _ = MakeContentPart(msg);
            }

            return msg;
        }
    }
}
