/*
 * Coordinates the mail client's windows and tabs from one shared, process-wide state: the options,
 * the signed-in account, the attachment and audio helpers, and the list of open mail windows.
 * Callers ask it to show a received message, start a draft, or reply to or forward a message. Each
 * request first builds a MailContent from the message body and any DraftDescription, then places
 * it using the display mode from Options. Placement can be a new window, a new tab in the newest
 * window, a reused window, or a single window after the others are closed. Setup (or Initiate)
 * should run before the first request, and Dispose at shutdown.
 */
using LumiSoft.Net.MIME;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using HtmlAgilityPack;
using Smith.WPF.HtmlEditor;
using System.Windows.Controls;
using static RalviDor.EmailClient.MailOptions;

namespace RalviDor.EmailClient
{
    public static class MailManager
    {
        #region Static Atributes

        /// <summary>
        /// Never null: the setter swaps a null assignment for a fresh default MailOptions, so reads
        /// of Options.DisplayNormalMode and similar never need a null check.
        /// </summary>
        private static MailOptions _options = new MailOptions();
        public static MailOptions Options
        {
            get
            {
                return _options;
            }
            set
            {
                _options = value ?? new MailOptions();
            }
        }

        /// <summary>
        /// Stays null until Setup receives a non-null account; UserMailAddress and the reply-all
        /// address filtering depend on it.
        /// </summary>
        public static IAccount UserAccount { get; set; } = null;

        /// <summary>
        /// Null while no account is set, in which case RemoveMailAddress returns -1 without
        /// touching any list.
        /// </summary>
        public static EmailAddress UserMailAddress
        {
            get
            {
                return UserAccount?.FullEmailAddress;
            }
        }

        /// <summary>
        /// Like Options, the setter replaces null with a new instance, so FileManager is always
        /// usable.
        /// </summary>
        private static MailFileManager _fileManager = new MailFileManager();
        public static MailFileManager FileManager
        {
            get
            {
                return _fileManager;
            }
            set
            {
                _fileManager = value ?? new MailFileManager();
            }
        }

        private static MailAudioManager _audioManager = new MailAudioManager();
        public static MailAudioManager AudioManager
        {
            get
            {
                return _audioManager;
            }
            set
            {
                _audioManager = value ?? new MailAudioManager();
            }
        }

        /// <summary>
        /// Windows are appended in creation order, so the last entry is the most recently created.
        /// NewTab and OverrideOrCreateWindow target that entry, and OnWindowClose removes a window
        /// when it closes.
        /// </summary>
        public static List<MailWindow> OpenedWindows { get; private set; } = new List<MailWindow>();
        /// <summary>
        /// Filled by other code; Dispose disposes every entry and then empties the list.
        /// </summary>
        public static List<IDisposable> ToDispose { get; private set; } = new List<IDisposable>();
        /// <summary>
        /// Guards Initiate so temporary attachments are loaded at most once per process, even if
        /// Setup is called repeatedly.
        /// </summary>
        public static bool Initiated { get; private set; } = false;

        public static bool HasAnyOpenedWindow
        {
            get
            {
                return OpenedWindows.Count > 0;
            }
        }

        public static int OpenWindowCount
        {
            get
            {
                return OpenedWindows.Count;
            }
        }
        #endregion

        /// <summary>
        /// A null account is ignored completely: the current account stays in place and Initiate is
        /// not reached.
        /// </summary>
        public static void Setup(IAccount account)
        {
            if (account == null) return;
            UserAccount = account;
            Initiate();
        }

        /// <summary>
        /// Setting the flag before loading means that a second call made during or after loading
        /// returns at once and never triggers a second load.
        /// </summary>
        public static void Initiate()
        {
            if (Initiated) return;
            Initiated = true;
            FileManager.LoadTempAttachments();
        }

        /// <summary>
        /// Lets any part of the UI announce that a message record was clicked; raising it with no
        /// subscribers does nothing.
        /// </summary>
        public static event Action<IMessage> RecordClicked;
        public static void TriggerRecordClicked(IMessage message)
        {
            RecordClicked?.Invoke(message);
        }

        /// <summary>
        /// Releases registered disposables and deletes temporary attachment records. It does not
        /// close windows or reset Initiated, so a later Setup will not reload temporary
        /// attachments.
        /// </summary>
        public static void Dispose()
        {
            // Iterates a copy, so enumeration is not affected if a Dispose call changes ToDispose.
            foreach (IDisposable obj in new List<IDisposable>(ToDispose))
            {
                obj.Dispose();
            }
            ToDispose.Clear();

            // FindAll returns a separate list, which is why removing items from AttachmentInfos
            // inside this loop is allowed.
            foreach (AttachmentInfo attachment in FileManager.AttachmentInfos.FindAll(j => j.Temporary))
            {
                attachment.Dispose();
                FileManager.AttachmentInfos.Remove(attachment);
            }
        }

        #region Message Redirections Opened

        /// <summary>
        /// Each synchronous wrapper runs its async counterpart on the given dispatcher. Invoke
        /// returns once the lambda yields at its first await, so the caller waits neither for the
        /// window to appear nor for the resulting MailContent.
        /// </summary>
        public static void OpenMail(Dispatcher dispatcher, IMessage message, Window hostWindow = null, bool setTabFocus = true)
        {
            dispatcher.Invoke(async () => await OpenMailAsync(message, hostWindow, setTabFocus));
        }

        public static void OpenMailNewWindow(Dispatcher dispatcher, IMessage message, Window hostWindow = null)
        {
            dispatcher.Invoke(async () => await OpenMailNewWindowAsync(message, hostWindow));
        }

        public static void OpenMailNewTab(Dispatcher dispatcher, IMessage message, Window hostWindow = null, bool setTabFocus = true)
        {
            dispatcher.Invoke(async () => await OpenMailNewTabAsync(message, hostWindow, setTabFocus));
        }

        public static void OpenMailOverride(Dispatcher dispatcher, IMessage message, Window hostWindow = null)
        {
            dispatcher.Invoke(async () => await OpenMailOverrideAsync(message, hostWindow));
        }

        public static void OpenMailForceSingle(Dispatcher dispatcher, IMessage message, Window hostWindow = null)
        {
            dispatcher.Invoke(async () => await OpenMailForceSingleAsync(message, hostWindow));
        }

        /// <summary>
        /// Chooses a placement from DisplayNormalMode. Any mode other than Override or NewTabs,
        /// including values added later, falls through to a new window.
        /// </summary>
        public static async Task<MailContent> OpenMailAsync(IMessage message, Window hostWindow = null, bool setTabFocus = true)
        {
            if (message == null) return null;

            if (Options.DisplayNormalMode == MailDisplayMode.Override)
            {
                return await OpenMailOverrideAsync(message, hostWindow);
            }
            else if (Options.DisplayNormalMode == MailDisplayMode.NewTabs)
            {
                return await OpenMailNewTabAsync(message, hostWindow, setTabFocus);
            }
            else
            {
                return await OpenMailNewWindowAsync(message, hostWindow);
            }
        }

        /// <summary>
        /// A null result can mean three things: the message was null, it was already open (and has
        /// now been focused), or its body could not be loaded.
        /// </summary>
        public static async Task<MailContent> OpenMailNewWindowAsync(IMessage message, Window hostWindow = null)
        {
            // Stops duplicates: if any open tab already shows this message, that window and tab
            // are brought forward and nothing new is created.
            if (!IsValid(message) || FocusInsteadIfOpen(message)) return null;

            return NewWindow(await CreateReceivedContent(message), hostWindow);
        }

        public static async Task<MailContent> OpenMailNewTabAsync(IMessage message, Window hostWindow = null, bool setTabFocus = true)
        {
            if (!IsValid(message) || FocusInsteadIfOpen(message)) return null;

            return NewTab(await CreateReceivedContent(message), hostWindow, setTabFocus);
        }

        public static async Task<MailContent> OpenMailOverrideAsync(IMessage message, Window hostWindow = null)
        {
            if (!IsValid(message) || FocusInsteadIfOpen(message)) return null;

            return Override(await CreateReceivedContent(message), hostWindow);
        }

        public static async Task<MailContent> OpenMailForceSingleAsync(IMessage message, Window hostWindow = null)
        {
            if (!IsValid(message) || FocusInsteadIfOpen(message)) return null;

            return ForceSingle(await CreateReceivedContent(message), hostWindow);
        }
        #endregion

        #region Draft Message Opened
        /// <summary>
        /// Drafts have no source message, so unlike the Open methods there is no duplicate check,
        /// and each call opens a fresh empty draft.
        /// </summary>
        public static void DraftMail(Dispatcher dispatcher, Window hostWindow = null, DraftDescription draftDescription = null, bool setTabFocus = true)
        {
            dispatcher.Invoke(async () => await DraftMailAsync(hostWindow, draftDescription, setTabFocus));
        }

        public static void DraftMailNewWindow(Dispatcher dispatcher, Window hostWindow = null, DraftDescription draftDescription = null)
        {
            dispatcher.Invoke(async () => await DraftMailNewWindowAsync(hostWindow, draftDescription));
        }

        public static void DraftMailNewTab(Dispatcher dispatcher, Window hostWindow = null, DraftDescription draftDescription = null, bool setTabFocus = true)
        {
            dispatcher.Invoke(async () => await DraftMailNewTabAsync(hostWindow, draftDescription, setTabFocus));
        }

        public static void DraftMailOverride(Dispatcher dispatcher, Window hostWindow = null, DraftDescription draftDescription = null)
        {
            dispatcher.Invoke(async () => await DraftMailOverrideAsync(hostWindow, draftDescription));
        }

        public static void DraftMailForceSingle(Dispatcher dispatcher, Window hostWindow = null, DraftDescription draftDescription = null)
        {
            dispatcher.Invoke(async () => await DraftMailForceSingleAsync(hostWindow, draftDescription));
        }


        /// <summary>
        /// Drafts follow DisplayNormalMode, the same setting as viewing received mail, not the
        /// response setting.
        /// </summary>
        public static async Task<MailContent> DraftMailAsync(Window hostWindow = null, DraftDescription draftDescription = null, bool setTabFocus = true)
        {
            if (Options.DisplayNormalMode == MailDisplayMode.Override)
            {
                return await DraftMailOverrideAsync(hostWindow, draftDescription);
            }
            else if (Options.DisplayNormalMode == MailDisplayMode.NewTabs)
            {
                return await DraftMailNewTabAsync(hostWindow, draftDescription, setTabFocus);
            }
            else
            {
                return await DraftMailNewWindowAsync(hostWindow, draftDescription);
            }
        }

        /// <summary>
        /// CreateContent with ContentType.Draft never loads a body, so the source message can be
        /// null here.
        /// </summary>
        public static async Task<MailContent> DraftMailNewWindowAsync(Window hostWindow = null, DraftDescription draftDescription = null)
        {
            return NewWindow(await CreateContent(MailContent.ContentType.Draft, null, draftDescription), hostWindow);
        }

        public static async Task<MailContent> DraftMailNewTabAsync(Window hostWindow = null, DraftDescription draftDescription = null, bool setTabFocus = true)
        {
            return NewTab(await CreateContent(MailContent.ContentType.Draft, null, draftDescription), hostWindow, setTabFocus);
        }

        public static async Task<MailContent> DraftMailOverrideAsync(Window hostWindow = null, DraftDescription draftDescription = null)
        {
            return Override(await CreateContent(MailContent.ContentType.Draft, null, draftDescription), hostWindow);
        }

        public static async Task<MailContent> DraftMailForceSingleAsync(Window hostWindow = null, DraftDescription draftDescription = null)
        {
            return ForceSingle(await CreateContent(MailContent.ContentType.Draft, null, draftDescription), hostWindow);
        }

        #endregion

        #region Reply Opened Messages

        public static void ReplyMail(Dispatcher dispatcher, IMessage originalMessage, MailContent.ContentType contentType, Window hostWindow = null, DraftDescription draftDescription = null, bool setTabFocus = true)
        {
            dispatcher.Invoke(async () => await ReplyMailAsync(originalMessage, contentType, hostWindow, draftDescription, setTabFocus));
        }

        public static void ReplyMailNewWindow(Dispatcher dispatcher, IMessage originalMessage, MailContent.ContentType contentType, Window hostWindow = null, DraftDescription draftDescription = null)
        {
            dispatcher.Invoke(async () => await ReplyMailNewWindowAsync(originalMessage, contentType, hostWindow, draftDescription));
        }

        public static void ReplyMailNewTab(Dispatcher dispatcher, IMessage originalMessage, MailContent.ContentType contentType, Window hostWindow = null, DraftDescription draftDescription = null, bool setTabFocus = true)
        {
            dispatcher.Invoke(async () => await ReplyMailNewTabAsync(originalMessage, contentType, hostWindow, draftDescription, setTabFocus));
        }

        public static void ReplyMailOverride(Dispatcher dispatcher, IMessage originalMessage, MailContent.ContentType contentType, Window hostWindow = null, DraftDescription draftDescription = null)
        {
            dispatcher.Invoke(async () => await ReplyMailOverrideAsync(originalMessage, contentType, hostWindow, draftDescription));
        }

        public static void ReplyMailForceSingle(Dispatcher dispatcher, IMessage originalMessage, MailContent.ContentType contentType, Window hostWindow = null, DraftDescription draftDescription = null)
        {
            dispatcher.Invoke(async () => await ReplyMailForceSingleAsync(originalMessage, contentType, hostWindow, draftDescription));
        }

        /// <summary>
        /// Replies and forwards use DisplayResponseMode, and contentType (Reply, ReplyAll, Forward
        /// or Show) picks which builder CreateContent calls.
        /// </summary>
        public static async Task<MailContent> ReplyMailAsync(IMessage originalMessage, MailContent.ContentType contentType, Window hostWindow = null, DraftDescription draftDescription = null, bool setTabFocus = true)
        {
            if (originalMessage == null) return null;

            if (Options.DisplayResponseMode == MailDisplayMode.Override)
            {
                return await ReplyMailOverrideAsync(originalMessage, contentType, hostWindow, draftDescription);
            }
            else if (Options.DisplayResponseMode == MailDisplayMode.NewTabs)
            {
                return await ReplyMailNewTabAsync(originalMessage, contentType, hostWindow, draftDescription, setTabFocus);
            }
            else
            {
                return await ReplyMailNewWindowAsync(originalMessage, contentType, hostWindow, draftDescription);
            }
        }

        /// <summary>
        /// The reply content is built before the original's tab is closed, so the original body has
        /// already been read when CloseOriginal removes its tab.
        /// </summary>
        public static async Task<MailContent> ReplyMailNewWindowAsync(IMessage originalMessage, MailContent.ContentType contentType, Window hostWindow = null, DraftDescription draftDescription = null)
        {
            if (!IsValid(originalMessage)) return null;

            var content = await CreateContent(contentType, originalMessage, draftDescription);
            // Only the new-window and new-tab reply paths close the original; the override and
            // force-single paths below leave it open.
            if (Options.ResponseMode == MailOptions.MailReplyMode.CloseOriginal) CloseTab(originalMessage);
            return NewWindow(content, hostWindow); ;
        }

        public static async Task<MailContent> ReplyMailNewTabAsync(IMessage originalMessage, MailContent.ContentType contentType, Window hostWindow = null, DraftDescription draftDescription = null, bool setTabFocus = true)
        {
            if (!IsValid(originalMessage)) return null;

            var content = await CreateContent(contentType, originalMessage, draftDescription);
            if (Options.ResponseMode == MailOptions.MailReplyMode.CloseOriginal) CloseTab(originalMessage);
            return NewTab(content, hostWindow, setTabFocus);
        }

        public static async Task<MailContent> ReplyMailOverrideAsync(IMessage originalMessage, MailContent.ContentType contentType, Window hostWindow = null, DraftDescription draftDescription = null)
        {
            if (!IsValid(originalMessage)) return null;

            return Override(await CreateContent(contentType, originalMessage, draftDescription), hostWindow);
        }

        public static async Task<MailContent> ReplyMailForceSingleAsync(IMessage originalMessage, MailContent.ContentType contentType, Window hostWindow = null, DraftDescription draftDescription = null)
        {
            if (!IsValid(originalMessage)) return null;

            return ForceSingle(await CreateContent(contentType, originalMessage, draftDescription), hostWindow);
        }
        #endregion


        /// <summary>
        /// Maps the requested content type to a builder. Show ignores draftDescription, Draft
        /// ignores originalMessage, and an unlisted type gives null.
        /// </summary>
        private static async Task<MailContent> CreateContent(MailContent.ContentType contentType, IMessage originalMessage, DraftDescription draftDescription)
        {
            switch (contentType)
            {
                case MailContent.ContentType.Show:
                    return await CreateReceivedContent(originalMessage);
                case MailContent.ContentType.Draft:
                    return CreateDraftContent(draftDescription);
                case MailContent.ContentType.Reply:
                    return await CreateReplyContent(originalMessage, draftDescription);
                case MailContent.ContentType.ReplyAll:
                    return await CreateReplyAllContent(originalMessage, draftDescription);
                case MailContent.ContentType.Forward:
                    return await CreateForwardContent(originalMessage, draftDescription);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Wraps a received message and its fetched body for read-only display; no draft is
        /// attached.
        /// </summary>
        private static async Task<MailContent> CreateReceivedContent(IMessage message)
        {
            if (message == null) return null;

            // GetBodyAsync hands back an object whose Task property is awaited; a null body stops
            // the whole open request and returns null.
            IMessageBody body = await message.GetBodyAsync().Task;
            if (body == null) return null;

            MessageReceived draft = new MessageReceived(message, body);
            MailContent content = new MailContent(draft);

            // The received and new-draft paths use the synchronous Initiate, while the reply,
            // reply-all and forward paths await InitiateAsync.
            content.Initiate();

            return content;
        }
        private static MailContent CreateDraftContent(DraftDescription description)
        {
            MessageDraft draft = new MessageDraft();
            MailContent content = new MailContent(draft);

            content.Description = description;
            SetupDraftDescription(draft, description);

            content.Initiate();

            return content;
        }
        /// <summary>
        /// Builds a reply addressed only to the original sender, holding both the received message
        /// and the new draft so the content can show them together.
        /// </summary>
        private static async Task<MailContent> CreateReplyContent(IMessage originalMessage, DraftDescription description)
        {
            if (originalMessage == null) return null;

            IMessageBody body = await originalMessage.GetBodyAsync().Task;
            if (body == null) return null;

            MessageReceived inMsg = new MessageReceived(originalMessage, body);
            MessageDraft draft = new MessageDraft();
            MailContent content = new MailContent(inMsg, draft, MailContent.ContentType.Reply);

            content.Description = description;

            // ReplyTo gets its own copy of the one-entry To list.
            draft.To = new List<EmailAddress>() { inMsg.Sender };
            draft.ReplyTo = new List<EmailAddress>(draft.To);
            // For example, the subject "Meeting" becomes "Re: Meeting"; see SetTextPrefix for how
            // an existing prefix is replaced.
            draft.Subject = SetTextPrefix(inMsg.Subject, "Re:");

            SetupDraftDescription(draft, description);

            await content.InitiateAsync();

            return content;
        }
        /// <summary>
        /// Reply-all addresses the sender plus the original To recipients minus the user, and
        /// copies the original Cc and Bcc.
        /// </summary>
        private static async Task<MailContent> CreateReplyAllContent(IMessage originalMessage, DraftDescription description)
        {
            if (originalMessage == null) return null;

            IMessageBody body = await originalMessage.GetBodyAsync().Task;
            if (body == null) return null;

            MessageReceived inMsg = new MessageReceived(originalMessage, body);
            MessageDraft draft = new MessageDraft();
            MailContent content = new MailContent(inMsg, draft, MailContent.ContentType.ReplyAll);

            content.Description = description;

            // A copy of the original To list, or an empty list when To is null, so filtering it
            // never changes the source message.
            var list = originalMessage.To?.ToList() ?? new List<EmailAddress>();
            var user = UserMailAddress;
            var sources = list;
            // The Cc and Bcc arguments are new lists made by ToList, so only the To copy in list
            // carries the filtering into the draft; the draft's Cc and Bcc below come from
            // originalMessage unchanged.
            RemoveMailAddress(user, sources, new List<List<EmailAddress>> { inMsg.Cc?.ToList(), inMsg.Bcc?.ToList() });
            // The sender is inserted after filtering and at index 0. For example, with sender a,
            // original To [me, b] and user me, list becomes [b] and then [a, b].
            list.Insert(0, inMsg.Sender);

            // To and ReplyTo are given the same list instance.
            draft.To = list;
            draft.ReplyTo = list;
            draft.Cc = originalMessage.Cc;
            draft.Bcc = originalMessage.Bcc;
            draft.Subject = SetTextPrefix(inMsg.Subject, "Re:");

            SetupDraftDescription(draft, description);

            await content.InitiateAsync();

            return content;
        }
        /// <summary>
        /// Forwarding leaves the recipients empty and carries over the subject and attachments.
        /// Each attachment is registered as a temporary file record so it can be sent with the
        /// draft.
        /// </summary>
        private static async Task<MailContent> CreateForwardContent(IMessage originalMessage, DraftDescription description)
        {
            if (originalMessage == null) return null;

            IMessageBody body = await originalMessage.GetBodyAsync().Task;
            if (body == null) return null;

            MessageReceived inMsg = new MessageReceived(originalMessage, body);
            MessageDraft draft = new MessageDraft();
            MailContent content = new MailContent(inMsg, draft, MailContent.ContentType.Forward);

            content.Description = description;

            draft.Subject = SetTextPrefix(inMsg.Subject, "Fwd:");

            // Any audio still playing is stopped before the attachments are handed to the file
            // manager.
            AudioManager.CloseAllAudios();
            if (inMsg.Attachments != null && inMsg.Attachments.Count > 0)
            {
                foreach (IAttachment attachment in inMsg.Attachments)
                {
                    // Each attachment becomes a temporary AttachmentInfo held by FileManager.
                    // These records are what Dispose later removes, through their Temporary flag.
                    AttachmentInfo info = FileManager.AddTempAttachmentInfo(attachment);
                    draft.AttachmentInfosList.Add(info);
                }
            }

            SetupDraftDescription(draft, description);

            await content.InitiateAsync();

            return content;
        }

        /// <summary>
        /// Merges attachments from the optional description into the draft. When a description is
        /// given, its Attachments collection must be non-null.
        /// </summary>
        private static void SetupDraftDescription(MessageDraft draft, DraftDescription description)
        {
            if (draft == null || description == null) return;

            // Items already in draft.Attachments are skipped, so applying the same description
            // twice adds no duplicates.
            draft.AttachmentsList.AddRange(description.Attachments.Where(j => !draft.Attachments.Contains(j)));
        }

        /// <summary>
        /// Replaces a leading reply or forward marker with the given prefix, separated by one
        /// space. subject must be non-null.
        /// </summary>
        private static string SetTextPrefix(string subject, string prefix)
        {
            // Only the first matching entry of SUBJECT_PREFIXES is stripped, and matching is
            // case-sensitive. For example, if "Re:" is listed, "Re:   Hi" with prefix "Fwd:" gives
            // "Fwd: Hi", while "Re: Re: Hi" with "Re:" stays "Re: Re: Hi".
            foreach (string p in MailConstants.SUBJECT_PREFIXES)
            {
                if (subject.StartsWith(p))
                {
                    return string.Join(" ", new string[] { prefix, subject.Substring(p.Length).TrimStart() });
                }
            }

            // No marker found: the prefix is joined to the subject with leading spaces trimmed, so
            // an empty subject becomes the prefix followed by a single space.
            return string.Join(" ", new string[] { prefix, subject.TrimStart() });
        }
        /// <summary>
        /// Removes the user's own address and returns how many entries were removed. Exact matches
        /// in list and in the other lists come first; looser SoftEquals matching is tried only if
        /// no exact match was found anywhere.
        /// </summary>
        private static int RemoveMailAddress(EmailAddress user, List<EmailAddress> list, List<List<EmailAddress>> lists = null)
        {
            // -1 means no filtering happened because there was no list or no user; 0 means nothing
            // matched.
            if (list == null || user == null) return -1;

            list.RemoveAll(j => j == null);

            // This exact-match pass and the passes over the other lists compare with the current
            // UserMailAddress property, while the first SoftEquals pass uses the user argument.
            int removed = list.RemoveAll(j => j == UserMailAddress);
            if (lists != null)
            {
                // Null entries are dropped from each non-null secondary list before the Equals
                // comparison below, so that comparison is never called on null.
                lists.FindAll(j => j != null).ForEach(j => { if (j != null) j.RemoveAll(k => k == null); });
                lists.FindAll(j => j != null).ForEach(j => { if (j != null) removed += j.RemoveAll(k => k.Equals(UserMailAddress)); });
            }
            // Fallback that removes at most one soft-matching entry from the main list. If Find
            // returns null, Remove(null) fails, because nulls were already stripped, and adds 0.
            if (removed == 0) removed += list.Remove(list.Find(j => j.SoftEquals(user))) ? 1 : 0;
            // Last fallback: soft matches are removed from every secondary list, and this runs
            // only when the main-list fallback also removed nothing.
            if (removed == 0 && lists != null) lists.FindAll(j => j != null).ForEach(j => { if (j != null) removed += j.RemoveAll(k => k.SoftEquals(UserMailAddress)); });

            return removed;
        }

        private static MailContent NewWindow(MailContent content, Window hostWindow)
        {
            return CreateWindow(content, hostWindow);
        }
        /// <summary>
        /// Opens a window when none exists; otherwise the content becomes a tab in the most
        /// recently created window. The result is null if AddTab returns null.
        /// </summary>
        private static MailContent NewTab(MailContent content, Window hostWindow, bool setTabFocus)
        {
            if (OpenedWindows.Count == 0) return CreateWindow(content, hostWindow);

            // The hostWindow argument is passed to AddTab, but the target is always the last entry
            // in OpenedWindows.
            return OpenedWindows[OpenedWindows.Count - 1].AddTab(content, hostWindow, setTabFocus)?.Content;
        }
        private static MailContent Override(MailContent content, Window hostWindow)
        {
            return OverrideOrCreateWindow(content, hostWindow);
        }
        /// <summary>
        /// Leaves only the newest window, then reuses it for the content. The result is the same as
        /// Override when just one window is open.
        /// </summary>
        private static MailContent ForceSingle(MailContent content, Window hostWindow)
        {
            CloseAllButLastWindow();
            return OverrideOrCreateWindow(content, hostWindow);
        }
        /// <summary>
        /// Every new window goes through here, which keeps OpenedWindows and the Closed
        /// subscription in step.
        /// </summary>
        private static MailContent CreateWindow(MailContent content, Window hostWindow)
        {
            MailWindow window = new MailWindow();
            // The window is registered before it is shown, so HasAnyOpenedWindow is already true
            // while SetTab and Show run.
            OpenedWindows.Add(window);
            // Removes the window from OpenedWindows when it closes. CloseAllButLastWindow detaches
            // this handler before closing windows itself.
            window.Closed += OnWindowClose;

            window.SetTab(content, hostWindow);
            window.ShowInTaskbar = true;
            window.Show();
            return content;
        }
        /// <summary>
        /// Reuses an existing window rather than adding one: the window already holding a tab with
        /// this exact content instance, or else the newest window.
        /// </summary>
        private static MailContent OverrideOrCreateWindow(MailContent content, Window hostWindow)
        {
            if (OpenedWindows.Count == 0) return CreateWindow(content, hostWindow);

            // Tab contents are compared by reference to this content instance; with no such tab
            // the last-created window is chosen.
            MailWindow window = OpenedWindows.Find(j => j.Tabs.FirstOrDefault(k => k.Content == content) != null) ?? OpenedWindows[OpenedWindows.Count - 1];
            return window.SetTab(content, hostWindow)?.Content;
        }
        /// <summary>
        /// Returns true, and focuses the window and then the tab inside it, only when
        /// FindOpenMessage finds the message; the callers then skip creating new content.
        /// </summary>
        private static bool FocusInsteadIfOpen(IMessage message)
        {
            Tuple<MailWindow, MailTab> tuple = FindOpenMessage(message);
            if (tuple != null)
            {
                tuple.Item1.Focus();
                tuple.Item1.FocusTab(tuple.Item2);
                return true;
            }

            return false;
        }
        private static Tuple<MailWindow, MailTab> FindOpenMessage(IMessage message)
        {
            foreach (MailWindow window in OpenedWindows)
            {
                // Tabs whose MessageId is empty or only one character long are never matched, so
                // such messages open again instead of being focused. The first matching window in
                // creation order wins.
                MailTab tab = window.FindTab(j => !string.IsNullOrEmpty(j.MessageId) && j.MessageId.Length > 1 && j == message);
                if (tab != null) return new Tuple<MailWindow, MailTab>(window, tab);
            }

            return null;
        }

        private static bool IsValid(IMessage content)
        {
            if (content == null) return false;

            return true;
        }

        /// <summary>
        /// Runs on every window created by CreateWindow; a sender that is not a MailWindow is
        /// ignored.
        /// </summary>
        private static void OnWindowClose(object sender, EventArgs e)
        {
            MailWindow window = sender as MailWindow;
            if (window == null) return;

            OpenedWindows.Remove(window);
        }

        /// <summary>
        /// OnWindowClose takes the closed window out of OpenedWindows, so callers do not remove it
        /// themselves.
        /// </summary>
        public static void CloseWindow(MailWindow window)
        {
            window.Close();
        }

        /// <summary>
        /// Iterates a copy because each Close raises Closed, and the handler removes that window
        /// from OpenedWindows during the loop.
        /// </summary>
        public static void CloseAllWindows()
        {
            if (!HasAnyOpenedWindow) return;

            foreach (MailWindow window in new List<MailWindow>(OpenedWindows))
            {
                window.Close();
            }
        }
        /// <summary>
        /// Closes every window except the most recently created one and returns the survivor, or
        /// null when none are open. For example, [A, B, C] closes B, then A, and returns C.
        /// </summary>
        public static MailWindow CloseAllButLastWindow()
        {
            if (OpenedWindows.Count == 0) return null;

            if (OpenedWindows.Count > 1)
            {
                for (int i = OpenedWindows.Count - 2; i >= 0; i--)
                {
                    // The handler is detached first so that Close does not also remove the window;
                    // RemoveAt then removes it exactly once. Walking downward keeps the remaining
                    // indices valid.
                    OpenedWindows[i].Closed -= OnWindowClose;
                    OpenedWindows[i].Close();
                    OpenedWindows.RemoveAt(i);
                }
            }

            // After the loop only one window remains, so index 0 is the former last window.
            return OpenedWindows[0];
        }

        /// <summary>
        /// Closes only the first tab found for the message, searching windows in creation order; if
        /// the message is not open, nothing happens.
        /// </summary>
        public static void CloseTab(IMessage message)
        {
            MailTab tab = null;
            MailWindow justWindow = null;

            foreach (MailWindow window in OpenedWindows)
            {
                tab = window.FindTab(message);
                if (tab != null)
                {
                    justWindow = window;
                    break;
                }
            }

            if (justWindow != null && tab != null)
            {
                justWindow.CloseTab(tab);
            }
        }
    }
}
