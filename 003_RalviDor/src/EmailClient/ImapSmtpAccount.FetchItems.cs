/*
 * Applies the results of fetching messages from the server and of removing messages locally. A
 * fetch item first parses the buffered raw message, if one was fetched, to refresh header fields.
 * It then turns the fetched body structure into text and HTML part specifiers and a list of
 * attachments, and finally waits for the previously queued fetch task. A removal item takes a
 * message out of a sorted, filtered collection and adjusts its folder's statistics. A folder stats
 * item adjusts statistics for a folder using the same removal context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using LumiSoft.Net;
using LumiSoft.Net.IMAP;
using LumiSoft.Net.IMAP.Client;
using LumiSoft.Net.MIME;
using LumiSoft.Net.Mail;
using LumiSoft.Net.SMTP;
using LumiSoft.Net.SMTP.Client;
using LumiSoft.Net.TCP;
using Smith.WPF.HtmlEditor;
using ValreRia.Utils;

namespace RalviDor.EmailClient;

/// <summary> E-Mail account that is connected to a IMAP] server. </summary>
public sealed partial class ImapSmtpAccount : AccountBase, IAccount, IDisposable {

	private sealed partial class GlobalFetchItem {
		internal void ProcessResponse() {
			if (attachmentsState.bodyStream is not null) {
				// The using block disposes the body stream whether parsing succeeds or throws.
				using (attachmentsState.bodyStream) {
					try {
						attachmentsState.bodyStream.Position = 0; // to avoid corruption
						var mailMessage = Mail_Message.ParseFromStream(attachmentsState.bodyStream);
						var messageId = mailMessage.MessageID;
						var subject = mailMessage.Subject;
						// Either value alone is enough; a missing one keeps the message's current
						// value, e.g. a null subject with a new Message-ID keeps the old subject.
						if (messageId is not null || subject is not null) {
							attachmentsState.account.WithChangedEvents(() => attachmentsState.message.SetEssentialInfo(messageId ?? attachmentsState.message.MessageId, subject ?? attachmentsState.message.Subject));
						}
						var sender = mailMessage.Sender;
						var from = mailMessage.From;
						var replyTo = mailMessage.ReplyTo;
						var to = mailMessage.To;
						var cc = mailMessage.Cc;
						var bcc = mailMessage.Bcc;
						var date = mailMessage.Date;
						var received = mailMessage.Received;
						if (sender is not null || from is not null || replyTo is not null || to is not null || cc is not null || bcc is not null) {
							// A default Date keeps the stored date, and the sent date comes from
							// the last Received header whose time is not default.
							attachmentsState.account.WithChangedEvents(() => attachmentsState.message.SetComplementaryInfo(
								ToEmailAddress(sender) ?? attachmentsState.message.Sender,
								ToEmailAddress(from) ?? attachmentsState.message.From,
								ToEmailAddress(replyTo) ?? attachmentsState.message.ReplyTo,
								ToEmailAddress(to) ?? attachmentsState.message.To,
								ToEmailAddress(cc) ?? attachmentsState.message.Cc,
								ToEmailAddress(bcc) ?? attachmentsState.message.Bcc,
								date == default ? attachmentsState.message.Date : date,
								received?.LastOrDefault(rec => rec is not null && rec.Time != default)?.Time ?? attachmentsState.message.SentDate
							));
						}
					}
					catch {
						// ignore response with no full message info
					}
				}
			}
			// This branch does not depend on the stream branch, so it still runs when parsing
			// above failed or no stream was fetched.
			if (attachmentsState.bodyStructure is not null) {
				attachmentsState.message.SetBodySections(attachmentsState.bodyStructure.BodyTextEntity?.PartSpecifier, attachmentsState.bodyStructure.BodyTextHtmlEntity?.PartSpecifier);
				// Sentinel values become null: a size of -1 and default dates. The final flag is
				// set for parts with no content type and for message/rfc822 or
				// message/delivery-status parts.
				var attachments = (
					from part in attachmentsState.bodyStructure.GetAttachments(true)
					let name = part.ContentType?.Param_Name
					let fileName = part.ContentDisposition?.Param_FileName
					let size = part.ContentDisposition?.Param_Size
					let creationDate = part.ContentDisposition?.Param_CreationDate
					let modificationDate = part.ContentDisposition?.Param_ModificationDate
					let readDate = part.ContentDisposition?.Param_ReadDate
					let isMessageRfc822 = MIME_MediaTypes.Message.rfc822.Equals(part.ContentType?.TypeWithSubtype, StringComparison.OrdinalIgnoreCase)
					let isMessageDeliveryStatus = MIME_MediaTypes.Message.delivery_status.Equals(part.ContentType?.TypeWithSubtype, StringComparison.OrdinalIgnoreCase)
					select new ImapAttachment(
						attachmentsState.message,
						MIME_DispositionTypes.Inline.Equals(part.ContentDisposition?.DispositionType, StringComparison.OrdinalIgnoreCase),
						name,
						fileName,
						size == -1 ? null : size,
						creationDate == default(DateTime) ? null : creationDate,
						modificationDate == default(DateTime) ? null : modificationDate,
						readDate == default(DateTime) ? null : readDate,
						part.ContentID,
						part.PartSpecifier,
						part.ContentType is null || isMessageRfc822 || isMessageDeliveryStatus
					) {
						// Falls back from file name to content-type name, then to a fixed name for
						// forwarded messages or delivery reports, else null.
						DisplayName = fileName ?? name ?? (isMessageRfc822 ? "ForwardedMessage.eml" : (isMessageDeliveryStatus ? "DeliveryStatus.txt" : null))
					}
				).ToArray();
				attachmentsState.account.WithChangedEvents(() => attachmentsState.message.SetAttachments(attachments));
			}
			// Blocks until the previously queued fetch task finishes; when there is none, nothing
			// is awaited.
			previousLastFetchTask?.Wait();
		}
	}

	private sealed class RemovalItem {
		public ObservableCollection<IMessage> filteredMessages;
		public RemovalContext context;

		internal void RemoveFromFilteredList() {
			// Stays -1 if the search misses or throws, so the stats change below then reports the
			// message as not removed from the filtered list.
			int filteredIndex = -1;
			// The search and the removal happen under one lock on the collection.
			lock (filteredMessages) {
				try {
					filteredIndex = BinarySearch(filteredMessages, context.message, context.account.MessagePresorting, 0, -1);
					if (filteredIndex >= 0) {
						filteredMessages.RemoveAt(filteredIndex);
					}
				}
				catch {
				}
			}
			var messageFolder = (Folder)context.message.Folder;
			// Statistics change only for folders that are live.
			if (messageFolder.IsLive) {
				messageFolder.ChangeStats(GetStats(context.message, context.account.IsHidden(context.message), filteredIndex >= 0, false));
			}
		}
	}

	private sealed class FolderStatsItem {
		public Folder folder;
		public RemovalItem removal;

		internal void UpdateFolderStats() {
			if (folder.IsLive) {
				// Passes false where the removal passes whether the message was found in the
				// filtered list.
				folder.ChangeStats(GetStats(removal.context.message, removal.context.account.IsHidden(removal.context.message), false, false));
			}
		}
	}

	private sealed partial class LocalFetchItem {
		public ImapSmtpAccount account;
		public List<ImapMessage> messageSequence;
		public string operatingFolderId;
		public ObservableCollection<IMessage> filteredMessages;
	}

}
