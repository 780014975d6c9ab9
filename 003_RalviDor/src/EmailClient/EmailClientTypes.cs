using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace RalviDor.EmailClient
{
    // The contracts of the mail client, shaped by their implementations (ImapSmtpAccount, ImapMessage,
    // Folder, Attachment, MessageBody, the queued operations) and by their callers.

    /// <summary>A queued account operation; Task completes when the operation has run.</summary>
    public interface IQueuedOperation
    {
        Task Task { get; }
    }

    /// <summary>A queued account operation with a result.</summary>
    public interface IQueuedOperation<TResult> : IQueuedOperation
    {
        /// <summary>
        /// This hides the base Task, so an implementation has to supply both. Code holding only
        /// IQueuedOperation sees the untyped Task.
        /// </summary>
        new Task<TResult> Task { get; }
    }

    /// <summary>What an operation does; the queue treats connecting, folder changes and list fetches specially.</summary>
    public enum OperationKind
    {
        /// <summary>
        /// Other is 0, the value of an OperationKind left unset.
        /// </summary>
        Other,
        Connect,
        Disconnect,
        FolderChange,
        FetchMessageList,
    }

    /// <summary>Order of the message lists. Reverse can be combined with the others.</summary>
    [Flags]
    public enum MessageOrder
    {
        Natural = 0,
        Reverse = 1,
        ReceivedDate = 2,
        ReceivedDateDesc = ReceivedDate | Reverse,
    }

    public enum WellKnownFolder
    {
        /// <summary>
        /// Inbox is 0, the default value. WellKnownType is nullable for folders of no listed kind.
        /// </summary>
        Inbox,
        Trash,
        Junk,
        Drafts,
        Sent,
    }

    /// <summary>The two message lists of the open folder.</summary>
    public class MessageLists
    {
        /// <summary>
        /// ReadOnlyObservableCollection passes on the change events of the list it wraps. Bindings
        /// can follow the folder, while callers cannot modify the list.
        /// </summary>
        public ReadOnlyObservableCollection<IMessage> FilteredMessages { get; set; }
        public ReadOnlyObservableCollection<IMessage> HeaderCompleteMessages { get; set; }
    }

    public interface IFileInfo
    {
        string FilePath { get; }
        string FileName { get; }
        string DisplayName { get; set; }
        string Extension { get; }
        /// <summary>
        /// Nullable like the other metadata, so every reader has to handle null.
        /// </summary>
        long? Size { get; }
        DateTime? CreationDate { get; }
        DateTime? ModificationDate { get; }
        DateTime? ReadDate { get; }
        string ContentId { get; }
    }

    public interface IAttachment
    {
        bool IsInline { get; }
        string Name { get; }
        string FileName { get; }
        string DisplayName { get; set; }
        string FilePath { get; }
        string Extension { get; }
        long? Size { get; }
        DateTime? CreationDate { get; }
        DateTime? ModificationDate { get; }
        DateTime? ReadDate { get; }
        string ContentId { get; }
        string ContentIdFixed { get; }
        IAccount Account { get; }
        IMessage Message { get; }
        bool IsConnected { get; }
        void SaveAs(string filePath);
        IQueuedOperation SaveAsAsync(string filePath);
        void CopyTo(Stream destination);
        IQueuedOperation CopyToAsync(Stream destination);
    }

    public interface IMessageBody
    {
        string HtmlText { get; }
        string PlainText { get; }
        bool? IsPlainTextAvailable { get; }
        IAccount Account { get; }
        IMessage Message { get; }
        bool IsConnected { get; }
    }

    /// <summary>
    /// PropertyChanged lets bindings follow values that change, such as IsRead after SetRead.
    /// </summary>
    public interface IMessage : INotifyPropertyChanged
    {
        IAccount Account { get; }
        IFolder Folder { get; }
        string MessageId { get; }
        string MessageIdFixed { get; }
        /// <summary>
        /// UniqueId is the value taken by the uniqueId parameters of GetMessage and the string
        /// overloads of DeleteMessages, SetRead and SetUnread.
        /// </summary>
        string UniqueId { get; }
        string UniqueIdName { get; }
        string Subject { get; }
        EmailAddress Sender { get; }
        EmailAddress DeFactoSender { get; }
        IReadOnlyList<EmailAddress> From { get; }
        IReadOnlyList<EmailAddress> ReplyTo { get; }
        IReadOnlyList<EmailAddress> To { get; }
        IReadOnlyList<EmailAddress> Cc { get; }
        IReadOnlyList<EmailAddress> Bcc { get; }
        DateTime? Date { get; }
        DateTime? SentDate { get; }
        DateTime? ReceivedDate { get; }
        bool? IsRead { get; }
        bool? MarkedAsDeleted { get; }
        bool? HasHtmlBody { get; }
        bool? HasTextBody { get; }
        int? Size { get; }
        bool IsHeaderComplete { get; }
        bool IsConnected { get; }
        IReadOnlyList<IAttachment> Attachments { get; }
        IReadOnlyList<IAttachment> InlineAttachments { get; }
        IReadOnlyList<IAttachment> AllAttachments { get; }
        bool IsHidden();
        void SetRead(bool isRead);
        IQueuedOperation SetReadAsync(bool isRead);
        void SaveAsEml(string emlFilePath);
        IQueuedOperation SaveAsEmlAsync(string emlFilePath);
        void CopyTo(Stream destination);
        IQueuedOperation CopyToAsync(Stream destination);
        IDownloadedMessage Download();
        IQueuedOperation<IDownloadedMessage> DownloadAsync();
        IMessageBody GetBody();
        IQueuedOperation<IMessageBody> GetBodyAsync();
        void SaveAttachments(string folderPath);
        /// <summary>
        /// filenameMapping gives the file name for each attachment.
        /// </summary>
        void SaveAttachments(string folderPath, Func<IAttachment, string> filenameMapping);
        IQueuedOperation SaveAttachmentsAsync(string folderPath);
        IQueuedOperation SaveAttachmentsAsync(string folderPath, Func<IAttachment, string> filenameMapping);
        void SaveInlineAttachments(string folderPath);
        void SaveInlineAttachments(string folderPath, Func<IAttachment, string> filenameMapping);
        IQueuedOperation SaveInlineAttachmentsAsync(string folderPath);
        IQueuedOperation SaveInlineAttachmentsAsync(string folderPath, Func<IAttachment, string> filenameMapping);
        void SaveAllAttachments(string folderPath);
        void SaveAllAttachments(string folderPath, Func<IAttachment, string> filenameMapping);
        IQueuedOperation SaveAllAttachmentsAsync(string folderPath);
        IQueuedOperation SaveAllAttachmentsAsync(string folderPath, Func<IAttachment, string> filenameMapping);
    }

    /// <summary>A message held in memory: body and attachments are read without the server, the save methods return the files written.</summary>
    public interface IDownloadedMessage : IMessage, IDisposable
    {
        /// <summary>
        /// Being IDisposable, a message received from Download is to be disposed by its receiver.
        /// </summary>
        bool IsDownloaded { get; }
        /// <summary>
        /// These new members hide those of IMessage. A call through an IMessage reference runs the
        /// void overloads and returns no file list.
        /// </summary>
        new IMessageBody GetBody();
        new string[] SaveAttachments(string folderPath);
        new string[] SaveAttachments(string folderPath, Func<IAttachment, string> filenameMapping);
        new string[] SaveInlineAttachments(string folderPath);
        new string[] SaveInlineAttachments(string folderPath, Func<IAttachment, string> filenameMapping);
        new string[] SaveAllAttachments(string folderPath);
        new string[] SaveAllAttachments(string folderPath, Func<IAttachment, string> filenameMapping);
    }

    public interface ILiveFolderStats
    {
        int UnfilteredMessages { get; }
        int MessagesMarkedDeleted { get; }
        int UnfilteredReadMessages { get; }
        int UnfilteredUnreadMessages { get; }
        int FilteredMessages { get; }
        int ReadMessages { get; }
        int UnreadMessages { get; }
        int HeaderCompleteMessages { get; }
        int HeaderCompleteReadMessages { get; }
        int HeaderCompleteUnreadMessages { get; }
        int HiddenMessages { get; }
        int HiddenReadMessages { get; }
        int HiddenUnreadMessages { get; }
    }

    public interface IFolder : INotifyPropertyChanged
    {
        /// <summary>
        /// Id is the value taken by the folderId parameters of IAccount, such as GetFolder and
        /// SetOpenFolderId.
        /// </summary>
        string Id { get; }
        string DisplayName { get; }
        WellKnownFolder? WellKnownType { get; }
        IFolder Parent { get; }
        IReadOnlyList<IFolder> Children { get; }
        IAccount Account { get; }
        bool? CanOpen { get; }
        bool? CanHaveChildren { get; }
        bool IsConnected { get; }
        bool IsOpen { get; }
        ILiveFolderStats LiveStats { get; }
        ILiveFolderStats Stats { get; }
        bool IsHidden(IMessage message);
        void HideMessages(IEnumerable<IMessage> messages);
        void ClearHiddenMessages();
        void Close();
        IQueuedOperation CloseAsync();
        void Open();
        IQueuedOperation OpenAsync();
        ReadOnlyObservableCollection<IMessage> GetFilteredMessages();
        ReadOnlyObservableCollection<IMessage> GetHeaderCompleteMessages();
        IQueuedOperation<MessageLists> GetAllMessagesAsync();
        IMessage GetMessage(string uniqueId);
        void DeleteMessages(IEnumerable<IMessage> messages);
        void DeleteMessages(IEnumerable<string> uniqueIds);
        IQueuedOperation DeleteMessagesAsync(IEnumerable<IMessage> messages);
        IQueuedOperation DeleteMessagesAsync(IEnumerable<string> uniqueIds);
        void SetRead(IEnumerable<IMessage> messages);
        void SetRead(IEnumerable<string> uniqueIds);
        IQueuedOperation SetReadAsync(IEnumerable<IMessage> messages);
        IQueuedOperation SetReadAsync(IEnumerable<string> uniqueIds);
        void SetUnread(IEnumerable<IMessage> messages);
        void SetUnread(IEnumerable<string> uniqueIds);
        IQueuedOperation SetUnreadAsync(IEnumerable<IMessage> messages);
        IQueuedOperation SetUnreadAsync(IEnumerable<string> uniqueIds);
    }

    public interface IAccount
    {
        EmailAddress FullEmailAddress { get; }
        bool KeepsConnected { get; }
        bool MaintainsMessageList { get; }
        IFolder OpenFolder { get; }
        string OpenFolderId { get; }
        IFolder GetFolder(string folderId);
        IMessage GetMessage(string uniqueId);
        ReadOnlyObservableCollection<IMessage> GetFilteredMessages();
        ReadOnlyObservableCollection<IMessage> GetHeaderCompleteMessages();
        IQueuedOperation<MessageLists> GetAllMessagesAsync();
        int GetHiddenMessageCount(string folderId);
        bool IsHidden(IMessage message);
        /// <summary>
        /// Hidden messages are kept per folder, as GetHiddenMessageCount and ClearHiddenMessages
        /// take a folder id.
        /// </summary>
        void HideMessages(IEnumerable<IMessage> messages, IFolder folder);
        void ClearHiddenMessages(string folderId);
        void SetOpenFolder(IFolder folder);
        IQueuedOperation SetOpenFolderAsync(IFolder folder);
        void SetOpenFolderId(string folderId);
        IQueuedOperation SetOpenFolderIdAsync(string folderId);
        void DeleteMessages(IEnumerable<IMessage> messages);
        void DeleteMessages(IEnumerable<string> uniqueIds);
        IQueuedOperation DeleteMessagesAsync(IEnumerable<IMessage> messages);
        IQueuedOperation DeleteMessagesAsync(IEnumerable<string> uniqueIds);
        void SetRead(IEnumerable<IMessage> messages);
        void SetRead(IEnumerable<string> uniqueIds);
        IQueuedOperation SetReadAsync(IEnumerable<IMessage> messages);
        IQueuedOperation SetReadAsync(IEnumerable<string> uniqueIds);
        void SetUnread(IEnumerable<IMessage> messages);
        void SetUnread(IEnumerable<string> uniqueIds);
        IQueuedOperation SetUnreadAsync(IEnumerable<IMessage> messages);
        IQueuedOperation SetUnreadAsync(IEnumerable<string> uniqueIds);
        void SaveAsEml(IMessage message, string emlFilePath);
        IQueuedOperation SaveAsEmlAsync(IMessage message, string emlFilePath);
        void CopyToStream(IMessage message, Stream destination);
        IQueuedOperation CopyToStreamAsync(IMessage message, Stream destination);
        void CopyToStream(IAttachment attachment, Stream destination);
        IQueuedOperation CopyToStreamAsync(IAttachment attachment, Stream destination);
        IDownloadedMessage Download(IMessage message);
        IQueuedOperation<IDownloadedMessage> DownloadAsync(IMessage message);
        IMessageBody GetBody(IMessage message);
        IQueuedOperation<IMessageBody> GetBodyAsync(IMessage message);
        void SaveAttachment(IAttachment attachment, string filePath);
        IQueuedOperation SaveAttachmentAsync(IAttachment attachment, string filePath);
        void SaveAttachments(IMessage message, string folderPath);
        void SaveAttachments(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping);
        IQueuedOperation SaveAttachmentsAsync(IMessage message, string folderPath);
        IQueuedOperation SaveAttachmentsAsync(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping);
        void SaveInlineAttachments(IMessage message, string folderPath);
        void SaveInlineAttachments(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping);
        IQueuedOperation SaveInlineAttachmentsAsync(IMessage message, string folderPath);
        IQueuedOperation SaveInlineAttachmentsAsync(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping);
        void SaveAllAttachments(IMessage message, string folderPath);
        void SaveAllAttachments(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping);
        IQueuedOperation SaveAllAttachmentsAsync(IMessage message, string folderPath);
        IQueuedOperation SaveAllAttachmentsAsync(IMessage message, string folderPath, Func<IAttachment, string> filenameMapping);
        void SendMessage(MessageDraft draft);
        IQueuedOperation SendMessageAsync(MessageDraft draft);
    }

    /// <summary>A tab content of the mail window (a received mail or a draft).</summary>
    public interface IMailTab
    {
        bool Dirty { get; set; }
        void Setup(MailTab tab);
        void WindowSizeChanged();
        void Close();
    }
}

namespace RalviDor.EmailClient
{
    /// <summary>Debug-file numbers of the mail client (DebugFile.SetDebugText writes a line when its bits are set in the debug mode).</summary>
    internal static class LogLevel
    {
        /// <summary>
        /// Bit 10 (2^10 = 1024) of the debug mode.
        /// </summary>
        public const int ERROR = 1024;
    }
}
