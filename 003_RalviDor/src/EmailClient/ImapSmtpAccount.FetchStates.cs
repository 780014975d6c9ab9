/*
 * Nested state objects for one account's IMAP fetches, each held as a handler or task body so one
 * operation's data reaches callbacks and background tasks. MessageSequenceState turns each
 * untagged FETCH response into a task running FetchedMessageState.AddMessage. Each task waits for
 * the one before it, so the shared newSequence list, reuse cursor and essentials batches change in
 * response order. Other classes route store streams, pick the body parts that match a UID, build
 * attachments from body-structure data and apply read/deleted flag changes while adjusting folder
 * statistics.
 */
using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using LumiSoft.Net;
using LumiSoft.Net.IMAP;
using LumiSoft.Net.IMAP.Client;
using LumiSoft.Net.Mail;
using LumiSoft.Net.MIME;

namespace RalviDor.EmailClient
{
	public sealed partial class ImapSmtpAccount : AccountBase, IAccount, IDisposable
	{
		private sealed partial class BodyStructureFetchState
		{
			internal void OnBodyStructureFetched(object s, EventArgs<IMAP_r_u> e)
			{
				// Each untagged response overwrites the result, so the last one wins; a response
				// that is not a FETCH sets it to null.
				operationInfo.Result = (e.Value as IMAP_r_u_Fetch)?.BodyStructure;
			}
		}

		private sealed class FetchResultState
		{
			public IOperationInfo operationInfo;

			internal void OnFetchResult(object s, EventArgs<IMAP_r_u> e)
			{
				// As above, the last response wins, and a non-FETCH response leaves null.
				operationInfo.Result = e.Value as IMAP_r_u_Fetch;
			}
		}

		private sealed class BodySectionsFetchState
		{
			public string uniqueId;
			public ImapSmtpAccount account;
			public string[] bodySections;
		}

		/// <summary>
		/// One instance serves a whole sequence sync and is shared by every AddMessage task. A
		/// non-null oldSequence means earlier messages may be reused; reuseCursor only moves
		/// forward through it.
		/// </summary>
		private sealed class MessageSequenceState
		{
			public List<ImapMessage> oldSequence;
			public int reuseCursor;
			public ImapSmtpAccount account;
			public IFolder operatingFolder;
			public uint? uidValidity;
			public List<List<ImapMessage>> essentialsMissing;
			public List<ImapMessage> newSequence;
			public Task<Tuple<ImapMessage, Stream>> addTask;
			public Task lastTask;

			/// <summary>
			/// Chains a new AddMessage task after the previous one, and lastTask lets the caller
			/// wait for the whole chain. Without oldSequence, a continuation also parses the
			/// returned body to set Message-ID and Subject.
			/// </summary>
			internal void OnMessageFetched(object s, EventArgs<IMAP_r_u> e)
			{
				var fetchState = new FetchedMessageState();
				fetchState.sequence = this;
				IMAP_r_u response = e.Value;
				fetchState.fetched = response as IMAP_r_u_Fetch;
				// Untagged responses other than FETCH (EXISTS, for example) are skipped and leave
				// the chain untouched.
				if (fetchState.fetched == null)
					return;
				fetchState.previousAdd = addTask;
				addTask = Task.Run(fetchState.AddMessage);
				if (oldSequence != null)
				{
					// Each AddMessage waits for its predecessor before finishing, so when the
					// newest add task completes, every earlier one has too.
					lastTask = addTask;
					return;
				}
				Task previousLastTask = lastTask;
				lastTask = addTask.ContinueWith(
					delegate (Task<Tuple<ImapMessage, Stream>> addedMessageTask)
					{
						// A null result means no message or no body stream, so there is nothing to
						// parse.
						if (addedMessageTask.Result != null)
						{
							using (Stream part = addedMessageTask.Result.Item2)
							{
								try
								{
									part.Position = 0;
									Mail_Message message = Mail_Message.ParseFromStream(part);
									addedMessageTask.Result.Item1.SetEssentialInfo(message.MessageID, message.Subject);
								}
								catch
								{
									// Ignore any errors while reading the message.
								}
							}
						}
						// Let the previous tasks finish first so that the chain completes in order.
						previousLastTask?.Wait();
					});
			}
		}

		/// <summary>
		/// Per-response state; previousAdd is the task of the response received just before this
		/// one.
		/// </summary>
		private sealed class FetchedMessageState
		{
			public IMAP_r_u_Fetch fetched;
			public Task<Tuple<ImapMessage, Stream>> previousAdd;
			public MessageSequenceState sequence;

			/// <summary>
			/// Places the message at index SeqNo - 1 of newSequence, so SeqNo 5 goes to index 4,
			/// and returns it with its body stream for parsing.
			/// </summary>
			internal Tuple<ImapMessage, Stream> AddMessage()
			{
				var flagsState = new MessageFlagsState();

				int pos = fetched.SeqNo - 1;
				Stream str = fetched.Body?.FirstOrDefault()?.Stream;
				// A sequence number of 0 or less has no slot. The stream is released, but the
				// predecessor is still awaited so the chain keeps its order.
				if (pos < 0)
				{
					str?.Dispose();
					previousAdd?.Wait();
					return null;
				}

				flagsState.message = null;
				IMAP_t_Fetch_r_i_Uid uidInfo = fetched.UID;
				flagsState.flags = fetched.Flags;


				// An unusable UID leaves the message null, so its slot is filled with null.
				if (uidInfo == null || uidInfo.UID < 0 || uidInfo.UID > uint.MaxValue)
				{
					// Gracefully ignore problems with the Uid.
					str?.Dispose();
				}
				else
				{
					// The range check above makes this cast lossless.
					uint uid = unchecked((uint)uidInfo.UID);

					// Reuse existing message if it is still present and didn't change.
					if (sequence.oldSequence != null)
					{
						// Otherwise, we could get a race condition dependending on the order asynchronous tasks do their work.
						previousAdd?.Wait();
						while (sequence.reuseCursor < sequence.oldSequence.Count)
						{
							// Old UIDs [3,5,9] and fetched UID 5: 3 is skipped and 5 matches. The
							// cursor stays on 5, so a later UID 7 skips 5, stops at 9 and gets a
							// new instance.
							if (sequence.oldSequence[sequence.reuseCursor] == null || sequence.oldSequence[sequence.reuseCursor].Uid < uid)
							{
								// This message is no longer present in the mailbox.
								sequence.reuseCursor++;
								continue;
							}
							if (sequence.oldSequence[sequence.reuseCursor].Uid != uid)
							{
								// This message was added to the mailbox since the last successful sync.
								// No reuse, new instance.
								break;
							}
							// A matching UID is reused only if the internal date and size also
							// match.
							if (!(sequence.oldSequence[sequence.reuseCursor].ReceivedDate == fetched.InternalDate?.Date &&
								sequence.oldSequence[sequence.reuseCursor].Size == fetched.Rfc822Size?.Size))
							{
								// Message at that UidValidity and Uid was replaced with a fundamentally different message.
								// No reuse, new instance.
								break;
							}
							// The message is most likely still the same. We can reuse it.
							flagsState.message = sequence.oldSequence[sequence.reuseCursor];
							// Updates the reused message's read and deleted flags through the
							// account's WithChangedEvents, storing the delegate in applyFlags.
							sequence.account.WithChangedEvents(flagsState.applyFlags ?? (flagsState.applyFlags = flagsState.ApplyFlags));
							break;
						}
					}

					if (flagsState.message == null)
					{
						// Values the server omitted become null.
						flagsState.message = new ImapMessage(sequence.operatingFolder, uid, sequence.uidValidity,
							fetched.InternalDate?.Date, fetched.Rfc822Size?.Size, flagsState.flags?.Flags?.Contains(IMAP_t_MsgFlags.Seen), flagsState.flags?.Flags?.Contains(IMAP_t_MsgFlags.Deleted));
						if (sequence.oldSequence != null)
						{
							// Messages need to be considered for essentials fetching.
							List<ImapMessage> batch;
							// Starts a new batch when there is none or the last one is full. With
							// a batch size of 50, message 51 opens a second batch. This runs only
							// after the predecessor wait, so it is serialized.
							if (sequence.essentialsMissing.Count == 0 || sequence.essentialsMissing[sequence.essentialsMissing.Count - 1].Count == sequence.account.MessageEssentialsFetchBatchSize)
								sequence.essentialsMissing.Add(batch = new List<ImapMessage>(sequence.account.MessageEssentialsFetchBatchSize));
							else
								batch = sequence.essentialsMissing[sequence.essentialsMissing.Count - 1];
							batch.Add(flagsState.message);
						}
					}
				}


				// Make sure it is sorted
				previousAdd?.Wait();
				// If Count is 2 and pos is 5, three nulls fill indices 2 to 4 before the add. An
				// existing slot is overwritten.
				if (sequence.newSequence.Count > pos)
					sequence.newSequence[pos] = flagsState.message;
				else
				{
					if (sequence.newSequence.Count < pos)
						sequence.newSequence.AddRange(Enumerable.Repeat<ImapMessage>(null, pos - sequence.newSequence.Count));
					sequence.newSequence.Add(flagsState.message);
				}
				// Returning null tells the continuation to skip essentials parsing.
				if (flagsState.message == null || str == null)
					return null;
				return Tuple.Create(flagsState.message, str);
			}
		}

		private sealed class MessageFlagsState
		{
			public ImapMessage message;
			public IMAP_t_Fetch_r_i_Flags flags;
			public Action applyFlags;

			/// <summary>
			/// A missing flags list gives null rather than false.
			/// </summary>
			internal void ApplyFlags()
			{
				message.IsRead = flags?.Flags?.Contains(IMAP_t_MsgFlags.Seen);
				message.MarkedAsDeleted = flags?.Flags?.Contains(IMAP_t_MsgFlags.Deleted);
			}
		}

		private sealed class StoreStreamState
		{
			public bool storeStreamAssigned;
			public Stream destination;

			/// <summary>
			/// Sends the fetched data into destination. Because storeStreamAssigned is never reset,
			/// a second request during the same operation throws.
			/// </summary>
			internal void OnGetStoreStream(object s, IMAP_Client_e_FetchGetStoreStream e)
			{
				if (this.storeStreamAssigned)
					throw new NotSupportedException("Internal error: LumiSoft attempted to assign a store stream twice during the same Fetch operation.");
				e.Stream = this.destination;
				this.storeStreamAssigned = true;
			}
		}

		private sealed class BodyPartState
		{
			public ImapMessage message;
			public IMAP_t_Fetch_r_i_Body[] bodies;
			public Stream destination;

			/// <summary>
			/// Keeps the body parts only from the response whose UID matches this message; a
			/// missing UID never matches.
			/// </summary>
			internal void OnBodyFetched(object s, EventArgs<IMAP_r_u> e)
			{
				if (e.Value is IMAP_r_u_Fetch fetch &&
					fetch.UID?.UID == this.message.Uid)
					this.bodies = fetch.Body;
			}

			/// <summary>
			/// Rewinds the part and parses it as MIME, then copies the data stream of a single-part
			/// body into destination. A multipart body writes nothing.
			/// </summary>
			internal void ExtractContent(Stream part)
			{
				part.Position = 0;
				using (MIME_Message message = MIME_Message.ParseFromStream(part))
					if (((MIME_Entity)message).Body is MIME_b_SinglepartBase body)
						Helper.DrainFullStream(body.GetDataStream(), destination);
			}
		}

		private sealed class AttachmentsState
		{
			public ImapSmtpAccount account;
			public ImapMessage message;
			public Stream bodyStream;
			public IMAP_t_Fetch_r_i_BodyStructure bodyStructure;

			/// <summary>
			/// The candidate is a left-nested tuple, unpacked from the outside in. A size of -1 and
			/// a date of DateTime.MinValue become null. The part counts as inline when its
			/// disposition type equals inline, ignoring case. DisplayName falls back from the file
			/// name to the name, then to a fixed name for an embedded message or a delivery status.
			/// </summary>
			internal ImapAttachment CreateAttachment(
					((((((((IMAP_t_Fetch_r_i_BodyStructure_e_SinglePart part, string name) partInfo, string fileName) fileInfo, long? size) sizeInfo, DateTime? creationDate) creationInfo, DateTime? modificationDate) modificationInfo, DateTime? readDate) readInfo, bool isMessageRfc822) rfc822Info, bool isMessageDeliveryStatus) candidate
				)
			{
				var readInfo = candidate.rfc822Info.readInfo;
				var creationInfo = readInfo.modificationInfo.creationInfo;
				var fileInfo = creationInfo.sizeInfo.fileInfo;
				IMAP_t_Fetch_r_i_BodyStructure_e_SinglePart part = fileInfo.partInfo.part;
				IMAP_t_Fetch_r_i_BodyStructure_e entity = part;
				string name = fileInfo.partInfo.name;
				string fileName = fileInfo.fileName;
				long? size = creationInfo.sizeInfo.size;
				DateTime? creationDate = creationInfo.creationDate;
				DateTime? modificationDate = readInfo.modificationInfo.modificationDate;
				DateTime? readDate = readInfo.readDate;
				bool isMessageRfc822 = candidate.rfc822Info.isMessageRfc822;
				bool isMessageDeliveryStatus = candidate.isMessageDeliveryStatus;

				return new ImapAttachment(message,
					MIME_DispositionTypes.Inline.Equals(entity.ContentDisposition?.DispositionType, StringComparison.OrdinalIgnoreCase),
					name,
					fileName,
					size == -1 ? null : size,
					creationDate == DateTime.MinValue ? null : creationDate,
					modificationDate == DateTime.MinValue ? null : modificationDate,
					readDate == DateTime.MinValue ? null : readDate,
					part.ContentID,
					entity.PartSpecifier,
					entity.ContentType == null || isMessageRfc822 || isMessageDeliveryStatus)
					{
						DisplayName = fileName ?? name
							?? (isMessageRfc822 ? "ForwardedMessage.eml" :
								isMessageDeliveryStatus ? "DeliveryStatus.txt" : null)
					};
			}
		}

		/// <summary>
		/// Holds the requested read/deleted values, with null meaning unchanged; wasMarkedAsDeleted
		/// is the prior deleted value to compare against.
		/// </summary>
		private sealed class FlagsChangeState
		{
			public bool? isRead;
			public bool? markedAsDeleted;
			public bool? wasMarkedAsDeleted;
			public AttachmentsState attachmentsState;

			/// <summary>
			/// Locks the filtered list when there is one, so the search, removal and insertion in
			/// ApplyCore happen as one step.
			/// </summary>
			internal void Apply()
			{
				var state = new FlagsChangeContext();
				state.folder = (Folder)this.attachmentsState.message.Folder;
				state.isHidden = this.attachmentsState.account.IsHidden(this.attachmentsState.message);
				state.filteredMessages = this.attachmentsState.account.FilteredMessages;
				if (state.filteredMessages == null)
					this.ApplyCore(ref state);
				else
				{
					lock (state.filteredMessages)
						this.ApplyCore(ref state);
				}
			}

			internal void ApplyCore(ref FlagsChangeContext state)
			{
				// i is the message's index in the filtered list, or -1 when there is no list or
				// the message is not in it.
				int i = state.filteredMessages == null ? -1 : BinarySearch(state.filteredMessages, this.attachmentsState.message, this.attachmentsState.account.MessagePresorting, 0, -1);
				// Statistics are captured before the change only for a live folder, so that the
				// difference can be applied afterwards.
				FolderStats? previousStats = state.folder.IsLive ? new FolderStats?(ImapSmtpAccount.GetStats(this.attachmentsState.message, state.isHidden, i >= 0, true)) : new FolderStats?();
				bool? value;
				if (this.isRead.HasValue)
				{
					bool? other = this.isRead;
					value = this.attachmentsState.message.IsRead;
					// Assigns only when the value really differs, with null counting as different
					// from false.
					if (!(other.GetValueOrDefault() == value.GetValueOrDefault() & other.HasValue == value.HasValue))
						this.attachmentsState.message.IsRead = this.isRead;
				}
				if (this.markedAsDeleted.HasValue)
				{
					value = this.markedAsDeleted;
					bool? other = this.wasMarkedAsDeleted;
					// Compares against the prior deleted value given by the caller, not the
					// message's current property.
					if (!(value.GetValueOrDefault() == other.GetValueOrDefault() & value.HasValue == other.HasValue))
						this.attachmentsState.message.MarkedAsDeleted = this.markedAsDeleted;
				}
				value = this.markedAsDeleted;
				bool expected = true;
				// A message now marked deleted leaves the filtered list and stops feeding its
				// change handler; i becomes -1 so the new statistics count it as unlisted.
				if (value.GetValueOrDefault() == expected & value.HasValue && i >= 0)
				{
					this.attachmentsState.message.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.attachmentsState.account.Message_HeaderCompleted_changedEvents);
					state.filteredMessages.RemoveAt(i);
					i = -1;
				}
				else
				{
					value = this.markedAsDeleted;
					expected = true;
					// An unlisted, undeleted message is run through the filter. Count 1 gives i =
					// 0 and Count 0 gives -1, so i is non-negative only if the filter kept it.
					if (!(value.GetValueOrDefault() == expected & value.HasValue) && i < 0 && state.filteredMessages != null)
						i = this.attachmentsState.account.FilterAndAddMessages_changedEvents((IList<ImapMessage>)new ImapMessage[1]
						{
							this.attachmentsState.message
						}, this.attachmentsState.account.OperatingFolderId).Count - 1;
				}
				if (!previousStats.HasValue)
					return;
				// Applies the difference after minus before, so the folder totals shift only by
				// what this change altered.
				state.folder.ChangeStats(ImapSmtpAccount
					.GetStats(this.attachmentsState.message, state.isHidden, i >= 0, true) - previousStats.Value);
			}
		}

		private sealed partial class AttachmentsFetchState
		{
			public Task previousLastFetchTask;
			public AttachmentsState attachmentsState;
		}
	}
}
