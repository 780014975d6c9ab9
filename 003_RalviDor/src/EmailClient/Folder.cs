/*
 * Holds one mail folder's identity, its place in the folder tree and a set of message counters,
 * and raises PropertyChanged whenever a property changes. Message operations are forwarded to the
 * owning IAccount, which works on whichever folder it has open, so each of them first checks that
 * this folder is the account's OpenFolder and throws if not. The counters sit in one FolderStats
 * value: SetStats overwrites them all and ChangeStats adds a delta to each. FolderStats provides
 * field-wise negation, addition and subtraction, so such deltas can be built and reversed. Stats
 * always returns this object; LiveStats returns it only while IsLive is true and null otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalviDor.EmailClient
{
    /// <inheritdoc/>
    public class Folder : IFolder, ILiveFolderStats, INotifyPropertyChanged
    {
        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public string DisplayName { get; internal set; }

        /// <inheritdoc/>
        public Nullable<WellKnownFolder> WellKnownType { get; internal set; }

        /// <inheritdoc/>
        public IFolder Parent { get; internal set; }

        /// <inheritdoc/>
        public IReadOnlyList<IFolder> Children { get; internal set; }

        /// <inheritdoc/>
        public IAccount Account { get; }

        /// <summary>
        /// Backing field for IsLive; it starts false and is changed only through the internal
        /// setter.
        /// </summary>
        private bool _IsLive;

        /// <summary>
        /// Indicates whether the <see cref="ILiveFolderStats"/> provided by <see cref="LiveStats"/> are accurate.
        /// </summary>
        /// <remarks>
        /// Calling <see cref="Account"/>'s <see cref="IAccount.Connect"/> will set this to <c>true</c> if
        /// <see cref="IAccount.OpenFolderId"/> is equal to this folder's <see cref="Id"/>.
        /// </remarks>
        public bool IsLive
        {
            get { return _IsLive; }
            internal set
            {
                // Comparing first means re-setting the same value raises no PropertyChanged, so
                // repeated updates with an unchanged live state cause no UI churn.
                if (value != _IsLive)
                {
                    _IsLive = value;
                    OnPropertyChanged(nameof(IsLive));
                }
            }
        }

        /// <inheritdoc/>
        public Nullable<bool> CanOpen { get; internal set; }

        /// <inheritdoc/>
        public Nullable<bool> CanHaveChildren { get; internal set; }

        /// <inheritdoc/>
        public bool IsConnected => Account.KeepsConnected && Account.GetFolder(Id) == this;

        /// <inheritdoc/>
        public bool IsOpen => Account.OpenFolder == this;

        /// <inheritdoc/>
        public ILiveFolderStats LiveStats => IsLive ? Stats : null;

        /// <inheritdoc/>
        public ILiveFolderStats Stats => this;

        /// <summary>
        /// The number of hidden messages in this folder, as reported by <see cref="Account"/>.
        /// </summary>
        public int HiddenMessageCount => Account.GetHiddenMessageCount(Id);

        /// <summary>
        /// A mutable struct held in a field, so the setters below can write its members in place;
        /// if it were a property, each access would return a copy and the write would be lost. Its
        /// default value has every counter at zero until SetStats or ChangeStats runs.
        /// </summary>
        private FolderStats _Stats;

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats.UnfilteredMessages"/>.
        /// </summary>
        /// <remarks>
        /// Won't change unless <see cref="IAccount.FilterEnabled"/> or <see cref="IAccount.ShowDeleted"/> is set, or
        /// this folder is now the <see cref="IAccount.OpenFolder"/> or no longer.
        /// </remarks>
        public int UnfilteredMessages
        {
            get { return _Stats.UnfilteredMessages; }
            internal set
            {
                // Writing the same count again is a no-op with no event; this holds for every
                // counter setter below, and it is what lets SetStats raise events only for the
                // counters that really differ.
                if (value != _Stats.UnfilteredMessages)
                {
                    _Stats.UnfilteredMessages = value;
                    // The event is raised after the new value is stored, so a handler that reads
                    // the property sees the updated count.
                    OnPropertyChanged(nameof(UnfilteredMessages));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats"/> <see cref="ILiveFolderStats.MessagesMarkedDeleted"/> value.
        /// </summary>
        public int MessagesMarkedDeleted
        {
            // The setter does not compare this against the other counters, so keeping totals, read
            // and unread counts consistent with one another is up to whoever calls SetStats or
            // ChangeStats.
            get { return _Stats.MessagesMarkedDeleted; }
            internal set
            {
                if (value != _Stats.MessagesMarkedDeleted)
                {
                    _Stats.MessagesMarkedDeleted = value;
                    OnPropertyChanged(nameof(MessagesMarkedDeleted));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats"/> <see cref="ILiveFolderStats.UnfilteredReadMessages"/> value.
        /// </summary>
        public int UnfilteredReadMessages
        {
            // Follows the same store-then-notify pattern as UnfilteredMessages; only the field it
            // touches differs.
            get { return _Stats.UnfilteredReadMessages; }
            internal set
            {
                if (value != _Stats.UnfilteredReadMessages)
                {
                    _Stats.UnfilteredReadMessages = value;
                    OnPropertyChanged(nameof(UnfilteredReadMessages));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats"/> <see cref="ILiveFolderStats.UnfilteredUnreadMessages"/> value.
        /// </summary>
        public int UnfilteredUnreadMessages
        {
            get { return _Stats.UnfilteredUnreadMessages; }
            internal set
            {
                if (value != _Stats.UnfilteredUnreadMessages)
                {
                    _Stats.UnfilteredUnreadMessages = value;
                    OnPropertyChanged(nameof(UnfilteredUnreadMessages));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats.FilteredMessages"/> value.
        /// </summary>
        /// <remarks>
        /// Won't change unless this folder is now the <see cref="IAccount.OpenFolder"/> or no longer.
        /// </remarks>
        public int FilteredMessages
        {
            // The filtered counters are independent of the unfiltered ones here; nothing in this
            // class derives one set from the other.
            get { return _Stats.FilteredMessages; }
            internal set
            {
                if (value != _Stats.FilteredMessages)
                {
                    _Stats.FilteredMessages = value;
                    OnPropertyChanged(nameof(FilteredMessages));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats"/> <see cref="ILiveFolderStats.ReadMessages"/> value.
        /// </summary>
        /// <remarks>
        /// Won't change unless this folder is now the <see cref="IAccount.OpenFolder"/> or no longer.
        /// </remarks>
        public int ReadMessages
        {
            get { return _Stats.ReadMessages; }
            internal set
            {
                if (value != _Stats.ReadMessages)
                {
                    _Stats.ReadMessages = value;
                    OnPropertyChanged(nameof(ReadMessages));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats"/> <see cref="ILiveFolderStats.UnreadMessages"/> value.
        /// </summary>
        /// <remarks>
        /// Won't change unless this folder is now the <see cref="IAccount.OpenFolder"/> or no longer.
        /// </remarks>
        public int UnreadMessages
        {
            get { return _Stats.UnreadMessages; }
            internal set
            {
                if (value != _Stats.UnreadMessages)
                {
                    _Stats.UnreadMessages = value;
                    OnPropertyChanged(nameof(UnreadMessages));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats"/> <see cref="ILiveFolderStats.HeaderCompleteMessages"/> value.
        /// </summary>
        /// <remarks>
        /// Will change only if this folder is the <see cref="IAccount.OpenFolder"/>.
        /// </remarks>
        public int HeaderCompleteMessages
        {
            // The header-complete counters follow the same pattern; their values come only from
            // SetStats, ChangeStats or a direct internal assignment.
            get { return _Stats.HeaderCompleteMessages; }
            internal set
            {
                if (value != _Stats.HeaderCompleteMessages)
                {
                    _Stats.HeaderCompleteMessages = value;
                    OnPropertyChanged(nameof(HeaderCompleteMessages));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats"/> <see cref="ILiveFolderStats.HeaderCompleteReadMessages"/>
        /// value.
        /// </summary>
        /// <remarks>
        /// Will change only if this folder is the <see cref="IAccount.OpenFolder"/>.
        /// </remarks>
        public int HeaderCompleteReadMessages
        {
            get { return _Stats.HeaderCompleteReadMessages; }
            internal set
            {
                if (value != _Stats.HeaderCompleteReadMessages)
                {
                    _Stats.HeaderCompleteReadMessages = value;
                    OnPropertyChanged(nameof(HeaderCompleteReadMessages));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats"/> <see cref="ILiveFolderStats.HeaderCompleteUnreadMessages"/>
        /// value.
        /// </summary>
        /// <remarks>
        /// Will change only if this folder is the <see cref="IAccount.OpenFolder"/>.
        /// </remarks>
        public int HeaderCompleteUnreadMessages
        {
            get { return _Stats.HeaderCompleteUnreadMessages; }
            internal set
            {
                if (value != _Stats.HeaderCompleteUnreadMessages)
                {
                    _Stats.HeaderCompleteUnreadMessages = value;
                    OnPropertyChanged(nameof(HeaderCompleteUnreadMessages));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats"/> <see cref="ILiveFolderStats.HiddenMessages"/> value.
        /// </summary>
        public int HiddenMessages
        {
            // This stored counter is separate from HiddenMessageCount, which asks the account on
            // every read, so the two can differ until the stored value is updated.
            get { return _Stats.HiddenMessages; }
            internal set
            {
                if (value != _Stats.HiddenMessages)
                {
                    _Stats.HiddenMessages = value;
                    OnPropertyChanged(nameof(HiddenMessages));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats"/> <see cref="ILiveFolderStats.HiddenReadMessages"/> value.
        /// </summary>
        public int HiddenReadMessages
        {
            get { return _Stats.HiddenReadMessages; }
            internal set
            {
                if (value != _Stats.HiddenReadMessages)
                {
                    _Stats.HiddenReadMessages = value;
                    OnPropertyChanged(nameof(HiddenReadMessages));
                }
            }
        }

        /// <summary>
        /// This folder's <see cref="ILiveFolderStats"/> <see cref="ILiveFolderStats.HiddenUnreadMessages"/> value.
        /// </summary>
        public int HiddenUnreadMessages
        {
            get { return _Stats.HiddenUnreadMessages; }
            internal set
            {
                if (value != _Stats.HiddenUnreadMessages)
                {
                    _Stats.HiddenUnreadMessages = value;
                    OnPropertyChanged(nameof(HiddenUnreadMessages));
                }
            }
        }

        /// <inheritdoc/>
        public bool IsHidden(IMessage message) => message?.Folder == this && Account.IsHidden(message);

        /// <inheritdoc/>
        public void HideMessages(IEnumerable<IMessage> messages) => Account.HideMessages(messages, this);

        /// <inheritdoc/>
        public void ClearHiddenMessages() => Account.ClearHiddenMessages(Id);

        /// <inheritdoc/>
        public void Close()
        {
            // Only clears the account's open folder when it is this one; calling Close on a folder
            // that is not open leaves another open folder untouched.
            if (IsOpen)
                Account.SetOpenFolderId(null);
        }

        /// <inheritdoc/>
        public IQueuedOperation CloseAsync()
        {
            // When this folder is not open, the current OpenFolderId is passed back, so the
            // request names the folder that is already open and the caller still receives an
            // IQueuedOperation to wait on rather than null.
            return Account.SetOpenFolderIdAsync(IsOpen ? null : Account.OpenFolderId);
        }

        /// <inheritdoc/>
        public void Open()
        {
            // No check is made here; opening is left entirely to the account, which makes this
            // folder its OpenFolder.
            Account.SetOpenFolder(this);
        }

        /// <inheritdoc/>
        public IQueuedOperation OpenAsync()
        {
            return Account.SetOpenFolderAsync(this);
        }

        /// <inheritdoc/>
        /// <exception cref="NotSupportedException">This folder is not open.</exception>
        public ReadOnlyObservableCollection<IMessage> GetFilteredMessages()
        {
            // The read-only queries throw NotSupportedException when the folder is not open, while
            // the changing operations below throw InvalidOperationException through CheckOpen, so
            // callers that catch must handle both types.
            if (!IsOpen)
                throw new NotSupportedException("This Folder needs to be open.");

            // The account returns the messages of its open folder; the check above is what ties
            // the result to this folder.
            return Account.GetFilteredMessages();
        }

        /// <inheritdoc/>
        /// <exception cref="NotSupportedException">This folder is not open.</exception>
        public ReadOnlyObservableCollection<IMessage> GetHeaderCompleteMessages()
        {
            if (!IsOpen)
                throw new NotSupportedException("This Folder needs to be open.");

            return Account.GetHeaderCompleteMessages();
        }

        /// <inheritdoc/>
        /// <exception cref="NotSupportedException">This folder is not open.</exception>
        public IQueuedOperation<MessageLists> GetAllMessagesAsync()
        {
            if (!IsOpen)
                throw new NotSupportedException("This Folder needs to be open.");

            // The open check happens when the operation is requested, not when the queued
            // operation later runs.
            return Account.GetAllMessagesAsync();
        }

        /// <inheritdoc/>
        /// <exception cref="NotSupportedException">This folder is not open.</exception>
        public IMessage GetMessage(string uniqueId)
        {
            // The unique id is looked up by the account in its open folder, which the check above
            // guarantees is this one.
            if (!IsOpen)
                throw new NotSupportedException("This Folder needs to be open.");

            return Account.GetMessage(uniqueId);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public void DeleteMessages(IEnumerable<IMessage> messages)
        {
            // Checking before delegating keeps the account from acting on a different folder that
            // happens to be open.
            CheckOpen(nameof(DeleteMessages));
            Account.DeleteMessages(messages);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public void DeleteMessages(IEnumerable<string> uniqueIds)
        {
            CheckOpen(nameof(DeleteMessages));
            Account.DeleteMessages(uniqueIds);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public IQueuedOperation DeleteMessagesAsync(IEnumerable<IMessage> messages)
        {
            // Both the sync and async overloads pass the sync method's name, so the exception text
            // names DeleteMessages in every case.
            CheckOpen(nameof(DeleteMessages));
            return Account.DeleteMessagesAsync(messages);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public IQueuedOperation DeleteMessagesAsync(IEnumerable<string> uniqueIds)
        {
            CheckOpen(nameof(DeleteMessages));
            return Account.DeleteMessagesAsync(uniqueIds);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public void SetRead(IEnumerable<IMessage> messages)
        {
            // The same open check and delegation pattern as DeleteMessages, applied to marking
            // messages read.
            CheckOpen(nameof(SetRead));
            Account.SetRead(messages);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public void SetRead(IEnumerable<string> uniqueIds)
        {
            CheckOpen(nameof(SetRead));
            Account.SetRead(uniqueIds);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public IQueuedOperation SetReadAsync(IEnumerable<IMessage> messages)
        {
            // As in the other async overloads, the open check runs now, while the returned
            // operation may complete later.
            CheckOpen(nameof(SetRead));
            return Account.SetReadAsync(messages);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public IQueuedOperation SetReadAsync(IEnumerable<string> uniqueIds)
        {
            CheckOpen(nameof(SetRead));
            return Account.SetReadAsync(uniqueIds);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public void SetUnread(IEnumerable<IMessage> messages)
        {
            // Marks messages unread through the account after the same open check; the overloads
            // differ only in taking messages or unique ids.
            CheckOpen(nameof(SetUnread));
            Account.SetUnread(messages);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public void SetUnread(IEnumerable<string> uniqueIds)
        {
            CheckOpen(nameof(SetUnread));
            Account.SetUnread(uniqueIds);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public IQueuedOperation SetUnreadAsync(IEnumerable<IMessage> messages)
        {
            CheckOpen(nameof(SetUnread));
            return Account.SetUnreadAsync(messages);
        }

        /// <inheritdoc/>
        /// <exception cref="InvalidOperationException">This folder is not open.</exception>
        public IQueuedOperation SetUnreadAsync(IEnumerable<string> uniqueIds)
        {
            CheckOpen(nameof(SetUnread));
            return Account.SetUnreadAsync(uniqueIds);
        }

        /// <summary>
        /// Overwrites all thirteen counters through their setters, so each counter that changes
        /// raises its own PropertyChanged and unchanged ones stay silent. Example: if only
        /// UnreadMessages goes from 5 to 4, exactly one event is raised. Handlers run in the middle
        /// of the sequence and may see some counters updated and others not yet.
        /// </summary>
        internal void SetStats(FolderStats stats)
        {
            UnfilteredMessages = stats.UnfilteredMessages;
            MessagesMarkedDeleted = stats.MessagesMarkedDeleted;
            UnfilteredReadMessages = stats.UnfilteredReadMessages;
            UnfilteredUnreadMessages = stats.UnfilteredUnreadMessages;
            FilteredMessages = stats.FilteredMessages;
            ReadMessages = stats.ReadMessages;
            UnreadMessages = stats.UnreadMessages;
            HeaderCompleteMessages = stats.HeaderCompleteMessages;
            HeaderCompleteReadMessages = stats.HeaderCompleteReadMessages;
            HeaderCompleteUnreadMessages = stats.HeaderCompleteUnreadMessages;
            HiddenMessages = stats.HiddenMessages;
            HiddenReadMessages = stats.HiddenReadMessages;
            HiddenUnreadMessages = stats.HiddenUnreadMessages;
        }

        /// <summary>
        /// Adds each field of the delta to the matching counter through its setter, so zero fields
        /// raise nothing. Example: marking one unread message read could be passed as ReadMessages
        /// = 1 and UnreadMessages = -1, turning 3 and 5 into 4 and 4 and raising two events.
        /// </summary>
        internal void ChangeStats(FolderStats changes)
        {
            UnfilteredMessages += changes.UnfilteredMessages;
            MessagesMarkedDeleted += changes.MessagesMarkedDeleted;
            UnfilteredReadMessages += changes.UnfilteredReadMessages;
            UnfilteredUnreadMessages += changes.UnfilteredUnreadMessages;
            FilteredMessages += changes.FilteredMessages;
            ReadMessages += changes.ReadMessages;
            UnreadMessages += changes.UnreadMessages;
            HeaderCompleteMessages += changes.HeaderCompleteMessages;
            HeaderCompleteReadMessages += changes.HeaderCompleteReadMessages;
            HeaderCompleteUnreadMessages += changes.HeaderCompleteUnreadMessages;
            HiddenMessages += changes.HiddenMessages;
            HiddenReadMessages += changes.HiddenReadMessages;
            HiddenUnreadMessages += changes.HiddenUnreadMessages;
        }

        /// <summary>
        /// Shared guard for the changing operations; the message names the failed operation and
        /// suggests calling Open first.
        /// </summary>
        private void CheckOpen(string nameOfOperation)
        {
            if (!IsOpen)
                throw new InvalidOperationException(nameOfOperation + " requires this Folder being open, i.e. " +
                    $"{nameof(IsOpen)}. Try calling {nameof(Open)} first.");
        }

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exceptions from handlers are swallowed so a failing subscriber cannot break a SetStats
        /// or ChangeStats run halfway. An exception still stops the handlers after it in the
        /// invocation list from receiving that one notification.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            try { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); } catch { }
        }

        /// <summary>
        /// Only the account and id are required and both are checked for null; DisplayName, Parent,
        /// Children and the other internal-set properties stay null until set internally, and every
        /// counter starts at zero.
        /// </summary>
        public Folder(IAccount account, string id)
        {
            Account = account ?? throw new ArgumentNullException(nameof(account));
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }
    }

    /// <summary>
    /// Plain value type holding the same thirteen counters as Folder, used as the argument to
    /// SetStats and as a delta for ChangeStats.
    /// </summary>
    internal struct FolderStats
    {
        public int UnfilteredMessages;
        public int MessagesMarkedDeleted;
        public int UnfilteredReadMessages;
        public int UnfilteredUnreadMessages;
        public int FilteredMessages;
        public int ReadMessages;
        public int UnreadMessages;
        public int HeaderCompleteMessages;
        public int HeaderCompleteReadMessages;
        public int HeaderCompleteUnreadMessages;
        public int HiddenMessages;
        public int HiddenReadMessages;
        public int HiddenUnreadMessages;

        /// <summary>
        /// Unary plus returns the value unchanged and exists to pair with unary minus.
        /// </summary>
        public static FolderStats operator +(FolderStats stats) => stats;
        /// <summary>
        /// Negates every field, so ChangeStats with the negated value undoes an earlier ChangeStats
        /// with the original; for example, ReadMessages 2 and UnreadMessages -2 become -2 and 2.
        /// </summary>
        public static FolderStats operator -(FolderStats stats)
        {
            return new FolderStats
            {
                UnfilteredMessages = -stats.UnfilteredMessages,
                MessagesMarkedDeleted = -stats.MessagesMarkedDeleted,
                UnfilteredReadMessages = -stats.UnfilteredReadMessages,
                UnfilteredUnreadMessages = -stats.UnfilteredUnreadMessages,
                FilteredMessages = -stats.FilteredMessages,
                ReadMessages = -stats.ReadMessages,
                UnreadMessages = -stats.UnreadMessages,
                HeaderCompleteMessages = -stats.HeaderCompleteMessages,
                HeaderCompleteReadMessages = -stats.HeaderCompleteReadMessages,
                HeaderCompleteUnreadMessages = -stats.HeaderCompleteUnreadMessages,
                HiddenMessages = -stats.HiddenMessages,
                HiddenReadMessages = -stats.HiddenReadMessages,
                HiddenUnreadMessages = -stats.HiddenUnreadMessages
            };
        }

        /// <summary>
        /// Field-wise sum, useful for merging several deltas into one before a single ChangeStats
        /// call.
        /// </summary>
        public static FolderStats operator +(FolderStats stats1, FolderStats stats2)
        {
            return new FolderStats
            {
                UnfilteredMessages = stats1.UnfilteredMessages + stats2.UnfilteredMessages,
                MessagesMarkedDeleted = stats1.MessagesMarkedDeleted + stats2.MessagesMarkedDeleted,
                UnfilteredReadMessages = stats1.UnfilteredReadMessages + stats2.UnfilteredReadMessages,
                UnfilteredUnreadMessages = stats1.UnfilteredUnreadMessages + stats2.UnfilteredUnreadMessages,
                FilteredMessages = stats1.FilteredMessages + stats2.FilteredMessages,
                ReadMessages = stats1.ReadMessages + stats2.ReadMessages,
                UnreadMessages = stats1.UnreadMessages + stats2.UnreadMessages,
                HeaderCompleteMessages = stats1.HeaderCompleteMessages + stats2.HeaderCompleteMessages,
                HeaderCompleteReadMessages = stats1.HeaderCompleteReadMessages + stats2.HeaderCompleteReadMessages,
                HeaderCompleteUnreadMessages = stats1.HeaderCompleteUnreadMessages +
                    stats2.HeaderCompleteUnreadMessages,
                HiddenMessages = stats1.HiddenMessages + stats2.HiddenMessages,
                HiddenReadMessages = stats1.HiddenReadMessages + stats2.HiddenReadMessages,
                HiddenUnreadMessages = stats1.HiddenUnreadMessages + stats2.HiddenUnreadMessages
            };
        }

        /// <summary>
        /// Field-wise difference: new minus old gives the delta that ChangeStats applies to move a
        /// folder from old to new. Example: UnreadMessages 4 minus 5 gives -1, and ChangeStats then
        /// lowers a count of 5 to 4.
        /// </summary>
        public static FolderStats operator -(FolderStats stats1, FolderStats stats2)
        {
            return new FolderStats
            {
                UnfilteredMessages = stats1.UnfilteredMessages - stats2.UnfilteredMessages,
                MessagesMarkedDeleted = stats1.MessagesMarkedDeleted - stats2.MessagesMarkedDeleted,
                UnfilteredReadMessages = stats1.UnfilteredReadMessages - stats2.UnfilteredReadMessages,
                UnfilteredUnreadMessages = stats1.UnfilteredUnreadMessages - stats2.UnfilteredUnreadMessages,
                FilteredMessages = stats1.FilteredMessages - stats2.FilteredMessages,
                ReadMessages = stats1.ReadMessages - stats2.ReadMessages,
                UnreadMessages = stats1.UnreadMessages - stats2.UnreadMessages,
                HeaderCompleteMessages = stats1.HeaderCompleteMessages - stats2.HeaderCompleteMessages,
                HeaderCompleteReadMessages = stats1.HeaderCompleteReadMessages - stats2.HeaderCompleteReadMessages,
                HeaderCompleteUnreadMessages = stats1.HeaderCompleteUnreadMessages -
                    stats2.HeaderCompleteUnreadMessages,
                HiddenMessages = stats1.HiddenMessages - stats2.HiddenMessages,
                HiddenReadMessages = stats1.HiddenReadMessages - stats2.HiddenReadMessages,
                HiddenUnreadMessages = stats1.HiddenUnreadMessages - stats2.HiddenUnreadMessages
            };
        }
    }
}
