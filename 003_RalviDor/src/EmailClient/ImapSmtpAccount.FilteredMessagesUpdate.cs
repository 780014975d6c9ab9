/*
 * Reconciles the account's filtered message list with a freshly filtered message sequence after
 * headers are fetched. The first run, when no filtered list exists yet, presorts the filtered
 * messages into new collections. It subscribes to collection changes and to each message's
 * property changes, and seeds the complement stack with their UIDs. Later runs remove entries that
 * are no longer in the filtered sequence and add only the unmatched messages. They then rebuild
 * folder stats from kept and added messages, under WithChangedEvents and a lock on the list. Both
 * paths end by giving the operating folder its stats and marking it live.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

#nullable disable
namespace RalviDor.EmailClient
{
  public sealed partial class ImapSmtpAccount : AccountBase, IAccount, IDisposable
  {
    private sealed partial class FilteredMessagesUpdate
    {
      internal void ProcessFetchedHeaders_changedEvents()
      {
        FolderStats stats = new FolderStats();
        // The last argument is true only when no filtered list exists yet, and null otherwise;
        // stats receives FilterMessages' totals, which the second branch adds to.
        List<ImapMessage> filteredSequence = this.account.FilterMessages(this.messageSequence, this.operatingFolderId, out stats, this.filteredMessages == null ? new bool?(true) : new bool?());
        if (this.filteredMessages == null)
        {
          IEnumerable<ImapMessage> messages = this.account.PresortMessages(filteredSequence);
          this.account.HeaderCompleteMessages = new ObservableCollection<IMessage>();
          this.account.FilteredMessages = this.filteredMessages = new ObservableCollection<IMessage>(messages);
          this.filteredMessages.CollectionChanged += this.account.FilteredMessages_CollectionChanged_changedEvents;
          // The stack starts with a single list holding the UIDs in presort order; each message is
          // subscribed to HeaderCompleted changes as its UID is collected.
          this.account.MessagesToComplementStack = new LinkedList<List<uint>>(new List<uint>[1]
          {
            new List<uint>(messages.Select(message =>
            {
              message.PropertyChanged += this.account.Message_HeaderCompleted_changedEvents;
              return message.Uid;
            }))
          });
          Folder folder = this.account.GetFolder(this.operatingFolderId) as Folder;
          // When the folder is not found, the new collections stay installed but no stats are
          // applied.
          if (folder == null)
            return;
          this.account.WithChangedEvents(() =>
          {
            folder.SetStats(stats);
            folder.IsLive = true;
          });
        }
        else
        {
          // Bit i marks filteredSequence[i] as already in the list, so that only unmarked messages
          // are added below.
          BitArray alreadyPresent = new BitArray(filteredSequence.Count);
          this.account.WithChangedEvents(() =>
          {
            lock (this.filteredMessages)
            {
              // The loop walks backwards so that RemoveAt never shifts an index not yet visited;
              // removing index 4 of 5 leaves indices 0 to 3 where they were.
              for (int index = this.filteredMessages.Count - 1; index >= 0; --index)
              {
                ImapMessage existing = this.filteredMessages[index] as ImapMessage;
                // Entries that are not ImapMessage are dropped, and a failed removal is ignored.
                if (existing == null)
                {
                  try
                  {
                    this.filteredMessages.RemoveAt(index);
                  }
                  catch
                  {
                  }
                  continue;
                }
                // The binary search assumes filteredSequence is in natural order; a negative
                // result means the message was filtered out, so it is removed.
                int position = ImapSmtpAccount.BinarySearch(filteredSequence, existing, MessageOrder.Natural, 0, -1);
                if (position < 0)
                {
                  try
                  {
                    this.filteredMessages.RemoveAt(index);
                  }
                  catch
                  {
                  }
                  continue;
                }
                alreadyPresent[position] = true;
              }
              // The result is the messages actually added, and only these count toward stats
              // beside the kept ones.
              IList<ImapMessage> added = this.account.AddFilteredMessages_changedEvents(this.filteredMessages, this.account.PresortMessages(filteredSequence.Where((item, position) => !alreadyPresent[position])));
              // With 5 filtered messages, 3 already listed and 2 added, all 5 add their stats.
              foreach (ImapMessage item in filteredSequence.Where((candidate, position) => alreadyPresent[position]).Concat(added))
                stats += ImapSmtpAccount.GetStats(item, false, true, true);
            }
            // The folder update runs inside WithChangedEvents but after the list lock is released.
            Folder folder = this.account.GetFolder(this.operatingFolderId) as Folder;
            if (folder == null)
              return;
            folder.SetStats(stats);
            folder.IsLive = true;
          });
        }
      }
    }

    /// <summary>
    /// Each value is a distinct bit, so flags combine with OR; ForgoIdling | ExecutingSelect is 34.
    /// </summary>
    [System.Flags]
    private enum Flags
    {
      BackgroundDispatchThreads = 1,
      ForgoIdling = 2,
      IsMessageSequenceDesynchronized = 4,
      ExpectingUnchangingExistsResponse = 8,
      RefreshAllMessagesOnChange = 16, // 0x00000010
      ExecutingSelect = 32, // 0x00000020
      FetchingNewMessages = 64, // 0x00000040
      KeepsConnected = 256, // 0x00000100
      MaintainsMessageList = 512, // 0x00000200
    }

    /// <summary>The values one filtered-list update works on: the account and the copies of its message sequence, filtered list and operating folder that UpdateFilteredMessages took.</summary>
    private sealed partial class FilteredMessagesUpdate
    {
      internal ImapSmtpAccount account;
      internal List<ImapMessage> messageSequence;
      internal string operatingFolderId;
      internal ObservableCollection<IMessage> filteredMessages;
    }

    /// <summary>
    /// Reports one operation's kind, its retry and reconnect counts, both total and latest, and a
    /// settable result.
    /// </summary>
    private interface IOperationInfo
    {
      OperationKind Kind { get; }

      int TotalRetries { get; }

      int TotalReconnectAttempts { get; }

      int LatestRetries { get; }

      int LatestReconnectAttempts { get; }

      object Result { get; set; }
    }
  }
}
