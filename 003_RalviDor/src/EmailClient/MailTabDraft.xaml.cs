/*
 * Edits one outgoing mail inside a tab. Setup copies the tab's draft into the recipient fields,
 * the subject, the HTML editor and the attachment bar, and SendMail copies them back before
 * sending through the user account. The draft's attachment lists and the children of AttachmentBar
 * are kept in step: each add or remove updates both and then the frame's visibility. Editor events
 * route image insertion, file drops and attachment requests into these methods. Inline images keep
 * their file path in the editor until GetFixedHtml swaps it for a cid reference at send time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

using RalviDor.Localization;
using HtmlAgilityPack;
using Smith.WPF.HtmlEditor;

namespace RalviDor.EmailClient
{
    public partial class MailTabDraft : UserControl, IMailTab
    {
        public MailTab AssignedTab { get; private set; }

        public enum SendMode { Normal, PlainTextOnly, HtmlTextOnly }

        public List<IAttachment> Attachments { get; private set; } = new List<IAttachment>();

        /// <summary>
        /// Not set here, so it starts as Normal, the enum's first value; SendMail reads it to
        /// decide which bodies to fill.
        /// </summary>
        public SendMode OptionSendMode { get; set; }
        public bool Dirty { get; set; }

        public MailTabDraft()
        {
            InitializeComponent();

            // Editor toolbar and drag-and-drop actions are routed to this control's dialogs and
            // attachment handling.
            Editor.ImageInserted += InsertImageDialog;
            Editor.ExternalImageInserted += InsertExternalImage;
            Editor.AttachmentInserted += StartAttachmentDialog;
            Editor.ObjectDropped += OnObjectDropped;

            // Read once at construction, so changing DebugMode later does not show or hide
            // DisplayHtml.
            if (MailManager.Options.DebugMode)
                DisplayHtml.Visibility = Visibility.Visible;
        }

        public void Setup(MailTab tab)
        {
            // Returning here leaves AssignedTab unset, and the methods below dereference it.
            if (tab == null || tab.Draft == null) return;

            AssignedTab = tab;
            // The tab item's body becomes this tab's container control.
            AssignedTab.Item.Content = AssignedTab.Container;

            // Addresses are joined with ", ", so two addresses become "a@x, b@y"; a null or empty
            // list gives an empty field.
            TextRecipient.Text = AssignedTab.Draft.To == null || AssignedTab.Draft.To.Count() == 0 ? string.Empty : string.Join(", ", AssignedTab.Draft.To.Select(j => j.ToString()));
            TextCC.Text = AssignedTab.Draft.Cc == null || AssignedTab.Draft.Cc.Count() == 0 ? string.Empty : string.Join(", ", AssignedTab.Draft.Cc.Select(j => j.ToString()));
            TextBCC.Text = AssignedTab.Draft.Bcc == null || AssignedTab.Draft.Bcc.Count() == 0 ? string.Empty : string.Join(", ", AssignedTab.Draft.Bcc.Select(j => j.ToString()));
            TextTitle.Text = AssignedTab.Draft.Subject ?? string.Empty;
            // The editor is filled from Content.FinalText, not from the draft's HtmlText.
            Editor.ContentHtml = AssignedTab.Content.FinalText;

            SetTitle();
            SetAttachments();
        }

        public void Close()
        {
            AssignedTab.Close();
        }

        private void SetTitle()
        {
            if (AssignedTab == null || AssignedTab.ActionTabItem == null) return;

            // A blank or whitespace subject falls back to the localized new-draft title, which is
            // used for both the tab header and the window.
            string windowTitle = string.IsNullOrWhiteSpace(TextTitle.Text) ? Localization.MailWindow.NewDraft : TextTitle.Text;

            AssignedTab.ActionTabItem.TextTitle.Text = windowTitle;
            AssignedTab.AssignedMailWindow.Title = windowTitle;
        }

        /// <summary>
        /// Only the recipient field is checked before anything is written to the draft.
        /// </summary>
        public async void SendMail()
        {
            if (!CanSend())
            {
                MessageDialog messageDialog = new MessageDialog();
                messageDialog.ShowMessage(Localization.MailWindow.MessageIncompleteDraft, Localization.MailWindow.MessageIncompleteDraftTitle, false);
                return;
            }

            // Normal fills both bodies, HtmlTextOnly keeps only HTML and PlainTextOnly keeps only
            // plain text; the unused body is set to null.
            if (OptionSendMode == SendMode.Normal || OptionSendMode == SendMode.HtmlTextOnly)
            {
                AssignedTab.Draft.HtmlText = GetFixedHtml();
            }
            else
            {
                AssignedTab.Draft.HtmlText = null;
            }

            if (OptionSendMode == SendMode.Normal || OptionSendMode == SendMode.PlainTextOnly)
            {
                AssignedTab.Draft.PlainText = Editor.ContentText;
            }
            else
            {
                AssignedTab.Draft.PlainText = null;
            }

            AssignedTab.Draft.HtmlCharset = MailConstants.DEFAULT_ENCODING;
            AssignedTab.Draft.Subject = TextTitle.Text;
            // Recipients are reparsed from the text fields here, so edits to these fields reach
            // the draft only when sending.
            AssignedTab.Draft.To = MathD.ParseMailAddresses(TextRecipient.Text);
            AssignedTab.Draft.Cc = MathD.ParseMailAddresses(TextCC.Text);
            AssignedTab.Draft.Bcc = MathD.ParseMailAddresses(TextBCC.Text);
            // When the tab holds a received message, ReplyTo is set to the same value as To.
            if (AssignedTab.Received != null) AssignedTab.Draft.ReplyTo = AssignedTab.Draft.To;

            try
            {
                await AssignedTab.Draft.PrepareForSendingAsync();
                // If UserAccount is null, the awaited expression is null, which throws and is
                // reported by the catch below.
                await MailManager.UserAccount?.SendMessageAsync(AssignedTab.Draft).Task;
                // The tab closes only after a successful send, so on failure the draft stays open
                // for another try.
                AssignedTab.Close();
            }
            catch (Exception e)
            {
                MessageDialog messageDialog = new MessageDialog();
                // The "#" in the localized message is replaced with the exception text.
                messageDialog.ShowMessage(Localization.MailWindow.MessageSendMailError.Replace("#", e.Message), Localization.MailWindow.MessageSendMailErrorTitle, false);
                DebugFile.SetDebugText("EmailClient", 1024, "MailTabDraftSendMail", e.Message, false);
            }
        }

        private bool CanSend()
        {
            // Whitespace-only recipient text counts as empty; subject and body may be blank.
            if (string.IsNullOrWhiteSpace(TextRecipient.Text)) return false;
            return true;
        }

        public void AddAttachment(string path)
        {
            if (path == null) return;
            AddAttachment(new DraftAttachment.FromFile(path));
        }

        public void AddAttachment(DraftAttachment attachment)
        {
            // An attachment already in the list is skipped, and the size is read from the file on
            // each add.
            if (attachment == null || AssignedTab.Draft.AttachmentsList.Contains(attachment)) return;
            attachment.Size = MathD.GetFileSize(attachment.FilePath);
            AssignedTab.Draft.AttachmentsList.Add(attachment);

            // The bar item gets this control's remove method so it can remove itself from the
            // draft and the bar.
            AttachmentObject attachmentObject = new AttachmentObject(AssignedTab, attachment, RemoveAttachment);
            AttachmentBar.Children.Add(attachmentObject);

            ActualizeAttachmentBarVisibility();
        }

        /// <summary>
        /// A bar item may wrap either a file attachment or an attachment info, so both draft lists
        /// are checked.
        /// </summary>
        public void RemoveAttachment(AttachmentObject attachmentObj)
        {
            if (attachmentObj == null) return;

            if (attachmentObj.DraftAttachment != null)
            {
                AssignedTab.Draft.AttachmentsList.Remove(attachmentObj.DraftAttachment);
            }
            if (attachmentObj.AttachmentInfo != null)
            {
                AssignedTab.Draft.AttachmentInfosList.Remove(attachmentObj.AttachmentInfo);
            }

            AttachmentBar.Children.Remove(attachmentObj);

            ActualizeAttachmentBarVisibility();
        }

        public void RemoveAttachment(DraftAttachment attachment)
        {
            if (attachment == null) return;
            AssignedTab.Draft.AttachmentsList.Remove(attachment);

            // Children are copied first because the loop removes from the collection it walks;
            // every bar item for this attachment is removed.
            foreach (var child in AttachmentBar.Children.Cast<object>().ToList())
            {
                if (child is AttachmentObject bar && bar.DraftAttachment == attachment)
                {
                    AttachmentBar.Children.Remove(bar);
                }
            }

            ActualizeAttachmentBarVisibility();
        }

        /// <summary>
        /// Clears both attachment lists and the bar, but not the draft's inline images.
        /// </summary>
        public void ClearAttachments()
        {
            AssignedTab.Draft.AttachmentsList.Clear();
            AssignedTab.Draft.AttachmentInfosList.Clear();
            AttachmentBar.Children.Clear();
            ActualizeAttachmentBarVisibility();
        }

        /// <summary>
        /// Rebuilds the bar from the draft without changing its lists: infos first, then file
        /// attachments with their sizes refreshed.
        /// </summary>
        private void SetAttachments()
        {
            AttachmentBar.Children.Clear();
            if (AssignedTab.Draft != null)
            {
                foreach (AttachmentInfo info in AssignedTab.Draft.AttachmentInfosList)
                {
                    AttachmentBar.Children.Add(new AttachmentObject(AssignedTab, info, RemoveAttachment));
                }
                foreach (var attachment in AssignedTab.Draft.AttachmentsList)
                {
                    attachment.Size = MathD.GetFileSize(attachment.FilePath);
                    AttachmentBar.Children.Add(new AttachmentObject(AssignedTab, attachment, RemoveAttachment));
                }
            }
            ActualizeAttachmentBarVisibility();
        }

        private void ActualizeAttachmentBarVisibility()
        {
            AttachmentFrame.Visibility = AttachmentBar.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// For example, an inline attachment with path C:\img\a.png and ContentId
        /// "&lt;abc@host&gt;" turns an img src containing "C:/img/a.png" into "cid:abc@host". The
        /// slash-replaced path matches sources written as file URIs.
        /// </summary>
        private string GetFixedHtml()
        {
            if (Editor.ContentHtml == null) return null;

            // A null result from wrapping ends here with no HTML body.
            string wrappedHtml = MailConverter.WrapHtml(Editor.ContentHtml);
            if (wrappedHtml == null) return null;

            HtmlHandler editDocument = new HtmlHandler();
            editDocument.Load(wrappedHtml ?? string.Empty);

            foreach (var attachment in AssignedTab.Draft.HtmlInlineAttachments)
            {
                if (attachment.FilePath != null)
                {
                    editDocument.SetValues("img", "src", j => j.Contains(attachment.FilePath) || j.Contains(attachment.FilePath.Replace('\\', '/')), "cid:" + attachment.ContentId?.Trim('<', '>'));
                }
            }

            return editDocument.Text;
        }

        private void StartAttachmentDialog()
        {
            // A null or empty selection adds nothing.
            List<string> paths = MailManager.FileManager.AskForSourcePaths(Dispatcher, Localization.MailWindow.AskAddAttachmentsTitle, null);
            if (paths != null && paths.Count > 0)
            {
                paths.ForEach(j => AddAttachment(j));
            }
        }

        private void OnObjectDropped(Uri obj)
        {
            if (obj == null || !obj.IsFile) return;

            string path = obj.LocalPath;
            string extension = MathD.GetExtension(path);
            // Dropped files whose extension is in IMAGE_EXTENSIONS are inserted inline; all other
            // files become attachments.
            if (extension != null && MailConstants.IMAGE_EXTENSIONS.Contains(extension))
            {
                InsertImage(path);
            }
            else
            {
                AddAttachment(obj.LocalPath);
            }
        }

        private void InsertImageDialog()
        {
            List<string> paths = MailManager.FileManager.AskForSourcePaths(Dispatcher, Localization.MailWindow.AskInsertImageTitle, null);
            if (paths == null) return;

            foreach (var path in paths)
            {
                InsertImage(path);
            }
        }

        public void InsertImage(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return;

            // The file name comes from the URI string, so "C:\pics\cat.png" yields "cat.png" for
            // the title and alt text.
            Uri fileURI = new Uri(path, UriKind.RelativeOrAbsolute);
            BitmapImage image = new BitmapImage(fileURI);
            string fileName = Path.GetFileName(fileURI.ToString());

            // The image is shown at its pixel size with 2 pixels of spacing and no border.
            Smith.WPF.HtmlEditor.ImageObject imageObject = new Smith.WPF.HtmlEditor.ImageObject()
            {
                ImageUrl = fileURI.ToString(),
                Image = image,
                OriginalWidth = image.PixelWidth,
                OriginalHeight = image.PixelHeight,
                Width = image.PixelWidth,
                Height = image.PixelHeight,
                Alignment = ImageAlignment.Default,
                HorizontalSpace = 2,
                VerticalSpace = 2,
                BorderSize = 0,
                TitleText = fileName,
                AltText = fileName
            };

            HtmlEditingExtension.InsertImage(Editor.Document, imageObject);

            // The inline attachment gets an id from MessageDraft.CreateMessageId; at send time
            // GetFixedHtml replaces the file URI with its content id.
            DraftAttachment.FromFile fileAttachment = new DraftAttachment.FromFile(path, MessageDraft.CreateMessageId(MailManager.UserAccount));
            if (!AssignedTab.Draft.HtmlInlineAttachments.Contains(fileAttachment))
            {
                AssignedTab.Draft.HtmlInlineAttachmentsList.Add(fileAttachment);
            }
        }

        private void InsertExternalImage()
        {
        }

        /// <summary>
        /// The tab header and window title follow the subject as it is typed.
        /// </summary>
        private void TextTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetTitle();
        }

        public void WindowSizeChanged()
        {

        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Send_Click(object sender, RoutedEventArgs e)
        {
            SendMail();
        }

        private void Debug_Click(object sender, RoutedEventArgs e)
        {
            // Wraps the editor's HTML in blank lines before printing it.
            DebugPrinter.Print("\n\n" + Editor.ContentHtml + "\n\n");
        }

        /// <summary>
        /// Disposes the draft when the control unloads after its tab was closed. Switching to
        /// another tab unloads the control too, while the tab and its draft stay open.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // If the tab has no window, the comparison is not true, so the draft is disposed as if
            // the tab were closed.
            if (AssignedTab.AssignedMailWindow?.Tabs.Contains(AssignedTab) != true)
                AssignedTab.Draft?.Dispose();
        }
    }
}
