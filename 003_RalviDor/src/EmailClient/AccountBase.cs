using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace RalviDor.EmailClient {
	public abstract class AccountBase {
		private const string FolderHeader = "in folder ";
		private const string HideMessageHeader = "hide ";
		private const string PreferredAsciiQuoteChars = @"""'`^*,|/\:;._#@&%$?!~=+-";

		/// <summary>
		/// Stores the hidden messages to be loaded from the persistent file, when that is done. When loaded, later calls to
		/// Hide or Clear... should add or remove the changes to this field on top of the persistent file content.
		/// </summary>
		private Dictionary<string, HashSet<HiddenMessageIds>> _HiddenMessageIdsByFolder;
		private Task<Dictionary<string, HashSet<HiddenMessageIds>>> HiddenMessageIdsLoader;

		public string DictationFolderPath { get; set; }

		/// <summary>
		/// Gets the total number of messages hidden in this account, as we learned yet.
		/// This includes messages in folders that are currently not known to exist.
		/// </summary>
		public int HiddenMessageTotal => GetHiddenMessageCount(null);

		/// <summary>
		/// It loads its initial content asynchronously, hence this getter may return different contents with later calls,
		/// and it is not thread-safe.
		/// </summary>
		protected Dictionary<string, HashSet<HiddenMessageIds>> HiddenMessageIdsByFolder {
			get {
				// Until the loader task has stored its result, this blocks on the task's Result;
				// once _HiddenMessageIdsByFolder is set, the task is no longer consulted.
				return _HiddenMessageIdsByFolder ?? HiddenMessageIdsLoader?.Result ?? _HiddenMessageIdsByFolder;
			}
		}

		/// <summary>
		/// One file per user is shared by all accounts, since the path does not depend on the
		/// account; entries are grouped only by folder id.
		/// </summary>
		private string PersistentHiddenMessagesFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "EmailClient.hide");

		protected AccountBase () {
			//Start the async loading of hidden message ids into the Dictionary HiddenMessageIdsByFolder.
			//Effects of later adds or removes are applied to _HiddenMessageIdsByFolder directly, regardless whether HiddenMessageIdsLoader has finished
			HiddenMessageIdsLoader = Task.Run(() => {
				// The field is assigned before the loader is cleared, so a getter that sees
				// HiddenMessageIdsLoader as null already finds the loaded dictionary.
				_HiddenMessageIdsByFolder = LoadPersistentHiddenMessages();
				HiddenMessageIdsLoader = null;
				return _HiddenMessageIdsByFolder;
			});
		}

		/// <summary>
		/// Gets the number of messages hidden for a given folder.
		/// </summary>
		/// <param name="folderId"><see cref="IFolder.Id"/> of the queried folder, or <c>null</c> to count over all folders of this account.</param>
		/// <returns>The number of messages hidden for the given folder, as we know it</returns>
		/// <remarks><paramref name="folderId"/> may not equal the <see cref="IFolder.Id"/> of an existing folder of this account. In that case, <c>0</c> is returned.</remarks>
		public int GetHiddenMessageCount (string folderId) {
			if (folderId == null)
				return HiddenMessageIdsByFolder.Values.Sum(hidden => hidden.Count);
			else {
				return HiddenMessageIdsByFolder.TryGetValue(folderId, out var hidden) ?
					hidden.Count :
					0;
			}
		}

		/// <summary>
		/// Checks, whether a message has been hidden before.
		/// This check uses some higher level message-identification, that the email client uses for identifying the same message,
		/// as that message is found again in another connection. It doesn't work with hiding a message in one account, and knowing
		/// it in another.
		/// </summary>
		/// <param name="message">The <c>IMessage</c> to query, or <c>null</c>, which causes <c>false</c> to be returned simply.</param>
		/// <returns>Whether the message was hidden before or not; <c>false</c> is returned, when <paramref name="message"/> is <c>null</c></returns>
		public bool IsHidden (IMessage message) {
			// A null message, a message without a folder, or a folder with no hidden set all yield
			// false, because the null-conditional chain ends in null and null == true is false.
			return GetHiddenMessageIds(message?.Folder?.Id)?.Contains(new HiddenMessageIds(message)) == true;
		}

		/// <summary>
		/// Hides <paramref name="messages"/> from future GetFilteredMessages calls, at least in the account, they belong to.
		/// It does not check whether <paramref name="messages"/> is a subset of <paramref name="folder"/>.
		/// Check this yourself, if you need such a check.
		/// </summary>
		/// <param name="messages">The <c>IMessage</c> objects to hide.</param>
		/// <param name="folder">The folder that <paramref name="messages"/> was listed in by <see cref="IFolder.GetFilteredMessages"/>.</param>
		public void HideMessages (IEnumerable<IMessage> messages, IFolder folder) {
			// Returns early for null or empty input, so an empty call neither writes to the file
			// nor raises HiddenMessagesChanged.
			if (messages?.Any() != true)
				return;

			var messageDescriptions = new List<HiddenMessageDescription>(messages.Count());

			if (HiddenMessageIdsByFolder.TryGetValue(folder.Id, out var hiddenIds)) {
				//Add all new hidden message ids to hiddenIds, and keep only the messages that were not hidden before:
				messages = messages.Where(m => {
					var desc = new HiddenMessageDescription(m);
					if (!hiddenIds.Add(desc.Ids))
						return false;
					messageDescriptions.Add(desc);
					return true;
				}).ToList();
			} else {
				// A folder with no entry yet takes every message; duplicates inside messages
				// collapse in the HashSet, but each still adds a description, so the file can get
				// duplicate lines.
				HiddenMessageIdsByFolder[folder.Id] = new HashSet<HiddenMessageIds>(
					messages.Select(m => {
						var desc = new HiddenMessageDescription(m);
						messageDescriptions.Add(desc);
						return desc.Ids;
					}));
			}
			// Nothing reaches the file or the change event when every message was already hidden.
			if (!messages.Any())
				return;

			AddPersistentHiddenMessages(messageDescriptions, folder);
			HiddenMessagesChanged(folder.Id, hiddenMessagesAdded: messages);
		}

		/// <summary>
		/// Clears a list of hidden messages in a folder specified by <paramref name="folder"/>.
		/// </summary>
		/// <param name="folder">The folder whose hidden messages are to be cleared.</param>
		public void ClearHiddenMessages (IFolder folder) {
			ClearHiddenMessages(folder.Id);
		}

		/// <summary>
		/// Clears a list of hidden messages in a folder specified by <paramref name="folderId"/>.
		/// </summary>
		/// <param name="folderId">The folder whose hidden messages are to be cleared.</param>
		public void ClearHiddenMessages (string folderId) {
			// Remove returning false means nothing was hidden for that folder, so the file and
			// event are left alone.
			if (!HiddenMessageIdsByFolder.Remove(folderId))
				return;

			RemovePersistentHiddenMessages(folderId);
			HiddenMessagesChanged(folderId);
		}

		/// <summary>
		/// Clears the hidden messages in all folders of this account and deletes the persistent file.
		/// </summary>
		public void ClearAllHiddenMessages () {
			if (HiddenMessageIdsByFolder.Count == 0)
				return;
			HiddenMessageIdsByFolder.Clear();
			// A null folder id deletes the whole persistent file instead of rewriting it.
			RemovePersistentHiddenMessages(null);
			HiddenMessagesChanged(null);
		}

		/// <summary>
		/// The way for subclasses to make actions after changes are made to HiddenMessageIdsByFolder,
		/// that must be reflected by the account object graph or shown to the user in any way.
		/// </summary>
		/// <param name="folderId"><see cref="IFolder.Id"/> of the folder, the messages are to be hidden in or cleared in, or <c>null</c> if present or past hidden messages concern multiple folders.</param>
		/// <param name="hiddenMessagesAdded">The newly added hidden messages, or <c>null</c> if all the messages hidden in that folder before have been cleared.</param>
		/// <param name="hiddenMessagesRemoved">The formerly hidden messages that are not hidden any longer, or <c>null</c> if all the messages were cleared.</param>
		protected abstract void HiddenMessagesChanged (string folderId, IEnumerable<IMessage> hiddenMessagesAdded = null, IEnumerable<IMessage> hiddenMessagesRemoved = null);

		protected HashSet<HiddenMessageIds> GetHiddenMessageIds (string folderId) {
			return folderId != null && HiddenMessageIdsByFolder.TryGetValue(folderId, out var hiddenSet) ?
				hiddenSet :
				null;
		}

		/// <summary>
		/// Two ids are equal when their MessageIds match; only when both MessageIds are null do the
		/// unique id name (case-insensitive) and the unique id decide.
		/// </summary>
		protected class HiddenMessageIds : IEquatable<HiddenMessageIds> {
			public string MessageId;
			public string UniqueId;
			public string UniqueIdName;

			public HiddenMessageIds (IMessage message) {
				MessageId = message.MessageId;
				UniqueId = message.UniqueId;
				UniqueIdName = message.UniqueIdName;
			}

			public HiddenMessageIds () { }

			public void SetUniqueId (string name, string id) {
				UniqueIdName = name;
				UniqueId = id;
			}

			public bool Equals (HiddenMessageIds other) {
				return other != null &&
					string.Equals(MessageId, other.MessageId) &&
					(MessageId != null ||
						(string.Equals(UniqueIdName, other.UniqueIdName, StringComparison.OrdinalIgnoreCase) &&
						string.Equals(UniqueId, other.UniqueId)));
			}

			public override bool Equals (object obj) {
				return obj is HiddenMessageIds other &&
					Equals(other);
			}

			/// <summary>
			/// The hash follows Equals: MessageId alone when present, otherwise the upper-cased
			/// name combined with the unique id, so names differing only in case still hash the
			/// same.
			/// </summary>
			public override int GetHashCode () {
				if (MessageId != null)
					return MessageId.GetHashCode();
				else
					return (UniqueIdName?.ToUpperInvariant().GetHashCode() ?? 0) ^ (UniqueId?.GetHashCode() ?? 0);
			}
		}

		protected class HiddenMessageDescription {
			public HiddenMessageIds Ids;
			public string SupplementalInfo;

			public HiddenMessageDescription (IMessage message) {
				Ids = new HiddenMessageIds(message);

				//Compose a trimmed `comment' line from the message's Receiver fields and Date:
				string receiver = FirstAddress(message.To);
				string receiverDescription = receiver;
				if (!string.IsNullOrEmpty(receiver))
					receiverDescription = "To:" + receiverDescription;
				else if (!string.IsNullOrEmpty(receiver = FirstAddress(message.Cc)))
					receiverDescription = "CC:" + receiver;
				else if (!string.IsNullOrEmpty(receiver = FirstAddress(message.Bcc)))
					receiverDescription = "BCC:" + receiver;

				// The index of each entry matches a row of InfoCircumfixes; entries that are null
				// or empty are skipped together with their prefix and suffix.
				var info = new string[] {
					(DateTime.Now).ToString(),
					message.Subject,
					FirstAddress(new[] { message.Sender }.Concat(message.From ?? Enumerable.Empty<EmailAddress>())),
					receiverDescription,
					message.Date == default(DateTime) ?
						null :
						message.Date.ToString()
				};
				// Example: a message with subject Report sent to a@b gives something like
				// Hidden:<now> "Report" To:a@b, with a space between columns.
				SupplementalInfo = string.Join(" ",
					from i in Enumerable.Range(0, info.Length)
					where !string.IsNullOrEmpty(info[i])
					select InfoCircumfixes[i, 0] + info[i] + InfoCircumfixes[i, 1]);
			}

			private string FirstAddress (IEnumerable<EmailAddress> addresses) {
				return addresses?.FirstOrDefault(a => a != null && !string.IsNullOrEmpty(a.Address))?.Address;
			}

			static readonly string[,] InfoCircumfixes = new string[,] {
				//Prefix and suffix strings for joined columns.
				//The SupplementalInfo will have columns separated by a space.
				{ "Hidden:", "" },
				{ "\"", "\"" },
				{ "From:", "" },
				{ "", "" }, //receiver description begins with a label already.
				{ "Date:", "" }
			};
		}

		/// <summary>
		/// Reads lines of the form in folder &lt;id&gt;[\t"name"]: followed by hide
		/// [&lt;MessageId&gt;] [name=qId][\tinfo]. A missing or unreadable file gives an empty
		/// dictionary.
		/// </summary>
		private Dictionary<string, HashSet<HiddenMessageIds>> LoadPersistentHiddenMessages () {
			Dictionary<string, HashSet<HiddenMessageIds>> loaded = new Dictionary<string, HashSet<HiddenMessageIds>>();
			try {
				using (StreamReader file = new StreamReader(PersistentHiddenMessagesFilePath)) {
					string folderId = null;
					HashSet<HiddenMessageIds> hiddenMessagesInFolders = null;
					int countOrphanHiddenMessages = 0;//messages read, that we don't know the folders for.

					for (;;) {
						string line = file.ReadLine();
						if (line == null)
							break;
						string folderIdInLine = ParseFolderId(line);
						if (folderIdInLine != null) {
							folderId = folderIdInLine;
							// A folder header that appears again continues the set already loaded
							// for that folder.
							if (!loaded.TryGetValue(folderId, out hiddenMessagesInFolders))
								hiddenMessagesInFolders = null;
							continue;
						} else if (!line.StartsWith(HideMessageHeader, StringComparison.OrdinalIgnoreCase)) {
							//Lines that we don't understand are simply ignored, no error issued.
							continue;
						} else if (folderId == null) {
							//This shouldn't happen.
							++countOrphanHiddenMessages;
							continue;
						}

						int tabPos = line.IndexOf('\t');
						string temp=(tabPos==-1?
							line.Substring(HideMessageHeader.Length) :
							line.Substring(HideMessageHeader.Length, tabPos-HideMessageHeader.Length)
							).Trim();
						HiddenMessageIds ids = new HiddenMessageIds();
						// temp[0] throws on a line of only hide and blanks; that exception falls
						// to the outer catch and ends loading with the entries read so far.
						if (temp[0] == '<') {
							tabPos = temp.IndexOf('>');
							if (tabPos == -1)
								continue;
							ids.MessageId = temp.Substring(1, tabPos - 1);
							temp = temp.Substring(tabPos+1).Trim();
						}
						tabPos = temp.IndexOf('=');
						if (tabPos >= 0) {//an Id in the form namespace=quotedId-printout (no angle brackets):
							if (tabPos > 0)
								ids.UniqueIdName = temp.Remove(tabPos);
							temp = temp.Substring(tabPos+1);
							if (temp.Length > 0) {
								// The first character after = is the quote; the id runs up to its
								// next occurrence, as written by QuoteWithAnyChar.
								tabPos = temp.IndexOf(temp[0], 1);
								if (tabPos == -1)
									continue;
								ids.UniqueId = temp.Substring(1, tabPos - 1);
								temp = temp.Substring(tabPos+1).Trim();
							}
						}

						// Lines with neither a message id nor a unique id are dropped, since they
						// could never match a message.
						if (ids.MessageId == null && ids.UniqueId == null) {
							continue;
						} else if (hiddenMessagesInFolders == null) {
							//There isn't yet a list of Ids for this folder.
							loaded[folderId] = hiddenMessagesInFolders =
								new HashSet<HiddenMessageIds> { ids };
						} else if (hiddenMessagesInFolders.Contains(ids)) {
							//This id is already present in hiddenMessagesInFolders, so all that's left to do is to complete
							//one of the matching ids, if possible.
							HiddenMessageIds current = hiddenMessagesInFolders.First(ids.Equals);
							//Maybe the newly read instance has better info than the one already present.
							if (current.UniqueId == null && ids.UniqueId != null)
								current.SetUniqueId(ids.UniqueIdName, ids.UniqueId);
							else if (current.UniqueIdName == null && ids.UniqueIdName != null && current.UniqueId == ids.UniqueId)
								current.UniqueIdName = ids.UniqueIdName;
							//Or maybe they're just the same, in that case we don't take any action.
						} else {
							//Just add a new, at least partly complete ids.
							hiddenMessagesInFolders.Add(ids);
						}
					}
				}
			} catch (FileNotFoundException) {
			} catch (Exception) {
			}
			return loaded;
		}

		private void AddPersistentHiddenMessages (IEnumerable<HiddenMessageDescription> messages, IFolder folder) {
			// Descriptions without any id are filtered out, and the file is untouched if none
			// remain.
			if ((messages = messages.Where(m => m?.Ids != null && (m.Ids.MessageId != null || m.Ids.UniqueId != null))).Any()) {
				try {
					using (var fileReplacer = PrepareModifyingPersistentHiddenMessages()) {
						//Copy over until the header of the desired folder is found, and insert the new entries right after it,
						//or append a new folder header, if there is none.
						if (fileReplacer.CopyLinesWhile(line => ParseFolderId(line) != folder.Id) == null)
							fileReplacer.Destination.WriteLine($"{FolderHeader}{folder.Id}{(string.IsNullOrEmpty(folder.DisplayName) ? "" : "\t\"" + folder.DisplayName + "\"")}:");
						else
							fileReplacer.CopyLines(1);

						foreach (var msgDesc in messages)
							fileReplacer.Destination.WriteLine("hide" +
								(msgDesc.Ids.MessageId == null ? "" : $" <{msgDesc.Ids.MessageId}>") +
								(msgDesc.Ids.UniqueId == null ? "" : $" {msgDesc.Ids.UniqueIdName}=" + QuoteWithAnyChar(msgDesc.Ids.UniqueId)) +
								(msgDesc.SupplementalInfo == null ? "" : '\t' + msgDesc.SupplementalInfo));

						//Copy the rest of the file and complete the file replacement.
						fileReplacer.CopyAllLines();

						FinishModifyingPersistentHiddenMessages(fileReplacer);
					}
				} catch (Exception) {
				}
			}
		}

		private void RemovePersistentHiddenMessages (string folderId) {
			try {
				if (folderId == null)
					FileSystemHelper.LoggedFileDelete(PersistentHiddenMessagesFilePath, "EmailClient.AccountBase.RemovePersistentHiddenMessages");
				else {
					using (var fileReplacer = PrepareModifyingPersistentHiddenMessages()) {
						// Alternates copying up to the next header for folderId and dropping that
						// header with all following lines until a header of another folder, so
						// every section for folderId is removed.
						while (fileReplacer.CopyLinesWhile(line => ParseFolderId(line) != folderId) != null &&
							fileReplacer.DropLinesWhile(line => ParseFolderId(line)?.Equals(folderId) != false) != null);
						FinishModifyingPersistentHiddenMessages(fileReplacer);
					}
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// When the file does not exist, CreateNew writes it directly with an empty source;
		/// otherwise the old file is read while a .copy file is written and later swapped in.
		/// </summary>
		private TextCopyOperation PrepareModifyingPersistentHiddenMessages () {
			StreamReader source = null;
			StreamWriter destination = null;
			try {
				try {
					destination = new StreamWriter(new FileStream(PersistentHiddenMessagesFilePath, FileMode.CreateNew, FileAccess.Write));
					return new TextCopyOperation(TextReader.Null, destination);
				} catch {
					//The following code is executed, if the file at PersistentHiddenMessagesFilePath already exists.
					destination?.Dispose();
					destination = null;
					source = new StreamReader(PersistentHiddenMessagesFilePath);
					destination = new StreamWriter(new FileStream(PersistentHiddenMessagesFilePath + ".copy", FileMode.Create, FileAccess.Write));
					return new TextCopyOperation(source, destination);
				}
			} catch {
				source?.Dispose();
				destination?.Dispose();
				// Disposes whatever was opened before rethrowing, so a failed setup leaves no open
				// handle on either file.
				throw;
			}
		}

		private void FinishModifyingPersistentHiddenMessages (TextCopyOperation operation) {
			// The name is read before Dispose, since the stream is closed afterwards.
			string copyfilePath = (operation.Destination as StreamWriter)?.BaseStream is FileStream fs ? fs.Name : null;
			operation.Dispose();
			// Only a .copy destination gets swapped; when the file was created directly, no move
			// is needed.
			if (copyfilePath?.Equals(PersistentHiddenMessagesFilePath, StringComparison.OrdinalIgnoreCase) == false) {
				FileSystemHelper.LoggedFileDelete(PersistentHiddenMessagesFilePath, "EmailClient.AccountBase.FinishModifyingPersistentHiddenMessages");
				FileSystemHelper.LoggedFileMove(copyfilePath, PersistentHiddenMessagesFilePath, "EmailClient.AccountBase.FinishModifyingPersistentHiddenMessages");
			}
		}

		private static string ParseFolderId (string line) {
			// A header must start with in folder and end with a colon; an optional tab starts the
			// display name, which is not part of the id.
			if (!line.StartsWith(FolderHeader, StringComparison.OrdinalIgnoreCase) ||
				line[line.Length - 1] != ':')
				return null;

			int tabpos = line.IndexOf('\t');
			return line.Substring(
				FolderHeader.Length,
				(tabpos == -1 ? line.Length - 1 : tabpos) - FolderHeader.Length
				).Trim();
		}

		/// <summary>
		/// Quote the given string with a character, that doesn't occur in the string itself.
		/// The characters of PreferredAsciiQuoteChars are tried first, in their order, then any other printable character.
		/// The only goal for this function is to find a quote character that doesn't occur in the string, and not to
		/// guarantee endless nesting in different styles.
		/// </summary>
		/// <param name="text">The string to qote</param>
		/// <returns>The string with the first quote character that was known to not occur inside the text.</returns>
		private static string QuoteWithAnyChar (string text) {
			foreach (char quote in PreferredAsciiQuoteChars)
				if (!text.Contains(quote))
					return quote + text + quote;

			//This is quite inefficient, and should only be used when no practical bracketing is found:
			for (int c = '!'; c <= char.MaxValue; c++) {
				char quote = (char)c;
				if ((c >= 127 ? //and there isn't a use for quote characters in ASCII control and extended ASCII ranges.
						!char.IsControl(quote) && !char.IsWhiteSpace(quote) && !char.IsSeparator(quote) && !char.IsSurrogate(quote) :
						!PreferredAsciiQuoteChars.Contains(quote)) &&
					!text.Contains(quote))
					return quote + text + quote;
			}
			throw new NotSupportedException("text is unquotable with any character (assumedly because it contains all the characters).");
		}

		private class TextCopyOperation : IDisposable {
			public TextReader Source {
				get { return _source; }
				private set { _source = value; }
			}
			public TextWriter Destination {
				get { return _destination; }
				private set { _destination = value; }
			}
			public bool IsDisposed {
				get { return Source == null && Destination == null; }
			}

			public TextCopyOperation (TextReader source, TextWriter destination) {
				Source = source;
				Destination = destination;
			}

			public void Dispose () {
				Interlocked.Exchange(ref _source, null)?.Dispose();
				Interlocked.Exchange(ref _destination, null)?.Dispose();
			}

			public string CopyLinesWhile (Predicate<string> condition) {
				// One line of lookahead is kept in NextSourceLine, so the line that stopped a copy
				// or drop is not lost and is seen by the next call.
				NextSourceLine = NextSourceLine ?? Source.ReadLine();
				while (NextSourceLine != null) {
					if (!condition(NextSourceLine))
						return NextSourceLine;

					Destination.WriteLine(NextSourceLine);
					NextSourceLine = Source.ReadLine();
				}
				return null;
			}

			public int CopyLines (int count) {
				if (count <= 0 || (NextSourceLine ?? (NextSourceLine = Source.ReadLine())) == null)
					return 0;

				int counter = 0;
				do {
					Destination.WriteLine(NextSourceLine);
					// Clearing the lookahead after each written line keeps it from being written
					// twice.
					NextSourceLine = null;
					if (++counter >= count)
						break;
					NextSourceLine = Source.ReadLine();
				} while (NextSourceLine != null);
				return counter;
			}

			public int CopyAllLines () {
				int counter = 0;
				NextSourceLine = NextSourceLine ?? Source.ReadLine();
				while (NextSourceLine != null) {
					Destination.WriteLine(NextSourceLine);
					++counter;
					NextSourceLine = Source.ReadLine();
				}
				return counter;
			}

			public string DropLinesWhile (Predicate<string> condition) {
				NextSourceLine = NextSourceLine ?? Source.ReadLine();
				while (NextSourceLine != null) {
					if (!condition(NextSourceLine))
						return NextSourceLine;

					NextSourceLine = Source.ReadLine();
				}
				return null;
			}

			public int DropLines (int count) {
				if (count <= 0)
					return 0;

				// A pending lookahead line counts as one dropped line.
				int counter = NextSourceLine == null ? 0 : 1;
				NextSourceLine = null;
				while (counter < count && Source.ReadLine() != null)
					++counter;
				return counter;
			}

			public int DropAllLines () {
				int counter = NextSourceLine == null ? 0 : 1;
				NextSourceLine = null;
				while (Source.ReadLine() != null)
					++counter;
				return counter;
			}

			private TextReader _source;
			private TextWriter _destination;

			private string NextSourceLine;
		}
	}
}
