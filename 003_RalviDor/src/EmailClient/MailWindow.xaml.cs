/*
 * Holds one or more mail tabs in a tab control, keeping the _tabs list in step with TabCon's items
 * and tracking the active tab. Tabs are added, replaced in place, or swapped for a tab of the
 * other kind. The window closes itself through MailManager once no tab is left, except while such
 * a swap is under way. Tab headers show only while more than one tab is open. The window also
 * closes when its host window closes, and it passes resizes on to each tab after a 200 ms pause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace RalviDor.EmailClient
{
    /// <summary>
    /// Interaction logic for MailWindow.xaml
    /// </summary>
    public partial class MailWindow : Window
    {
        public bool Initiated { get; private set; }

        /// <summary>
        /// True when any tab's container reports unsaved changes.
        /// </summary>
        public bool Dirty => _tabs.Find(j => j.Container.Dirty) != null;

        public MailTab ActiveTab { get; set; }

        public IReadOnlyList<MailTab> Tabs => _tabs;

        List<MailTab> _tabs = new List<MailTab>();
        bool _visibilityStatus = true;
        /// <summary>
        /// Cleared only during a swap in SetTab, so removing the last tab there does not close the
        /// window.
        /// </summary>
        bool _closeIfZeroTabs = true;

        /// <summary>
        /// Waits 200 ms for resizing to settle; System.Timers.Timer raises Elapsed on a thread-pool
        /// thread, which is why ResizingDone goes through the dispatcher.
        /// </summary>
        System.Timers.Timer resizeTimer = new System.Timers.Timer(200);

        public MailWindow()
        {
            InitializeComponent();

            resizeTimer.Elapsed += ResizingDone;

            this.Focus();
        }

        /// <summary>
        /// Runs only once, so host windows passed to later AddTab or SetTab calls are ignored;
        /// SetHostWindow can still change the host directly.
        /// </summary>
        private void Initiate(Window hostWindow, bool doVisibilityCheck)
        {
            if (Initiated)
                return;

            Initiated = true;

            if (doVisibilityCheck)
                CheckTabVisibility();

            SetHostWindow(hostWindow);
        }

        /// <summary>
        /// Detaches from the previous host's Closed event before attaching to the new one, so the
        /// old host closing no longer closes this window; passing null only detaches.
        /// </summary>
        public void SetHostWindow(Window hostWindow)
        {
            if (_hostWindow != null)
                _hostWindow.Closed -= OnHostWindowClosed;

            if (hostWindow == null)
            {
                _hostWindow = null;
                return;
            }

            _hostWindow = hostWindow;

            foreach (var tab in _tabs)
            {
                tab.HostWindow = hostWindow;
            }

            _hostWindow.Closed += OnHostWindowClosed;
        }

        private Window _hostWindow;

        public MailTab AddTab(MailContent content, Window hostWindow, bool setFocus = true)
        {
            if (content == null)
                return null;

            IMailTab containerControl;

            // Response content opens in a draft editor, and any other content opens in the
            // received-message viewer.
            if (content.IsResponse)
                containerControl = new MailTabDraft();
            else
                containerControl = new MailTabReceived();

            var tab = new MailTab(content, containerControl, this, hostWindow);

            TabCon.Items.Add(tab.Item);

            // The count is checked before the tab joins _tabs, so the first tab is always focused
            // even when setFocus is false.
            if (setFocus || _tabs.Count == 0)
                FocusTab(tab);

            _tabs.Add(tab);

            // When the item unloads, OnTabClosed drops the tab from _tabs.
            tab.Item.Unloaded += OnTabClosed;

            // A second tab may turn the headers on; if the overall state did not change, only the
            // new item is given the current visibility.
            CheckTabVisibility(tab);

            // Visibility was just handled, so Initiate skips its own check.
            Initiate(hostWindow, false);

            return tab;
        }

        public MailTab SetTab(MailContent content, Window hostWindow)
        {
            if (content == null)
                return null;

            if (_tabs.Count == 0)
                return AddTab(content, hostWindow);

            // The target is the tab already showing this content, else the active tab, else the
            // last tab.
            var tabNew = _tabs.FirstOrDefault(j => j.Content == content) ?? ActiveTab ?? _tabs[_tabs.Count - 1];

            // Content of the same kind reuses the tab, for example a received message replacing
            // another received message through OverrideContent.
            if((tabNew.Content.IsReceived && content.IsReceived) || (tabNew.Content.IsResponse && content.IsResponse))
            {
                tabNew.OverrideContent(content);

                FocusTab(tabNew);

                Initiate(hostWindow, true);
            }
            else
            {
                // With one received tab and draft content, CloseTab would leave zero tabs and
                // close the window, so auto-close is held off until the new tab exists and
                // Actualize then checks again.
                _closeIfZeroTabs = false;

                CloseTab(tabNew);
                tabNew = AddTab(content, hostWindow);

                _closeIfZeroTabs = true;

                Actualize();
            }

            // On the replace path this returns the newly added tab.
            return tabNew;
        }

        public MailTab SetSingleTab(MailContent content, MessageDraft draft, Window hostWindow)
        {
            if (content == null && draft == null)
                return null;

            if (content == null)
                content = new MailContent(draft);

            // With zero or one tab, SetTab already leaves a single tab.
            if (_tabs.Count <= 1)
                return SetTab(content, hostWindow);

            CloseAllTabsExceptOne();
            return SetTab(content, hostWindow);
        }

        public void CloseWindow()
        {
            MailManager.CloseWindow(this);
        }

        public void CloseTab(MailTab tab)
        {
            TabCon.Items.Remove(tab.Item);
            _tabs.Remove(tab);

            // Closing the active tab moves focus to the last remaining tab.
            if (ActiveTab == tab)
                FocusTabLast();

            CheckTabVisibility();

            Actualize();
        }

        public void CloseAllTabs()
        {
            TabCon.Items.Clear();
            _tabs.Clear();
            CheckTabVisibility();
            Actualize();
        }

        public void CloseAllTabsExceptOne()
        {
            if (_tabs.Count <= 1)
                return;

            var lastTab = ActiveTab ?? _tabs[_tabs.Count - 1];

            // Walks the items backwards because removing an item shifts the later indices; the tab
            // kept is the active one, else the last.
            for (int i = TabCon.Items.Count - 1; i >= 0; i--)
            {
                var tabItem = TabCon.Items[i] as TabItem;
                if (tabItem != null && tabItem != lastTab.Item)
                {
                    _tabs.Remove(_tabs.Find(j => j.Item == tabItem));
                    TabCon.Items.Remove(tabItem);
                }
            }

            Actualize();
        }

        /// <summary>
        /// Closes the window when either collection is empty, unless a swap has suspended this.
        /// </summary>
        private void Actualize()
        {
            if (_closeIfZeroTabs)
            {
                if (_tabs.Count == 0 || TabCon.Items.Count == 0)
                {
                    CloseWindow();
                }
            }
        }

        public void SetBottomBarText(string text)
        {
        }

        public void FocusTab(MailTab tab)
        {
            TabCon.SelectedItem = tab.Item;
            SetActiveTab(tab);
        }

        /// <summary>
        /// Matches by MessageId; tabs without a received message never match.
        /// </summary>
        public bool Contains(IMessage message)
        {
            foreach (var j in _tabs)
            {
                if (j.Received?.Message != null && j.Received.Message.MessageId == message.MessageId)
                    return true;
            }

            return false;
        }

        public bool Contains(Predicate<IMessage> predicate)
        {
            foreach (var j in _tabs)
            {
                if (j.Received?.Message != null && predicate.Invoke(j.Received.Message))
                    return true;
            }

            return false;
        }

        public MailTab FindTab(IMessage message)
        {
            return _tabs.Find(j => j.Received?.Message != null && j.Received.Message.MessageId == message.MessageId);
        }

        public MailTab FindTab(Predicate<IMessage> predicate)
        {
            return _tabs.Find(j => j.Received?.Message != null && predicate.Invoke(j.Received.Message));
        }

        private void CheckTabVisibility()
        {
            SetTabVisibility(_tabs.Count > 1);
        }

        private void CheckTabVisibility(MailTab tab)
        {
            if (!SetTabVisibility(_tabs.Count > 1))
                tab.Item.Visibility = _visibilityStatus ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Returns false and leaves the items alone when the state is unchanged; only a change
        /// updates every tab item.
        /// </summary>
        private bool SetTabVisibility(bool status)
        {
            if (_visibilityStatus == status)
                return false;

            _visibilityStatus = status;

            foreach (var tab in _tabs)
            {
                tab.Item.Visibility = status ? Visibility.Visible : Visibility.Collapsed;
            }

            return true;
        }

        private void FocusTabLast()
        {
            if (_tabs.Count == 0)
                return;

            var tabNew = _tabs.Last();

            TabCon.SelectedItem = tabNew.Item;
            SetActiveTab(tabNew);
        }

        private void SetActiveTab(MailTab tab)
        {
            if (tab == null)
                return;

            ActiveTab = tab;
        }

        /// <summary>
        /// A selection with no matching tab gives null, which SetActiveTab ignores, so the previous
        /// active tab is kept.
        /// </summary>
        private void TabCon_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tab = (sender as TabControl).SelectedItem as TabItem;

            SetActiveTab(_tabs.Find(j => j.Item == tab));
        }

        private void OnHostWindowClosed(object sender, EventArgs e)
        {
            Close();
        }

        private void OnTabClosed(object sender, EventArgs e)
        {
            var tabItem = sender as TabItem;
            if (tabItem == null)
                return;

            var tab = _tabs.Find(j => j.Item == tabItem);
            _tabs.Remove(tab);
        }

        /// <summary>
        /// Restarting the timer on each size change means ResizingDone fires only after 200 ms
        /// without further resizing.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            resizeTimer.Stop();
            resizeTimer.Start();
        }

        /// <summary>
        /// Stops the timer so it fires once per resize burst, then notifies every tab on the UI
        /// thread.
        /// </summary>
        void ResizingDone(object sender, System.Timers.ElapsedEventArgs e)
        {
            resizeTimer.Stop();
            this.Dispatcher.Invoke(delegate 
            {
                _tabs.ForEach(delegate(MailTab j)
                {
                    j.Container.WindowSizeChanged();
                });
            });
        }
    }
}
