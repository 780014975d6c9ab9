/*
 * Implements the IMAP-side internals of an account: changing server flags, updating local read and
 * deleted state along with folder counters, fetching whole messages or selected body parts, and
 * queueing all server work. Each entry method first checks its preconditions on the caller's
 * thread, so it throws before anything is queued. It then wraps the IMAP commands in a lambda and
 * enqueues it into OperationQueue. StartProcessingOperations posts Imap_ProcessOperations to the
 * IMAP dispatcher when nothing is running. Fetch callbacks keep only responses whose UID matches
 * the requested message, and FetchingMessageContentsOfUid is set for the length of each content
 * fetch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace RalviDor.EmailClient
{
    public sealed partial class ImapSmtpAccount : AccountBase, IAccount, IDisposable
    {
        /// <summary>
        /// Stores, adds or removes the given flags on the server for those messages that belong to
        /// the open folder. The queued result is the subset of messages actually sent to the
        /// server. continueWith runs on the dispatcher thread right after the STORE succeeds and
        /// before the result is set. If the STORE throws, continueWith is not called.
        /// </summary>
        private IQueuedOperation<IEnumerable<IMessage>> AlterMessageFlagsAsync(IEnumerable<IMessage> messages,
            Action continueWith,
            LumiSoft.Net.IMAP.IMAP_Flags_SetType alteration,
            params string[] flags)
        {
            // A null input completes at once with a null result, while input that matches nothing
            // completes with an empty array (below); callers may see either.
            if (messages == null)
            {
                return QueuedOperation<IEnumerable<IMessage>>.MakeCompletedOperation(null, OperationKind.Other);
            }

            // This throws on a missing dispatcher, no connection or no open folder, before the
            // input is filtered or anything is queued.
            var imapDispatch = CheckImapDispatchAndSelected("AlterMessageFlags");
            // The folder is captured once, so filtering compares against the folder that was open
            // when the call was made.
            var openFolder = OpenFolder;
            uint parsedUid = 0;
            uint? parsedUidValidity = null;
            // parsedUid and parsedUidValidity are shared by all elements. This works because Where
            // and Select stream each element in turn: the Select for a message reads the values
            // its own Where just parsed. ToArray fixes these pairs before the variables are
            // reused. Messages that are not ImapMessage and whose unique id does not parse are
            // dropped.
            var messagesToAlter = messages
                .Where(message => ReferenceEquals(message?.Folder, openFolder)
                    && MessageUniqueIdName.Equals(message.UniqueIdName, StringComparison.OrdinalIgnoreCase)
                    && (message is ImapMessage || ImapMessage.TryParseUniqueId(message.UniqueId, out parsedUid, out parsedUidValidity)))
                .Select(message => message is ImapMessage imapMessage
                    ? new { Message = message, imapMessage.UidValidity, imapMessage.Uid }
                    : new { Message = message, UidValidity = parsedUidValidity, Uid = parsedUid })
                .ToArray();
            // When no message qualifies, nothing is sent to the server and the operation is
            // already complete.
            return messagesToAlter.Length == 0
                ? QueuedOperation<IEnumerable<IMessage>>.MakeCompletedOperation(Array.Empty<IMessage>(), OperationKind.Other)
                : Enqueue<IEnumerable<IMessage>>(imapDispatch, (operationInfo, cancellationToken) =>
                {
                    // The library reports a missing UIDVALIDITY as -1, which is mapped to null
                    // here. Null then matches messages that also carry no UidValidity.
                    uint? uidValidity = Imap.SelectedFolder.UidValidity == -1 ? (uint?)null : (uint)Imap.SelectedFolder.UidValidity;
                    // Stale UIDs are not sent when the server has no UIDVALIDITY to check them
                    // against.
                    if (!uidValidity.HasValue && messagesToAlter.Any(message => message.UidValidity.HasValue))
                    {
                        throw new Exception("Folder " + Imap.SelectedFolder.Name + " has no UIDVALIDITY, but some messages do.");
                    }
                    // Only messages recorded under the folder's current UIDVALIDITY are altered.
                    // For example, if the folder reports 7 and the messages carry 7, 7 and 5, just
                    // the two with 7 are stored and returned. This query is lazy, and it is
                    // re-evaluated over the fixed array each time it is used.
                    var currentMessagesToAlter = messagesToAlter.Where(message => message.UidValidity == uidValidity);
                    if (!currentMessagesToAlter.Any())
                    {
                        operationInfo.Result = Array.Empty<IMessage>();
                        return true;
                    }

                    // The true argument makes the set be read as UIDs. Duplicates are removed
                    // before joining, so UIDs 12, 12 and 15 become "12,15".
                    Imap.StoreMessageFlags(true,
                        LumiSoft.Net.IMAP.IMAP_t_SeqSet.Parse(string.Join(",", currentMessagesToAlter.Select(message => message.Uid).Distinct())),
                        alteration,
                        new LumiSoft.Net.IMAP.IMAP_t_MsgFlags(flags));
                    continueWith?.Invoke();
                    operationInfo.Result = currentMessagesToAlter.Select(message => message.Message).ToArray();
                    return true;
                });
        }

        /// <summary>
        /// Changes only the local MarkedAsDeleted state and sends nothing to the server. An empty
        /// or null input returns early without raising change events. The input is copied to an
        /// array so that a lazy query is evaluated once more, and the loop inside WithChangedEvents
        /// then walks a fixed snapshot.
        /// </summary>
        private void SetDeleted(IEnumerable<ImapMessage> messages)
        {
            if (messages == null || !messages.Any()) return;
            messages = messages.ToArray();
            WithChangedEvents(() =>
            {
                foreach (var message in messages)
                {
                    message.MarkedAsDeleted = true;
                }
            });
        }
        private void SetDeleted(IEnumerable<IMessage> messages)
            => SetDeleted(messages?.OfType<ImapMessage>());
        /// <summary>
        /// The query shares one message variable with the out parameter of TryGetImapMessage.
        /// Because the select runs right after its where for the same id, each yielded message
        /// belongs to that id. Ids that cannot be resolved are skipped.
        /// </summary>
        private void SetDeleted(IEnumerable<string> uniqueIds)
        {
            ImapMessage message = null;
            if (uniqueIds is object)
            {
                SetDeleted(from uniqueId in uniqueIds
                           where TryGetImapMessage(uniqueId, out message)
                           select message);
            }
        }

        /// <summary>
        /// Sets IsRead locally on each message. When the folder is live, it also moves the folder's
        /// read and unread counters by the number of messages whose state actually changes. All
        /// counters are applied to the folder of the first message.
        /// </summary>
        private void SetRead(IEnumerable<ImapMessage> messages, bool value)
        {
            if (messages == null || !messages.Any()) return;
            messages = messages.ToArray();
            WithChangedEvents(() =>
            {
                // The "...Unread" counters count messages whose read state was unknown (null), so
                // they are only added to the target side. The "...Read" and "...MoreRead" counters
                // count messages that held the opposite known state, so they are subtracted from
                // the old side as well.
                Folder folder = null;
                int countChangedToHiddenUnread = 0;
                int countChangedToHiddenRead = 0;
                int countChangedToUnreadChanged = 0;
                int countChangedToMoreReadChanged = 0;
                int countChangedToUnreadUnchanged = 0;
                int countChangedToMoreReadUnchanged = 0;
                int countChangedToUnreadUnfiltered = 0;
                int countChangedToMoreReadUnfiltered = 0;
                // The hidden-id set is looked up once per call, from the folder of the first
                // message that needs it. A folder with no entry gets an empty set, so none of its
                // messages count as hidden.
                HashSet<HiddenMessageIds> hiddenMessages = null;
                foreach (var message in messages)
                {
                    folder = folder ?? (Folder)message.Folder;
                    // For folders that are not live, counters are left alone, but IsRead is still
                    // set below.
                    if (folder.IsLive)
                    {
                        // Each changing message goes into exactly one bucket, tested in this
                        // order: hidden, absent from FilteredMessages (a negative BinarySearch
                        // result under MessagePresorting), header complete, or otherwise.
                        if (!message.IsRead.HasValue)
                        {
                            if ((hiddenMessages ?? (hiddenMessages = HiddenMessageIdsByFolder.TryGetValue(message.Folder.Id, out var set) ? set : new HashSet<HiddenMessageIds>()))
                              .Contains(new HiddenMessageIds(message)))
                            {
                                ++countChangedToHiddenUnread;
                            }
                            else if (BinarySearch(FilteredMessages, message, MessagePresorting) < 0)
                            {
                                ++countChangedToUnreadUnfiltered;
                            }
                            else if (message.IsHeaderComplete)
                            {
                                ++countChangedToUnreadChanged;
                            }
                            else
                            {
                                ++countChangedToUnreadUnchanged;
                            }
                        }
                        else if (message.IsRead != value)
                        {
                            if ((hiddenMessages ?? (hiddenMessages = HiddenMessageIdsByFolder.TryGetValue(message.Folder.Id, out var set) ? set : new HashSet<HiddenMessageIds>()))
                              .Contains(new HiddenMessageIds(message)))
                            {
                                ++countChangedToHiddenRead;
                            }
                            else if (BinarySearch(FilteredMessages, message, MessagePresorting) < 0)
                            {
                                ++countChangedToMoreReadUnfiltered;
                            }
                            else if (message.IsHeaderComplete)
                            {
                                ++countChangedToMoreReadChanged;
                            }
                            else
                            {
                                ++countChangedToMoreReadUnchanged;
                            }
                        }
                    }

                    message.IsRead = value;
                }
                // The lines below nest the counters. Read/Unread includes the header-complete
                // messages, and Unfiltered includes Read/Unread plus the hidden ones. The
                // "Changed" variables themselves stay raw and are reused on their own for the
                // HeaderComplete totals.
                if (folder?.IsLive == true)
                {
                    countChangedToMoreReadUnchanged += countChangedToMoreReadChanged;
                    countChangedToUnreadUnchanged += countChangedToUnreadChanged;
                    countChangedToMoreReadUnfiltered += countChangedToMoreReadUnchanged + countChangedToHiddenRead;
                    countChangedToUnreadUnfiltered += countChangedToUnreadUnchanged + countChangedToHiddenUnread;
                    // Example with value true and two messages that were known to be unread: one
                    // is filtered and header complete, the other is hidden. MoreReadChanged=1 and
                    // HiddenRead=1, which gives MoreReadUnchanged=1 and MoreReadUnfiltered=2. So
                    // HiddenUnread, HeaderCompleteUnread and Unread each drop by 1 and
                    // UnfilteredUnread drops by 2. UnfilteredRead rises by 2, and Read,
                    // HeaderCompleteRead and HiddenRead each rise by 1.
                    if (value)
                    {
                        folder.HiddenUnreadMessages -= countChangedToHiddenRead;
                        folder.HeaderCompleteUnreadMessages -= countChangedToMoreReadChanged;
                        folder.UnreadMessages -= countChangedToMoreReadUnchanged;
                        folder.UnfilteredUnreadMessages -= countChangedToMoreReadUnfiltered;
                        folder.UnfilteredReadMessages += countChangedToUnreadUnfiltered + countChangedToMoreReadUnfiltered;
                        folder.ReadMessages += countChangedToUnreadUnchanged + countChangedToMoreReadUnchanged;
                        folder.HeaderCompleteReadMessages += countChangedToUnreadChanged + countChangedToMoreReadChanged;
                        folder.HiddenReadMessages += countChangedToHiddenUnread + countChangedToHiddenRead;
                    }
                    else
                    {
                        folder.HiddenReadMessages -= countChangedToHiddenRead;
                        folder.HeaderCompleteReadMessages -= countChangedToMoreReadChanged;
                        folder.ReadMessages -= countChangedToMoreReadUnchanged;
                        folder.UnfilteredReadMessages -= countChangedToMoreReadUnfiltered;
                        folder.UnfilteredUnreadMessages += countChangedToUnreadUnfiltered + countChangedToMoreReadUnfiltered;
                        folder.UnreadMessages += countChangedToUnreadUnchanged + countChangedToMoreReadUnchanged;
                        folder.HeaderCompleteUnreadMessages += countChangedToUnreadChanged + countChangedToMoreReadChanged;
                        folder.HiddenUnreadMessages += countChangedToHiddenUnread + countChangedToHiddenRead;
                    }
                }
            });
        }

        private void SetRead(IEnumerable<IMessage> messages, bool value)
            => SetRead(messages?.OfType<ImapMessage>(), value);
        /// <summary>
        /// This uses the same shared out-variable pattern as the SetDeleted overload that takes
        /// string ids. Unknown ids are skipped.
        /// </summary>
        private void SetRead(IEnumerable<string> uniqueIds, bool value)
        {
            ImapMessage message = null;
            if (uniqueIds is object)
            {
                SetRead(from uniqueId in uniqueIds
                        where TryGetImapMessage(uniqueId, out message)
                        select message, value);
            }
        }

        /// <summary>
        /// Saves the raw message to a file. Access to the path is tested up front: the file is
        /// opened with OpenOrCreate, which leaves existing contents intact, and then closed. A file
        /// that did not exist before is deleted again, so bad paths or denied access throw before
        /// anything is queued.
        /// </summary>
        private IQueuedOperation SaveAsEmlAsync_internal(IMessage message, string emlFilePath)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            if (emlFilePath == null) throw new ArgumentNullException(nameof(emlFilePath));
            bool deleteFileOnError = !File.Exists(emlFilePath);
            new FileStream(emlFilePath, FileMode.OpenOrCreate).Dispose();
            if (deleteFileOnError) File.Delete(emlFilePath);

            var imapDispatch = CheckImapDispatchAndSelected("SaveAsEml");
            if (!TryGetImapMessage(message, out ImapMessage imapMessage)) throw new ArgumentOutOfRangeException(nameof(message), "The message does not exist in the open IMAP folder.");
            return Enqueue(imapDispatch, (_, __) =>
            {
                // FileMode.Create truncates or creates the file only when the operation runs on
                // the dispatcher. The file is closed once the fetch returns, and the fetch's bool
                // becomes the operation's outcome.
                using (var file = new FileStream(emlFilePath, FileMode.Create))
                {
                    return Imap_FetchToStream(imapMessage, file);
                }
            });
        }

        /// <summary>
        /// Writes the raw message into a stream the caller supplies. The writes happen on the
        /// dispatcher thread when the operation runs. The stream is not disposed here, so the
        /// caller must keep it open until the operation completes.
        /// </summary>
        private IQueuedOperation CopyToStreamAsync_internal(IMessage message, Stream destination)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            if (destination == null) throw new ArgumentNullException(nameof(destination));
            if (!destination.CanWrite) throw new ArgumentOutOfRangeException(nameof(destination), "The destination Stream does not support writing.");
            var imapDispatch = CheckImapDispatchAndSelected("CopyToStream");
            if (!TryGetImapMessage(message, out ImapMessage imapMessage)) throw new ArgumentOutOfRangeException(nameof(message), "The message does not exist in the open IMAP folder.");
            return Enqueue(imapDispatch, (_, __) =>
            {
                return Imap_FetchToStream(imapMessage, destination);
            });
        }

        /// <summary>
        /// Fetches the complete message with BODY.PEEK, which under IMAP does not set \Seen, and
        /// asks for the UID too so the callback can match the response. The first body stream of
        /// the matching response is attached to the ImapMessage, which then becomes the result.
        /// </summary>
        private IQueuedOperation<IDownloadedMessage> DownloadAsync_internal(IMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            var imapDispatch = CheckImapDispatchAndSelected("Download");
            if (!TryGetImapMessage(message, out ImapMessage imapMessage))
            {
                throw new ArgumentOutOfRangeException(nameof(message), "The message does not exist in the open IMAP folder.");
            }

            return Enqueue<IDownloadedMessage>(imapDispatch, (operationInfo, cancellationToken) =>
            {
                Stream downloadedStream = null;
                try
                {
                    // The marker is cleared in finally, so it is reset even when Fetch throws.
                    FetchingMessageContentsOfUid = imapMessage.Uid;
                    Imap.Fetch(true,
                        LumiSoft.Net.IMAP.IMAP_t_SeqSet.Parse(imapMessage.Uid.ToString()),
                        new LumiSoft.Net.IMAP.IMAP_t_Fetch_i[]
                        {
                            new LumiSoft.Net.IMAP.IMAP_t_Fetch_i_BodyPeek(),
                            new LumiSoft.Net.IMAP.IMAP_t_Fetch_i_Uid()
                        },
                        (s, e) =>
                        {
                            if (e.Value is LumiSoft.Net.IMAP.IMAP_r_u_Fetch fetchUpdate)
                            {
                                if (fetchUpdate.UID?.UID == imapMessage.Uid)
                                {
                                    downloadedStream = fetchUpdate.Body?.FirstOrDefault()?.Stream;
                                }
                            }
                        });
                }
                finally
                {
                    FetchingMessageContentsOfUid = null;
                }
                // When no matching response carried a body, the operation returns false and no
                // result is set.
                if (downloadedStream == null)
                {
                    return false;
                }

                imapMessage.DownloadedStream = downloadedStream;
                operationInfo.Result = imapMessage;
                return true;
            });
        }

        /// <summary>
        /// Produces the text and HTML parts of a message. If the section specifiers are not yet
        /// known, the message's complements are fetched first and the lookup is retried once. If
        /// they are still missing, the operation returns false.
        /// </summary>
        private QueuedOperation<IMessageBody> GetBodyAsync_internal(IMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            var imapDispatch = CheckImapDispatchAndSelected("GetBody");
            if (!TryGetImapMessage(message, out ImapMessage imapMessage))
            {
                throw new ArgumentOutOfRangeException(nameof(message), "The message does not exist in the open IMAP folder.");
            }
            return Enqueue<IMessageBody>(imapDispatch, (operationInfo, cancellationToken) =>
            {
                if (!imapMessage.TryGetBodySections(out var textSection, out var htmlSection))
                {
                    Imap_FetchMessageComplements(imapMessage.Uid);
                    if (!imapMessage.TryGetBodySections(out textSection, out htmlSection))
                    {
                        return false;
                    }
                }

                // When neither section exists, nothing more is fetched and the body is built with
                // both parts null.
                if (textSection is object || htmlSection is object)
                {
                    LumiSoft.Net.IMAP.IMAP_t_Fetch_r_i_Body[] bodies = null;
                    FetchingMessageContentsOfUid = imapMessage.Uid;
                    try
                    {
                        // An empty section means the whole message, requested as a plain
                        // BODY.PEEK. Otherwise both "section.MIME" (the part's headers) and
                        // "section" (its content) are requested. For example, text section "1.1"
                        // asks for "1.1.MIME" and "1.1".
                        Imap.Fetch(true,
                            LumiSoft.Net.IMAP.IMAP_t_SeqSet.Parse(imapMessage.Uid.ToString()),
                            (from section in new string[] { textSection, htmlSection }
                             where section != null
                             from sectionBody in (section.Length == 0
                                 ? new[] { new LumiSoft.Net.IMAP.IMAP_t_Fetch_i_BodyPeek() }
                                 : new[] { new LumiSoft.Net.IMAP.IMAP_t_Fetch_i_BodyPeek(section + ".MIME", -1, -1), new LumiSoft.Net.IMAP.IMAP_t_Fetch_i_BodyPeek(section, -1, -1) })
                             select sectionBody)
                                .Cast<LumiSoft.Net.IMAP.IMAP_t_Fetch_i>()
                                .ToArray(),
                            (s, e) =>
                            {
                                if (e.Value is LumiSoft.Net.IMAP.IMAP_r_u_Fetch fetchUpdate)
                                {
                                    if (fetchUpdate.UID?.UID == imapMessage.Uid)
                                    {
                                        bodies = fetchUpdate.Body;
                                    }
                                }
                            });
                    }
                    finally
                    {
                        FetchingMessageContentsOfUid = null;
                    }
                    Stream textSectionMime = null;
                    Stream textSectionText = null;
                    Stream htmlSectionMime = null;
                    Stream htmlSectionText = null;
                    // The response bodies are sorted by section name. An exact match is the
                    // content, and the section plus exactly ".MIME" is the header; "1.1.MIME" has
                    // length 3+5=8, which identifies the text header. Streams that are not kept
                    // are disposed. The text section is tested before the HTML section.
                    if (bodies is object)
                    {
                        foreach (var body in bodies)
                        {
                            if (textSection is object && (textSection.Length == 0 ? body.BodySection.Length == 0 : body.BodySection.StartsWith(textSection)))
                            {
                                if (body.BodySection.Length == textSection.Length) textSectionText = body.Stream;
                                else if (body.BodySection.Length == textSection.Length + 5 && body.BodySection.Substring(textSection.Length) == ".MIME") textSectionMime = body.Stream;
                                else body.Stream.Dispose();
                            }
                            else if (htmlSection is object && (htmlSection.Length == 0 ? body.BodySection.Length == 0 : body.BodySection.StartsWith(htmlSection)))
                            {
                                if (body.BodySection.Length == htmlSection.Length) htmlSectionText = body.Stream;
                                else if (body.BodySection.Length == htmlSection.Length + 5 && body.BodySection.Substring(htmlSection.Length) == ".MIME") htmlSectionMime = body.Stream;
                                else body.Stream.Dispose();
                            }
                            else
                            {
                                body.Stream.Dispose();
                            }
                        }
                    }
                    // From here on, htmlSection and textSection hold what ReadPartContent returns
                    // for each part, not section specifiers. Parts with no matching response pass
                    // null streams.
                    htmlSection = ReadPartContent(htmlSectionMime, htmlSectionText);
                    textSection = ReadPartContent(textSectionMime, textSectionText);
                }
                operationInfo.Result = new MessageBody(imapMessage, htmlSection, textSection, isPlainTextAvailable: textSection != null);
                return true;
            });
        }
        /// <summary>
        /// A null dispatcher is treated as a disposed account.
        /// </summary>
        private Dispatcher CheckImapDispatch() => ImapDispatch ?? throw new ObjectDisposedException(nameof(ImapSmtpAccount));
        private Dispatcher CheckImapDispatchAndConnected(string nameOfOperation)
        {
            var imapDispatch = CheckImapDispatch();
            if (!KeepsConnected) throw new InvalidOperationException(nameOfOperation + " requires being connected, i.e. KeepsConnected. Try calling Connect first.");
            return imapDispatch;
        }
        /// <summary>
        /// The checks run in a chain: dispatcher present, then KeepsConnected, then an open folder.
        /// The first one that fails decides the exception.
        /// </summary>
        private Dispatcher CheckImapDispatchAndSelected(string nameOfOperation)
        {
            var imapDispatch = CheckImapDispatchAndConnected(nameOfOperation);
            if (OpenFolderId == null) throw new InvalidOperationException(nameOfOperation + " requires an open Folder, i.e. a non-null OpenFolderId. Try calling SetOpenFolderId first.");
            return imapDispatch;
        }

        /// <summary>
        /// These overloads only build the QueuedOperation. An omitted dispatcher ends up as null in
        /// the final overload, which then calls CheckImapDispatch.
        /// </summary>
        private QueuedOperation Enqueue(params QueuedOperationBase.Core[] coreOperations)
            => Enqueue(new QueuedOperation(coreOperations));
        private QueuedOperation Enqueue(OperationKind kind, params QueuedOperationBase.Core[] coreOperations)
            => Enqueue(new QueuedOperation(kind, coreOperations));
        private QueuedOperation Enqueue(Dispatcher imapDispatch, params QueuedOperationBase.Core[] coreOperations)
            => Enqueue(imapDispatch, new QueuedOperation(coreOperations));
        private QueuedOperation Enqueue(Dispatcher imapDispatch, OperationKind kind, params QueuedOperationBase.Core[] coreOperations)
            => Enqueue(imapDispatch, new QueuedOperation(kind, coreOperations));
        private QueuedOperation<TResult> Enqueue<TResult>(params QueuedOperationBase.Core[] coreOperations)
            => Enqueue(new QueuedOperation<TResult>(coreOperations));
        private QueuedOperation<TResult> Enqueue<TResult>(OperationKind kind, params QueuedOperationBase.Core[] coreOperations)
            => Enqueue(new QueuedOperation<TResult>(kind, coreOperations));
        private QueuedOperation<TResult> Enqueue<TResult>(Dispatcher imapDispatch, params QueuedOperationBase.Core[] coreOperations)
            => Enqueue(imapDispatch, new QueuedOperation<TResult>(coreOperations));
        private QueuedOperation<TResult> Enqueue<TResult>(Dispatcher imapDispatch, OperationKind kind, params QueuedOperationBase.Core[] coreOperations)
            => Enqueue(imapDispatch, new QueuedOperation<TResult>(kind, coreOperations));

        private TQueuedOperation Enqueue<TQueuedOperation>(TQueuedOperation operation) where TQueuedOperation : QueuedOperationBase
            => Enqueue(imapDispatch: null, operation);
        /// <summary>
        /// The operation is appended to the tail under a lock on OperationQueue, then processing is
        /// started. If an operation is already running, the new one just waits in the queue. The
        /// same instance is returned so callers can observe it.
        /// </summary>
        private TQueuedOperation Enqueue<TQueuedOperation>(Dispatcher imapDispatch, TQueuedOperation operation) where TQueuedOperation : QueuedOperationBase
        {
            if (imapDispatch == null)
                imapDispatch = CheckImapDispatch();
            lock (OperationQueue)
            {
                OperationQueue.AddLast(operation);
            }
            StartProcessingOperations(imapDispatch);
            return operation;
        }

        /// <summary>
        /// Posts Imap_ProcessOperations only when no operation is in progress. It runs later at
        /// Normal priority on the dispatcher thread, with no cancellation token. When neither the
        /// argument nor ImapDispatch is set, nothing is posted.
        /// </summary>
        private void StartProcessingOperations(Dispatcher imapDispatch = null)
        {
            if (ProcessingOperation == null)
            {
                if ((imapDispatch ?? ImapDispatch) is Dispatcher d)
                    d.BeginInvoke(DispatcherPriority.Normal, new Action(() => Imap_ProcessOperations(CancellationToken.None)));
            }
        }

        /// <summary>
        /// When the tail operation is canceled, the caller's pending variable is also reset to
        /// null, which the class constraint permits.
        /// </summary>
        private bool CancelLastOperationIf<TPendingOperation>(OperationKind ofKind, ref TPendingOperation pendingVariable)
            where TPendingOperation : class
        {
            if (!CancelLastOperationIf(ofKind)) return false;
            pendingVariable = default;
            return true;
        }

        /// <summary>
        /// Only the tail of the queue is examined. An empty queue yields a null Kind, which never
        /// equals ofKind, so the method returns false. A match is marked canceled before it is
        /// removed.
        /// </summary>
        private bool CancelLastOperationIf(OperationKind ofKind)
        {
            if (OperationQueue.Last?.Value?.Kind != ofKind)
            {
                return false;
            }

            OperationQueue.Last.Value.TrySetCanceled();
            OperationQueue.RemoveLast();
            return true;
        }
    }
}
