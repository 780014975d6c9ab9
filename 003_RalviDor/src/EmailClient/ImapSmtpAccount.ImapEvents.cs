/*
 * Keeps a local copy of the selected IMAP folder's message sequence in step with the server's
 * untagged responses. It also fetches the headers of newly announced messages, fetches
 * address/date headers and body structure in batches, streams message bodies or decoded
 * attachments to caller streams, and mirrors the filtered list into a header-complete list while
 * adjusting live folder counters. MessageSequence is indexed by sequence number minus one. EXISTS
 * sets ChangedMessageCount, and Imap_FetchNewMessages then fetches the new numbers. The FETCH
 * responses reach ImapUntaggedResponse, which places messages and queues parsing on a
 * LastFetchTask chain that each fetch method waits for. Shared flags such as FetchingNewMessages,
 * FetchingMessageContentsOfUid and IsMessageSequenceDesynchronized decide how those responses are
 * read.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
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
  public sealed partial class ImapSmtpAccount: AccountBase, IAccount, IDisposable
  {
    // Private methods

    #region Imap events

    private void Imap_FetchNewMessages()
    {
      // ChangedMessageCount holds a count announced by an EXISTS response that the sequence has
      // not yet reached; when it is null there is nothing new to fetch.
      if( !(ChangedMessageCount is int changedMessageCount) )
        return;

      int messageSequenceCount = MessageSequence.Count;
      // The announced count may already be covered, for example after expunges lowered it, so the
      // pending value is cleared without a fetch.
      if( changedMessageCount <= messageSequenceCount )
      {
        ChangedMessageCount = null;
        return;
      }

      // While this flag is set, ImapUntaggedResponse accepts FETCH sequence numbers beyond the
      // known count as new messages instead of marking the sequence as desynchronized.
      FetchingNewMessages = true;
      // The chain is cleared so the wait after Fetch covers only the parsing tasks queued by
      // responses to this command.
      LastFetchTask = null;
      try
      {
        // Fetch() returns when the command ends, while the processing of the received responses may still be running in LastFetchTask,
        // so we wait for it before using the updated message sequence.
        Imap.Fetch(false,                                                             // UIDs?
                   IMAP_t_SeqSet.Parse($"{messageSequenceCount+1}:*"),
                   new IMAP_t_Fetch_i[]
                   {
                     new         IMAP_t_Fetch_i_BodyPeek("HEADER.FIELDS (Message-ID Subject)", -1, -1),
                     new                 IMAP_t_Fetch_i_Uid(),
                     new        IMAP_t_Fetch_i_InternalDate(),
                     new               IMAP_t_Fetch_i_Flags(),
                     new          IMAP_t_Fetch_i_Rfc822Size(),
                   },
                   null
                  );
        LastFetchTask?.Wait();
        LastFetchTask = null;
      }
      finally
      {
        // This runs in finally so a failing Fetch cannot leave the flag set; otherwise later
        // out-of-range responses would be taken as new messages.
        FetchingNewMessages = false;
      }

      // The lifted comparison is false when ChangedMessageCount is null. A pending count is
      // dropped once the sequence has reached it, for example an announced 13 with 13 entries now
      // known.
      if( ChangedMessageCount <= MessageSequence.Count )
        ChangedMessageCount = null;

      // No response added an entry, so there is nothing to filter or count.
      if( MessageSequence.Count <= messageSequenceCount )
        return;

      // Only the tail added by this fetch is copied: with 10 known entries before and 13 after, a
      // 3-element array is filled from index 10.
      ImapMessage[] newMessages = new ImapMessage[MessageSequence.Count - messageSequenceCount];
      MessageSequence.CopyTo(messageSequenceCount, newMessages, 0, newMessages.Length);

      // The folder id is read once so the filtering and the stats update inside the delegate refer
      // to the same folder.
      string operatingFolderId = OperatingFolderId;
      WithChangedEvents(delegate
      {
        FolderStats addedMessageStats = default;
        // The stats reported by FilterMessages (called with a null mode) are the starting value,
        // and each message actually merged into the filtered list adds its own stats on top.
        foreach (ImapMessage message in FilterAndAddMessages_changedEvents(newMessages, operatingFolderId, out addedMessageStats, null))
          addedMessageStats += GetStats(message, false, true, true);

        if( GetFolder(operatingFolderId) is Folder folder && folder.IsLive )   // NB: GUI-initiated folder changes in this instant may cause appearing messages to be filtered out with the UI updates coming only later on
          folder.ChangeStats(addedMessageStats);
      });
    }
    /// <summary>
    /// Takes UIDs from MessagesToComplementStack, starting at its first node (the most recently
    /// pushed list), up to messageHeaderFetchBatchSize distinct UIDs that are still in the
    /// sequence. It fetches them in one command and then trims what was consumed from the stack.
    /// </summary>
    private void Imap_FetchMessageComplements(int messageHeaderFetchBatchSize)
    {
      List<uint> uidsToFetch             = new List<uint>(messageHeaderFetchBatchSize);
      // exhaustedLists counts the nodes walked to their end; usedUids counts the UIDs consumed
      // from the node where the batch filled up.
      int        exhaustedLists          = 0;
      int        usedUids                = 0;
      // Returns the node where the batch filled up, or null when every node was walked to its end.
      System.Collections.Generic.LinkedListNode<System.Collections.Generic.List<uint>> CollectUidsToComplement(IList messageSequence)
      {
        lock(messageSequence)
        {
          for(System.Collections.Generic.LinkedListNode<System.Collections.Generic.List<uint>> node = MessagesToComplementStack.First;  node != null;  node = node.Next)
          {
            foreach(uint uid in node.Value)
            {
              // The check comes before consuming, so the UID at which the batch is full stays in
              // its node for the next call.
              if( uidsToFetch.Count >= messageHeaderFetchBatchSize )
                return node;

              // A UID counts as used even when it is skipped, so duplicates and UIDs of removed
              // messages are trimmed too.
              ++usedUids;
              // The sequence is searched by UID in MessageOrder.Natural. A UID that is not found
              // belongs to a message no longer in the sequence and is not fetched.
              if( !uidsToFetch.Contains(uid) && BinarySearch(messageSequence, uid, MessageOrder.Natural) >= 0 )   // no dupes; messages may have been removed from the sequence meanwhile
                 uidsToFetch.Add(uid);
            }

            // The node was walked to its end; the partial count restarts for the next node.
            ++exhaustedLists;
            usedUids = 0;
          }
        }
        return null;
      }

      // The stack stays locked across the fetch so the counted nodes and offsets still match the
      // stack when they are applied below.
      lock(MessagesToComplementStack)
      {
        System.Collections.Generic.LinkedListNode<System.Collections.Generic.List<uint>>
               partialNode                                      = CollectUidsToComplement(MessageSequence);
        if( uidsToFetch.Count > 0 )
          Imap_FetchMessageComplements_internal(uidsToFetch.ToArray());

        // When no node was left partial, all walked nodes are removed.
        if( partialNode is null )
        {
          while( exhaustedLists-- > 0 ) MessagesToComplementStack.RemoveLast();
        }
        else
        {
          // Drops the consumed prefix of the partial node, including skipped UIDs.
          if( usedUids > 0 )
            partialNode.Value.RemoveRange(0, usedUids);                        // remove already processed partial node uids
          while( exhaustedLists-- > 0 ) MessagesToComplementStack.Remove(partialNode.Previous);     // remove fully processed nodes in between
        }

        // A fetched UID may also appear in other lists on the stack; those copies are dropped so
        // it is not fetched again.
        RemoveFromMessagesToComplement(uidsToFetch);
      }
    }
    /// <summary>
    /// Fetches the complement for a single UID outside the batch walk, then drops that UID from
    /// every stacked list.
    /// </summary>
    private void Imap_FetchMessageComplements(uint uid)
    {
      Imap_FetchMessageComplements_internal(uid);
      RemoveFromMessagesToComplement(uid);
    }
    private void Imap_FetchMessageComplements(params uint[] uids)
    {
      // A null or empty array would produce an empty sequence set, so the call returns without
      // sending a command.
      if( uids is null || uids.Length == 0 )
        return;

      Imap_FetchMessageComplements_internal(uids);
      RemoveFromMessagesToComplement(uids);
    }
    /// <summary>
    /// Fetches, by UID, the sender/recipient/date headers and the body structure.
    /// ImapUntaggedResponse hands each response to DeserializeFetchedComponents on the
    /// LastFetchTask chain; for UIDs 5, 9 and 12 the set is "5,9,12".
    /// </summary>
    private void Imap_FetchMessageComplements_internal(params uint[] uids)
    {
      LastFetchTask = null;
      Imap.Fetch(true,                                      // UIDs?
                 IMAP_t_SeqSet.Parse(String.Join(",", uids)),
                 new IMAP_t_Fetch_i[]
                 {
                   new IMAP_t_Fetch_i_BodyPeek("HEADER.FIELDS (Sender From Reply-To To Cc Bcc Date Received)", -1, -1),
                   new   IMAP_t_Fetch_i_BodyStructure(),
                   new           IMAP_t_Fetch_i_Uid(),
                 },
                 null
                );
      // Waiting here means the parsed headers and attachments have been applied to the messages
      // when the method returns.
      LastFetchTask?.Wait();
      LastFetchTask = null;
    }
    /// <summary>
    /// Drops every list and pending count. With MessageSequence null, ImapUntaggedResponse returns
    /// before touching any list.
    /// </summary>
    private void Imap_ResetMessageLists()
    {
      MessagesToComplementStack = null;
      PublicFilteredMessages = PublicHeaderCompleteMessages = null;
      FilteredMessages = HeaderCompleteMessages = null;
      IsMessageSequenceDesynchronized = false;
      ChangedMessageCount = null;
      MessageSequence = null;
    }
    /// <summary>
    /// Streams a whole message or one body section, by UID, straight into destination through the
    /// client's FetchGetStoreStream event. It returns true whenever Fetch does not throw.
    /// </summary>
    private bool Imap_FetchToStream(ImapMessage message, System.IO.Stream destination, string bodySection = null)
    {
      bool storeStreamAssigned = false;
      // Responses for this UID are skipped by ImapUntaggedResponse, so the content fetch does not
      // alter the message list.
      FetchingMessageContentsOfUid = message.Uid;
      EventHandler<IMAP_Client_e_FetchGetStoreStream> fetchGetStoreStream = delegate(object sender, IMAP_Client_e_FetchGetStoreStream e)
      {
        e.Stream            = destination;
        storeStreamAssigned = true;
      };
      Imap.FetchGetStoreStream += fetchGetStoreStream;
      try
      {
        Imap.Fetch(true,                           // UIDs?
                   IMAP_t_SeqSet.Parse(message.Uid.ToString()),
                   new IMAP_t_Fetch_i[]
                   {
                     new IMAP_t_Fetch_i_BodyPeek(bodySection, -1, -1),
                     new IMAP_t_Fetch_i_Uid(),
                   },
                   null
                  );
      }
      finally
      {
        // The handler is detached in finally so a later fetch cannot write into this destination.
        Imap.FetchGetStoreStream -= fetchGetStoreStream;
        FetchingMessageContentsOfUid = null;
      }
      return true;
    }
    /// <summary>
    /// Writes an attachment to destination. A part without transfer encoding, or one with no
    /// section, is copied raw. Otherwise its MIME header and body are fetched together and the part
    /// is decoded, returning false when no data came back.
    /// </summary>
    private bool Imap_FetchToStream(ImapAttachment attachment, System.IO.Stream destination, ImapMessage message)
    {
      if( attachment.NotContentTransferEncoded || String.IsNullOrEmpty(attachment.BodySection) )
        return Imap_FetchToStream(message, destination, attachment.BodySection);

      // for the content transfer encoding we need both the MIME header and the body section

      IMAP_t_Fetch_r_i_Body[] bodies = null;
      FetchingMessageContentsOfUid = message.Uid;
      try
      {
        // Both sections come in one FETCH; for section "2.1" the items are "2.1.MIME" and "2.1".
        Imap.Fetch(true,                                             // UIDs?
                   IMAP_t_SeqSet.Parse(message.Uid.ToString()),
                   new IMAP_t_Fetch_i[]
                   {
                     new IMAP_t_Fetch_i_BodyPeek(attachment.BodySection+".MIME", -1, -1),
                     new IMAP_t_Fetch_i_BodyPeek(attachment.BodySection, -1, -1),
                     new IMAP_t_Fetch_i_Uid(),
                   },
                   delegate(object sender, EventArgs<IMAP_r_u> e) { switch(e.Value)
                   { case IMAP_r_u_Fetch  i: bodies = i.Body; break; } }
                  );
      }
      finally
      {
        FetchingMessageContentsOfUid = null;
      }

      Stream mimeBodyStream = null;
      Stream partBodyStream = null;
      if( bodies != null )
        foreach (var body in bodies)
          if( body.BodySection.StartsWith(attachment.BodySection) )
          {
            // The length checks are needed because StartsWith alone would also match a sibling
            // such as "2.10" for "2.1". Equal length is the part itself; length plus 5 with a
            // ".MIME" suffix is its header.
            if( body.BodySection.Length == attachment.BodySection.Length )
              partBodyStream = body.Stream;
            else if( body.BodySection.Length == attachment.BodySection.Length + 5 && body.BodySection.Substring(attachment.BodySection.Length) == ".MIME" )
              mimeBodyStream = body.Stream;
            else
              body.Stream.Dispose();  // should not occur
          }
          else
            body.Stream.Dispose();  // should not occur

      // Without a MIME header the part can only be copied as received, still encoded.
      if( mimeBodyStream == null )
      {
        if( partBodyStream == null )
          return false;

        Helper.DrainFullStream(partBodyStream, destination);
      }
      else
        using(var fullStream = new LumiSoft.Net.IO.MemoryStreamEx())
        {
          Helper.DrainFullStream(mimeBodyStream, fullStream);
          Helper.DrainFullStream(partBodyStream, fullStream);
          // An empty combined stream means the server returned neither header nor body.
          if( fullStream.Length == 0 )
            return false;

          // MIME header and body are parsed together, so the content is written decoded.
          fullStream.Position = 0;
          // Parsing the header together with the body lets the MIME library undo the transfer
          // encoding. A body that is not single-part writes nothing, but the method still returns
          // true.
          using(MIME_Message part = MIME_Message.ParseFromStream(fullStream))
            if( part.Body is MIME_b_SinglepartBase body )
              Helper.DrainFullStream(body.GetDataStream(), destination);
        }
      return true;
    }
    /// <summary>
    /// This handler only reports the sequence number; ImapUntaggedResponse removes the entry in its
    /// Expunge case.
    /// </summary>
    private void ImapMessageExpunged(object sender, EventArgs<IMAP_r_u_Expunge> e)   // triggered by untagged response Expunge - indifferent if it comes from this client or another
    {
      Debug_MessageExpunged?.Invoke(this, e.Value.SeqNo);
    }
    /// <summary>
    /// Applies each untagged response to MessageSequence, whose index is the sequence number minus
    /// one. Anything it cannot reconcile sets IsMessageSequenceDesynchronized and calls
    /// StartProcessingOperations.
    /// </summary>
    private void ImapUntaggedResponse(object s, EventArgs<IMAP_r_u> e)
    {
      Debug_UntaggedResponse?.Invoke(this, e.Value);

      List<ImapMessage> messageSequence = MessageSequence;
      // Nothing is tracked while the list is not maintained, has been reset, or is already known
      // to be out of sync.
      if( !(MaintainsMessageList && messageSequence != null && !IsMessageSequenceDesynchronized) )
        return;

      ImapMessage message;
      switch(e.Value)
      {
      case IMAP_r_u_Fetch  f:
        // Any FETCH clears the expectation that the next EXISTS repeats the current count.
        this.ExpectingUnchangingExistsResponse = false;

        // skip the responses to our own content fetch
        IMAP_t_Fetch_r_i_Uid fetchUid = f.UID;
        if( fetchUid != null )
        {
          // The field is read once into a local, so it is compared as a single value even if
          // another thread changes it.
          uint? fetchingMessageContentsOfId = this.FetchingMessageContentsOfUid;   // interference protection
          if( fetchingMessageContentsOfId == fetchUid.UID )
            return;
        }
        IMAP_t_Fetch_r_i_Body[] fetchBodies = f.Body;
        var bodyStream                      = fetchBodies?.FirstOrDefault()?.Stream;
        // Sequence numbers start at 1, so number 1 maps to index 0. A number of 0 or less gives a
        // negative index and is ignored.
        int fetchIndex                      = f.SeqNo - 1;
        if( fetchIndex < 0 )
        {
          bodyStream?.Dispose();
          return;
        }

        // With 10 known messages and no pending count, a FETCH for number 12 (index 11) cannot be
        // placed, so the sequence is marked desynchronized.
        if( !FetchingNewMessages && fetchIndex >= (ChangedMessageCount ?? messageSequence.Count) )   // while new messages are not being fetched, a sequence number beyond the known count means we are out of sync
        {
          bodyStream?.Dispose();
          IsMessageSequenceDesynchronized = true;
          StartProcessingOperations();
          return;
        }

        // The entry is null when the index lies past the end during a new-message fetch, or when
        // it is a null placeholder.
        message = (fetchIndex >= messageSequence.Count) ? null : messageSequence[fetchIndex];
        IMAP_t_Fetch_r_i_Flags flags = f.Flags;
        if( message == null )
        {
          // Only a UID that fits in uint can be stored and used for later UID fetches.
          if( !(fetchUid is not null && 0 <= fetchUid.UID && fetchUid.UID <= uint.MaxValue) )   // a new message without a usable UID cannot be fetched subsequently
          {
            bodyStream?.Dispose();
            return;
          }
          long       uidValidity   = Imap.SelectedFolder.UidValidity;
          // A UIDVALIDITY outside the uint range is stored as null.
          uint?      uidValidity32 = uidValidity is >= 0 and <= uint.MaxValue ? (uint)uidValidity : (uint?)null;
          message = new ImapMessage(GetFolder(OperatingFolderId), (uint)fetchUid.UID, uidValidity32,
                                    f.InternalDate?.Date,
                                    f.Rfc822Size?.Size,
                                    flags?.Flags?.Contains(IMAP_t_MsgFlags.Seen),
                                    flags?.Flags?.Contains(IMAP_t_MsgFlags.Deleted));
          // Gaps are filled with null placeholders: with 10 entries and index 12, two nulls go at
          // 10 and 11, then the message at 12.
          if( messageSequence.Count > fetchIndex )
            messageSequence[fetchIndex] = message;
          else
            lock(messageSequence)
            {
              if( messageSequence.Count < fetchIndex )
                messageSequence.AddRange(Enumerable.Repeat<ImapMessage>(null, fetchIndex - messageSequence.Count));
              messageSequence.Add(message);
            }
        }
        else if( fetchUid != null && (fetchUid.UID < 0 || fetchUid.UID > uint.MaxValue || (uint)fetchUid.UID != message.Uid) )   // prevent wrong changes due to sequence number mapping anomalies
        {
          bodyStream?.Dispose();
          return;
        }
        else if( flags != null )                               // read/unread; deleted/undeleted
        {
          bool? isRead          = flags.Flags?.Contains(IMAP_t_MsgFlags.Seen);
          bool? markedAsDeleted = flags.Flags?.Contains(IMAP_t_MsgFlags.Deleted);
          if(  (isRead          != null  &&  isRead          != message.IsRead)
            || (markedAsDeleted != null  &&  markedAsDeleted != message.MarkedAsDeleted)   )
          {
            // The earlier deleted state decides below whether the UID must leave the complement
            // stack.
            bool? wasMarkedAsDeleted = message.MarkedAsDeleted;
            // The message also moves out of or into the filtered list, and a live folder's
            // counters follow; search and change happen under the list's lock.
            WithChangedEvents(delegate
            {
              Folder folder = (Folder)message.Folder;
              bool isHidden = IsHidden(message);
              ObservableCollection<IMessage> filteredMessages = FilteredMessages;
              void Apply()
              {
                // A non-negative index means the message is currently in the filtered list.
                int i = filteredMessages == null ? -1 : BinarySearch(filteredMessages, message, MessagePresorting, 0, -1);
                // Stats are taken before the flags change, so the live folder receives only the
                // difference.
                FolderStats? previousStats = folder.IsLive ? GetStats(message, isHidden, i >= 0, true) : (FolderStats?)null;
                if( isRead != null )
                  message.IsRead           = (bool) isRead;
                if( markedAsDeleted != null )
                  message.MarkedAsDeleted  = (bool) markedAsDeleted;
                // A message newly marked deleted leaves the filtered list, and its
                // header-completion handler is detached.
                if( markedAsDeleted == true && i >= 0 )
                {
                  message.PropertyChanged -= Message_HeaderCompleted_changedEvents;
                  filteredMessages.RemoveAt(i);
                  i = -1;
                }
                else if( markedAsDeleted != true && i < 0 && filteredMessages != null )
                  i = FilterAndAddMessages_changedEvents(new[] { message }, OperatingFolderId).Count - 1;
                if( previousStats != null )
                  folder.ChangeStats(GetStats(message, isHidden, i >= 0, true) - previousStats.Value);
              }
              // The list is locked only when it exists.
              if( filteredMessages == null )
                Apply();
              else
                lock(filteredMessages)
                  Apply();
            });
            // A message that just became deleted needs no complement fetch.
            if( markedAsDeleted == true  &&  wasMarkedAsDeleted != true )
              RemoveFromMessagesToComplement(message.Uid);
          }
        }

        // Parsing runs off the response thread. Each task waits for the previous one so results
        // apply in arrival order, and fetch methods wait on LastFetchTask.
        var bodyStructure = f.BodyStructure;
        if( bodyStream != null || bodyStructure != null )
        {
          Task previousLastFetchTask = LastFetchTask;
          LastFetchTask = Task.Run(delegate
          {
            try
            {
              if( previousLastFetchTask != null )
                previousLastFetchTask.Wait();

              DeserializeFetchedComponents(message, bodyStream, bodyStructure);
            }
            catch(Exception exc)
            {
              // Exceptions are logged here, so a Wait on this task does not see them.
              Debug_Log?.Invoke(this, exc.Message + Environment.NewLine + exc.StackTrace);
            }
          });
        }
        break;

      // After an expunge, an EXISTS reporting the lowered count is expected and is not treated as
      // an anomaly in the Exists case.
      case IMAP_r_u_Expunge  p: ExpectingUnchangingExistsResponse = true;
        int expungeSeqNo = p.SeqNo - 1;
        if( expungeSeqNo < 0 )
          return;

        // An expunge beyond both the known and the pending count cannot be placed.
        if( expungeSeqNo >= (ChangedMessageCount ?? messageSequence.Count) )
        {
          IsMessageSequenceDesynchronized = true;
          StartProcessingOperations();
          break;
        }
        // The pending count shrinks along with the server's count; when it is null it stays null.
        ChangedMessageCount = (ChangedMessageCount==null) ? (int?)null : ChangedMessageCount-1;
        // The expunged message was announced but never fetched. Only the pending count changes,
        // and it is cleared when it now equals the known count.
        if( expungeSeqNo >= messageSequence.Count )
        {
          if( ChangedMessageCount == messageSequence.Count )
            ChangedMessageCount = null;
          return;
        }
        message = messageSequence[expungeSeqNo];
        // RemoveAt shifts later entries down by one, which matches how the server renumbers
        // messages after an expunge.
        lock(messageSequence) messageSequence.RemoveAt(expungeSeqNo);

        if( message != null )
        {
          ObservableCollection<IMessage> filteredMessages = FilteredMessages;
          // Removing the message from the filtered list also updates the live folder's stats
          // inside RemoveFilteredMessages_changedEvents.
          if( filteredMessages != null )
          {
            message.PropertyChanged -= Message_HeaderCompleted_changedEvents;
            WithChangedEvents(delegate
            {
              RemoveFilteredMessages_changedEvents(filteredMessages, message);
            });
            RemoveFromMessagesToComplement(message.Uid);
          }
          else  // message left out due to presorting or current InclusionCriteria
          {
            Folder folder = (Folder)message.Folder;
            if( folder.IsLive )
              WithChangedEvents(delegate
              {
                folder.ChangeStats(-GetStats(message, false, true, true));
              });
          }
        }
        break;

      // The comparison base is the pending count when one exists, otherwise the known count.
      case IMAP_r_u_Exists   x: int messageCount = ChangedMessageCount  ??  messageSequence.Count;

        // With 10 known messages and no preceding expunge, an EXISTS of 9, or an unexpected repeat
        // of 10 outside SELECT, switches this mode on. Nothing in this handler switches it off.
        if( !RefreshAllMessagesOnChange && ((x.MessageCount < messageCount) || ((x.MessageCount == messageCount) && !ExpectingUnchangingExistsResponse && !ExecutingSelect)) )
        {  // the server reported a count we cannot reconcile with our message sequence, so from now on we refresh everything on change
          RefreshAllMessagesOnChange = true;
          Debug_Log?.Invoke(this, $"!!! {nameof(RefreshAllMessagesOnChange)} switched on ({x.MessageCount} <= {messageCount}) !!!");
        }

        ExpectingUnchangingExistsResponse = false;
        if( RefreshAllMessagesOnChange )
        {
          IsMessageSequenceDesynchronized = true;
          StartProcessingOperations();
          break;
        }
        // The server count already matches the sequence, so nothing is pending.
        if( x.MessageCount == messageSequence.Count )
        {
          ChangedMessageCount = null;
          break;
        }
        // ChangedMessageCount is what Imap_FetchNewMessages reads to fetch the numbers past the
        // known count.
        ChangedMessageCount = x.MessageCount;
        StartProcessingOperations();
        break;

      case IMAP_r_u_Recent   o:           // doesn't tell us anything new
        break;

      // Any other response also clears the expectation of an unchanged EXISTS.
      default: ExpectingUnchangingExistsResponse = false; break;
      }
    }
    private void ImapUntaggedStatusResponse(object sender, EventArgs<IMAP_r_u> e)
    {
      Debug_UntaggedStatusResponse?.Invoke(this, e.Value);
    }

    /// <summary>
    /// The sequence is copied under its lock, and the filtered list is rebuilt from the copy,
    /// either inline or on the thread pool.
    /// </summary>
    private void UpdateFilteredMessages(bool synchronously = false)
    {
      List<ImapMessage> messageSequence = MessageSequence;
      lock(messageSequence)
        messageSequence = messageSequence.GetRange(0, messageSequence.Count);              // needed for BinarySearch outside of the lock
      ObservableCollection<IMessage> filteredMessages = FilteredMessages;
      string                         operatingFolderId = OperatingFolderId;
      Action operation = new FilteredMessagesUpdate { account = this, messageSequence = messageSequence, operatingFolderId = operatingFolderId, filteredMessages = filteredMessages }.ProcessFetchedHeaders_changedEvents;
      if( synchronously )
        operation();
      else
        Task.Run(operation);
    }
    /// <summary>
    /// When a message's header becomes complete, it is inserted into the header-complete list and
    /// the live folder's header-complete counters grow. A message whose IsRead is null adds to the
    /// total only.
    /// </summary>
    private void Message_HeaderCompleted_changedEvents(object sender, PropertyChangedEventArgs e)
    { if( e.PropertyName != nameof(ImapMessage.IsHeaderComplete) ) return;
      if( !(sender is ImapMessage message) ) return;
      message.PropertyChanged -= Message_HeaderCompleted_changedEvents;     // regardless of whether we need it here or not
      ObservableCollection<IMessage> headerCompleteMessages = HeaderCompleteMessages;
      if( headerCompleteMessages != null )
      { IList<ImapMessage> insertedMessages = InsertSortedMessages_cE_internal(headerCompleteMessages, new ImapMessage[] {message});
        IFolder folder = GetFolder(OperatingFolderId);
        if( folder is Folder operatingFolder  &&  operatingFolder.IsLive )
        {
          int count = insertedMessages.Count,  readCount = 0,  unreadCount = 0;
          foreach(ImapMessage insertedMessage in insertedMessages)
            if( insertedMessage.IsRead == true )
              ++readCount;
            else if( insertedMessage.IsRead == false )
              ++unreadCount;
          WithChangedEvents(delegate
          {
            // IsLive is read again when the counters are changed, so a folder that stopped being
            // live in between is left alone.
            if( operatingFolder.IsLive )
            {
              operatingFolder.HeaderCompleteMessages      += count;
              operatingFolder.HeaderCompleteReadMessages  += readCount;
              operatingFolder.HeaderCompleteUnreadMessages+= unreadCount;
            }
          });
        }
      }
    }
    /// <summary>
    /// Mirrors changes of FilteredMessages into HeaderCompleteMessages, kept in MessagePresorting
    /// order. Messages without a complete header are not copied; they get a handler that inserts
    /// them once complete.
    /// </summary>
    private void FilteredMessages_CollectionChanged_changedEvents(object sender, NotifyCollectionChangedEventArgs e)
    {
      System.Collections.Generic.List<ImapMessage> CheckHeaderComplete(IList items)
      {
        var messageList = new System.Collections.Generic.List<ImapMessage>(items.Count);
        foreach(ImapMessage message in items.OfType<ImapMessage>())
        { bool headerComplete = message.IsHeaderComplete;
          if( !headerComplete )
          { message.PropertyChanged += Message_HeaderCompleted_changedEvents;
            // Completion can happen between the first read and attaching the handler, and then the
            // handler would never fire, so the flag is read again.
            if( headerComplete = message.IsHeaderComplete )  // completed meanwhile?
              message.PropertyChanged -= Message_HeaderCompleted_changedEvents;
          }
          if( headerComplete )
            messageList.Add(message);
        }
        return messageList;
      }

      ObservableCollection<IMessage> headerCompleteMessages = HeaderCompleteMessages;
      if( sender != FilteredMessages  ||  headerCompleteMessages == null )
        return;

      switch(e.Action)
      {
      default: return;
      // New items are presorted and inserted at their sorted positions.
      case NotifyCollectionChangedAction.Add:     InsertSortedMessages_cE_internal(headerCompleteMessages, PresortMessages(CheckHeaderComplete(e.NewItems)));
        return;

      case NotifyCollectionChangedAction.Remove:
        IEnumerable<ImapMessage> messagesToRemove = PresortMessages(e.OldItems.OfType<ImapMessage>());
        if( messagesToRemove.Any() )
          lock(headerCompleteMessages)
          { int index = BinarySearch(headerCompleteMessages, messagesToRemove.First(), MessagePresorting);
            if( index < 0 )
              index = ~index;
            foreach(ImapMessage message in messagesToRemove)
            {
              message.PropertyChanged -= Message_HeaderCompleted_changedEvents;
              if( index < headerCompleteMessages.Count && headerCompleteMessages[index] == message )
                headerCompleteMessages.RemoveAt(index);
            }
          }
        return;

      case NotifyCollectionChangedAction.Replace:
        var newMessageCollection = CheckHeaderComplete(e.NewItems);
        messagesToRemove = PresortMessages(e.OldItems.OfType<ImapMessage>());
        if( messagesToRemove.Any() )
          lock(headerCompleteMessages)
          { int hMMIndex = BinarySearch(headerCompleteMessages, messagesToRemove.First(), MessagePresorting);
            if( hMMIndex < 0 )
              hMMIndex = ~hMMIndex;
            int i = hMMIndex;
            foreach(ImapMessage message in messagesToRemove)
            { if( i >= headerCompleteMessages.Count )
                break;
              if( headerCompleteMessages[i] == message )
                ++i;
            }
            // When the new items would not sort into the replaced range (none, or the first sorts
            // before the previous entry or after the next), the range is removed and the new items
            // are inserted sorted. Otherwise they overwrite the range in place.
            if(   newMessageCollection.Count == 0
              ||( hMMIndex > 0 && CompareMessages(newMessageCollection[0], (ImapMessage)headerCompleteMessages[hMMIndex-1], MessagePresorting) < 0 )                          // new messages go before the replaced range
              || (i < headerCompleteMessages.Count && CompareMessages(newMessageCollection[0], (ImapMessage)headerCompleteMessages[i], MessagePresorting) > 0)  ) // or after
            {
              while(i-- > hMMIndex)  headerCompleteMessages.RemoveAt(hMMIndex);
              InsertSortedMessages_cE_internal(headerCompleteMessages, PresortMessages(newMessageCollection));
            }
            else
            {
              foreach(ImapMessage message in PresortMessages(newMessageCollection))
                if( hMMIndex < i )
                  headerCompleteMessages[hMMIndex++] = message;
                else
                  headerCompleteMessages.Insert(hMMIndex++, message);
              while(i-- > hMMIndex)  headerCompleteMessages.RemoveAt(hMMIndex);     // remove the remaining replaced messages
            }
          }
        else
          InsertSortedMessages_cE_internal(headerCompleteMessages, PresortMessages(newMessageCollection));
        return;

      // Reset clears the mirror; items of the reset list are not re-added here.
      case NotifyCollectionChangedAction.Reset:   lock(headerCompleteMessages) { headerCompleteMessages.Clear(); }
        return;
      }
    }

    #endregion

    /// <summary>
    /// Adds without collecting stats, passing false as the mode.
    /// </summary>
    private IList<ImapMessage> FilterAndAddMessages_changedEvents(IList<ImapMessage> messagesToAdd, string operatingFolderId)
    {
      return FilterAndAddMessages_changedEvents(messagesToAdd, operatingFolderId, out FolderStats stats, false);
    }
    /// <summary>
    /// Filters for the folder, presorts the survivors, and merges them into FilteredMessages,
    /// returning what was added.
    /// </summary>
    private IList<ImapMessage> FilterAndAddMessages_changedEvents(IList<ImapMessage> messagesToAdd, string operatingFolderId, out FolderStats stats, bool? determineStatsOrOnlyForFilteredOut = true)
    {
      return AddFilteredMessages_changedEvents(FilteredMessages, PresortMessages(FilterMessages(messagesToAdd, operatingFolderId, out stats, determineStatsOrOnlyForFilteredOut)));
    }
    /// <summary>
    /// Merges the sorted messages into the filtered list and pushes the UIDs of all given messages
    /// lacking a complete header as a new first node. Imap_FetchMessageComplements walks that node
    /// first.
    /// </summary>
    private IList<ImapMessage> AddFilteredMessages_changedEvents(ObservableCollection<IMessage> filteredMessages, IEnumerable<ImapMessage> sortedMessagesToAdd)
    {
      IList<ImapMessage>     addedMessages             = MergeSortedMessages_cE_internal(filteredMessages, sortedMessagesToAdd);
      LinkedList<List<uint>> messagesToComplementStack = MessagesToComplementStack;
      IEnumerable<uint>      uidsToComplement          = sortedMessagesToAdd.Where(message => !message.IsHeaderComplete).Select(message => message.Uid);
      if( messagesToComplementStack != null && uidsToComplement.Any() )
        lock(messagesToComplementStack)
        {
          messagesToComplementStack.AddFirst(uidsToComplement.ToList());
          StartProcessingOperations();
        }
      return addedMessages;
    }
    /// <summary>
    /// Takes the message out of the filtered list (sorted by MessagePresorting) and takes it out of
    /// the live folder's stats.
    /// </summary>
    private void RemoveFilteredMessages_changedEvents(ObservableCollection<IMessage> filteredMessages, ImapMessage message)
    {
      // Stays -1 when the search fails or throws, in which case the stats treat the message as not
      // filtered.
      int filteredIndex = -1;
      lock(filteredMessages)
      {
        try
        {
          filteredIndex = BinarySearch(filteredMessages, message, MessagePresorting, 0, -1);
          if( filteredIndex >= 0 )
            filteredMessages.RemoveAt(filteredIndex);
        }
        catch
        {
        }
      }
      var messageFolder = (Folder)message.Folder;
      // Only a live folder's counters are changed.
      if( messageFolder.IsLive )
        messageFolder.ChangeStats(GetStats(message, IsHidden(message), filteredIndex >= 0, false));
    }
    /// <summary>
    /// Applies what a FETCH brought for a message: Message-ID/Subject and the address and date
    /// headers from the header stream (a missing header keeps the current value), body sections and
    /// attachments from the body structure.
    /// </summary>
    private void DeserializeFetchedComponents(ImapMessage message, Stream bodyStream, IMAP_t_Fetch_r_i_BodyStructure bodyStructure)
    {
      if( bodyStream != null )
        using(bodyStream)
        {
          try
          {
            // The stream was filled by the fetch, so it is rewound before parsing.
            bodyStream.Position = 0;
            var mailMessage = Mail_Message.ParseFromStream(bodyStream);
            var messageId = mailMessage.MessageID;
            var subject = mailMessage.Subject;
            // A missing Message-ID or Subject keeps the current value; when both are missing
            // nothing is set.
            if( messageId != null || subject != null )
              WithChangedEvents(() => message.SetEssentialInfo(messageId ?? message.MessageId, subject ?? message.Subject));
            var sender = mailMessage.Sender;
            var from = mailMessage.From;
            var replyTo = mailMessage.ReplyTo;
            var to = mailMessage.To;
            var cc = mailMessage.Cc;
            var bcc = mailMessage.Bcc;
            var date = mailMessage.Date;
            var received = mailMessage.Received;
            // A default date counts as no Date header. The sent date comes from the last Received
            // entry with a set time.
            if( sender != null || from != null || replyTo != null || to != null || cc != null || bcc != null )
              WithChangedEvents(() => message.SetComplementaryInfo(
                ToEmailAddress(sender) ?? message.Sender,
                ToEmailAddress(from) ?? message.From,
                ToEmailAddress(replyTo) ?? message.ReplyTo,
                ToEmailAddress(to) ?? message.To,
                ToEmailAddress(cc) ?? message.Cc,
                ToEmailAddress(bcc) ?? message.Bcc,
                date == default ? message.Date : date,
                received?.LastOrDefault(rec => rec != null && rec.Time != default)?.Time ?? message.SentDate));
          }
          catch
          {
            // ignore response with no full message info
          }
        }
      // The body structure is handled independently of the header stream, since either can come
      // without the other.
      if( bodyStructure != null )
      {
        message.SetBodySections(bodyStructure.BodyTextEntity?.PartSpecifier, bodyStructure.BodyTextHtmlEntity?.PartSpecifier);
        // A size of -1 and default dates become null. Parts with no content type, message/rfc822
        // or delivery-status get true as the last constructor argument.
        var attachments = (
          from part in bodyStructure.GetAttachments(true)
          let name = part.ContentType?.Param_Name
          let fileName = part.ContentDisposition?.Param_FileName
          let size = part.ContentDisposition?.Param_Size
          let creationDate = part.ContentDisposition?.Param_CreationDate
          let modificationDate = part.ContentDisposition?.Param_ModificationDate
          let readDate = part.ContentDisposition?.Param_ReadDate
          let isMessageRfc822 = MIME_MediaTypes.Message.rfc822.Equals(part.ContentType?.TypeWithSubtype, StringComparison.OrdinalIgnoreCase)
          let isMessageDeliveryStatus = MIME_MediaTypes.Message.delivery_status.Equals(part.ContentType?.TypeWithSubtype, StringComparison.OrdinalIgnoreCase)
          select new ImapAttachment(
            message,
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
            // The display name prefers the file name, then the content-type name; forwarded
            // messages and delivery reports without either get fixed names.
            DisplayName = fileName ?? name ?? (isMessageRfc822 ? "ForwardedMessage.eml" : (isMessageDeliveryStatus ? "DeliveryStatus.txt" : null))
          }
        ).ToArray();
        // All attachments are replaced at once with the array built from this body structure.
        WithChangedEvents(() => message.SetAttachments(attachments));
      }
    }
    /// <summary>
    /// Removes one UID from every stacked list. Lists emptied this way stay on the stack until
    /// Imap_FetchMessageComplements walks past them and removes them.
    /// </summary>
    private void RemoveFromMessagesToComplement(uint uid)
    {
      LinkedList<List<uint>> messagesToComplementStack = MessagesToComplementStack;
      if( messagesToComplementStack != null )
        lock(messagesToComplementStack)
        {
          foreach(List<uint> uids in messagesToComplementStack)
            uids.Remove(uid);
        }
    }
    /// <summary>
    /// A set is built so each list is filtered with constant-time lookups; when the stack is null
    /// or there are no UIDs, the method returns at once.
    /// </summary>
    private void RemoveFromMessagesToComplement(IEnumerable<uint> uids)
    {
      LinkedList<List<uint>> messagesToComplementStack = MessagesToComplementStack;
      if( messagesToComplementStack == null || !uids.Any() )
        return;

      HashSet<uint> uidSet = new HashSet<uint>(uids);
      lock(messagesToComplementStack)
      {
        foreach(List<uint> stackedUids in messagesToComplementStack)
          stackedUids.RemoveAll(uid => uidSet.Contains(uid));
      }
    }
  }
}
