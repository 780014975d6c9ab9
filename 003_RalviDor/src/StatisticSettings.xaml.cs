/*
 * Lets the user choose which statistics appear in the chart list. The incoming view list becomes
 * an observable collection bound to the grid. Each entry is marked visible when its user name
 * matches a folder in the chart list stored under the common parent folder. Clicking a row toggles
 * that flag, and Save writes the visible names back under the parent folder, derived the same way
 * from the first entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace RalviDor
{
    public partial class StatisticSettings : System.Windows.Window
    {
        /// <summary>
        /// Stays null until InitializeStatisticList gets a non-empty list; ButtonSave_Click checks
        /// for this.
        /// </summary>
        private ObservableCollection<StatisticFolderList> statisticFolderList { get; set; }

        public StatisticSettings(BindingList<StatisticViewList> thisStatistic)
        {
            InitializeComponent();
            
            InitializeStatisticList(thisStatistic);
        }

        public void InitializeStatisticList(BindingList<StatisticViewList> thisStatistic)
        {
            // An empty list leaves the collection null and the grid without a DataContext.
            if (thisStatistic.Count() > 0)
            {
                string rootPath = "";
                statisticFolderList = new ObservableCollection<StatisticFolderList>();

                foreach (StatisticViewList oneStatistic in thisStatistic)
                {
                    // Entries with an empty user name are skipped entirely.
                    if (oneStatistic.UserName != "")
                    {
                        // The parent folder comes from the first named entry only. For example,
                        // "C:\\Stats\\Anna\\" becomes "C:\\Stats\\Anna" and then "C:\\Stats\\". A
                        // path without a backslash yields "", so the next named entry tries again.
                        if (rootPath == "")
                        {
                            rootPath = oneStatistic.UserPath;

                            if (rootPath.EndsWith("\\")) rootPath = rootPath.Substring(0, rootPath.Length - 1); // remove trailing backslash
                            rootPath = rootPath.Substring(0, rootPath.LastIndexOf("\\") + 1); // remove last folder


                        }

                        // This is read again for every entry, always with the same parent folder
                        // once it is set.
                        List<string> ChartListFolders = TreeViewHelper.GetFoldersInChartList(rootPath);

                        string StatisticUnfinishedTime = "";
                        string StatisticUnfinishedCount = "";

                        if (oneStatistic.CountUnfinishedDictations > 0)
                        {
                            // A count of 1 takes the singular label and 3 the plural. The time
                            // text is added only when there are unfinished dictations and their
                            // summed time is above zero.
                            StatisticUnfinishedCount = oneStatistic.CountUnfinishedDictations.ToString() + " " + (oneStatistic.CountUnfinishedDictations > 1 ? RalviDor.Localization.ucWFStatistic.ToolTipDiktate : RalviDor.Localization.ucWFStatistic.ToolTipDiktat);

                            if (oneStatistic.SumTimeUnfinishedDictations > 0)
                                StatisticUnfinishedTime = oneStatistic.SumTimeUnfinishedDictations.ToString() + " " + (oneStatistic.SumTimeUnfinishedDictations > 1 ? RalviDor.Localization.ucWFStatistic.ToolTipMinuten : RalviDor.Localization.ucWFStatistic.ToolTipMinute);
                        }

                        // Matching ignores case, so a folder "anna" marks the user "Anna" visible.
                        statisticFolderList.Add(new StatisticFolderList { StatisticName = oneStatistic.UserName, StatisticFolder = oneStatistic.UserPath, IsVisible = (ChartListFolders.Where(s => s.ToLower() == oneStatistic.UserName.ToLower()).Count() > 0 ? true : false), StatisticUnfinishedCount =StatisticUnfinishedCount, StatisticUnfinishedTime = StatisticUnfinishedTime });
                    }
                }

                this.statisticItemsVisibilityGrid.DataContext = statisticFolderList;
            }
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            string rootPath = "";
            List<string> ChartlistFolders = new List<string>();

            // The first item's folder is the first named entry's UserPath, so the trimming below
            // gives the same parent folder used when loading.
            if (statisticFolderList != null && statisticFolderList.Count > 0) rootPath = statisticFolderList.First().StatisticFolder;

            if (rootPath != "")
            {
                if (rootPath.EndsWith("\\")) rootPath = rootPath.Substring(0, rootPath.Length - 1); // remove trailing backslash
                rootPath = rootPath.Substring(0, rootPath.LastIndexOf("\\") + 1); // remove last folder

                foreach (StatisticFolderList item in statisticFolderList)
                {
                    // The stored list is rebuilt from checked names only, so unchecked names drop
                    // out of it.
                    if (item.IsVisible) ChartlistFolders.Add(item.StatisticName);
                }

                TreeViewHelper.SetFoldersInChartList(rootPath, ChartlistFolders);
            }

            this.Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Check_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to its row presenter, so a click anywhere inside a
            // row counts.
            Infragistics.Windows.DataPresenter.DataRecordPresenter record = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(Infragistics.Windows.DataPresenter.DataRecordPresenter), true) as Infragistics.Windows.DataPresenter.DataRecordPresenter;

            if (record != null)
            {
                if (record.Record.RecordType == Infragistics.Windows.DataPresenter.RecordType.DataRecord)
                {
                    // The record index picks the collection item at the same position as the
                    // clicked row.
                    statisticFolderList[record.Record.Index].IsVisible = !statisticFolderList[record.Record.Index].IsVisible;
                    e.Handled = true; // Will Cell not go into Edit-Mode
                }
            }
        }
    }
}
