using LumiSoft.Net;
using LumiSoft.Net.IMAP;
using LumiSoft.Net.IMAP.Client;
using LumiSoft.Net.SMTP.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
namespace RalviDor.EmailClient
{
	/// <summary>
	/// Represents an email account containing connection settings and message lists when connected to it.
	/// </summary>
	sealed public partial class ImapSmtpAccount : AccountBase, IAccount, IDisposable
	{
		// ------------------------- Info properties -------------------------

		/// <summary>   Gets the email address. </summary>
		/// <value> The email address. </value>
		public string EmailAddress { get; }
		/// <summary>   Gets the password. </summary>
		/// <value> The password. </value>
		public string Password { get; }
		/// <summary>   Gets the email display name. </summary>
		/// <value> The email display name. </value>
		public string UserName { get; set; }
		/// <summary>   Gets the full email address, made of the email address and the display name. </summary>
		/// <value> The full email address. </value>
		public EmailAddress FullEmailAddress { get { return new EmailAddress(this.EmailAddress, this.UserName); } }
		/// <summary>   Gets the IMAP server host name. </summary>
		/// <value> Name of the IMAP server host. </value>
		public string ImapHost { get; }
		/// <summary>   Gets the IMAP server port. </summary>
		/// <value> The IMAP server port. </value>
		public ushort ImapPort { get; }
		/// <summary>   Gets the IMAP encryption mode. </summary>
		/// <value> The IMAP encryption mode. </value>
		public IMAPEncryption ImapEncryption { get; }
		/// <summary>   Gets the IMAP login username. </summary>
		/// <value> The IMAP login username. </value>
		public string ImapLoginName { get; }
		/// <summary>   Gets the SMTP server host name. </summary>
		/// <value> Name of the SMTP server host. </value>
		public string SmtpHost { get; }
		/// <summary>   Gets the SMTP server port. </summary>
		/// <value> The SMTP server port. </value>
		public ushort SmtpPort { get; }
		/// <summary>   Gets the SMTP encryption mode. </summary>
		/// <value> The SMTP encryption mode. </value>
		public SMTPEncryption SmtpEncryption { get; }
		/// <summary>   Gets the SMTP login username. </summary>
		/// <value> The SMTP login username. </value>
		public string SmtpLoginName { get; }
		/// <summary>   Gets the allowed SMTP authentication methods, or an empty string to allow anything. </summary>
		/// <value> The allowed SMTP authentication methods, or an empty string to allow anything. </value>
		public string SmtpAuthMethods { get; }
		/// <inheritdoc/>
		public const string MessageUniqueIdName = "imap:UID";
		/// <summary>
		/// If <see langword="true"/>, MessageItem_Changed will completely reload the message list after any change
		/// reported by the IMAP server instead of just modifying the respective message. This scrolls the view back
		/// to the top.
		/// </summary>
		public bool RefreshAllMessagesOnChange { get { return _Flags[16]; } set { _Flags[16] = value; } }

		// ------------------------- Info properties - other -------------------------

		/// <summary>
		/// Gets the ID of the desired folder, or <see langword="null"/> if no folder is desired.
		/// When <see cref="KeepsConnected"/> is <see langword="false"/>, it can take loading the folder list to fully
		/// retrieve this property's value. When <see cref="KeepsConnected"/> is <see langword="true"/>, this is always
		/// the currently open folder ID.
		/// </summary>
		public string OpenFolderId { get; private set; } = null;
		/// <summary>
		/// Gets the cached folder for <see cref="OpenFolderId"/> while <see cref="KeepsConnected"/> is <see langword="true"/>,
		/// or <see langword="null"/> otherwise.
		/// </summary>
		public IFolder OpenFolder { get { return this.KeepsConnected ? this.GetFolder(this.OpenFolderId) : null; } }
		/// <summary>
		/// Gets the ID of the folder the IMAP client is currently working with, or <see langword="null"/> if it is not working with
		/// any folder. It is typically either null or, when <see cref="KeepsConnected"/> is <see langword="true"/>, the same as
		/// <see cref="OpenFolderId"/>. A non-<see langword="null"/> value does not mean that the folder is open or even that it
		/// exists as such, only that the IMAP client has sent or is about to send a folder-related request.
		/// </summary>
		public string OperatingFolderId { get; private set; } = null;

		// Threading

		/// <summary>
		/// Gets whether a dispatch thread has been released. True after <see cref="Dispose"/> or <see cref="DisposeAsync"/>.
		/// It may still take a while until disposing has been completed. Await <see cref="DisposingTask"/> for that.
		/// </summary>
		public bool IsDisposed { get { return this.ImapDispatch == null || this.SmtpDispatch == null; } }

		// ------------------------- Account status -------------------------

		/// <summary>
		/// A flag indicating whether the account tries to keep the connection to the IMAP server up.
		/// If <see langword="false"/>, SMTP message sending is still available, but likely inefficient.
		/// </summary>
		public bool KeepsConnected { get { return _Flags[256]; } private set { _Flags[256] = value; } }
		/// <summary>
		/// Gets or sets the order into which GetAllMessages sorts messages.
		/// To set it, MaintainsMessageList must be false. Use SetOpenFolder with null or a different folder to enforce this state.
		/// If that is impossible, use Dispose to forget the current message list.
		/// </summary>
		/// <exception cref="System.InvalidOperationException"> Thrown when there is an invalid operation. </exception>
		public MessageOrder MessagePresorting {
			get { return _MessagePresorting; }
			// The sort order cannot change while a list is maintained, because the existing list
			// was sorted with the old order and would no longer match.
			set { _MessagePresorting = MaintainsMessageList ? throw new InvalidOperationException("MessagePresorting can not be changed while messages are synchronized, i.e. MaintainsMessageList. Try calling SetOpenFolder(null) first.") : value; }
		}
		/// <summary>
		/// Gets whether this object knows the message list of the currently selected folder.
		/// </summary>
		public bool MaintainsMessageList { get { return _Flags[512]; } private set { this._Flags[512] = value; } }

		// INotifyPropertyChanged related values

		/// <summary>
		/// Gets the number of hidden messages.
		/// </summary>
		public int HiddenMessageCount { get { return this.GetHiddenMessageCount(this.OpenFolderId); } }

		// Processed operations and anything else that indicates the state of connection that may still happen

		/// <summary>
		/// Gets the IQueuedOperation for <see cref="ConnectAsync"/>, or <see langword="null"/> if this object is already connected.
		/// If this is non-null and you are waiting for it to complete, avoid <see cref="Thread.Sleep(int)"/>. Call a Connect method instead
		/// to receive a memorized result even after this becomes null.
		/// </summary>
		public IQueuedOperation PendingConnect { get { return this._PendingConnect; } }
		/// <summary>
		/// Gets the IQueuedOperation for <see cref="DisconnectAsync"/>, or <see langword="null"/> if this object is already disconnected.
		/// If this is non-null and you are waiting for it to complete, avoid <see cref="Thread.Sleep(int)"/>. Call a Connect method instead
		/// to receive a memorized result even after this becomes null.
		/// </summary>
		public IQueuedOperation PendingDisconnect { get { return this._PendingDisconnect; } }
		/// <summary>
		/// Gets the IQueuedOperation for <see cref="SetOpenFolderAsync"/> or <see cref="SetOpenFolderIdAsync"/>,
		/// or <see langword="null"/> if there is no change from the folder to open to the folder it is.
		/// If this is non-null and you are waiting for it to complete, avoid <see cref="Thread.Sleep(int)"/>. Call a Connect method instead
		/// to receive a memorized result even after this becomes null.
		/// </summary>
		public IQueuedOperation PendingFolderChange { get { return this._PendingFolderChange; } }
		/// <summary>
		/// Gets the IQueuedOperation for <see cref="GetAllMessagesAsync()"/>, or <see langword="null"/> if the currently pending operation is
		/// not concerned with updating the message list or if it has completed.
		/// If this is non-null and you are waiting for it to complete, avoid <see cref="Thread.Sleep(int)"/>. Call a Connect method instead
		/// to receive a memorized result even after this becomes null.
		/// </summary>
		public IQueuedOperation<MessageLists> PendingGetAllMessages { get { return this._PendingGetAllMessages; } }
		/// <summary>
		/// Gets the task for the user-requested disposure of this object if one has been started, or <see langword="null"/> otherwise.
		/// This task counts only the actions made explicitly to dispose this object.
		/// Whether this is or will be disposed may be determinate even if this property currently returns <see langword="null"/>.
		/// Disposing may take longer after the task is completed, e.g. closing TCP connections.
		/// </summary>
		public Task DisposingTask { get; private set; } = null;

		// ------------------------- Operations -------------------------

		/// <summary>
		/// Initializes an instance of <see cref="ImapSmtpAccount"/>, including the connection threads for IMAP and SMTP.
		/// No connection is established yet. Thread-synchronous operations will access the respective thread
		/// for the first time when this constructor is called.
		/// Callbacks for events will occur on a different thread than this constructor is called on if not defined otherwise later.
		/// </summary>
		/// <param name="backgroundDispatchThreads">
		/// If this is true, operations on the IMAP and SMTP threads will not prevent application shutdown,
		/// potentially aborting them at their current stage.
		/// An explicit call to Dispose will always terminate the threads.
		/// </param>
		public ImapSmtpAccount(string emailAddress, string password, string userName,
			string imapHost, ushort imapPort, IMAPEncryption imapEncryption, string imapLoginName,
			string smtpHost, ushort smtpPort, SMTPEncryption smtpEncryption, string smtpLoginName = null, string smtpAuthMethods = "",
			bool backgroundDispatchThreads = false) : this(emailAddress, password, userName,
			imapHost, imapPort, imapEncryption, imapLoginName,
			smtpHost, smtpPort, smtpEncryption, smtpLoginName, smtpAuthMethods, Helper.CurrentSynchronizationContext(false),
			backgroundDispatchThreads)
		{
		}
		/// <summary>
		/// Initializes an instance of <see cref="ImapSmtpAccount"/>, including the connection threads for IMAP and SMTP.
		/// No connection is established yet. Thread-synchronous operations will access the respective thread
		/// for the first time when this constructor is called.
		/// </summary>
		/// <param name="changedEventsSync">
		/// Sets the <see cref="SynchronizationContext"/> to use for changed events and hence all callbacks.
		/// </param>
		/// <param name="backgroundDispatchThreads">
		/// If this is true, operations on the IMAP and SMTP threads will not prevent application shutdown,
		/// potentially aborting them at their current stage.
		/// An explicit call to Dispose will always terminate the threads.
		/// </param>
		public ImapSmtpAccount(string emailAddress, string password, string userName,
			string imapHost, ushort imapPort, IMAPEncryption imapEncryption, string imapLoginName,
			string smtpHost, ushort smtpPort, SMTPEncryption smtpEncryption, string smtpLoginName, string smtpAuthMethods, SynchronizationContext changedEventsSync,
			bool backgroundDispatchThreads = false)
		{
			// The address is validated before any field is set or thread is started, so a
			// FormatException leaves no dispatch threads running.
			if (!Helper.IsValidEmail(emailAddress))
				throw new FormatException("Invalid email address: " + (emailAddress == null ? "<null>" : "\"" + emailAddress + '"'));
			// Host names and the address are trimmed, but login names and the password are kept
			// exactly as given.
			this.EmailAddress = emailAddress?.Trim();
			this.Password = password;
			this.UserName = userName;
			this.ImapHost = imapHost?.Trim();
			this.ImapPort = imapPort;
			this.ImapEncryption = imapEncryption;
			this.ImapLoginName = imapLoginName;
			this.SmtpHost = smtpHost?.Trim();
			this.SmtpPort = smtpPort;
			this.SmtpEncryption = smtpEncryption;
			this.SmtpLoginName = smtpLoginName;
			this.SmtpAuthMethods = smtpAuthMethods;

			this.ChangedEventsSync = changedEventsSync;
			this.BackgroundDispatchThreads = backgroundDispatchThreads;

			// The constructor blocks until both threads have published their Dispatcher, so
			// ImapDispatch and SmtpDispatch are never null when it returns and IsDisposed starts
			// out false.
			using (var imapReady = new ManualResetEventSlim(false))
			using (var smtpReady = new ManualResetEventSlim(false))
			{
				// Dispatcher.CurrentDispatcher creates the dispatcher for the thread it is read
				// on, so it has to be read inside the new thread; Dispatcher.Run then keeps that
				// thread alive processing queued work until shutdown.
				new Thread(delegate () {
					this.ImapDispatch = Dispatcher.CurrentDispatcher;
					imapReady.Set();
					// A frame of its own, as Dispatcher.Run pushes on .NET; Mono's Run shares one
					// frame between all dispatchers, so the second thread would fail there.
					Dispatcher.PushFrame(new DispatcherFrame());
				}) { Name = "ImapDispatch", IsBackground = this.BackgroundDispatchThreads }.Start();
				new Thread(delegate () {
					this.SmtpDispatch = Dispatcher.CurrentDispatcher;
					smtpReady.Set();
					Dispatcher.PushFrame(new DispatcherFrame());
				}) { Name = "SmtpDispatch", IsBackground = this.BackgroundDispatchThreads }.Start();
				// The events are disposed when the using block ends, which is only after both Wait
				// calls, so neither thread can call Set on a disposed event.
				imapReady.Wait();
				smtpReady.Wait();
			}
		}

		// Threading (cont.)
		private BitVector32 _Flags;
		/// <summary>
		/// All boolean state shares one BitVector32 by bit mask: 1, 2, 4, 8, 16, 32, 64, 256 and
		/// 512. Each mask must be a distinct single bit, or two properties would overwrite each
		/// other.
		/// </summary>
		private bool BackgroundDispatchThreads { get { return _Flags[1]; } set { _Flags[1] = value; } }
		private readonly LinkedList<QueuedOperationBase> OperationQueue = new LinkedList<QueuedOperationBase>();
		private bool ForgoIdling { get { return this._Flags[2]; } set { this._Flags[2] = value; } }
		private readonly object StatusLock = new object();

		// IMAP client/IO - Connection/Status
		private IMAP_Client Imap; // Has thread affinity to this.ImapDispatch -- continuations for async invocation must run on this thread!
		private Dispatcher ImapDispatch; // Has thread affinity to this.ImapDispatch -- continuations for async invocation must run on this thread!
		private readonly SynchronizationContext ChangedEventsSync;
		private bool IsMessageSequenceDesynchronized { get { return _Flags[4]; } set { _Flags[4] = value; } }
		/// <summary>
		/// The client can be disposed or replaced on the IMAP thread while this is read, so any
		/// exception counts as not connected.
		/// </summary>
		private bool Imap_IsConnected { get { try { return Imap?.IsDisposed == false && Imap?.IsConnected == true && Imap?.IsAuthenticated == true; } catch { return false; } } }
		private bool ExpectingUnchangingExistsResponse { get { return _Flags[8]; } set { _Flags[8] = value; } }
		private DispatcherTimer ImapPoller; // Has thread affinity to this.ImapDispatch -- continuations for async invocation must run on this thread!
		private QueuedOperationBase ProcessingOperation; // Has thread affinity to this.ImapDispatch -- continuations for async invocation must run on this thread!
		private bool ExecutingSelect { get { return this._Flags[32]; } set { _Flags[32] = value; } }
		private uint? FetchingMessageContentsOfUid = null;
		private int? ChangedMessageCount = null;
		private bool FetchingNewMessages { get { return _Flags[64]; } set { _Flags[64] = value; } }
		private LinkedList<List<uint>> MessagesToComplementStack = null;
		/// <summary>
		/// Occurs after a message has been expunged due to its deletion flag by another session.
		/// Set to null if a message list refresh is about to follow, e.g. with Folder.RefreshMessages
		/// after a mailbox selection or synchronization with Folder.MessageCountChanged.
		/// The argument passed to the event is the message's sequence number until the now deleted message.
		/// </summary>
		public event EventHandler<int> Debug_MessageExpunged;
		/// <summary>
		/// Occurs after storing an untagged response, including ExpungeResponse.
		/// </summary>
		public event EventHandler<IMAP_r_u> Debug_UntaggedResponse;
		/// <summary>
		/// Occurs after storing an untagged response that is not ExpungeResponse.
		/// </summary>
		public event EventHandler<IMAP_r_u> Debug_UntaggedStatusResponse;
		/// <summary>
		/// Occurs when an exception is caught, that is not communicated via operation exceptions, often not even meant for the user.
		/// </summary>
		public event EventHandler<Exception> Debug_Exception;
		/// <summary>
		/// Occurs when a communication error is detected, e.g. with SASL authentication.
		/// </summary>
		public event EventHandler<string> Debug_LogError;
		/// <summary>
		/// Occurs when a message is sent or received.
		/// </summary>
		public event EventHandler<string> Debug_Log;
		private QueuedOperation _PendingConnect;
		private QueuedOperation _PendingDisconnect;
		private QueuedOperation _PendingFolderChange;
		private QueuedOperation<MessageLists> _PendingGetAllMessages;
		private Task LastFetchTask;

		// SMTP client/IO
		private SMTP_Client Smtp; // Has thread affinity to this.SmtpDispatch -- continuations for async invocation must run on this thread!
		private Dispatcher SmtpDispatch; // Has thread affinity to this.SmtpDispatch -- continuations for async invocation must run on this thread!
		private QueuedOperationBase Sending;
		private readonly LinkedList<QueuedOperationBase> SendQueue = new LinkedList<QueuedOperationBase>();

		// status/cache
		/// <summary>
		/// Keys must be immutable. A mutable object with an immutable key is not fully immutable.
		/// </summary>
		private Dictionary<string, Folder> Folders;
		private MessageOrder _MessagePresorting = MessageOrder.ReceivedDateDesc;
		private Dictionary<WellKnownFolder, IFolder[]> WellKnownFolders;
		private List<ImapMessage> MessageSequence = null;
		private ObservableCollection<IMessage> FilteredMessages;
		private ReadOnlyObservableCollection<IMessage> PublicFilteredMessages;
		private ObservableCollection<IMessage> HeaderCompleteMessages;
		private ReadOnlyObservableCollection<IMessage> PublicHeaderCompleteMessages;

		private int _MessageEssentialsFetchBatchSize = 100;
		/// <summary>
		/// Gets or sets of how many messages the client should fetch the minimally required information at once. The second fetch command clears the fetch thread for other operations if that is not done by fetching in batches.
		/// Fetching minimal data can be done in multiple batches for faster displaying of new mails. Values below one are raised to one.
		/// </summary>
		public int MessageEssentialsFetchBatchSize { get { return _MessageEssentialsFetchBatchSize; } set { _MessageEssentialsFetchBatchSize = value < 1 ? 1 : value; } }
		private int _MessageHeaderFetchBatchSize = 50;
		/// <summary>
		/// Gets or sets of how many messages the client should fetch the header data at once.
		/// Fetching header data for multiple messages at once is normally done in multiple batches for faster displaying of new mails in
		/// the message list. The total time for fetching header data is likely smaller for large batch sizes.
		/// Fetching header data for messages one by one obstructs the fetch thread for a very long time per mail, so on a slow connection
		/// higher batch sizes are preferable. Values below one are raised to one.
		/// </summary>
		public int MessageHeaderFetchBatchSize { get { return _MessageHeaderFetchBatchSize; } set { _MessageHeaderFetchBatchSize = value < 1 ? 1 : value; } }

		// IDisposable Membership

		/// <summary>
		/// Shuts down the IMAP and SMTP dispatch threads if they are still running.
		/// </summary>
		~ImapSmtpAccount()
		{
			// Each call is wrapped on its own so a failure on the IMAP dispatcher still lets the
			// SMTP dispatcher shut down; exceptions must not escape a finalizer.
			try { this.ImapDispatch?.BeginInvokeShutdown(DispatcherPriority.Normal); } catch { }
			try { this.SmtpDispatch?.BeginInvokeShutdown(DispatcherPriority.Normal); } catch { }
		}
		/// <summary>
		/// Destroys this <see cref="ImapSmtpAccount"/>, finishing all operations and disconnecting both protocol clients and ending their threads.
		/// Do not access the dispatch thread of this ImapSmtpAccount from the thread this is called on,
		/// or you may produce a deadlock.
		/// </summary>
		public void Dispose() =>  this.DisposeAsync().Wait();
		/// <summary>
		/// Destroys this <see cref="ImapSmtpAccount"/>, finishing all operations and disconnecting both protocol clients and ending their threads.
		/// </summary>
		/// <returns>
		/// A Task you can await to ensure that disconnecting is complete when <see cref="IsDisposed"/> turns true,
		/// but even if <see cref="IsDisposed"/> is already true. This task should never take very long.
		/// </returns>
		public Task DisposeAsync()
		{
			// Swapping each dispatcher out atomically makes only the first of several concurrent
			// Dispose calls do the shutdown work; later calls see both null and just return the
			// stored task.
			var imapDisp = Interlocked.Exchange(ref this.ImapDispatch, null);
			var smtpDisp = Interlocked.Exchange(ref this.SmtpDispatch, null);
			// Both dispatchers already taken means disposal has started; if the first caller has
			// not yet stored DisposingTask, a completed task is returned instead of null.
			if (imapDisp == null && smtpDisp == null)
				return this.DisposingTask ?? Task.CompletedTask;
			// Clearing these flags under StatusLock makes later Connect, Disconnect or folder
			// calls see a disconnected account, so they cannot queue new IMAP work behind the
			// shutdown.
			lock (this.StatusLock)
				this.MaintainsMessageList = this.KeepsConnected = false;
			// The disconnect runs at Background priority on the dispatch thread, which Imap has
			// affinity to, so work already queued at higher priority runs first; exceptions are
			// swallowed so disposal always completes.
			var imapTask = RunAtBackground(imapDisp, delegate () { try { this.Imap_Disconnect(); } catch { } });
			var smtpTask = RunAtBackground(smtpDisp, delegate () { try { this.Smtp_Disconnect(); } catch { } });
			// If only one dispatcher was still set, only its task is used, since Task.WhenAll
			// cannot take a null task.
			this.DisposingTask = imapTask == null ? smtpTask : smtpTask == null ? imapTask : Task.WhenAll(imapTask, smtpTask);
			lock (this.OperationQueue)
			{
				while (this.CancelLastOperationIf(OperationKind.FetchMessageList, ref this._PendingGetAllMessages)) ;
				this.CancelLastOperationIf(OperationKind.FolderChange, ref this._PendingFolderChange);
				this.CancelLastOperationIf(OperationKind.Connect, ref this._PendingConnect);
			}
			// Shutdown is queued at the same Background priority after the disconnect calls, so
			// the dispatcher runs them before its loop ends.
			// Where the dispatcher cannot shut down (Mono), its thread leaves its frame instead.
			try { imapDisp?.BeginInvokeShutdown(DispatcherPriority.Background); } catch { RunAtBackground(imapDisp, Dispatcher.ExitAllFrames); }
			try { smtpDisp?.BeginInvokeShutdown(DispatcherPriority.Background); } catch { RunAtBackground(smtpDisp, Dispatcher.ExitAllFrames); }
			// Both threads are shut down here, so the finalizer's shutdown calls are no longer
			// needed.
			GC.SuppressFinalize(this);
			return this.DisposingTask;
		}

		/// <summary>
		/// Queues the action at Background priority on the dispatcher; the task completes after it ran.
		/// Null for no dispatcher.
		/// </summary>
		private static Task RunAtBackground(Dispatcher dispatcher, Action action)
		{
			if (dispatcher == null)
				return null;
			var done = new TaskCompletionSource<bool>();
			dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate () { action(); done.TrySetResult(true); }));
			return done.Task;
		}

		// IMAP specific methods

		/// <summary>
		/// Connects and, if wanted, selects a folder, waiting for the operation to complete.
		/// Use ConnectAsync to retrieve a handle for control over the issued operation.
		/// </summary>
		public void Connect() => this.ConnectAsync().Task.Wait();
		/// <summary>
		/// Connects and, if wanted, selects a folder, not waiting for the operation to complete.
		/// Use IQueuedOperation.Task.Wait() to assume the operation to be complete when returning, Connect instead to call and wait afterwards.
		/// </summary>
		public IQueuedOperation ConnectAsync()
		{
			Dispatcher imapDispatch = this.CheckImapDispatch();
			lock (this.StatusLock)
			{
				// If the account already keeps connected, the pending connect operation is shared,
				// or a completed one is returned if it has finished.
				if (this.KeepsConnected)
					return this.PendingConnect ?? QueuedOperation.MakeCompletedOperation(OperationKind.Connect);

				this.KeepsConnected = true;
				this.MaintainsMessageList = false;
				// An empty folder ID counts as no folder, the same rule SetOpenFolderIdAsync
				// applies.
				if (this.OpenFolderId?.Length == 0)
					this.OpenFolderId = null;
				// The folder ID is captured now, so the queued connect selects the folder wanted
				// at call time even if OpenFolderId changes before it runs.
				string openFolderId = this.OpenFolderId;
				lock (this.OperationQueue)
				{
					// If a pending disconnect cannot be cancelled because it is already running,
					// the old connect handle is dropped so a new connect is queued after that
					// disconnect instead of reusing a stale one.
					if (!this.CancelLastOperationIf(OperationKind.Disconnect, ref this._PendingDisconnect) && this.PendingDisconnect != null)
						this._PendingConnect = null;

					return this._PendingConnect ?? (this._PendingConnect = this.Enqueue(imapDispatch, OperationKind.Connect,
						new QueuedOperationBase.Core(delegate (IOperationInfo operationInfo, CancellationToken cancellationToken) {

							// Message lists are cleared on every connect, since sequence numbers
							// from an earlier session are not valid for the new one.
							this.Imap_ResetMessageLists();
							string doneMessage = "Connected, no folder selected";

							if (openFolderId != null)
							{
								IFolder openFolder = this.GetFolder_internal(openFolderId);
								if (openFolder == null)
								{
									doneMessage = "Connected, folder \"" + openFolderId + "\" does not exist, not selected";
									this.OperatingFolderId = null;
									// OpenFolderId is cleared only if it still names this folder;
									// a SetOpenFolderId call made in the meantime must not be
									// overwritten.
									if (this.OpenFolderId == openFolderId)
										this.OpenFolderId = null;
								}
								else if (openFolder.CanOpen == false)
								{
									doneMessage = "Connected, folder \"" + openFolderId + "\" is unopenable, not selected";
									// An unopenable folder loses its live state, so the UI does
									// not show it as being synchronized.
									if (((Folder)openFolder).IsLive)
										this.WithChangedEvents(() => ((Folder)openFolder).IsLive = false);
									this.OperatingFolderId = null;
									if (this.OpenFolderId == openFolderId)
										this.OpenFolderId = null;
								}
								else
								{
									// Cancellation is checked only before SELECT, so a folder is
									// never selected for a connect that was already cancelled.
									if (cancellationToken.IsCancellationRequested)
										return false;
									this.OperatingFolderId = openFolderId;
									this.Imap_SelectFolder_internal();
									doneMessage = "Connected, folder \"" + openFolderId + "\" selected";
								}
							}

							// The capabilities are only logged, with a readable text when the
							// server reported none.
							string[] capabilities = this.Imap.Capabilities;
							this.Debug_Log?.Invoke(this, doneMessage + "; " +
								(capabilities.Length == 0 ? "no Capabilities" : "Capabilities: " + string.Join(", ", capabilities)));
							return true;
						})));
				}
			}
		}
		/// <summary>
		/// Closes the IMAP connection if it was open and stops polling for server changes, waiting for the operation to complete.
		/// The SMTP connection is unaffected, MaintainsMessageList is reset to its default value.
		/// Use DisconnectAsync to retrieve a handle for control over the issued operation.
		/// </summary>
		public void Disconnect() => this.DisconnectAsync().Task.Wait();
		/// <summary>
		/// Closes the IMAP connection if it was open and stops polling for server changes, not waiting for the operation to complete.
		/// The SMTP connection is unaffected, MaintainsMessageList is reset to its default value.
		/// Use IQueuedOperation.Task.Wait() to assume the operation to be complete when returning, Disconnect instead to call and wait afterwards.
		/// </summary>
		public IQueuedOperation DisconnectAsync()
		{
			lock (this.StatusLock)
			{
				Dispatcher imapDispatch = this.CheckImapDispatch();
				// Disconnecting an account that does not keep connected is a no-op that returns
				// the pending or a completed disconnect.
				if (!this.KeepsConnected)
					return this.PendingDisconnect ?? QueuedOperation.MakeCompletedOperation(OperationKind.Disconnect);
				this.MaintainsMessageList = this.KeepsConnected = false;
				lock (this.OperationQueue)
				{
					while (this.CancelLastOperationIf(OperationKind.FetchMessageList, ref this._PendingGetAllMessages)) ;
					this.CancelLastOperationIf(OperationKind.FolderChange, ref this._PendingFolderChange);
					// A connect that is already running cannot be cancelled; then the previous
					// disconnect handle is dropped so a new disconnect is queued after that
					// connect.
					if (!this.CancelLastOperationIf(OperationKind.Connect, ref this._PendingConnect) && this.PendingConnect != null)
						this._PendingDisconnect = null;
					return this._PendingDisconnect ?? (this._PendingDisconnect = this.Enqueue(imapDispatch, OperationKind.Disconnect,
						new QueuedOperationBase.Core((a, b) => { this.Imap_Disconnect(); return true; })));
				}
			}
		}

		// Folders

		/// <summary>
		/// Gets the folders loaded so far into a read-only list.
		/// </summary>
		public IReadOnlyList<IFolder> GetAllFolders(bool topLevelOnly = false)
		{
			// A non-empty list is always returned, so callers never have to test for null before
			// any folders are loaded.
			return this.Folders == null ? new ArraySegment<IFolder>(Array.Empty<IFolder>()) :
				new ArraySegment<IFolder>(!topLevelOnly ? this.Folders.Values.Cast<IFolder>().ToArray() :
					this.Folders.Values.Where(f => f.Parent == null).Cast<IFolder>().ToArray());
		}
		/// <inheritdoc/>
		public IReadOnlyList<IFolder> GetFolders(WellKnownFolder wellKnownFolder)
		{
			return this.WellKnownFolders != null && this.WellKnownFolders.TryGetValue(wellKnownFolder, out var folders)
				? new ArraySegment<IFolder>(folders) : new ArraySegment<IFolder>(Array.Empty<IFolder>());
		}
		/// <summary>
		/// Gets the cached folder for the given ID, or <see langword="null"/> if the folder is not found in the cache.
		/// </summary>
		public IFolder GetFolder(string folderId) => folderId == null ? null : GetFolder_internal(folderId);
		/// <summary>
		/// @IMAP Reloads the folder hierarchy into the folder cache, waiting for the operation to complete.
		/// The previously open folder must still exist or on the next operation an error dialog is likely to open.
		/// Use RefreshFoldersAsync to retrieve a handle for control over the issued operation.
		/// </summary>
		public void RefreshFolders() => this.RefreshFoldersAsync().Task.Wait();
		/// <summary>
		/// @IMAP Reloads the folder hierarchy into the folder cache, not waiting for the operation to complete.
		/// The previously open folder must still exist or on the next operation an error dialog is likely to open.
		/// Use IQueuedOperation.Task.Wait() to assume the operation to be complete when returning, RefreshFolders instead to call and wait afterwards.
		/// </summary>
		public IQueuedOperation RefreshFoldersAsync()
		{
			return this.Enqueue(this.CheckImapDispatchAndConnected(nameof(this.RefreshFolders)), new QueuedOperationBase.Core(delegate (IOperationInfo operationInfo, CancellationToken cancellationToken) {
				// The hierarchy is only reloaded on the first try; after a reconnect, connecting
				// has already selected the folder again.
				if (operationInfo.LatestReconnectAttempts == 0)
				{
					this.Folders = this.Imap_RetrieveFolderHierarchy();
					// Well-known folders are worked out on a pool thread while the folder is being
					// set, and waited for before the operation ends, so both are finished when it
					// completes.
					Task determineFolders = Task.Run(new Action(this.DetermineWellKnownFolders));
					if (cancellationToken.IsCancellationRequested)
						return false;
					this.Imap_SetFolder();
					determineFolders.Wait();
				}
				return true;
			}));
		}
		/// <summary>
		/// Sets the folder with the given ID, or no folder if it is <see langword="null"/>, waiting for the operation to complete.
		/// Use SetOpenFolderIdAsync to retrieve a handle for control over the issued operation.
		/// </summary>
		public void SetOpenFolderId(string folderId) => this.SetOpenFolderIdAsync(folderId).Task.Wait();
		/// <summary>
		/// Sets the folder with the given ID, or no folder if it is <see langword="null"/>, not waiting for the operation to complete.
		/// Use IQueuedOperation.Task.Wait() to assume the operation to be complete when returning, SetOpenFolderId instead to call and wait afterwards.
		/// </summary>
		public IQueuedOperation SetOpenFolderIdAsync(string folderId)
		{
			Dispatcher dispatch = this.CheckImapDispatch();
			// An empty ID means no folder, so "" and null compare as equal with OpenFolderId
			// below.
			if (folderId?.Length == 0)
				folderId = null;
			lock (this.StatusLock)
			{
				// Asking for the folder that is already wanted queues nothing and shares the
				// pending change.
				if (folderId == this.OpenFolderId)
					return this.PendingFolderChange ?? QueuedOperation.MakeCompletedOperation(OperationKind.FolderChange);
				this.MaintainsMessageList = false;
				// OpenFolderId changes at once, while OperatingFolderId changes only when the
				// queued operation runs on the IMAP thread.
				this.OpenFolderId = folderId;
				lock (this.OperationQueue)
				{
					// Only the last queued fetch and folder change are cancelled, because the
					// folder they worked on has been replaced.
					this.CancelLastOperationIf(OperationKind.FetchMessageList, ref this._PendingGetAllMessages);
					this.CancelLastOperationIf(OperationKind.FolderChange, ref this._PendingFolderChange);
					return this._PendingFolderChange = this.Enqueue(dispatch, OperationKind.FolderChange, new QueuedOperationBase.Core(delegate (IOperationInfo a, CancellationToken b) {
						// The old folder is read through OperatingFolderId, the folder the client
						// is really on, not OpenFolderId, which has already changed.
						IFolder previousFolder = this.GetFolder(this.OperatingFolderId);
						if (previousFolder is Folder folder && folder.IsLive)
							this.WithChangedEvents(() => folder.IsLive = false);

						this.OperatingFolderId = folderId;

						// While disconnected only the IDs are stored; the next connect selects the
						// folder from OpenFolderId.
						if (this.Imap_IsConnected)
						{
							this.Imap_ResetMessageLists();
							this.Imap_SetFolder();
						}
						return true;
					}));
				}
			}
		}
		/// <summary>
		/// Sets the folder to open, or closes the current folder if it is <see langword="null"/>.
		/// Waiting until the operation has been completed.
		/// Use SetOpenFolderAsync to retrieve a handle for control over the issued operation.
		/// </summary>
		/// <param name="folder">
		/// The folder to open or null to close the current folder.
		/// It is invalid to call with a folder that does not belong to this account.
		/// </param>
		public void SetOpenFolder(IFolder folder) => this.SetOpenFolderAsync(folder).Task.Wait();
		/// <summary>
		/// Sets the folder to open, or closes the current folder if it is <see langword="null"/>.
		/// Not waiting until the operation has been completed. Use IQueuedOperation.Task.Wait() to assume the operation to be complete when returning,
		/// SetOpenFolder instead to call and wait afterwards.
		/// </summary>
		/// <param name="folder">
		/// The folder to open or null to close the current folder.
		/// It is invalid to call with a folder that does not belong to this account.
		/// </param>
		/// <exception cref="System.ArgumentException"> Thrown when the folder to open does not belong to this Account. </exception>
		public IQueuedOperation SetOpenFolderAsync(IFolder folder)
		{
			string folderId;
			if (folder == null)
				folderId = null;
			else if (folder.Account != this)
				throw new ArgumentException("The Folder to open does not belong to this Account.", nameof(folder));
			else
				folderId = folder.Id;
			return this.SetOpenFolderIdAsync(folderId);
		}

		/// <summary>
		/// Requests the IMAP body structure of the message identified by the given <see cref="IMessage.UniqueId"/> via FETCH.
		/// The body structure declares what body sections exist, e.g. which text sections and attachments and with which MIME type.
		/// </summary>
		/// <param name="uniqueId"> Use <see cref="IMessage.UniqueId"/> to pass an identifier for your message. </param>
		/// <returns>
		/// An operation whose result is the fetched body structure, or <see langword="null"/> if uniqueId can not be parsed as a UID
		/// or the server returned no body structure.
		/// </returns>
		public IQueuedOperation<IMAP_t_Fetch_r_i_BodyStructure> Debug_FetchBodyStructureAsync(string uniqueId)
		{
			return this.Enqueue<IMAP_t_Fetch_r_i_BodyStructure>(this.CheckImapDispatchAndSelected(nameof(this.Debug_FetchBodyStructureAsync)), new QueuedOperationBase.Core(delegate(IOperationInfo operationInfo, CancellationToken cancellationToken) {
				// A unique ID that cannot be parsed finishes successfully with a null result
				// instead of failing.
				if (!ImapMessage.TryParseUniqueId(uniqueId, out uint uid, out _))
					return true;

				// FetchingMessageContentsOfUid marks the UID being fetched while the FETCH runs,
				// and the finally block clears it even when the fetch throws.
				this.FetchingMessageContentsOfUid = uid;
				try
				{
					// The first argument asks for a UID FETCH, so the sequence set holds a UID,
					// not a sequence number.
					this.Imap.Fetch(true, IMAP_t_SeqSet.Parse(uid.ToString()), new IMAP_t_Fetch_i[] { new IMAP_t_Fetch_i_BodyStructure(), new IMAP_t_Fetch_i_Uid()}, delegate(object s, EventArgs<IMAP_r_u> e) {
						if (e.Value is IMAP_r_u_Fetch fetchResponse && fetchResponse.BodyStructure != null)
							operationInfo.Result = fetchResponse.BodyStructure;
					});
				}
				finally
				{
					this.FetchingMessageContentsOfUid = null;
				}
				return true;
			}));
		}
		/// <summary>
		/// Requests the IMAP message body sections specified by the given body section specifiers via FETCH.
		/// Initially, the body structure must be fetched explicitly. It is probable that Fetch will not work properly without fetching the body structure
		/// at least once for an IMessage instance that shall be updated.
		/// </summary>
		/// <param name="uniqueId"> Use <see cref="IMessage.UniqueId"/> to pass an identifier for your message. </param>
		/// <param name="bodySections"> Specifies the body sections to FETCH to access text and attachments. </param>
		/// <exception cref="LumiSoft.Net.IMAP.IMAP_ClientResponseException"> Thrown when the response to the command was negative. </exception>
		public IQueuedOperation<IMAP_r_u_Fetch> Debug_FetchBodyPartsAsync(string uniqueId, params string[] bodySections)
		{
			return this.Enqueue<IMAP_r_u_Fetch>(this.CheckImapDispatchAndSelected(nameof(this.Debug_FetchBodyPartsAsync)), new QueuedOperationBase.Core(delegate(IOperationInfo operationInfo, CancellationToken cancellationToken) {
				// An unknown message finishes successfully with a null result.
				if (!this.TryGetImapMessage(uniqueId, out ImapMessage message))
					return true;
				this.FetchingMessageContentsOfUid = message.Uid;
				try
				{
					IMAP_t_Fetch_i[] fetchItems = new IMAP_t_Fetch_i[bodySections.Length];
					for (int i = 0; i < bodySections.Length; i++)
						fetchItems[i] = new IMAP_t_Fetch_i_Body(bodySections[i], -1, -1);
					IMAP_r_u_Fetch fetchResponse = null;
					this.Imap.Fetch(true, IMAP_t_SeqSet.Parse(message.Uid.ToString()), fetchItems, delegate(object s, EventArgs<IMAP_r_u> e) {
						// If more than one FETCH response arrives, only the last one is kept as
						// the result.
						if ((e.Value as IMAP_r_u_Fetch) != null)
							fetchResponse = e.Value as IMAP_r_u_Fetch;
					});
					operationInfo.Result = fetchResponse;
					return true;
				}
				finally
				{
					this.FetchingMessageContentsOfUid = null;
				}
			}));
		}
		/// <summary>   Sends a NOOP command to the IMAP server. </summary>
		public IQueuedOperation Debug_NoopAsync()
		{
			return this.Enqueue(this.CheckImapDispatchAndConnected(nameof(this.Debug_NoopAsync)), new QueuedOperationBase.Core(delegate(IOperationInfo a, CancellationToken b) {
				this.Imap.Noop();
				return true;
			}));
		}

		// Message list

		/// <summary>
		/// Turns MaintainsMessageList true if it wasn't, calls GetAllMessagesAsync and waits until the IMessage list has been fetched and is available.
		/// Indefinitely awaits KeepsConnected turning true if it wasn't turned true yet.
		/// Recommendation: Avoid; This provides less information than GetAllMessagesAsync.
		/// </summary>
		public ReadOnlyObservableCollection<IMessage> GetFilteredMessages() => this.GetAllMessagesAsync(nameof(this.GetFilteredMessages)).Task.Result.FilteredMessages;
		/// <summary>
		/// Turns MaintainsMessageList true if it wasn't, calls GetAllMessagesAsync and waits until the IMessage list has been fetched and is available.
		/// Indefinitely awaits KeepsConnected turning true if it wasn't turned true yet.
		/// Recommendation: Cast the elements to ImapMessage.
		/// </summary>
		public ReadOnlyObservableCollection<IMessage> GetHeaderCompleteMessages() => this.GetAllMessagesAsync(nameof(this.GetHeaderCompleteMessages)).Task.Result.HeaderCompleteMessages;
		/// <summary>
		/// If not already done, turns MaintainsMessageList true and waits until the IMessage list has been fetched and is available, otherwise returns IQueuedOperation that has already completed;
		/// indefinitely awaits KeepsConnected turning true if it wasn't turned true yet.
		/// </summary>
		/// <remarks>
		/// The order of <see cref="MessageLists.HeaderCompleteMessages"/> is the same as <see cref="MessageLists.FilteredMessages"/>. If this extends,
		/// synchronized shifting must happen. For example, bypassing synchronisation, the instruction
		/// <c>GetAllMessagesAsync().Result.FilteredMessages.Insert(0, message);</c>
		/// might cause a crash upon the next UI update.
		/// </remarks>
		public IQueuedOperation<MessageLists> GetAllMessagesAsync() => this.GetAllMessagesAsync(null);
		private IQueuedOperation<MessageLists> GetAllMessagesAsync(string nameOfOperation)
		{
			Dispatcher imapDispatch = this.CheckImapDispatchAndSelected(nameOfOperation ?? nameof(this.GetAllMessagesAsync));
			lock (this.StatusLock)
			{
				// Only a maintained list whose two collections both exist is returned again; the
				// read-only wrappers are made once and reused so callers keep the same instances.
				if (this.MaintainsMessageList && this.FilteredMessages != null && this.HeaderCompleteMessages != null)
					return this.PendingGetAllMessages ?? QueuedOperation<MessageLists>.MakeCompletedOperation(new MessageLists {
						FilteredMessages = this.PublicFilteredMessages ?? (this.PublicFilteredMessages = new ReadOnlyObservableCollection<IMessage>(this.FilteredMessages)),
						HeaderCompleteMessages = this.PublicHeaderCompleteMessages ?? (this.PublicHeaderCompleteMessages = new ReadOnlyObservableCollection<IMessage>(this.HeaderCompleteMessages))
					}, OperationKind.FetchMessageList);
				// The flag is set before the fetch is queued, so a second call made before the
				// fetch runs returns PendingGetAllMessages instead of queuing another fetch.
				this.MaintainsMessageList = true;
				return this._PendingGetAllMessages = this.Enqueue<MessageLists>(imapDispatch, OperationKind.FetchMessageList, new QueuedOperationBase.Core(delegate(IOperationInfo operationInfo, CancellationToken cancellationToken) {
					this.Imap_RefreshAllMessages(true);
					// New read-only wrappers are made here, since Imap_RefreshAllMessages may have
					// replaced the collections they wrap.
					operationInfo.Result = new MessageLists {
						FilteredMessages = this.PublicFilteredMessages = new ReadOnlyObservableCollection<IMessage>(this.FilteredMessages),
						HeaderCompleteMessages = this.PublicHeaderCompleteMessages = new ReadOnlyObservableCollection<IMessage>(this.HeaderCompleteMessages)
					};
					return true;
				}));
			}
		}
		/// <inheritdoc/>
		public IMessage GetMessage(string uniqueId) => this.GetImapMessage(uniqueId);
		/// <inheritdoc/>
		public void DeleteMessages(IEnumerable<string> uniqueIds)
		{
			// The Deleted flag is added and Expunge then runs on the client connected at that time.
			this.SetDeleted(this.AlterMessageFlags(uniqueIds, () => this.Imap.Expunge(), IMAP_Flags_SetType.Add, IMAP_t_MsgFlags.Deleted));
		}
		/// <inheritdoc/>
		public void DeleteMessages(IEnumerable<IMessage> messages)
		{
			this.SetDeleted(this.AlterMessageFlags(messages, () => this.Imap.Expunge(), IMAP_Flags_SetType.Add, IMAP_t_MsgFlags.Deleted));
		}
		/// <inheritdoc/>
		public IQueuedOperation DeleteMessagesAsync(IEnumerable<string> uniqueIds)
		{
			var uniqueIdQueue = this.AlterMessageFlagsAsync(uniqueIds, () => this.Imap.Expunge(), IMAP_Flags_SetType.Add, IMAP_t_MsgFlags.Deleted);
			// Local deleted state is updated only after the server operation has finished, using
			// the IDs it returns.
			uniqueIdQueue.Task.ContinueWith(task => this.SetDeleted(task.Result));
			return uniqueIdQueue;
		}
		/// <inheritdoc/>
		public IQueuedOperation DeleteMessagesAsync(IEnumerable<IMessage> messages)
		{
			var messageQueue = this.AlterMessageFlagsAsync(messages, () => this.Imap.Expunge(), IMAP_Flags_SetType.Add, IMAP_t_MsgFlags.Deleted);
			messageQueue.Task.ContinueWith(task => this.SetDeleted(task.Result));
			return messageQueue;
		}
		/// <inheritdoc/>
		public void SetRead(IEnumerable<string> uniqueIds)
		{
			// The Seen flag is added with no expunge, and the local read state follows from the
			// returned IDs.
			this.SetRead(this.AlterMessageFlags(uniqueIds, IMAP_Flags_SetType.Add, IMAP_t_MsgFlags.Seen), true);
		}
		/// <inheritdoc/>
		public void SetRead(IEnumerable<IMessage> messages)
		{
			this.SetRead(this.AlterMessageFlags(messages, IMAP_Flags_SetType.Add, IMAP_t_MsgFlags.Seen), true);
		}
		/// <inheritdoc/>
		public IQueuedOperation SetReadAsync(IEnumerable<string> uniqueIds)
		{
			var uniqueIdQueue = this.AlterMessageFlagsAsync(uniqueIds, IMAP_Flags_SetType.Add, IMAP_t_MsgFlags.Seen);
			uniqueIdQueue.Task.ContinueWith(task => this.SetRead(task.Result, true));
			return uniqueIdQueue;
		}
	}
}
