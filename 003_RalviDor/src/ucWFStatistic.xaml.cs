using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RalviDor
{
    /// <summary>
    /// Bar chart of the unfinished dictations per user (StatisticViewListing, filled by the tree),
    /// showing the users of the chart list in ValreRia.ini (ChPath/ChartTypist). A bar takes
    /// clicks and dropped files for its user's folder; the context menu switches between count and
    /// minutes, opens the settings and the print preview, and removes a bar.
    /// </summary>
    public partial class ucWFStatistic : UserControl
    {
        private const double BarMaxHeight = 300;
        private const double BarWidth = 60;

        /// <summary>
        /// Starts with counts; ContextMenuAuslastung switches the bars to minutes.
        /// </summary>
        private readonly ContextMenuStatisticIsChecked chartMode = new ContextMenuStatisticIsChecked { ContextMenuAufkommen = true };
        private readonly ContextMenuStatisticHeaderText removeText = new ContextMenuStatisticHeaderText();
        /// <summary>
        /// The list whose ListChanged is subscribed, so the handler can move when the static list
        /// is replaced.
        /// </summary>
        private BindingList<StatisticViewList> listenedList;

        public event ProcessingStatisticKeyDel ProcessingKey;

        public ucWFStatistic()
        {
            InitializeComponent();
            ChartMenu.DataContext = chartMode;
        }

        private string debugName
        {
            get { return "ucWFStatistic"; }
        }

        protected object OnProcessingKey(StatisticHelper.ProcessingWFStatisticKeys processKey, object subKey, object keyValue)
        {
            ProcessingStatisticKeyDel handler = ProcessingKey;
            if (handler != null)
            {
                return handler(processKey, subKey, keyValue);
            }
            return null;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshChart();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Redrawn only when the control becomes visible, not when it is hidden.
            if (IsVisible)
            {
                RefreshChart();
            }
        }

        private void StatisticList_ListChanged(object sender, ListChangedEventArgs e)
        {
            // The tree clears and refills the list; a redraw per change is queued once the tree is
            // done with this dispatcher turn.
            Dispatcher.BeginInvoke(new Action(RefreshChart), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Parent folder of the users' folders, with a trailing backslash; "" without users.
        /// </summary>
        private static string ChartRootPath(IEnumerable<StatisticViewList> statistics)
        {
            // Entries with an empty user name have no user folder and are skipped.
            StatisticViewList first = statistics.FirstOrDefault(s => s.UserName != "");
            if (first == null)
            {
                return "";
            }
            // For example, "C:\Dict\Anna\" becomes "C:\Dict\Anna", then "C:\Dict\"; a path without
            // a backslash gives "".
            string rootPath = first.UserPath;
            if (rootPath.EndsWith("\\")) rootPath = rootPath.Substring(0, rootPath.Length - 1);
            return rootPath.Substring(0, rootPath.LastIndexOf("\\") + 1);
        }

        internal void RefreshChart()
        {
            BindingList<StatisticViewList> statistics = StatisticViewListing.statisticViewListing;
            // Moving the handler stops redraws from a replaced list and never subscribes the same
            // list twice.
            if (statistics != listenedList)
            {
                if (listenedList != null) listenedList.ListChanged -= StatisticList_ListChanged;
                listenedList = statistics;
                if (listenedList != null) listenedList.ListChanged += StatisticList_ListChanged;
            }

            // Cleared before the null check, so a missing list shows an empty chart.
            ChartBars.Children.Clear();
            if (statistics == null)
            {
                return;
            }

            List<StatisticViewList> users;
            // Any error while picking the users is logged and leaves the chart empty.
            try
            {
                string rootPath = ChartRootPath(statistics);
                users = statistics.Where(s => s.UserName != "" && TreeViewHelper.IsFolderInChart(rootPath, s.UserName)).ToList();
            }
            catch (Exception ex)
            {
                DebugFile.SetDebugText(debugName, 16, "RefreshChart", ex.Message, false);
                return;
            }

            bool showMinutes = chartMode.ContextMenuAuslastung;
            // DefaultIfEmpty keeps Max from throwing when no user is in the chart.
            double maxValue = users.Select(s => showMinutes ? s.SumTimeUnfinishedDictations : s.CountUnfinishedDictations).DefaultIfEmpty(0).Max();
            foreach (StatisticViewList user in users)
            {
                ChartBars.Children.Add(CreateBar(user, showMinutes, maxValue));
            }
        }

        private FrameworkElement CreateBar(StatisticViewList user, bool showMinutes, double maxValue)
        {
            double value = showMinutes ? user.SumTimeUnfinishedDictations : user.CountUnfinishedDictations;
            // Only exactly 1 takes the singular, so 0 reads as plural.
            string countText = user.CountUnfinishedDictations + " " + (user.CountUnfinishedDictations == 1 ? Localization.ucWFStatistic.ToolTipDiktat : Localization.ucWFStatistic.ToolTipDiktate);
            string timeText = user.SumTimeUnfinishedDictations + " " + (user.SumTimeUnfinishedDictations == 1 ? Localization.ucWFStatistic.ToolTipMinute : Localization.ucWFStatistic.ToolTipMinuten);

            // The transparent background makes the whole panel take clicks and drops, not just its
            // text and bar.
            var bar = new StackPanel { Width = BarWidth, Margin = new Thickness(6, 0, 6, 0), VerticalAlignment = VerticalAlignment.Bottom, Tag = user, AllowDrop = true, Background = Brushes.Transparent };
            bar.Children.Add(new TextBlock { Text = value.ToString(), HorizontalAlignment = HorizontalAlignment.Center });
            bar.Children.Add(new Border
            {
                Height = maxValue > 0 ? Math.Max(2, BarMaxHeight * value / maxValue) : 2,
                Background = Brushes.SteelBlue,
                Margin = new Thickness(8, 2, 8, 2)
            });
            bar.Children.Add(new TextBlock { Text = user.UserName, HorizontalAlignment = HorizontalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis });
            bar.ToolTip = user.UserName + ": " + countText + ", " + timeText;

            // The user rides on the Tag so RemoveBar_Click knows which bar to remove.
            var removeItem = new MenuItem { Tag = user };
            removeItem.SetBinding(MenuItem.HeaderProperty, new System.Windows.Data.Binding("ContextMenuTextRemoveBarFromStatistic") { Source = removeText });
            removeItem.Click += RemoveBar_Click;
            bar.ContextMenu = new ContextMenu();
            bar.ContextMenu.Items.Add(removeItem);

            bar.MouseLeftButtonUp += Bar_MouseLeftButtonUp;
            bar.DragOver += Bar_DragOver;
            bar.Drop += Bar_Drop;
            return bar;
        }

        private void Bar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StatisticViewList user = (StatisticViewList)((FrameworkElement)sender).Tag;
            // A click sends only the user's folder path.
            OnProcessingKey(StatisticHelper.ProcessingWFStatisticKeys.ColumnClick, "", user.UserPath);
        }

        private void Bar_DragOver(object sender, DragEventArgs e)
        {
            // Only file drops are offered Copy; anything else is refused.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void Bar_Drop(object sender, DragEventArgs e)
        {
            StatisticViewList user = (StatisticViewList)((FrameworkElement)sender).Tag;
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            // A drop without files is left unhandled.
            if (files == null || files.Length == 0)
            {
                return;
            }

            // As in the tree: the kind of the first file decides. Encrypted and sclip packages are
            // the host's to check on the player; sclip packages are imported, documents go to the
            // user's document folder, anything else is a dictation for the user's folder.
            var dropList = new StatisticHelper.DropFilesList { FileList = files.ToList(), FolderPath = user.UserPath };
            // Lower-cased once, so all the checks below ignore case.
            string fileFirst = files[0].ToLower();
            e.Handled = true;
            // This branch needs "\sclip_"; the next one takes any "\sclip" in the path, folder
            // names included.
            if (OptionsHelper.IsPlayer && (fileFirst.IndexOf("\\sclip_") > -1 || fileFirst.EndsWith(".enc")))
            {
                // For the player only the user's folder path is passed, not the files.
                OnProcessingKey(StatisticHelper.ProcessingWFStatisticKeys.PlayerDnDAbo, "", dropList.FolderPath);
            }
            else if (fileFirst.IndexOf("\\sclip") > -1)
            {
                OnProcessingKey(StatisticHelper.ProcessingWFStatisticKeys.ImportSclipDragDrop, "", dropList);
            }
            else if (TreeViewHelper.strArrAllowedDropExtensions.Contains(Path.GetExtension(fileFirst)))
            {
                OnProcessingKey(StatisticHelper.ProcessingWFStatisticKeys.ToDocumentFolder, "", dropList);
            }
            else
            {
                OnProcessingKey(StatisticHelper.ProcessingWFStatisticKeys.DropFiles, "", dropList);
            }
        }

        private void RemoveBar_Click(object sender, RoutedEventArgs e)
        {
            StatisticViewList user = (StatisticViewList)((FrameworkElement)sender).Tag;
            // The root is computed again from the current list, and the user is removed by name
            // under it.
            TreeViewHelper.RemoveFolderFromChart(ChartRootPath(StatisticViewListing.statisticViewListing), user.UserName);
            RefreshChart();
        }

        private void ChartMenu_Click(object sender, RoutedEventArgs e)
        {
            switch (((FrameworkElement)sender).Name)
            {
                case "ContextMenuAufkommen":
                    // Both flags are set, so exactly one mode is checked.
                    chartMode.ContextMenuAufkommen = true;
                    chartMode.ContextMenuAuslastung = false;
                    RefreshChart();
                    break;
                case "ContextMenuAuslastung":
                    chartMode.ContextMenuAufkommen = false;
                    chartMode.ContextMenuAuslastung = true;
                    RefreshChart();
                    break;
                case "ContextMenuSettings":
                    OpenSettings();
                    break;
                case "ContextMenuPrint":
                    PrintChart();
                    break;
            }
        }

        private void OpenSettings()
        {
            // Without a list there is nothing to set, so no dialog opens.
            if (StatisticViewListing.statisticViewListing == null)
            {
                return;
            }
            var settings = new StatisticSettings(StatisticViewListing.statisticViewListing);
            settings.Owner = Window.GetWindow(this);
            // The folder check is switched off for the dialog and back on in finally, even if the
            // dialog throws.
            OnProcessingKey(StatisticHelper.ProcessingWFStatisticKeys.FolderCheckDisabled, "", "");
            try
            {
                settings.ShowDialog();
            }
            finally
            {
                OnProcessingKey(StatisticHelper.ProcessingWFStatisticKeys.FolderCheckEnabled, "", "");
            }
            // Redrawn after the dialog closes so the chart follows its settings.
            RefreshChart();
        }

        private void PrintChart()
        {
            // The bridge makes the chart 1000 px high while the report is built and restores it after.
            OnProcessingKey(StatisticHelper.ProcessingWFStatisticKeys.SetChartHeightForPrint, "print", "");
            try
            {
                // Lays out the changed height before ChartRoot goes into the report.
                UpdateLayout();
                var report = new Infragistics.Windows.Reporting.Report();
                report.Sections.Add(new Infragistics.Windows.Reporting.EmbeddedVisualReportSection(ChartRoot));
                var preview = new StatisticPrintPreview(report);
                preview.Owner = Window.GetWindow(this);
                preview.ShowDialog();
            }
            finally
            {
                // Restores the height even when the preview fails.
                OnProcessingKey(StatisticHelper.ProcessingWFStatisticKeys.SetChartHeightForPrint, "", "");
            }
        }
    }
}
