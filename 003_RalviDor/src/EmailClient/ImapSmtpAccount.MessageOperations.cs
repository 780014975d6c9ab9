/*
 * Reads, flags, saves and sends mail for an account that reads over IMAP and sends over SMTP. Most
 * public calls have a blocking form that waits on the Task of a queued form. The queued form
 * checks its arguments on the calling thread, then hands a core delegate to Enqueue for the IMAP
 * dispatcher; the core returns false when cancelled or when a fetch fails. Messages already
 * downloaded are served from their local copy without queuing. Message lookups resolve against
 * MessageSequence and require both UID and UIDVALIDITY to match. Sends go into SendQueue, and the
 * SMTP dispatcher is started only when Sending is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using LumiSoft.Net.IMAP;
using LumiSoft.Net.IMAP.Client;
using LumiSoft.Net.IO;
using LumiSoft.Net.Mail;
using LumiSoft.Net.MIME;
using LumiSoft.Net.SMTP.Client;

namespace RalviDor.EmailClient {
	public sealed partial class ImapSmtpAccount: AccountBase, RalviDor.EmailClient.IAccount, IDisposable {
		#region Methods
		#region public IQueuedOperation SetReadAsync(IEnumerable<IMessage> messages)
		public IQueuedOperation SetReadAsync(IEnumerable<IMessage> messages) {
			// Adds the Seen flag on the server, then hands SetRead only the messages the store
			// actually applied to.
			IQueuedOperation<IEnumerable<IMessage>> operation = AlterMessageFlagsAsync(messages, IMAP_Flags_SetType.Add, IMAP_t_MsgFlags.Seen);
			// The continuation is not part of the returned operation, so a caller can see the
			// operation complete before SetRead has run.
			operation.Task.ContinueWith(task => {
				SetRead(task.Result, true);
			});
			return operation;
		}
		#endregion
		#region SetUnread methods
		/// <summary>
		/// Blocks until the server store finishes, then updates only the ids that matched the
		/// selected folder's UIDVALIDITY; a null input reaches SetRead as null.
		/// </summary>
		public void SetUnread(IEnumerable<string> uniqueIds) {
			SetRead(AlterMessageFlags(uniqueIds, IMAP_Flags_SetType.Remove, IMAP_t_MsgFlags.Seen), false);
		}
		public void SetUnread(IEnumerable<IMessage> messages) {
			SetRead(AlterMessageFlags(messages, IMAP_Flags_SetType.Remove, IMAP_t_MsgFlags.Seen), false);
		}
		public IQueuedOperation SetUnreadAsync(IEnumerable<string> uniqueIds) {
			IQueuedOperation<IEnumerable<string>> operation = AlterMessageFlagsAsync(uniqueIds, IMAP_Flags_SetType.Remove, IMAP_t_MsgFlags.Seen);
			operation.Task.ContinueWith(task => {
				SetRead(task.Result, false);
			});
			return operation;
		}
		public IQueuedOperation SetUnreadAsync(IEnumerable<IMessage> messages) {
			IQueuedOperation<IEnumerable<IMessage>> operation = AlterMessageFlagsAsync(messages, IMAP_Flags_SetType.Remove, IMAP_t_MsgFlags.Seen);
			operation.Task.ContinueWith(task => {
				SetRead(task.Result, false);
			});
			return operation;
		}
		#endregion
		#region Message content
		public void SaveAsEml(IMessage message, string emlFilePath) {
			// A downloaded message is written from its local copy; any other message blocks on the
			// queued server fetch.
			if(message is IDownloadedMessage downloaded && downloaded.IsDownloaded) {
				message.SaveAsEml(emlFilePath);
				return;
			}
			SaveAsEmlAsync_internal(message, emlFilePath).Task.Wait();
		}
		public IQueuedOperation SaveAsEmlAsync(IMessage message, string emlFilePath) {
			IDownloadedMessage downloaded = message as IDownloadedMessage;
			// For a downloaded message the file is written synchronously here, and the operation
			// handed back is already complete.
			if(downloaded == null || !downloaded.IsDownloaded) return SaveAsEmlAsync_internal(message, emlFilePath);
			downloaded.SaveAsEml(emlFilePath);
			return QueuedOperation.MakeCompletedOperation(OperationKind.Other);
		}
		public void CopyToStream(IMessage message, Stream destination) {
			if(message is IDownloadedMessage downloaded && downloaded.IsDownloaded) {
				message.CopyTo(destination);
				return;
			}
			CopyToStreamAsync_internal(message, destination).Task.Wait();
		}
		public IQueuedOperation CopyToStreamAsync(IMessage message, Stream destination) {
			IDownloadedMessage downloaded = message as IDownloadedMessage;
			if(downloaded == null || !downloaded.IsDownloaded) return CopyToStreamAsync_internal(message, destination);
			downloaded.CopyTo(destination);
			return QueuedOperation.MakeCompletedOperation(OperationKind.Other);
		}
		public IDownloadedMessage Download(IMessage message) {
			IDownloadedMessage downloaded = message as IDownloadedMessage;
			// Blocks on Task.Result, so a failure in the queued download surfaces here as an
			// AggregateException.
			if(downloaded == null || !downloaded.IsDownloaded) return DownloadAsync_internal(message).Task.Result;
			return message.Download();
		}
		public IQueuedOperation<IDownloadedMessage> DownloadAsync(IMessage message) {
			IDownloadedMessage downloaded = message as IDownloadedMessage;
			if(downloaded == null || !downloaded.IsDownloaded) return DownloadAsync_internal(message);
			return QueuedOperation<IDownloadedMessage>.MakeCompletedOperation(message.Download(), OperationKind.Other);
		}
		public IMessageBody GetBody(IMessage message) {
			IDownloadedMessage downloaded = message as IDownloadedMessage;
			// Same split as Download: the local body when downloaded, otherwise a blocking wait on
			// the queued fetch.
			if(downloaded == null || !downloaded.IsDownloaded) return GetBodyAsync_internal(message).Task.Result;
			return message.GetBody();
		}
		public IQueuedOperation<IMessageBody> GetBodyAsync(IMessage message) {
			IDownloadedMessage downloaded = message as IDownloadedMessage;
			if(downloaded == null || !downloaded.IsDownloaded) return GetBodyAsync_internal(message);
			return QueuedOperation<IMessageBody>.MakeCompletedOperation(message.GetBody(), OperationKind.Other);
		}
		#endregion
		#region Attachments
		/// <summary>
		/// Each blocking attachment method waits on its queued counterpart; faults arrive wrapped
		/// in an AggregateException from Wait.
		/// </summary>
		public void SaveAttachments(IMessage message, string folderPath) {
			SaveAttachmentsAsync(message, folderPath).Task.Wait();
		}
		public void SaveAttachments(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping) {
			SaveAttachmentsAsync(message, folderPath, filenameMapping).Task.Wait();
		}
		public void SaveInlineAttachments(IMessage message, string folderPath) {
			SaveInlineAttachmentsAsync(message, folderPath).Task.Wait();
		}
		public void SaveInlineAttachments(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping) {
			SaveInlineAttachmentsAsync(message, folderPath, filenameMapping).Task.Wait();
		}
		public void SaveAllAttachments(IMessage message, string folderPath) {
			SaveAllAttachmentsAsync(message, folderPath).Task.Wait();
		}
		public void SaveAllAttachments(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping) {
			SaveAllAttachmentsAsync(message, folderPath, filenameMapping).Task.Wait();
		}
		public IQueuedOperation SaveAttachmentsAsync(IMessage message, string folderPath) {
			// A null mapping selects the default naming in SaveAttachmentListAsync.
			return SaveAttachmentsAsync(message, folderPath, null);
		}
		public IQueuedOperation SaveAttachmentsAsync(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping) {
			// The selector picks which attachment list is saved, and the name is handed to
			// CheckImapDispatchAndSelected.
			return SaveAttachmentListAsync(message, folderPath, filenameMapping, m => m.Attachments, "SaveAttachments");
		}
		public IQueuedOperation SaveInlineAttachmentsAsync(IMessage message, string folderPath) {
			return SaveInlineAttachmentsAsync(message, folderPath, null);
		}
		public IQueuedOperation SaveInlineAttachmentsAsync(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping) {
			return SaveAttachmentListAsync(message, folderPath, filenameMapping, m => m.InlineAttachments, "SaveInlineAttachments");
		}
		public IQueuedOperation SaveAllAttachmentsAsync(IMessage message, string folderPath) {
			return SaveAllAttachmentsAsync(message, folderPath, null);
		}
		public IQueuedOperation SaveAllAttachmentsAsync(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping) {
			return SaveAttachmentListAsync(message, folderPath, filenameMapping, m => m.AllAttachments, "SaveAllAttachments");
		}
		/// <summary>
		/// Saves the chosen attachments of the message into the folder, one file each. The name is the
		/// mapping's result, else the attachment's file name with :\/"*?&lt;|&gt; replaced by '_', else
		/// Attachment_N (N = files saved so far + 1), as for a downloaded message.
		/// </summary>
		private IQueuedOperation SaveAttachmentListAsync(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping, Func<ImapMessage, IReadOnlyList<IAttachment>> select, string operationName) {
			// Checks run before queuing, so bad arguments throw at once instead of faulting the
			// returned operation.
			if(message == null) throw new ArgumentNullException(nameof(message));
			if(folderPath == null) throw new ArgumentNullException(nameof(folderPath));
			Dispatcher dispatch = CheckImapDispatchAndSelected(operationName);
			if(!TryGetImapMessage(message, out ImapMessage imapMessage)) throw new ArgumentOutOfRangeException(nameof(message), "The message does not exist in the open IMAP folder.");
			// A null list means the message structure has not been fetched yet; this throws rather
			// than queuing an empty save.
			IReadOnlyList<IAttachment> attachments = select(imapMessage) ?? throw new InvalidOperationException("The attachments of the message are not known yet.");
			// The folder is created before queuing and stays even if the operation is later
			// cancelled or fails.
			Directory.CreateDirectory(folderPath);
			return Enqueue(dispatch, (operationInfo, cancellationToken) => {
				int saved = 0;
				// Entries that are not ImapAttachment, and those without a BodySection, are
				// skipped and do not advance the counter. Example: [no section, unnamed, unnamed]
				// gives Attachment_1 and Attachment_2.
				foreach(ImapAttachment attachment in attachments.OfType<ImapAttachment>()) {
					if(cancellationToken.IsCancellationRequested) return false;
					if(attachment.BodySection == null) continue;
					// A mapping that returns null falls through to the file name, e.g. "a:b?.txt"
					// becomes "a_b_.txt". The mapping's own result is used unsanitized, and two
					// attachments with the same name overwrite each other because FileMode.Create
					// truncates.
					string fileName = filenameMapping?.Invoke(attachment) ?? (attachment.FileName is null ? null : ":\\/\"*?<|>".Aggregate(attachment.FileName, (name, c) => name.Replace(c, '_'))) ?? $"Attachment_{saved + 1}";
					using(FileStream fileStream = new FileStream(Path.Combine(folderPath, fileName), FileMode.Create)) {
						// On a failed fetch the core stops with false, and files saved so far,
						// including this partial one, remain.
						if(!Imap_FetchToStream(attachment, fileStream, imapMessage)) return false;
					}
					saved++;
				}
				return true;
			});
		}
		public void SaveAttachment(IAttachment attachment, string filePath) {
			SaveAttachmentAsync(attachment, filePath).Task.Wait();
		}
		public IQueuedOperation SaveAttachmentAsync(IAttachment attachment, string filePath) {
			if(attachment == null) throw new ArgumentNullException(nameof(attachment));
			ImapAttachment imapAttachment = attachment as ImapAttachment;
			if(imapAttachment == null) throw new ArgumentOutOfRangeException(nameof(attachment), "The attachment does not belong to an IMAP Account.");
			if(imapAttachment.BodySection == null) throw new NotSupportedException("The IMAP-attachment does not have a known body section.");
			if(filePath == null) throw new ArgumentNullException(nameof(filePath));
			// Fail early if the file cannot be written, without leaving a new file behind
			bool fileExisted = File.Exists(filePath);
			// OpenOrCreate does not truncate, so an existing file keeps its content until the
			// queued write runs.
			new FileStream(filePath, FileMode.OpenOrCreate).Dispose();
			// Only a file this probe created is removed, so the check leaves the disk as it was.
			if(!fileExisted) File.Delete(filePath);
			Dispatcher dispatch = CheckImapDispatchAndSelected("SaveAttachment");
			if(!TryGetImapMessage(attachment.Message, out ImapMessage imapMessage)) throw new ArgumentOutOfRangeException(nameof(attachment), "The attachment's message does not exist in the open IMAP folder.");
			return Enqueue(dispatch, (operationInfo, cancellationToken) => {
				// The truncating open happens only when the operation runs on the dispatcher.
				using(FileStream fileStream = new FileStream(filePath, FileMode.Create)) {
					return Imap_FetchToStream(imapAttachment, fileStream, imapMessage);
				}
			});
		}
		public void CopyToStream(IAttachment attachment, Stream destination) {
			CopyToStreamAsync(attachment, destination).Task.Wait();
		}
		/// <summary>
		/// The destination is written but never disposed here; the caller owns it and must keep it
		/// open until the operation completes.
		/// </summary>
		public IQueuedOperation CopyToStreamAsync(IAttachment attachment, Stream destination) {
			if(attachment == null) throw new ArgumentNullException(nameof(attachment));
			ImapAttachment imapAttachment = attachment as ImapAttachment;
			if(imapAttachment == null) throw new ArgumentOutOfRangeException(nameof(attachment), "The attachment does not belong to an IMAP Account.");
			if(imapAttachment.BodySection == null) throw new NotSupportedException("The IMAP-attachment does not have a known body section.");
			if(destination == null) throw new ArgumentNullException(nameof(destination));
			// Writability is checked up front so the queued fetch never starts on a stream it
			// cannot use.
			if(!destination.CanWrite) throw new ArgumentOutOfRangeException(nameof(destination), "The destination Stream does not support writing.");
			Dispatcher dispatch = CheckImapDispatchAndSelected("CopyToStream");
			if(!TryGetImapMessage(attachment.Message, out ImapMessage imapMessage)) throw new ArgumentOutOfRangeException(nameof(attachment), "The attachment's Message does not exist in the open IMAP folder.");
			return Enqueue(dispatch, (operationInfo, cancellationToken) => {
				return Imap_FetchToStream(imapAttachment, destination, imapMessage);
			});
		}
		#endregion
		#region Sending
		public void SendMessage(MessageDraft draft) {
			SendMessageAsync(draft).Task.Wait();
		}
		/// <summary>
		/// Validates the draft on the calling thread, writes a generated MessageId and Date back
		/// into the caller's draft when they are missing, then queues a send core.
		/// </summary>
		public IQueuedOperation SendMessageAsync(MessageDraft draft) {
			// Copies the list into an array, so later edits to the draft's lists do not change
			// what is sent. A bad entry throws, e.g. Invalid email address encountered (in Cc):
			// "x@".
			EmailAddress[] CheckEmailAddressesValid(List<EmailAddress> addresses, string where) {
				EmailAddress[] checkedAddresses = addresses.ToArray();
				foreach(EmailAddress address in checkedAddresses) {
					if(!Helper.IsValidEmail(address.Address)) throw new FormatException("Invalid email address encountered" + (where == null ? "" : " (in " + where + ")") + ": " + (address.Address == null ? "<null>" : "\"" + address.Address + "\""));
				}
				return checkedAddresses;
			}
			// The index is the position in the list, null entries included; a null entry or a null
			// ContentId passes.
			void CheckContentIdsValid(IEnumerable<DraftAttachment> attachments, string listName) {
				int index = 0;
				foreach(DraftAttachment attachment in attachments) {
					string contentId = attachment?.ContentId;
					if(contentId != null && !MessageDraft.IsValidMessageId(contentId)) throw new FormatException(string.Format("Invalid Content-Id encountered in {0}[{1}]: {2}", listName, index, contentId));
					index++;
				}
			}
			// A null SMTP dispatcher is treated as a disposed account.
			Dispatcher dispatch = SmtpDispatch ?? throw new ObjectDisposedException(nameof(ImapSmtpAccount));
			EmailAddress[] from = CheckEmailAddressesValid(draft.FromList, "From");
			EmailAddress[] replyTo = CheckEmailAddressesValid(draft.ReplyToList, "ReplyTo");
			EmailAddress[] to = CheckEmailAddressesValid(draft.ToList, "To");
			EmailAddress[] cc = CheckEmailAddressesValid(draft.CcList, "Cc");
			EmailAddress[] bcc = CheckEmailAddressesValid(draft.BccList, "Bcc");
			// A lazy query over the fixed arrays, evaluated again by Any and by the core loop,
			// with the same result both times. Bcc addresses become envelope recipients only,
			// because CreateMessage is not given bcc.
			IEnumerable<string> recipients = to.Concat(cc).Concat(bcc).Distinct().Select(address => address.Address);
			// A draft with only Bcc addresses passes this check.
			if(!recipients.Any()) throw new ArgumentException("All recipient addresses (To, Cc, Bcc) are missing", nameof(draft));
			string messageId = draft.MessageId;
			if(messageId == null) draft.MessageId = messageId = MessageDraft.CreateMessageId(this);
			else if(!MessageDraft.IsValidMessageId(messageId)) throw new FormatException("Invalid Message-Id: " + messageId);
			CheckContentIdsValid(draft.Attachments, "Attachments");
			CheckContentIdsValid(draft.HtmlInlineAttachments, "HtmlInlineAttachments");
			DateTime? draftDate = draft.Date;
			// Local time is used when the draft has no date.
			if(!draftDate.HasValue) draft.Date = draftDate = DateTime.Now;
			DateTime date = draftDate.Value;
			// The core runs the SMTP sequence in order: MailFrom with the account's own address
			// (not the draft's From), RcptTo for each recipient, then the message data.
			QueuedOperation operation = new QueuedOperation(new QueuedOperationBase.Core[] {
				(operationInfo, cancellationToken) => {
					Smtp.MailFrom(this.EmailAddress, -1);
					foreach(string recipient in recipients) {
						if(cancellationToken.IsCancellationRequested) return false;
						Smtp.RcptTo(recipient);
					}
					if(cancellationToken.IsCancellationRequested) return false;
					using(Mail_Message mailMessage = CreateMessage(draft, from, replyTo, to, cc, date, messageId))
					using(MemoryStreamEx stream = new MemoryStreamEx()) {
						if(cancellationToken.IsCancellationRequested) return false;
						mailMessage.ToStream(stream, new MIME_Encoding_EncodedWord(MIME_EncodedWordEncoding.Q, Encoding.UTF8), Encoding.UTF8);
						// Rewinds the stream so SendMessage reads from the start.
						stream.Position = 0;
						if(cancellationToken.IsCancellationRequested) return false;
						Smtp.SendMessage(stream);
					}
					return true;
				}
			});
			// SendQueue is shared with the processing run, so it is only touched under its lock.
			lock(SendQueue) {
				SendQueue.AddLast(operation);
			}
			// Only when Sending is null is a processing run scheduled; otherwise the operation
			// just waits in SendQueue.
			if(Sending == null) dispatch.BeginInvoke(DispatcherPriority.Normal, new Action(() => Smtp_ProcessOperations(CancellationToken.None)));
			return operation;
		}
		#endregion
		#region FolderIdsEqual
		/// <summary>
		/// Ordinal equality, except that INBOX matches in any case: "Inbox" equals "INBOX", but
		/// "Sent" does not equal "sent". Two nulls are equal.
		/// </summary>
		public static bool FolderIdsEqual(string fullFolderName1, string fullFolderName2) {
			return fullFolderName1 == fullFolderName2 || "INBOX".Equals(fullFolderName1, StringComparison.OrdinalIgnoreCase) && "INBOX".Equals(fullFolderName2, StringComparison.OrdinalIgnoreCase);
		}
		#endregion
		#region Hidden messages
		#region HideMessages(IEnumerable<IMessage>)
		public void HideMessages(IEnumerable<IMessage> messages) {
			IFolder folder;
			// A missing open folder and an open folder that cannot be resolved throw the same
			// exception.
			if(string.IsNullOrEmpty(this.OpenFolderId) || (folder = this.GetFolder_internal(OpenFolderId)) == null) throw new InvalidOperationException("OpenFolderId is null, i.e. no Folder is open.");
			HideMessages(messages, folder);
		}
		#endregion
		#region ClearHiddenMessages
		public void ClearHiddenMessages() {
			string fullFolderName = OpenFolderId;
			// The folder id is passed on without checking that the folder exists.
			if(string.IsNullOrEmpty(fullFolderName)) throw new InvalidOperationException("OpenFolderId is null, i.e. no Folder is open.");
			ClearHiddenMessages(fullFolderName);
		}
		#endregion
		#region INTERNAL
		#region HiddenMessagesChanged
		protected override void HiddenMessagesChanged(string folderId, IEnumerable<IMessage> hiddenMessagesAdded = null, IEnumerable<IMessage> hiddenMessagesRemoved = null) {
			ObservableCollection<IMessage> filteredMessages = this.FilteredMessages;
			// Returns unless a message list is kept for the operating folder; a null folderId
			// passes this check.
			if(!MaintainsMessageList || MessageSequence == null || filteredMessages == null || OperatingFolderId == null || folderId?.Equals(OperatingFolderId) == false) return;
			// With no delta given, the filtered list is rebuilt in full.
			if(hiddenMessagesAdded == null && hiddenMessagesRemoved == null) UpdateFilteredMessages(false);
			else {
				if(folderId == null) throw new NotSupportedException("folderId == null and hiddenMessagesAdded or hiddenMessagesRemoved != null");
				if(hiddenMessagesAdded != null) {
					Folder folder = GetFolder_internal(folderId) as Folder;
					WithChangedEvents(() => {
						// HC counters count removed header-complete messages, the plain ones count
						// removed incomplete ones, and H counters count hidden messages found in
						// MessageSequence but not in the filtered list.
						int messagesHCRemoved = 0, messagesHCReadRemoved = 0, messagesHCUnreadRemoved = 0, messagesRemoved = 0, messagesReadRemoved = 0, messagesUnreadRemoved = 0, messagesHRemoved = 0, messagesHReadRemoved = 0, messagesHUnreadRemoved = 0;
						bool folderIsLive = folder?.IsLive ?? false;
						lock(filteredMessages) {
							foreach(IMessage message in hiddenMessagesAdded) {
								bool removed = false;
								ImapMessage imapMessage;
								// A message missing from MessageSequence is removed by Equals on
								// the collection.
								if(!TryGetImapMessage(message, out imapMessage)) {
									try {
										removed = filteredMessages.Remove(message);
									} catch { }
								} else {
									// BinarySearch needs filteredMessages to be sorted by
									// MessagePresorting; a negative index means absent.
									int index = BinarySearch(filteredMessages, imapMessage, this.MessagePresorting);
									if(removed = index >= 0) {
										try {
											filteredMessages.RemoveAt(index);
										} catch { }
									}else if(folderIsLive) {
										if(imapMessage.IsRead == false) messagesHUnreadRemoved++;
										else if(imapMessage.IsRead == true) messagesHReadRemoved++;
										else messagesHRemoved++;
									}
								}
								if(folderIsLive && removed) {
									// A message with unknown read state counts only toward the HC
									// or plain total.
									if(message.IsHeaderComplete) {
										messagesHCRemoved++;
										if(message.IsRead == false) messagesHCUnreadRemoved++;
										else if(message.IsRead == true) messagesHCReadRemoved++;
									} else {
										messagesRemoved++;
										if(message.IsRead == false) messagesUnreadRemoved++;
										else if(message.IsRead == true) messagesReadRemoved++;
									}
								}
							}
						}
						// The HC counts are folded into the totals. Example: one complete unread
						// and one incomplete read message removed, plus one unread already out of
						// the list: Filtered -2, Unread -1, Read -1, HeaderComplete -1, Hidden +3,
						// HiddenUnread +2, HiddenRead +1.
						if(folderIsLive) {
							messagesUnreadRemoved += messagesHCUnreadRemoved;
							messagesReadRemoved += messagesHCReadRemoved;
							messagesRemoved += messagesHCRemoved;

							folder.HeaderCompleteUnreadMessages -= messagesHCUnreadRemoved;
							folder.HeaderCompleteReadMessages -= messagesHCReadRemoved;
							folder.HeaderCompleteMessages -= messagesHCRemoved;
							folder.UnreadMessages -= messagesUnreadRemoved;
							folder.ReadMessages -= messagesReadRemoved;
							folder.FilteredMessages -= messagesRemoved;
							folder.HiddenMessages += messagesRemoved + messagesHRemoved + messagesHUnreadRemoved + messagesHReadRemoved;
							folder.HiddenReadMessages += messagesReadRemoved + messagesHReadRemoved;
							folder.HiddenUnreadMessages += messagesUnreadRemoved + messagesHUnreadRemoved;
						}
					});
					// Messages now hidden stop raising header-completion updates into the list.
					foreach(IMessage add in hiddenMessagesAdded) add.PropertyChanged -= Message_HeaderCompleted_changedEvents;
					{
						ImapMessage imapMessage = null;
						// Where and Select share the captured imapMessage. This works only because
						// each element's Select runs right after its Where, so nothing may
						// materialize the query between them.
						RemoveFromMessagesToComplement(hiddenMessagesAdded.Where(message => TryGetImapMessage(message, out imapMessage)).Select(message => imapMessage.Uid));
					}
				}
				// Unhiding is not supported; this throws only after the added messages have been
				// processed.
				if(hiddenMessagesRemoved != null) throw new NotImplementedException("hiddenMessagesRemoved != null");
			}
		}
		#endregion
		#region GetFolder_internal
		private IFolder GetFolder_internal(string folderId) {
			// Any casing of INBOX resolves to the well-known Inbox folder; other ids need Folders
			// to be loaded, else the result is null.
			if("INBOX".Equals(folderId, StringComparison.OrdinalIgnoreCase)) return GetFolders(WellKnownFolder.Inbox).FirstOrDefault();
			else return this.Folders != null && this.Folders.TryGetValue(folderId, out Folder folder) ? folder : null;
		}
		#endregion
		#region GetImapMessage
		private ImapMessage GetImapMessage(string uniqueId) {
			// An unparsable id throws, while a well-formed id with no matching message returns
			// null.
			if(!ImapMessage.TryParseUniqueId(uniqueId, out uint uid, out uint? uidV)) throw new ArgumentException((uniqueId == null ? "<null>" : "\"" + uniqueId + "\"") + " is not a valid IMAP Unique Id.", nameof(uniqueId));
			return TryGetImapMessage(uid, uidV, out ImapMessage message) ? message : null;
		}
		#endregion
		#region TryGetImapMessage
		private bool TryGetImapMessage(IMessage message, out ImapMessage imapMessage) {
			// An ImapMessage is looked up again by UID and UIDVALIDITY, so the instance returned
			// is the one held in MessageSequence.
			if(message is ImapMessage im) return TryGetImapMessage(im.Uid, im.UidValidity, out imapMessage);
			else return TryGetImapMessage(message?.UniqueId, out imapMessage);
		}
		private bool TryGetImapMessage(string uniqueId, out ImapMessage imapMessage) {
			imapMessage = null;
			return ImapMessage.TryParseUniqueId(uniqueId, out uint uid, out uint? uidV) && TryGetImapMessage(uid, uidV, out imapMessage);
		}
		private bool TryGetImapMessage(uint uid, uint? uidValidity, out ImapMessage imapMessage) {
			// Both values must match; a null uidValidity matches only a message whose UidValidity
			// is also null.
			if((imapMessage = GetImapMessage(uid)) != null && uidValidity == imapMessage.UidValidity) return true;
			imapMessage = null;
			return false;
		}
		private ImapMessage GetImapMessage(uint uid) {
			// Throws when the message list was never retrieved, so the TryGet forms can still
			// throw.
			List<ImapMessage> messageSequence = MessageSequence ?? throw new InvalidOperationException("GetImapMessage requires the message list having been retrieved, i.e. MaintainsMessageList. Try calling GetFilteredMessages first.");
			lock(messageSequence) {
				// The search is over natural UID order under the list's lock, so the list must
				// stay sorted that way.
				int index = BinarySearch(messageSequence, uid, MessageOrder.Natural);
				return index < 0 ? null : messageSequence[index];
			}
		}
		#endregion
		#endregion
		#endregion
		#region Paths & Alterflags
		#region AlterMessageFlags
		private IEnumerable<string> AlterMessageFlags(IEnumerable<string> uniqueIds, IMAP_Flags_SetType alteration, params string[] flags) => AlterMessageFlags(uniqueIds, null as Action, alteration, flags);
		private IEnumerable<IMessage> AlterMessageFlags(IEnumerable<IMessage> messages, IMAP_Flags_SetType alteration, params string[] flags) => AlterMessageFlags(messages, null as Action, alteration, flags);
		/// <summary>
		/// These wrappers block on Task.Result of the queued store.
		/// </summary>
		private IEnumerable<string> AlterMessageFlags(IEnumerable<string> uniqueIds, Action continueWith, IMAP_Flags_SetType alteration, params string[] flags) => AlterMessageFlagsAsync(uniqueIds, continueWith, alteration, flags).Task.Result;
		private IEnumerable<IMessage> AlterMessageFlags(IEnumerable<IMessage> messages, Action continueWith, IMAP_Flags_SetType alteration, params string[] flags) => AlterMessageFlagsAsync(messages, continueWith, alteration, flags).Task.Result;
		#endregion
		#region AlterMessageFlagsAsync
		private IQueuedOperation<IEnumerable<string>> AlterMessageFlagsAsync(IEnumerable<string> uniqueIds, IMAP_Flags_SetType alteration, params string[] flags) => AlterMessageFlagsAsync(uniqueIds, null, alteration, flags);
		private IQueuedOperation<IEnumerable<IMessage>> AlterMessageFlagsAsync(IEnumerable<IMessage> messages, IMAP_Flags_SetType alteration, params string[] flags) => AlterMessageFlagsAsync(messages, null, alteration, flags);
		private IQueuedOperation<IEnumerable<string>> AlterMessageFlagsAsync(IEnumerable<string> uniqueIds, Action continueWith, IMAP_Flags_SetType alteration, params string[] flags) {
			// A null input completes at once with a null result and no server call.
			if(uniqueIds == null) return QueuedOperation<IEnumerable<string>>.MakeCompletedOperation(null, OperationKind.Other);
			Dispatcher dispatch = CheckImapDispatchAndSelected("AlterMessageFlags");
			uint uid = 0; uint? uidV = null;
			// Parsing happens on the caller thread. The captured uid and uidV are read by Select
			// right after Where sets them, and ToArray freezes each triple.
			var uniqueIdsToAlter = uniqueIds.Where(uniqueId => uniqueId != null && ImapMessage.TryParseUniqueId(uniqueId, out uid, out uidV)).Select(uniqueId => new { uniqueId = uniqueId, uid, uidValidity = uidV }).ToArray();
			// When nothing parses, the operation completes with an empty array and no server call.
			if(uniqueIdsToAlter.Length == 0) return QueuedOperation<IEnumerable<string>>.MakeCompletedOperation( Array.Empty<string>(), OperationKind.Other );
			return Enqueue<IEnumerable<string>>(dispatch, (operationInfo, cancellationToken) => {
				// The code treats -1 as the selected folder having no UIDVALIDITY.
				uint? uidValidity = this.Imap.SelectedFolder.UidValidity != -1 ? (uint)this.Imap.SelectedFolder.UidValidity : (uint?)null;
				if (!uidValidity.HasValue && uniqueIdsToAlter.Any(uniqueId => uniqueId.uidValidity.HasValue)) throw new Exception("Folder "+this.Imap.SelectedFolder.Name+" has no UIDVALIDITY, but some UniqueIds do.");
				// Ids from another UIDVALIDITY are dropped: with folder 7 and ids tagged 5 and 7,
				// only the 7s are stored and returned.
				var uniqueIdsToAlter_UidValid = uniqueIdsToAlter.Where(uniqueId => uniqueId.uidValidity == uidValidity);
				if (!uniqueIdsToAlter_UidValid.Any()) operationInfo.Result = Array.Empty<string>();
				else {
					// A single UID STORE over the distinct UIDs joined by commas, e.g. UIDs 4, 9,
					// 4 give "4,9". continueWith runs on the dispatcher only after the store.
					this.Imap.StoreMessageFlags(true, IMAP_t_SeqSet.Parse(string.Join(",", uniqueIdsToAlter_UidValid.Select(uniqueId => uniqueId.uid).Distinct())), alteration, new IMAP_t_MsgFlags(flags));
					continueWith?.Invoke();
					// The result holds the caller's original strings, so duplicate input ids
					// appear more than once.
					operationInfo.Result = (from uniqueId in uniqueIdsToAlter_UidValid select uniqueId.uniqueId).ToArray();
				}
				return true;
			});
		}
		#endregion
		#endregion
		#endregion
	}
}
