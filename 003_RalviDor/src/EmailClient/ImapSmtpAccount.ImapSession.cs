using LumiSoft.Net.IMAP.Client;
using LumiSoft.Net.IMAP;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using LumiSoft.Net;
using LumiSoft.Net.Mail;

namespace RalviDor.EmailClient
{
	public sealed partial class ImapSmtpAccount : AccountBase, IAccount, IDisposable
	{
		private void Imap_ProcessOperations(CancellationToken cancellationToken)
		{
			// Returns without stopping idle mode when there is no queued work and no refetch is
			// due while the account keeps connected.
			if (OperationQueue.Count == 0 && !(KeepsConnected && (IsMessageSequenceDesynchronized || ChangedMessageCount.HasValue || MessagesToComplementStack?.Count > 0)))
			{
				return;
			}

			// Idle mode has to end before any other command is sent on the same connection.
			Imap_StopIdling();
			ForgoIdling = false;

			while (true)
			{
				if (cancellationToken.IsCancellationRequested) // Otherwise connect might continue and accidentally finish an operation
				{
					Imap_CancelQueueOperations(cancellationToken);
					break;
				}

				QueuedOperationBase currentOperation = null;

				try // inside try just to make sure ProcessingOperation is null if cancellation is requested
				{
					lock (OperationQueue)
					{
						currentOperation = Dequeue(OperationQueue);
					}

					if (currentOperation == null)
					{
						if (!KeepsConnected) // Not if Disconnecting Imap (because we don't do that here except exactly due to cancellation, after which we break out before this part is reached) OR cancelling operations (i.e. right after emptying the queue)
						{
							break;
						}

						if (IsMessageSequenceDesynchronized) // Check if message sequence desynchronized due to server notice, and fetch all messages if it is desynchronized
						{
							currentOperation = new QueuedOperation(
								OperationKind.FetchMessageList,
								new QueuedOperationBase.Core[]
								{
									(_, __) =>
									{
										// The flag is checked again when the step runs, because a
										// reconnect in between may already have fetched the full
										// sequence and cleared it.
										if (IsMessageSequenceDesynchronized) // Check here since we may have already refreshed the sequence before this operation executed
										{
											Imap_RefreshAllMessages();
										}

										return true;
									}
								}
							);
						}
						else if (ChangedMessageCount.HasValue) // Check if new messages arrived
						{
							currentOperation = new QueuedOperation(
								OperationKind.FetchMessageList,
								new QueuedOperationBase.Core[]
								{
									(_, __) =>
									{
										Imap_FetchNewMessages();
										return true;
									}
								}
							);
						}
						else if (MessagesToComplementStack?.Count > 0) // Check if there are messages whose details to fetch
						{
							currentOperation = new QueuedOperation(
								OperationKind.FetchMessageList,
								new QueuedOperationBase.Core[]
								{
									(_, __) =>
									{
										Imap_FetchMessageComplements(MessageHeaderFetchBatchSize);
										return true;
									}
								}
							);
						}
					}
				}
				finally
				{
					// Set in finally so that ProcessingOperation never keeps an earlier operation
					// when the dequeue or the building of the fallback operation throws.
					ProcessingOperation = currentOperation;
				}

				// With nothing queued and nothing to refetch, an idle operation is built instead;
				// it is not stored in ProcessingOperation, so the check after the step loop ends
				// processing once idling has started.
				if (ProcessingOperation == null)
				{
					currentOperation = new QueuedOperation(new QueuedOperationBase.Core[] { Imap_StartIdling });
				}
				else
				{
					currentOperation = ProcessingOperation;
				}

				// Retry and reconnect counters restart for every core step, so a failure in an
				// earlier step does not use up the budget of a later one.
				foreach (var coreOperation in currentOperation.CoreOperations)
				{
					currentOperation.LatestRetries = 0;
					currentOperation.LatestReconnectAttempts = 0;

					bool? keepGoingOrRetry = null;

					// Loops one step: a result of true moves on to the next step, false or
					// cancellation cancels the whole queue, and null disconnects, waits a second
					// and runs the step again after reconnecting.
					while (true)
					{
						try
						{
							// Disconnect and FolderChange run without connecting first, so an
							// operation that drops the connection or only changes the target
							// folder never opens a new session of its own.
							if (!cancellationToken.IsCancellationRequested && currentOperation.Kind != OperationKind.Disconnect && currentOperation.Kind != OperationKind.FolderChange)
							{
								// Only a Connect operation skips selecting the folder; every other
								// kind also selects the operating folder and may refresh the
								// message list while connecting.
								Imap_Connect(selectFolder: currentOperation.Kind != OperationKind.Connect, cancellationToken: cancellationToken);
							}

							if (!cancellationToken.IsCancellationRequested)
							{
								// A null core step counts as a success, so an operation can carry
								// empty steps that only complete its task.
								keepGoingOrRetry = coreOperation == null ? true : coreOperation(currentOperation, cancellationToken);

								if (!cancellationToken.IsCancellationRequested)
								{
									if (!keepGoingOrRetry.HasValue) // Retry after reconnect without failing or decrementing operation retry count
									{
										Debug_Log?.Invoke(this, "Reconnect during Operation processing requested by operation.");
										currentOperation.AddRetry();
									}
									else if (!keepGoingOrRetry.Value)
									{
										Debug_Log?.Invoke(this, "Cancellation of Operation processing requested by operation.");
									}
								}
							}
						}
						catch (Exception e) when (e is IOException || e is SocketException || e is TimeoutException)
						{
							Debug_Exception?.Invoke(this, e);
							Debug_LogError?.Invoke(this, "Reconnect during Operation processing due to " + e.GetType().Name + ": " + e.Message);
						}
						catch (Exception e)
						{
							Debug_Exception?.Invoke(this, e);
							Debug_LogError?.Invoke(this, $"Cancellation of Operation processing due to {e}");
							Imap_CancelQueueOperations(e);
							return;
						}

						if (keepGoingOrRetry == true)
						{
							break; // Continue to next operation
						}

						if (cancellationToken.IsCancellationRequested)
						{
							Debug_Log?.Invoke(this, "Cancellation of Operation processing through Token.");
							Imap_CancelQueueOperations(cancellationToken);
							return;
						}

						if (keepGoingOrRetry == false)
						{ 
							Imap_CancelQueueOperations(); // without cancellation token
							return;
						}
						
						// Disconnecting here makes the next pass through the loop build a new
						// connection, because Imap_Connect returns early only while a connection
						// is alive.
						if (!keepGoingOrRetry.HasValue) // Double loop needed to retry after connecting again
						{
							Thread.Sleep(TimeSpan.FromSeconds(1));
							currentOperation.AddReconnectAttempt();
							Imap_Disconnect();
						}
					} // End retry/reconnect loop
				}

				if (ProcessingOperation == null) // IMAP Idling
				{
					break;
				}

				if (ProcessingOperation is QueuedOperation op) // e.g. disconnect, to clear individual pending ops
				{
					// Each pending field is cleared only if it still refers to this operation, so
					// a newer request queued meanwhile stays registered.
					Interlocked.CompareExchange(ref _PendingConnect, null, op); // Also exchange with null to simplify
					Interlocked.CompareExchange(ref _PendingDisconnect, null, op);
					Interlocked.CompareExchange(ref _PendingFolderChange, null, op);
				}
				else if (ProcessingOperation is QueuedOperation<MessageLists> opQ) // GetAllMessages
				{
					Interlocked.CompareExchange(ref _PendingGetAllMessages, null, opQ);
				}

				ProcessingOperation.TrySetCompleted();
				// Operation may be cancelled by cancellation token externally, but result is only set after cancelling all operations

			} // Loop back to the next operation right away
		}

		/// <summary>
		/// Cancels the running operation and every queued one, marks the account as no longer
		/// connected and disconnects; with a token the tasks are cancelled with that token.
		/// </summary>
		private void Imap_CancelQueueOperations(CancellationToken? cancellationToken = null) => Imap_CancelQueueOperations(null, cancellationToken);
		private void Imap_CancelQueueOperations(Exception exception, CancellationToken? cancellationToken = null)
		{
			lock (StatusLock) // Lock to ensure cancelled/disconnected state is considered atomically with other status-changing methods, e.g. Imap_SetFolder
			{
				// Both flags are cleared before disconnecting, so the processing loop does not
				// treat the account as one that should stay connected and start idling or
				// refetching again.
				MaintainsMessageList = KeepsConnected = false;
				Imap_Disconnect();

				// Clearing the pending fields and the queue under one lock keeps an enqueuer from
				// adding to a queue that is being emptied.
				lock (OperationQueue) // Need to cancel all operations at once
				{
					_PendingConnect = _PendingDisconnect = _PendingFolderChange = null;
					_PendingGetAllMessages = null;

					if (exception != null)
					{
						ProcessingOperation?.TrySetException(exception);
					}
					else if(cancellationToken != null)
					{
						ProcessingOperation?.TrySetCanceled(cancellationToken.Value);
					}
					else
					{
						ProcessingOperation?.TrySetCanceled();
					}

					ProcessingOperation = null;

					if (cancellationToken != null)
					{
						foreach (var operation in OperationQueue)
						{
							operation.TrySetCanceled(cancellationToken.Value);
						}
					}
					else
					{
						foreach (var operation in OperationQueue)
						{
							operation.TrySetCanceled();
						}
					}

					OperationQueue.Clear();
				}
			} // Cancelled/disconnected state is then considered
		}


		private QueuedOperationBase Dequeue(LinkedList<QueuedOperationBase> operationQueue)
		{
			LinkedListNode<QueuedOperationBase> first = operationQueue.First;
			if (first != null)
			{
				operationQueue.RemoveFirst();
			}

			return first?.Value;
		}

		// From docs: "When control is passed to a method by (X)Y(Async) or as a continuation, it is by the thread that (X) signalled IdleAsyncOP.Completed or (Y) raised IdleAsyncOP.CompletedAsync"
		private void Imap_StopIdling()
		{
			if (Imap_IsConnected)
			{
				IMAP_Client.IdleAsyncOP idleOp = Imap.IdleOP;

				if (idleOp != null)
				{
					using (var ready = new ManualResetEvent(false))
					{
						try
						{
							// The handler is attached before Done is called so that a completion
							// raised on another thread is not missed.
							idleOp.CompletedAsync += (_, __) => ready.Set();
							idleOp.Done();

							// Waits only while the operation is still active, because a
							// synchronous completion may never raise the event and the wait would
							// then block forever.
							if (idleOp.State == AsyncOP_State.Active) // If state reset synchronously, eventhandler may not have been called at all
							{
								ready.WaitOne();
							}
						}
						catch (Exception x)
						{
							Debug_Exception?.Invoke(this, x);
						}
					}

					// IdleOP still being set means the server did not leave idle mode, so the
					// connection is dropped and the next operation reconnects.
					if (Imap.IdleOP != null) // Should be reset after stopping
					{
						Debug_LogError?.Invoke(this, "Error exiting IDLE mode – reconnect necessary.");
						Imap_Disconnect();
					}
					else
					{
						Debug_Log?.Invoke(this, "IDLE mode stopped.");
					}
				}
			}
		}

		/// <summary>
		/// Returns true when idling started or should be skipped, null to request a reconnect and
		/// retry, and true after a network error so that the error does not cancel the queue.
		/// </summary>
		private bool? Imap_StartIdling(IOperationInfo operationInfo, CancellationToken cancellationToken)
		{
			// LatestRetries counts retries that were requested through a null result, so after
			// three failed starts idling is given up for this run.
			if (operationInfo.LatestRetries >= 3) // Disable idle mode after 3 reconnection attempts (to avoid errors in infinite reconnect loop)
			{
				Debug_Log?.Invoke(this, "Forgoing IDLE mode after 3 failed attempts.");
				return ForgoIdling = true;
			}

			if (!Imap.Capabilities.Contains("IDLE", StringComparer.OrdinalIgnoreCase))
			{
				return ForgoIdling = true;
			}

			string exceptionMessage = null;
			bool? retryOrDontFail = null; // null requests a reconnect

			try
			{
				// A true result means the operation completes asynchronously; otherwise its state
				// has to be inspected here.
				if (Imap.IdleAsync(new IMAP_Client.IdleAsyncOP(null)))
				{
					Debug_Log?.Invoke(this, "IDLE mode started.");
					return true;
				}

				IMAP_Client.IdleAsyncOP idleOp = Imap.IdleOP;
				if (idleOp == null)
				{
					Debug_Log?.Invoke(this, "Forgoing IDLE mode as it started synchronously without taking effect.");
					return ForgoIdling = true;
				}

				if (idleOp.Error != null)
				{
					throw Common.PreserveStackTrace(idleOp.Error);
				}

				if (idleOp.State != AsyncOP_State.Active)
				{
					exceptionMessage = "Synchronously started IDLE-operation is not active.";
				}
				else
				{
					Debug_Log?.Invoke(this, "IDLE mode started (synchronously).");
					return true;
				}
			}
			catch (Exception x)
			{
				exceptionMessage = x.ToString();

				if (x is IOException || x is SocketException || x is TimeoutException)
				{
					retryOrDontFail = true;
				}
			}

			Debug_LogError?.Invoke(this, "Error starting IDLE mode: " + exceptionMessage);
			return retryOrDontFail;
		}

		private void Imap_Disconnect()
		{
			IMAP_Client imap;

			try
			{
				// The client is taken out atomically, so concurrent calls dispose it only once and
				// a second call returns early.
				imap = Interlocked.Exchange(ref Imap, null);
				if (imap == null)
				{
					return;
				}

				imap.Dispose();

				Debug_Log?.Invoke(this, "Disconnected.");
			}
			catch (Exception x)
			{
				Debug_Exception?.Invoke(this, x);
				Debug_LogError?.Invoke(this, $"Error disconnecting/disposing Imap: {x}");
			}

			// The open folder is marked as not live even when disposing threw, because the session
			// is gone in either case.
			if (GetFolder(OperatingFolderId) is Folder openFolder && openFolder.IsLive)
			{
				WithChangedEvents(() =>
					openFolder.IsLive = false
				);
			}
		}

		private void Imap_Connect(bool selectFolder, CancellationToken cancellationToken)
		{
			if (Imap_IsConnected)
			{
				return;
			}

			// Clears a stale client that is no longer connected before a new one is created.
			Imap_Disconnect();

			if (cancellationToken.IsCancellationRequested)
			{
				return;
			}

			try
			{
				Imap = new IMAP_Client();
				// Handlers are attached before connecting so that no untagged responses sent
				// during login or select are missed.
				Imap.MessageExpunged += ImapMessageExpunged;
				Imap.UntaggedResponse += ImapUntaggedResponse;
				Imap.UntaggedStatusResponse += ImapUntaggedStatusResponse;

				Imap.Connect(ImapHost, ImapPort, ImapEncryption == IMAPEncryption.SSL);

				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				// Capabilities are requested again after STARTTLS and after login, because servers
				// may announce different ones in each state.
				Imap_Capability();

				if (ImapEncryption == IMAPEncryption.TLS)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						return;
					}

					Imap.StartTls();

					if (cancellationToken.IsCancellationRequested)
					{
						return;
					}

					Imap_Capability();
				}

				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				Imap.Login(string.IsNullOrEmpty(ImapLoginName) ? EmailAddress : ImapLoginName, Password);

				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				Imap_Capability();

				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}

				Folders = Imap_RetrieveFolderHierarchy();
				// Well-known folders are worked out in parallel with the select and the refresh,
				// and awaited before returning so callers see them filled in.
				Task determineWellKnownFolders = Task.Run(DetermineWellKnownFolders);

				if (selectFolder && !cancellationToken.IsCancellationRequested)
				{
					Imap_SetFolder();

					if (MaintainsMessageList && !cancellationToken.IsCancellationRequested)
					{
						Imap_RefreshAllMessages();
					}
				}

				determineWellKnownFolders.Wait();
			}
			catch (Exception x)
			{
				Debug_Exception?.Invoke(this, x);
				throw;
			}
		}

		private void Imap_Capability()
		{
			try
			{
				Imap.Capability();
			}
			catch (Exception x)
			{
				Debug_Exception?.Invoke(this, x);
			}
		}

		private Dictionary<string, Folder> Imap_RetrieveFolderHierarchy()
		{
			IMAP_r_u_List[] imapFolders = Imap.GetFolders(null);
			var folders = new Dictionary<string, Folder>(imapFolders.Length);
			var parents = new Dictionary<string, string>(imapFolders.Length);
			var names = new Dictionary<string, string>(imapFolders.Length);
			var childrenIds = new Dictionary<string, List<string>>(imapFolders.Length);

			foreach (var imapFolder in imapFolders)
			{
				// Known Folder objects are reused by id, so references held elsewhere stay valid
				// across reconnects.
				if (Folders == null || !Folders.TryGetValue(imapFolder.FolderName, out Folder talnevanFolder))
				{
					talnevanFolder = new Folder(this, imapFolder.FolderName);
				}

				folders[imapFolder.FolderName] = talnevanFolder;

				int delimiterIndex = imapFolder.FolderName.LastIndexOf(imapFolder.HierarchyDelimiter);
				talnevanFolder.DisplayName = delimiterIndex == -1 ? imapFolder.FolderName : imapFolder.FolderName.Substring(delimiterIndex + 1);
				talnevanFolder.WellKnownType =
					string.Equals("INBOX", imapFolder.FolderName, StringComparison.OrdinalIgnoreCase) ? WellKnownFolder.Inbox :
					imapFolder.FolderAttributes.Contains("\\Trash", StringComparer.OrdinalIgnoreCase) ? WellKnownFolder.Trash :
					imapFolder.FolderAttributes.Contains("\\Junk", StringComparer.OrdinalIgnoreCase) ? WellKnownFolder.Junk :
					imapFolder.FolderAttributes.Contains("\\Drafts", StringComparer.OrdinalIgnoreCase) ? WellKnownFolder.Drafts :
					imapFolder.FolderAttributes.Contains("\\Sent", StringComparer.OrdinalIgnoreCase) ? WellKnownFolder.Sent :
					(WellKnownFolder?)null;
				talnevanFolder.CanOpen = !imapFolder.FolderAttributes.Contains("\\Noselect", StringComparer.OrdinalIgnoreCase);

				if (imapFolder.FolderAttributes.Contains("\\Noinferiors", StringComparer.OrdinalIgnoreCase))
				{
					talnevanFolder.CanHaveChildren = false;
				}

				// Retrieve parents up the hierarchy
				string folderId = imapFolder.FolderName;

				// Walks up the path, adding each folder to the children list of its parent, until
				// it reaches a root or an ancestor that was already recorded. Example with
				// delimiter '/': "A/B/C" records C under A/B, then A/B under A, and stops at A.
				if (!parents.ContainsKey(folderId))
				{
					while (true)
					{
						string parentId = delimiterIndex == -1 ? null : folderId.Remove(delimiterIndex);

						if (parentId != null)
						{
							if (!childrenIds.TryGetValue(parentId, out List<string> siblingsIds))
							{
								childrenIds[parentId] = siblingsIds = new List<string>();
							}

							siblingsIds.Add(folderId);
						}

						if ((parents[folderId] = parentId) == null || parents.ContainsKey(parentId))
						{
							break;
						}

						folderId = parentId;
						delimiterIndex = folderId.LastIndexOf(imapFolder.HierarchyDelimiter);
						names[folderId] = delimiterIndex == -1 ? folderId : folderId.Substring(delimiterIndex + 1);
					}
				}
			}

			// Ancestors that the server did not list, such as "A" when only "A/B" exists, get
			// placeholder folders that cannot be opened.
			foreach (string missingFolderId in parents.Keys)
			{
				if (!folders.TryGetValue(missingFolderId, out Folder talnevanFolder))
				{
					if (!(Folders?.TryGetValue(missingFolderId, out talnevanFolder) == true))
					{
						talnevanFolder = new Folder(this, missingFolderId);
					}

					folders[missingFolderId] = talnevanFolder;

					talnevanFolder.DisplayName = names[missingFolderId];
					talnevanFolder.CanOpen = false;
				}
			}

			// Set remaining properties, simplifying repeat use
			foreach (var talnevanFolder in folders.Values)
			{
				string parentId = parents[talnevanFolder.Id];
				talnevanFolder.Parent = parentId == null ? null : folders[parentId];

				if (!childrenIds.TryGetValue(talnevanFolder.Id, out List<string> childIds))
				{
					childIds = null;
				}

				IFolder[] children = new IFolder[childIds?.Count ?? 0];

				for (int i = 0; i < children.Length; ++i)
				{
					children[i] = folders[childIds[i]];
				}

				talnevanFolder.Children = new ArraySegment<IFolder>(children);

				if (childIds != null)
				{
					talnevanFolder.CanHaveChildren = true;
				}
			}

			// Folders that were live but no longer exist on the server lose their live state.
			Folder[] disappearedLiveFolders = Folders?.Values.Where(folder => folder.IsLive && !folders.ContainsValue(folder)).ToArray();

			if (disappearedLiveFolders?.Length > 0)
			{
				WithChangedEvents(() =>
					Array.ForEach(disappearedLiveFolders, folder => folder.IsLive = false)
				);
			}

			Debug_Log?.Invoke(this, "IMAP folders: " + string.Join(", ", folders.Values.Select(f => f.CanOpen == false ? $"({f.Id})" : f.Id)));
			return folders;
		}

		private void DetermineWellKnownFolders()
		{
			var determinedWellKnowns = new Dictionary<WellKnownFolder, List<IFolder>>(Enum.GetValues(typeof(WellKnownFolder)).Length);

			foreach (var folder in Folders.Values)
			{
				if (folder.WellKnownType.HasValue)
				{
					if (!determinedWellKnowns.TryGetValue(folder.WellKnownType.Value, out List<IFolder> foldersForThisWellKnown))
					{
						determinedWellKnowns[folder.WellKnownType.Value] = foldersForThisWellKnown = new List<IFolder>(2);
					}

					foldersForThisWellKnown.Add(folder);
				}
			}

			if (WellKnownFolders == null)
			{
				WellKnownFolders = new Dictionary<WellKnownFolder, IFolder[]>(determinedWellKnowns.Count);
			}
			else
			{
				WellKnownFolders.Clear();
			}

			foreach (var folderList in determinedWellKnowns)
			{
				WellKnownFolders[folderList.Key] = folderList.Value.ToArray();
			}

			Debug_Log?.Invoke(this, "WellKnownFolders: " + string.Join("; ", WellKnownFolders.Select(pair => $"{pair.Key}: " + string.Join(", ", pair.Value.Select(f => f.Id)))));
		}

		private void Imap_SetFolder()
		{
			// An empty id is treated as no folder, which closes the selected folder.
			if (OperatingFolderId?.Length == 0)
			{
				OperatingFolderId = null;
			}

			if (OperatingFolderId == null) // Close folder
			{
				Imap_CloseFolder_internal();
				return;
			}

			// Else select folder
			Imap_SelectFolder_internal();
		}

		private void Imap_CloseFolder_internal()
		{
			try
			{
				if (Imap.SelectedFolder == null)
				{
					return;
				}

				Imap.CloseFolder(); // Returns to authentication state after saving seen and deleted flags, purging deleted messages, and reducing session overhead
				Imap_Capability();
			}
			catch (Exception x)
			{
				Debug_Exception?.Invoke(this, x);
				Debug_LogError?.Invoke(this, $"Error in CloseFolder: {x}");
			}
		}

		private void Imap_SelectFolder_internal()
		{
			try
			{
				IMAP_Client_SelectedFolder selectedFolder = Imap.SelectedFolder;

				// Select runs only when a different folder is needed, compared with FolderIdsEqual
				// rather than plain string equality.
				if (selectedFolder == null || !FolderIdsEqual(OperatingFolderId, selectedFolder.Name)) // Work correctly with changed ids
				{
					// ExecutingSelect stays true only for the duration of the SELECT command and
					// is reset even when it throws.
					ExecutingSelect = true;

					try
					{
						Imap.SelectFolder(OperatingFolderId);
					}
					finally
					{
						ExecutingSelect = false;
					}

					Imap_Capability();
				}
			}
			catch (Exception x)
			{
				Debug_Exception?.Invoke(this, x);
				Debug_LogError?.Invoke(this, $"Error in SelectFolder: {x}");
				throw;
			}
		}


		private void Imap_RefreshAllMessages(bool filterSynchronously = false)
		{
			Imap_FetchFullMessageSequence();
			UpdateFilteredMessages(filterSynchronously);
		}

		private void Imap_FetchFullMessageSequence()
		{
			var newSequence = new List<ImapMessage>(Imap.SelectedFolder.MessagesCount + 500);
			int reuseCursor = 0;
			var essentialsMissing = default(List<List<ImapMessage>>);
			var operatingFolder = GetFolder(OperatingFolderId);

			// UIDVALIDITY is kept only when it fits into a uint; otherwise it is null and counts
			// as a change against a stored value.
			uint? uidValidity = Imap.SelectedFolder.UidValidity >= 0 && Imap.SelectedFolder.UidValidity <= uint.MaxValue ? (uint?)Imap.SelectedFolder.UidValidity : null;
			List<ImapMessage> oldSequence = MessageSequence;

			if (oldSequence != null)
			{
				MessageSequence = null;
				ImapMessage firstMessage = oldSequence.FirstOrDefault(message => message != null);

				if (firstMessage == null)
				{
					oldSequence = null;
				}
				else
				{
					// A changed UIDVALIDITY makes the stored UIDs meaningless, so the old sequence
					// is discarded and all headers are fetched again.
					if (uidValidity != firstMessage.UidValidity)
					{
						Debug_Log?.Invoke(this, $"UIDVALIDITY of folder {OperatingFolderId} changed from {firstMessage.UidValidity?.ToString() ?? "none"} to {uidValidity?.ToString() ?? "none"}; refetching all message headers.");
						oldSequence = null;
					}
					else
					{
						// Capacity equals the number of batches, rounded up. Example: 1050
						// messages with a batch size of 500 give 3.
						essentialsMissing = new List<List<ImapMessage>>((Imap.SelectedFolder.MessagesCount + MessageEssentialsFetchBatchSize - 1) / MessageEssentialsFetchBatchSize);

					}
				}
			}

			if (Imap.SelectedFolder.MessagesCount > 0)
			{
				Task lastTask = default;
				Task addTask = default;

				Imap.Fetch(
					false,
					IMAP_t_SeqSet.Parse("1:*"),
					oldSequence == null ?
						new IMAP_t_Fetch_i[] { new IMAP_t_Fetch_i_BodyPeek("HEADER.FIELDS (Message-ID Subject)", -1, -1), new IMAP_t_Fetch_i_Uid(), new IMAP_t_Fetch_i_InternalDate(), new IMAP_t_Fetch_i_Flags(), new IMAP_t_Fetch_i_Rfc822Size() } :
						new IMAP_t_Fetch_i[] { new IMAP_t_Fetch_i_Uid(), new IMAP_t_Fetch_i_InternalDate(), new IMAP_t_Fetch_i_Flags(), new IMAP_t_Fetch_i_Rfc822Size() },
					(s, e) => Imap_ProcessFullSequenceFetchResponse(e.Value, operatingFolder, uidValidity, oldSequence, newSequence, essentialsMissing, ref reuseCursor, ref addTask, ref lastTask)
				);

				// Waits for the last task started by the response handler, so the new sequence is
				// complete before it is published.
				lastTask?.Wait();
			}

			// The sequence has just been fully fetched, so pending desync and new-message markers
			// are obsolete.
			IsMessageSequenceDesynchronized = ExpectingUnchangingExistsResponse = false;
			ChangedMessageCount = null;
			MessageSequence = newSequence;

			if (essentialsMissing != null)
			{
				foreach (var messages in essentialsMissing)
				{
					LastFetchTask = null;

					Imap.Fetch(
						true,
						IMAP_t_SeqSet.Parse(string.Join(",", messages.Select(message => message.Uid))),
						new IMAP_t_Fetch_i[] { new IMAP_t_Fetch_i_BodyPeek("HEADER.FIELDS (Message-ID Subject)", -1, -1) },
						null
					);
				}

				LastFetchTask?.Wait();
				LastFetchTask = null;
			}
		}

		/// <summary>
		/// Handles one FETCH response of the full sequence fetch: puts the message at its sequence
		/// position in newSequence (reusing the old instance when UID, internal date and size are
		/// unchanged, and updating its flags), queues new messages for the essentials fetch when an old
		/// sequence exists, and otherwise parses Message-ID and Subject from the fetched header in a
		/// task chained after lastTask, so the headers are applied in response order.
		/// </summary>
		private void Imap_ProcessFullSequenceFetchResponse(IMAP_r_u response, IFolder operatingFolder, uint? uidValidity, List<ImapMessage> oldSequence, List<ImapMessage> newSequence, List<List<ImapMessage>> essentialsMissing, ref int reuseCursor, ref Task addTask, ref Task lastTask)
		{
			if (!(response is IMAP_r_u_Fetch fetched))
				return;
			// SeqNo is 1-based, so SeqNo 3 fills index 2 of newSequence. A value of 0 or less is skipped.
			int pos = fetched.SeqNo - 1;
			Stream str = fetched.Body?.FirstOrDefault()?.Stream;
			if (pos < 0)
			{
				str?.Dispose();
				return;
			}
			ImapMessage message = null;
			IMAP_t_Fetch_r_i_Uid uidInfo = fetched.UID;
			IMAP_t_Fetch_r_i_Flags flags = fetched.Flags;
			// The UID must fit in uint. Otherwise the message gets no ImapMessage, but its slot is still written as null.
			if (uidInfo == null || uidInfo.UID < 0 || uidInfo.UID > uint.MaxValue)
			{
				str?.Dispose();
				str = null;
			}
			else
			{
				uint uid = unchecked((uint)uidInfo.UID);
				// Both lists are walked in ascending UID order; the cursor only moves forward.
				if (oldSequence != null)
				{
					while (reuseCursor < oldSequence.Count)
					{
						if (oldSequence[reuseCursor] == null || oldSequence[reuseCursor].Uid < uid)
						{
							// This message is no longer present in the mailbox.
							reuseCursor++;
							continue;
						}
						// A new message, or one replaced at this UID (other internal date or size): no reuse.
						if (oldSequence[reuseCursor].Uid != uid ||
							!(oldSequence[reuseCursor].ReceivedDate == fetched.InternalDate?.Date && oldSequence[reuseCursor].Size == fetched.Rfc822Size?.Size))
							break;
						ImapMessage reused = message = oldSequence[reuseCursor];
						WithChangedEvents(() =>
						{
							reused.IsRead = flags?.Flags?.Contains(IMAP_t_MsgFlags.Seen);
							reused.MarkedAsDeleted = flags?.Flags?.Contains(IMAP_t_MsgFlags.Deleted);
						});
						break;
					}
				}
				if (message == null)
				{
					message = new ImapMessage(operatingFolder, uid, uidValidity,
						fetched.InternalDate?.Date, fetched.Rfc822Size?.Size, flags?.Flags?.Contains(IMAP_t_MsgFlags.Seen), flags?.Flags?.Contains(IMAP_t_MsgFlags.Deleted));
					if (oldSequence != null)
					{
						// A new batch starts when none exists or the last one is full.
						if (essentialsMissing.Count == 0 || essentialsMissing[essentialsMissing.Count - 1].Count == MessageEssentialsFetchBatchSize)
							essentialsMissing.Add(new List<ImapMessage>(MessageEssentialsFetchBatchSize));
						essentialsMissing[essentialsMissing.Count - 1].Add(message);
					}
				}
			}
			// If responses skip ahead, the gap is filled with nulls.
			if (newSequence.Count > pos)
				newSequence[pos] = message;
			else
			{
				if (newSequence.Count < pos)
					newSequence.AddRange(Enumerable.Repeat<ImapMessage>(null, pos - newSequence.Count));
				newSequence.Add(message);
			}
			// With an old sequence, Message-ID and Subject of new messages come from the essentials fetch.
			if (oldSequence != null || message == null || str == null)
			{
				str?.Dispose();
				return;
			}
			ImapMessage parsedMessage = message;
			Stream part = str;
			Task previousLastTask = lastTask;
			addTask = lastTask = Task.Run(() =>
			{
				using (part)
				{
					try
					{
						part.Position = 0;
						Mail_Message header = Mail_Message.ParseFromStream(part);
						parsedMessage.SetEssentialInfo(header.MessageID, header.Subject);
					}
					catch
					{
						// Ignore any errors while reading the message.
					}
				}
				previousLastTask?.Wait();
			});
		}
	}
}
