/*
 * Represents one attachment of a message, with its name, size, dates and content id fixed when it
 * is built, and hands the saving or copying of its content to the owning account. Each content
 * operation first runs CheckConnected, which throws InvalidOperationException unless the message's
 * folder is open and the account still maps the message's unique id to this same message object.
 * The IMAP subtype also carries a body section and a transfer-encoding flag.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalviDor.EmailClient {
	public class Attachment : IAttachment, IFileInfo {
		public bool IsInline { get; }
		public string Name { get; }
		public string FileName { get; private set; }
		
		public string FilePath { get { return null; } }
		public string Extension { get; }
		public long? Size { get; }
		public DateTime? CreationDate { get; }
		public DateTime? ModificationDate { get; }
		public DateTime? ReadDate { get; }
		public string ContentId { get; }
		public string ContentIdFixed { get { return MathD.IdToPath(ContentId); } }

		/// <summary>
		/// The setter writes FileName, so after a set the getter returns that value, and Name is
		/// only the fallback while FileName is null. Extension was computed once from the
		/// constructor's filename and does not follow this setter.
		/// </summary>
		public string DisplayName {
			get { return FileName ?? Name; }
			set { FileName = value; }
		}

		public IAccount Account { get; }
		public IMessage Message { get; }
		public bool IsConnected { get { return Message.IsConnected; } }

		public Attachment (IMessage message, bool isInline, string name, string filename, long? size, DateTime? creationDate, DateTime? modificationDate, DateTime? readDate, string contentId) {
			Message = message;
			// Account is read from the message once, here, so a null message throws at this line.
			Account = message.Account;
			IsInline = isInline;
			Name = name;
			FileName = filename;
			Extension = MathD.GetExtension(filename);
			Size = size;
			CreationDate = creationDate;
			ModificationDate = modificationDate;
			ReadDate = readDate;
			//strip the angular brackets of the Content-Id, if present:
			ContentId = (contentId?.Length > 0 && contentId[0] == '<') && (contentId[contentId.Length - 1] == '>') ? contentId.Substring(1, contentId.Length - 2) : contentId;
		}

		/// <summary>
		/// Saves the attachment to a file.
		/// The destination directory must exist, the method doesn't create any directories.
		/// </summary>
		/// <param name="filePath">The destination path of the attachment.</param>
		public void SaveAs (string filePath) {
			CheckConnected(nameof(SaveAs));
			Account.SaveAttachment(this, filePath);
		}

		public IQueuedOperation SaveAsAsync (string filePath) {
			// The check runs before the operation is queued, so a disconnected message throws here
			// instead of inside the returned operation; the message names SaveAs as in the
			// synchronous call.
			CheckConnected(nameof(SaveAs));
			return Account.SaveAttachmentAsync(this, filePath);
		}

		/// <summary>
		/// Copies the attachment content to a stream.
		/// </summary>
		/// <param name="destination">The destination stream. The caller must dispose it himself.</param>
		public void CopyTo (System.IO.Stream destination) {
			CheckConnected(nameof(CopyTo));
			Account.CopyToStream(this, destination);
		}

		public IQueuedOperation CopyToAsync (System.IO.Stream destination) {
			CheckConnected(nameof(CopyTo));
			return Account.CopyToStreamAsync(this, destination);
		}

		private void CheckConnected (string nameOfOperation) {
			if (!Message.Folder.IsOpen)
				throw new InvalidOperationException(nameOfOperation+" requires this Message's Folder being open, i.e. Message.Folder.IsOpen. Try calling Message.Folder.Open first.");
			// The lookup compares by reference, so a different message object with the same
			// UniqueId still fails; it also fails whenever the account does not maintain a message
			// list.
			if (!Account.MaintainsMessageList || Account.GetMessage(Message.UniqueId) != Message)
				throw new InvalidOperationException(nameOfOperation + " requires this Message residing in the open Folder, i.e. IsConnected. Try calling Account.GetFilteredMessages first.");
		}
	}

	public class ImapAttachment : Attachment {
		internal string BodySection { get; }
		internal bool NotContentTransferEncoded { get; }

		internal ImapAttachment (ImapMessage message, bool isInline, string name, string filename, long? size, DateTime? creationDate, DateTime? modificationDate, DateTime? readDate, string contentId, string bodySection, bool notContentTransferEncoded = false)
			 : base(message, isInline, name, filename, size, creationDate, modificationDate, readDate, contentId) {
			BodySection = bodySection;
			NotContentTransferEncoded = notContentTransferEncoded;
		}

		/// <summary>
		/// Formats the attachment's information into a single string.
		/// </summary>
		/// <returns>The string contains file name and content-id.</returns>
		public override string ToString () {
			// With no file name and no content id this yields "No name, No ContentID"; with
			// FileName "a.pdf" and ContentId "x1" it yields "a.pdf, x1".
			return string.Join(", ", FileName ?? "No name", ContentId ?? "No ContentID");
		}
	}
}
