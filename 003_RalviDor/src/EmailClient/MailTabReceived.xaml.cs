/*
 * Shows a received message inside a mail tab. Setup fills the header fields, the attachment bar
 * and the embedded browser from the tab's received message. After that the control reacts to
 * button clicks, link clicks and window resizes. The browser is filled again from the tab's
 * content whenever the message raises Reloaded, which is how the external-content button takes
 * effect. Reply, forward, record and delete actions are passed to MailManager with the underlying
 * message. Long To, Cc and Bcc lists stay on one line with a show-all link until the user expands
 * them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace RalviDor.EmailClient
{
    /// <summary>
    /// Interaction logic for MailTabReceived.xaml
    /// </summary>
    public partial class MailTabReceived : UserControl, IMailTab
    {
        /// <summary>
        /// The host UI handler wraps Browser so the default browser context menu can be switched on
        /// or off from the options, which are read once here.
        /// </summary>
        public MailTabReceived()
        {
            InitializeComponent();

            _wbHandler = new ExternalCode.WebBrowserHostUIHandler(Browser);
            _wbHandler.IsWebBrowserContextMenuEnabled = MailManager.Options.AllowDefaultReceivedContextMenu;

        }

        public MailTab AssignedTab { get; private set; }

        /// <summary>
        /// Nothing in this viewer sets Dirty to true; MailWindow reads it from each tab to decide
        /// whether the window is dirty.
        /// </summary>
        public bool Dirty { get; set; } = false;

        /// <summary>
        /// Setup does nothing unless the tab carries a received message, and AssignedTab then stays
        /// null. The order matters: TextTitle is filled before SetTitle copies it, and the
        /// recipient texts are filled before SetOverflowTextVisibilities measures them.
        /// </summary>
        public void Setup(MailTab tab)
        {
            if(tab == null || tab.Received == null) 
                return;

            AssignedTab = tab;

            AssignedTab.Item.Content = AssignedTab.Container;

            Browser.NavigateToString(AssignedTab.Content.FinalText);

            SetDisplayDate(AssignedTab.Received);

            TextTitle.Text = AssignedTab.Received.Subject ?? String.Empty;
            TextSender.Text = AssignedTab.Received.Sender?.ToString() ?? String.Empty;

            SetAttachments();

            SetTitle();

            // Dispatcher.Invoke refills the browser on the control's UI thread, whichever thread
            // raises Reloaded.
            AssignedTab.Received.Reloaded += delegate 
            {
                Dispatcher.Invoke(delegate
                {
                    ActualizeBrowser();
                });
            };

            // The ShowAll text carries a # placeholder that is replaced by the list count, so a
            // pattern such as "Show all #" with three To addresses becomes "[Show all 3]".
            string more = Localization.MailWindow.ShowAll;


            // With no To addresses the row is collapsed and marked expanded, so
            // SetOverflowTextVisibilities never shows its show-all link; Cc and Bcc below follow
            // the same rule.
            if(AssignedTab.Received.To == null || AssignedTab.Received.To.Count == 0) 
            {
                TextRecipient.Text = String.Empty;
                GridRecipient.Visibility = Visibility.Collapsed;
                _recipientsExpanded = true;
            }
            else
            {
                TextRecipient.Text = String.Join(", ", AssignedTab.Received.To.Select(j => j.ToString()));
                TextOverflowRecipientDisplay.Text = "[" + more.Replace("#", AssignedTab.Received.To.Count.ToString()) + "]";
            }

            if (AssignedTab.Received.Cc == null || AssignedTab.Received.Cc.Count == 0)
            {
                TextCC.Visibility = Visibility.Collapsed;
                TextHeaderCC.Visibility = Visibility.Collapsed;
                CCRow.Visibility = Visibility.Collapsed;
                _ccExpanded = true;
            }
            else
            {
                TextCC.Text = String.Join(", ", AssignedTab.Received.Cc.Select(j => j.ToString()));
                TextOverflowCCDisplay.Text = "[" + more.Replace("#", AssignedTab.Received.Cc.Count.ToString()) + "]";
            }

            if (AssignedTab.Received.Bcc == null || AssignedTab.Received.Bcc.Count == 0)
            {
                TextBCC.Visibility = Visibility.Collapsed;
                TextHeaderBCC.Visibility = Visibility.Collapsed;
                BCCRow.Visibility = Visibility.Collapsed;
                _bccExpanded = true;
            }
            else
            {
                TextBCC.Text = String.Join(", ", AssignedTab.Received.Bcc.Select(j => j.ToString()));
                TextOverflowBCCDisplay.Text = "[" + more.Replace("#", AssignedTab.Received.Bcc.Count.ToString()) + "]";
            }

            SetOverflowTextVisibilities();
        }

        /// <summary>
        /// Prefers the sent date and falls back to the received date; with neither, the date field
        /// is cleared.
        /// </summary>
        private void SetDisplayDate(MessageReceived content)
        {
            if (content == null)
                return;

            var date = content.SentDate ?? content.ReceivedDate;

            if (date.HasValue)
                TextDate.Text = MathD.FormatDynamicDateTime(date.Value);
            else
                TextDate.Text = String.Empty;
        }

        /// <summary>
        /// Rebuilds the attachment bar from scratch with one AttachmentObject per allowed
        /// attachment, so calling it again does not duplicate entries. It also shows the
        /// external-content banner when that content is not marked safe, and shows a notice that
        /// lists the forbidden attachments.
        /// </summary>
        private void SetAttachments()
        {
            AttachmentBar.Children.Clear();

            if (AssignedTab.Received != null)
            {
                if (AssignedTab.Received.AllowedAttachments != null)
                {
                    foreach (var attachment in AssignedTab.Received.AllowedAttachments)
                    {
                        var attachmentObj = new AttachmentObject(AssignedTab, attachment);
                        AttachmentBar.Children.Add(attachmentObj);
                    }
                }

                UnsafeContentFrame.Visibility = AssignedTab.Received.ExternalContentSafe ? Visibility.Collapsed : Visibility.Visible;

                if (AssignedTab.Received.ForbiddenAttachments.Count > 0)
                {
                    // #1 becomes the number of forbidden attachments and #2 their display names
                    // joined with commas.
                    TextHiddenAttachments.Text = Localization.MailWindow.MessageAttachmentsHidden.Replace("#1", AssignedTab.Received.ForbiddenAttachments.Count.ToString()).Replace("#2", string.Join(", ", AssignedTab.Received.ForbiddenAttachments.Select(j => j.DisplayName)));
                    HiddenAttachmentsFrame.Visibility = Visibility.Visible;
                }
                else
                {
                    HiddenAttachmentsFrame.Visibility = Visibility.Collapsed;
                }
            }

            ActualizeAttachmentBarVisibility();
        }

        private void ActualizeAttachmentBarVisibility()
        {
            AttachmentFrame.Visibility = AssignedTab.Received.AllowedAttachments.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Copies the subject into the tab header and the window title, using the new-draft label
        /// when the subject is empty or whitespace.
        /// </summary>
        private void SetTitle()
        {
            if (AssignedTab == null || AssignedTab.ActionTabItem == null)
                return;

            var title = String.IsNullOrWhiteSpace(TextTitle.Text) ? Localization.MailWindow.NewDraft : TextTitle.Text;

            AssignedTab.ActionTabItem.TextTitle.Text = title;
            AssignedTab.AssignedMailWindow.Title = title;
        }

        private void ActualizeBrowser()
        {
            Browser.NavigateToString(AssignedTab.Content.FinalText);
            ActualizeBrowserScrollbar();
        }

        /// <summary>
        /// Sets the loaded document's body overflow to auto through execScript, so the page scrolls
        /// when its content overflows; it runs after every load and after each reload.
        /// </summary>
        private void ActualizeBrowserScrollbar()
        {
            Browser.InvokeScript("execScript", new Object[] { "document.body.style.overflow ='auto'", "JavaScript" });
        }

        public void Close()
        {
            AssignedTab.Close();
        }

        public void WindowSizeChanged()
        {
            SetOverflowTextVisibilities();
        }

        /// <summary>
        /// For each list not yet expanded, shows the show-all link when the text is wider than its
        /// column and hides it otherwise. Hidden keeps the link's space, so the row does not shift.
        /// Example: a 300-pixel column holding 420 pixels of addresses shows the link.
        /// </summary>
        private void SetOverflowTextVisibilities()
        {
            if (!_recipientsExpanded)
                TextOverflowRecipient.Visibility = GridRecipientDef.ActualWidth < TextRecipient.ActualWidth ? Visibility.Visible : Visibility.Hidden;

            if (!_ccExpanded)
                TextOverflowCC.Visibility = CCRowDef.ActualWidth < TextCC.ActualWidth ? Visibility.Visible : Visibility.Hidden;

            if (!_bccExpanded)
                TextOverflowBCC.Visibility = BCCRowDef.ActualWidth < TextBCC.ActualWidth ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Each flag turns true once its list is expanded or found empty and is never reset, so its
        /// overflow link stays off from then on.
        /// </summary>
        bool _recipientsExpanded, _ccExpanded, _bccExpanded;

        private void Record_Click(object sender, RoutedEventArgs e)
        {
            MailManager.TriggerRecordClicked(AssignedTab.Received.Message);
        }

        private void Reply_Click(object sender, RoutedEventArgs e)
        {
            MailManager.ReplyMail(this.Dispatcher, AssignedTab.Received.Message, RalviDor.EmailClient.MailContent.ContentType.Reply, AssignedTab.HostWindow);
        }

        private void ReplyAll_Click(object sender, RoutedEventArgs e)
        {
            MailManager.ReplyMail(this.Dispatcher, AssignedTab.Received.Message, RalviDor.EmailClient.MailContent.ContentType.ReplyAll, AssignedTab.HostWindow);
        }

        private void Forward_Click(object sender, RoutedEventArgs e)
        {
            MailManager.ReplyMail(this.Dispatcher, AssignedTab.Received.Message, RalviDor.EmailClient.MailContent.ContentType.Forward, AssignedTab.HostWindow);
        }

        /// <summary>
        /// Waits for the deletion to finish before closing the tab.
        /// </summary>
        private async void Delete_Click(object sender, RoutedEventArgs e)
        {
            await AssignedTab.Received.Delete();
            Close();
        }

        /// <summary>
        /// Expanding switches the text to wrapping so every address is visible and removes the link
        /// from layout; the Cc and Bcc handlers do the same.
        /// </summary>
        private void TextOverflowRecipient_Click(object sender, RoutedEventArgs e)
        {
            if (_recipientsExpanded)
                return;

            _recipientsExpanded = true;
            TextRecipient.TextWrapping = TextWrapping.Wrap;
            TextOverflowRecipient.Visibility = Visibility.Collapsed;
        }

        private void TextOverflowCC_Click(object sender, RoutedEventArgs e)
        {
            if (_ccExpanded)
                return;

            _ccExpanded = true;
            TextCC.TextWrapping = TextWrapping.Wrap;
            TextOverflowCC.Visibility = Visibility.Collapsed;
        }

        private void TextOverflowBCC_Click(object sender, RoutedEventArgs e)
        {
            if (_bccExpanded)
                return;

            _bccExpanded = true;
            TextBCC.TextWrapping = TextWrapping.Wrap;
            TextOverflowBCC.Visibility = Visibility.Collapsed;
        }

        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            ActualizeBrowserScrollbar();
        }

        ExternalCode.WebBrowserHostUIHandler _wbHandler;

        /// <summary>
        /// Every navigation that has a Uri, such as a link click in the message, is cancelled so
        /// the browser keeps showing the message. Links that are not files open externally through
        /// the file manager, and file links are dropped.
        /// </summary>
        private void Browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri == null)
                return;

            //Handle link click
            e.Cancel = true;

            if (!e.Uri.IsFile)
                MailManager.FileManager.OpenExternalLink(e.Uri);
        }

        /// <summary>
        /// Marks external content safe, hides the banner and reloads the message; the Reloaded
        /// handler added in Setup then refills the browser.
        /// </summary>
        private void ButtonUnsafeContent_Click(object sender, RoutedEventArgs e)
        {
            AssignedTab.Received.ExternalContentSafe = true;
            UnsafeContentFrame.Visibility = AssignedTab.Received.ExternalContentSafe ? Visibility.Collapsed : Visibility.Visible;

            AssignedTab.Received.Reload();
        }

        /// <summary>
        /// Records that the user was warned and hides the notice; the forbidden attachments stay
        /// out of the bar.
        /// </summary>
        private void ButtonHiddenAttachments_Click(object sender, RoutedEventArgs e)
        {
            AssignedTab.Received.WarnedAboutExecutables = true;
            HiddenAttachmentsFrame.Visibility = AssignedTab.Received.WarnedAboutExecutables ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
