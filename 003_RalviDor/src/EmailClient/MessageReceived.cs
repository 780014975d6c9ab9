/*
 * Wraps a received mail message and its body for display, exposing the message's headers and
 * addresses and producing a cleaned HTML view. Attachments are split on construction into allowed
 * and forbidden lists by executable extension. Display preparation loads the HTML into
 * HtmlTextHandler, decides whether external images may be shown, then rewrites the HTML: charset
 * meta values, script removal, external image suppression and cid: links pointed at locally saved
 * inline attachments. Inline attachments are written to a per-message temp folder and recorded in
 * the parent MailContent, so SetParent must be called before preparing for display. Equality is by
 * MessageId.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace RalviDor.EmailClient;

public class MessageReceived : IEquatable<MessageReceived>
{
	public MailContent Content { get; private set; }

	public IMessage Message { get; private set; }

	public IMessageBody Body { get; private set; }

	public string? MessageId => Message?.MessageId;

	public string? MessageIdFixed => Message?.MessageIdFixed;

	public string? Subject => Message?.Subject;

	public string? PlainText => Body?.PlainText;

	public string? HtmlText => Body?.HtmlText;

	public bool? IsRead => Message?.IsRead;

	public HtmlHandler? HtmlTextHandler { get; } = new HtmlHandler();

	public bool ExternalContentSafe { get; set; }

	public bool WarnedAboutExecutables { get; set; }

	/// <summary>
	/// Falls back from the de facto sender to Sender, then to the first From address.
	/// </summary>
	public EmailAddress? Sender => Message?.DeFactoSender ?? Message?.Sender ?? From?[0];

	public IReadOnlyList<EmailAddress>? From => Message?.From;

	public IReadOnlyList<EmailAddress>? To => Message?.To;

	public IReadOnlyList<EmailAddress>? ReplyTo => Message?.ReplyTo;

	public IReadOnlyList<EmailAddress>? Cc => Message?.Cc;

	public IReadOnlyList<EmailAddress>? Bcc => Message?.Bcc;

	public DateTime? SentDate => Message?.SentDate;

	public DateTime? ReceivedDate => Message?.ReceivedDate;

	public IReadOnlyList<IAttachment>? Attachments => Message?.Attachments;

	public IReadOnlyList<IAttachment>? InlineAttachments => Message?.InlineAttachments;

	public IReadOnlyList<IAttachment>? AllAttachments => Message?.AllAttachments;

	public List<IAttachment> AllowedAttachments { get; set; } = new List<IAttachment>();

	public List<IAttachment> ForbiddenAttachments { get; set; } = new List<IAttachment>();

	public event Action? Reloaded;

	public MessageReceived(IMessage message, IMessageBody body)
	{
		Message = message;
		Body = body;
		SetupAttachments();
	}

	public void SetParent(MailContent content)
	{
		Content = content;
	}

	private void SetupAttachments()
	{
		// No attachments: both lists are left empty.
		if (Attachments == null || Attachments.Count == 0)
		{
			AllowedAttachments = new List<IAttachment>();
			ForbiddenAttachments = new List<IAttachment>();
			return;
		}
		List<IAttachment> attachments = Attachments.ToList();
		if (!MailManager.Options.HideExecutableAttachments)
		{
			AllowedAttachments = attachments;
			ForbiddenAttachments = new List<IAttachment>();
		}
		else
		{
			// The extension match ignores case, so ".EXE" and ".exe" are both hidden; everything
			// not allowed ends up in ForbiddenAttachments.
			AllowedAttachments = attachments.Where((IAttachment j) => !MailConstants.KNOWN_EXECUTABLE_EXTENSIONS.Any((string k) => k.Equals(j.Extension, StringComparison.OrdinalIgnoreCase))).ToList();
			ForbiddenAttachments = attachments.Except(AllowedAttachments).ToList();
		}
	}

	/// <summary>
	/// Rebuilds the HTML and has the parent prepare its texts before Reloaded is raised.
	/// </summary>
	public void Reload()
	{
		GenerateHtmlText();
		Content?.PrepareTexts();
		this.Reloaded?.Invoke();
	}

	public async Task Delete()
	{
		// In debug mode only a dialog is shown and nothing is deleted.
		if (MailManager.Options.DebugMode)
		{
			new MessageDialog().ShowMessage("DebugMode enabled: Command to delete this message received.", "Delete E-Mail", false, 1, null, 3);
		}
		else
		{
			await Message.Account.DeleteMessagesAsync(new IMessage[1] { Message }).Task;
		}
	}

	/// <summary>
	/// Builds the HTML at once, then saves inline attachments in the background; when there are
	/// any, Reload runs afterwards so cid: links are rewritten to the saved files.
	/// </summary>
	public void PrepareForDisplay()
	{
		PrepareForDisplayCommon();
		if (InlineAttachments.Count > 0)
		{
			SaveInlineAttachments(Reload);
		}
		else
		{
			SaveInlineAttachments();
		}
	}

	/// <summary>
	/// Awaits the saves first, so the single HTML pass can already link to the saved files.
	/// </summary>
	public async Task PrepareForDisplayAsync()
	{
		await SaveInlineAttachmentsAsync();
		PrepareForDisplayCommon();
	}

	private void PrepareForDisplayCommon()
	{
		HtmlTextHandler.Load(HtmlText);
		// Once true it stays true; otherwise it becomes true when image warnings are ignored or no
		// img src lacks "cid:", meaning every image is inline.
		ExternalContentSafe = ExternalContentSafe || MailManager.Options.IgnoreImageWarnings || !HtmlTextHandler.HasValue("img", "src", (string j) => !j.Contains("cid:", StringComparison.OrdinalIgnoreCase));
		GenerateHtmlText();
	}

	private void GenerateHtmlText()
	{
		// Reloads from the original HtmlText, so each pass starts from the unmodified body rather
		// than a previous rewrite.
		HtmlTextHandler.Load(HtmlText);
		FixCharset();
		RemoveScriptTags();
		if (!ExternalContentSafe)
		{
			ReplaceExternalImages();
		}
		FixInlineAttachmentLinks();
	}

	private void SaveInlineAttachments(Action? onDone = null)
	{
		// Fire-and-forget: onDone runs on the thread-pool thread after all saves finish.
		Task.Run(async delegate
		{
			await SaveInlineAttachmentsAsync();
			onDone?.Invoke();
		});
	}

	private async Task SaveInlineAttachmentsAsync()
	{
		if (InlineAttachments == null || InlineAttachments.Count == 0)
		{
			return;
		}
		// Skips attachments already recorded in Content.TempAttachments and keeps only .eml files
		// or listed extensions, unless all extensions are allowed.
		IEnumerable<IAttachment> attachments = from j in InlineAttachments.Where((IAttachment j) => Content.TempAttachments.FirstOrDefault((AttachmentInfo k) => k.Equals(j)) == null)
			where MailManager.Options.AllowAllTempAttachmentExtensions || j.Extension.Equals(".eml", StringComparison.OrdinalIgnoreCase) || MailManager.Options.AllowedTempAttachmentExtensions.Contains(j.Extension)
			select j;
		if (attachments.Count() == 0)
		{
			return;
		}
		foreach (IAttachment item in attachments)
		{
			// Files go under the system temp path in ValreRiaMail/MessageIdFixed, or a "sub"
			// folder when that id is null.
			await ExtractImage(item, Path.Combine(Path.GetTempPath(), "ValreRiaMail", MessageIdFixed ?? "sub"));
		}
	}

	private async Task ExtractImage(IAttachment attachment, string tempDirPath)
	{
		if (attachment != null && !string.IsNullOrWhiteSpace(tempDirPath))
		{
			// The target is tempDir/ContentId/DisplayName; both parts come from the message, so
			// the result is checked to stay inside tempDir.
			string text = Path.Combine(tempDirPath, attachment.ContentId, attachment.DisplayName);
			if (!IsInsideDirectory(text, tempDirPath))
			{
				return;
			}
			if (text != null && MathD.CreateDirectories(Path.GetDirectoryName(text)) != null)
			{
				AttachmentInfo attachmentInfo = MailManager.FileManager.AddAttachmentInfo(attachment, text, temporary: true);
				if (!Content.TempAttachments.Contains(attachmentInfo))
				{
					Content.TempAttachments.Add(attachmentInfo);
				}
				// Skips writing when the mode is not Always, the file exists, its extension is not
				// forced to overwrite, and either the mode is not OnlyIfOld or the file is no
				// older than OldThreshold. E.g. OnlyIfOld, a file one hour old and a one-day
				// threshold: the file is kept as is.
				if (MailManager.Options.TempAttachmentSaveMode != MailOptions.TempAttachmentMode.Always && MathD.FileExists(text) && !MailManager.Options.TempAttachmentAlwaysOverwriteExtensions.Contains(attachmentInfo.Extension) && (MailManager.Options.TempAttachmentSaveMode != MailOptions.TempAttachmentMode.OnlyIfOld || DateTime.UtcNow - new FileInfo(text).LastWriteTimeUtc <= MailManager.Options.OldThreshold))
				{
					return;
				}
				await attachment.SaveAsAsync(text).Task;
			}
		}
	}

	private static bool IsInsideDirectory(string filePath, string directoryPath)
	{
		// The appended separator stops a sibling such as C:\Temp\MailX from matching the base
		// C:\Temp\Mail; the comparison ignores case.
		string baseDir = Path.GetFullPath(directoryPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		return Path.GetFullPath(filePath).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
	}

	private void FixCharset()
	{
		HtmlTextHandler.SetValues("meta", "content", (string j) => ReplaceCharset(j));
	}

	private void RemoveScriptTags()
	{
		HtmlTextHandler.RemoveTags("script");
	}

	private void FixInlineAttachmentLinks()
	{
		foreach (AttachmentInfo attachment in MailManager.FileManager.AttachmentInfos)
		{
			// Each known attachment's cid: reference in an img src is replaced by its saved file
			// path.
			HtmlTextHandler.SetValues("img", "src", (string j) => j.Contains("cid:" + attachment.ContentId, StringComparison.OrdinalIgnoreCase), attachment.FilePath);
		}
	}

	private void RemoveAllImages()
	{
		HtmlTextHandler.RemoveTags("img");
	}

	private void RemoveInternalImages()
	{
		HtmlTextHandler.RemoveTags("img", "src", (string j) => j.Contains("cid:", StringComparison.OrdinalIgnoreCase));
	}

	private void RemoveExternalImages()
	{
		HtmlTextHandler.RemoveTags("img", "src", (string j) => !j.Contains("cid:", StringComparison.OrdinalIgnoreCase));
	}

	private void ReplaceExternalImages()
	{
		// Non-cid sources get the literal text "null", so the external image is not loaded.
		HtmlTextHandler.SetValues("img", "src", (string j) => !j.Contains("cid:", StringComparison.OrdinalIgnoreCase), "null");
	}

	public bool Equals(MessageReceived? other)
	{
		// Two messages whose MessageId are both null count as equal.
		return other != null && MessageId == other.MessageId;
	}

	public override bool Equals(object? obj)
	{
		if (obj is MessageReceived other)
		{
			return Equals(other);
		}
		return false;
	}

	public override int GetHashCode()
	{
		return -1521134295 + EqualityComparer<string>.Default.GetHashCode(MessageId);
	}

	public static bool operator ==(MessageReceived? a, MessageReceived? b)
	{
		// With a null a, the result is true only when b is also null.
		return a?.Equals(b) ?? ((object)b == null);
	}

	public static bool operator !=(MessageReceived? a, MessageReceived? b)
	{
		return !(a == b);
	}

	internal static string ReplaceCharset(string text)
	{
		// Each space-separated token starting with "charset" is replaced wherever it occurs, e.g.
		// "text/html; charset=ISO-8859-1" becomes "text/html; charset=UTF-8".
		string[] parts = text.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string part in parts)
		{
			if (part.StartsWith("charset", StringComparison.OrdinalIgnoreCase))
			{
				text = text.Replace(part, "charset=UTF-8");
			}
		}
		return text;
	}
}
