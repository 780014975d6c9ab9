/*
 * Ties one mail's content to a WPF TabItem and to the IMailTab control that renders it. The tab
 * header is an ActionTab built for this tab. The constructor sets every reference before calling
 * Container.Setup, so setup can read them. OverrideContent swaps the content and reruns that
 * setup, and Close hands the tab to its owning MailWindow.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalviDor.EmailClient
{
    public class MailTab
    {
        public TabItem Item { get; private set; }
        public ActionTab ActionTabItem { get; private set; }
        public IMailTab Container { get; private set; }
        public MailContent Content { get; private set; }
        public Window HostWindow { get; set; }
        public MailWindow AssignedMailWindow { get; private set; }

        /// <summary>
        /// Received and Draft are read through Content, so after OverrideContent they follow the
        /// new content.
        /// </summary>
        public MessageReceived Received => Content.Received;
        public MessageDraft Draft => Content.Draft;

        public MailTab(MailContent content, IMailTab mailTab, MailWindow mailWindow, Window hostWindow)
        {
            Content = content;
            ActionTabItem = new ActionTab(this);
            Item = new TabItem()
            {
                Header = ActionTabItem
            };

            Container = mailTab;
            AssignedMailWindow = mailWindow;
            HostWindow = hostWindow;

            // Setup runs last because the container reads Item, ActionTabItem, Draft and
            // AssignedMailWindow from this tab.
            Container.Setup(this);
        }

        public void OverrideContent(MailContent content)
        {
            Content = content;
            Container.Setup(this);
        }

        public void Close()
        {
            // A tab without an assigned window does nothing on Close.
            AssignedMailWindow?.CloseTab(this);
        }
    }
}
