/*
 * Configures how the work-flow grid sorts its records, swaps the grid library's built-in grouping
 * texts for localized ones, and reloads the dictation list from a network or local typist folder
 * before rebinding the grid. SetSorting writes its sort order into SortedFields of the first field
 * layout of MainGrid, reading saved column settings or falling back to fixed defaults. The three
 * reload paths share the same state: they fill thisFolder and dictationList from
 * BackgroundProcess.GetWorkFlowData and assign dictationList to MainGrid.DataContext.
 * ProcessRefreshWFView and thisWatcher_ProcessingKey run their work on the control's dispatcher
 * thread, while DirectRefresh runs directly on the calling thread. ProcessRefreshWFView and
 * DirectRefresh skip all work while isGridInEditMode is set, and they hold isGridRefreshing true
 * while they run.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ContextMenu = System.Windows.Controls.ContextMenu;
using UserControl = System.Windows.Controls.UserControl;
using ListBox = System.Windows.Controls.ListBox;
using DataTemplate = System.Windows.DataTemplate;
using MethodInvoker = System.Windows.Forms.MethodInvoker;
using Microsoft.Win32;

namespace RalviDor
{
    /// <summary>
    /// Interaction logic for ucWFGrid.xaml
    /// </summary>
    public partial class ucWFGrid : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the sort order for the first field layout, where the order of SortedFields is the
        /// sort priority: the first entry is the primary key, and each later one breaks ties. The
        /// saved per-column settings are used only for the _UC_WFGRID view with MultiSort on.
        /// Otherwise an existing user sort is kept or replaced by a default. In both _UC_WFGRID
        /// cases, DictationCount descending is appended at the end if it is missing.
        /// </summary>
        private void SetSorting()
        {
            DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 1", false);
            if (thisGridView == GridViewHelper.GridViewType._UC_WFGRID)
            {
                if (ValreRiaIni.MultiSort)
                {
                    DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 1.1", false);
                    // The saved sort settings mark each column as the first, second or third sort
                    // level. If the list is empty, the fields already in the layout are left as
                    // they are, and only the DictationCount check below changes them.
                    List<ColumnSorting> thisSortList = GridViewHelper.LoadGridColumnSort().ToList();
                    DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 1.2", false);
                    if (thisSortList.Count > 0)
                    {
                        DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 2", false);
                        // Only the first column flagged for a level is used, so duplicate flags
                        // for the same level are ignored. A field name of "---" means no sort was
                        // chosen for that level. In that case the existing SortedFields are not
                        // cleared, and the second and third levels are not read at all.
                        List<ColumnSorting> thisColumnSortList = thisSortList.Where(s => s.ColumnSortFirst).ToList();
                        if (thisColumnSortList.Count > 0 && thisColumnSortList.First().FieldNameString != "---")
                        {
                            MainGrid.FieldLayouts[0].SortedFields.Clear();
                            FieldSortDescription thisSort = new FieldSortDescription();
                            // For Priority, CreateDate and File, a companion field
                            // (PriorityInteger, SortCreateDate, FileInteger) with the same
                            // direction is inserted ahead of the chosen column, so the companion
                            // decides the order and the displayed column only breaks ties. For
                            // example, CreateDate ascending yields SortCreateDate ascending
                            // followed by CreateDate ascending.
                            if (thisColumnSortList.First().FieldNameString == "Priority")
                            {
                                thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                                thisSort.FieldName = "PriorityInteger";
                                MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                                // A fresh description is created after each Add, because changing
                                // the instance already in the collection would alter the sort
                                // entry that was just added.
                                thisSort = new FieldSortDescription();
                            }
                            else if (thisColumnSortList.First().FieldNameString == "CreateDate")
                            {
                                thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                                thisSort.FieldName = "SortCreateDate";
                                MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                                thisSort = new FieldSortDescription();
                            }
                            else if (thisColumnSortList.First().FieldNameString == "File")
                            {
                                thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                                thisSort.FieldName = "FileInteger";
                                MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                                thisSort = new FieldSortDescription();
                            }
                            // The chosen column itself is always added after any companion,
                            // whatever its name, so every saved level adds one or two entries.
                            thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                            thisSort.FieldName = thisColumnSortList.First().FieldNameString;
                            MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);

                            // The second level is read only when a first level was applied, and
                            // the third only when a second was applied. With the first set to
                            // "---", levels two and three are ignored even if they were saved.
                            thisColumnSortList = thisSortList.Where(s => s.ColumnSortSecond).ToList();
                            if (thisColumnSortList.Count > 0 && thisColumnSortList.First().FieldNameString != "---")
                            {
                                thisSort = new FieldSortDescription();
                                if (thisColumnSortList.First().FieldNameString == "Priority")
                                {
                                    thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                                    thisSort.FieldName = "PriorityInteger";
                                    MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                                    thisSort = new FieldSortDescription();
                                }
                                else if (thisColumnSortList.First().FieldNameString == "CreateDate")
                                {
                                    thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                                    thisSort.FieldName = "SortCreateDate";
                                    MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                                    thisSort = new FieldSortDescription();
                                }
                                else if (thisColumnSortList.First().FieldNameString == "File")
                                {
                                    // Only at the second level does File get its FileInteger
                                    // companion conditionally: it is added when dictationList
                                    // exists and at least one record has a nonzero FileInteger.
                                    // For example, with 5 records all at FileInteger 0, 5 < 5 is
                                    // false and only File is sorted on. If dictationList is null,
                                    // no companion is added either.
                                    if (dictationList != null)
                                    {
                                        var firstRecord = dictationList.Where(s => s.FileInteger == 0);
                                        if (firstRecord.ToList().Count < dictationList.Count)
                                        {
                                            thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                                            thisSort.FieldName = "FileInteger";
                                            MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                                            thisSort = new FieldSortDescription();
                                        }
                                    }
                                }
                                thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                                thisSort.FieldName = thisColumnSortList.First().FieldNameString;
                                MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                                // Third level, handled like the first. Example result for the
                                // levels CreateDate ascending and Priority descending:
                                // SortCreateDate asc, CreateDate asc, PriorityInteger desc,
                                // Priority desc, and DictationCount desc appended later.
                                thisColumnSortList = thisSortList.Where(s => s.ColumnSortThird).ToList();
                                if (thisColumnSortList.Count > 0 && thisColumnSortList.First().FieldNameString != "---")
                                {
                                    thisSort = new FieldSortDescription();
                                    if (thisColumnSortList.First().FieldNameString == "Priority")
                                    {
                                        thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                                        thisSort.FieldName = "PriorityInteger";
                                        MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                                        thisSort = new FieldSortDescription();
                                    }
                                    else if (thisColumnSortList.First().FieldNameString == "CreateDate")
                                    {
                                        thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                                        thisSort.FieldName = "SortCreateDate";
                                        MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                                        thisSort = new FieldSortDescription();
                                    }
                                    else if (thisColumnSortList.First().FieldNameString == "File")
                                    {
                                        thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                                        thisSort.FieldName = "FileInteger";
                                        MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                                        thisSort = new FieldSortDescription();
                                    }
                                    thisSort.Direction = thisColumnSortList.First().ColumnSortDirectionAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                                    thisSort.FieldName = thisColumnSortList.First().FieldNameString;
                                    MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                                }
                            }
                        }
                    }
                    DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 3", false);
                }
                else
                {
                    // Without MultiSort, a single sort entry is kept unchanged. With several
                    // entries, the companion fields and DictationCount are not counted, so the
                    // default set SortCreateDate, CreateDate, DictationCount counts as 1 and is
                    // kept. Two or more real columns with no group-by entry are replaced by the
                    // default. Any group-by entry preserves the current sort.
                    if (MainGrid.FieldLayouts[0].SortedFields.Count > 1)
                    {
                        DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 4", false);
                        int thisSortedFieldCount = 0;
                        int thisGroupByCount = 0;
                        foreach (FieldSortDescription thisSde in MainGrid.FieldLayouts[0].SortedFields)
                        {
                            if (thisSde.FieldName != "PriorityInteger" && thisSde.FieldName != "SortCreateDate" && thisSde.FieldName != "FileInteger" && thisSde.FieldName != "DictationCount")
                            {
                                thisSortedFieldCount++;
                            }
                            if (thisSde.IsGroupBy)
                            {
                                thisGroupByCount++;
                            }
                        }
                        if (thisSortedFieldCount > 1 && thisGroupByCount == 0)
                        {
                            MainGrid.FieldLayouts[0].SortedFields.Clear();
                            FieldSortDescription thisSort = new FieldSortDescription();
                            thisSort.Direction = ListSortDirection.Descending;
                            thisSort.FieldName = "SortCreateDate";
                            MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                            thisSort = new FieldSortDescription();
                            thisSort.Direction = ListSortDirection.Descending;
                            thisSort.FieldName = "CreateDate";
                            MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                            // The third constructor argument false adds DictationCount as a plain
                            // sort, not as a group-by field.
                            MainGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("DictationCount", System.ComponentModel.ListSortDirection.Descending, false));
                        }
                        DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 5", false);
                    }
                    else if (MainGrid.FieldLayouts[0].SortedFields.Count == 0)
                    {
                        {
                            // With no sort at all, the same default as above is set: newest
                            // SortCreateDate first, then CreateDate, then DictationCount, all
                            // descending.
                            DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 6", false);
                            MainGrid.FieldLayouts[0].SortedFields.Clear();
                            FieldSortDescription thisSort = new FieldSortDescription();
                            thisSort.Direction = ListSortDirection.Descending;
                            thisSort.FieldName = "SortCreateDate";
                            MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                            thisSort = new FieldSortDescription();
                            thisSort.Direction = ListSortDirection.Descending;
                            thisSort.FieldName = "CreateDate";
                            MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                            MainGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("DictationCount", System.ComponentModel.ListSortDirection.Descending, false));
                            DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 7", false);
                        }
                    }
                }
                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 8", false);

                // DictationCount is appended as the last tie-breaker whenever none of the paths
                // above added it, for example after a saved multi-sort or when one user-chosen
                // sort is kept.
                bool isdc = false;
                foreach (var item in MainGrid.FieldLayouts[0].SortedFields)
                {
                    if (item.FieldName == "DictationCount")
                    {
                        isdc = true;
                    }
                }
                if (!isdc)
                {
                    MainGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("DictationCount", System.ComponentModel.ListSortDirection.Descending, false));
                }
                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 9", false);
            }
            else
            {
                // Any other grid view ignores saved settings and always gets a fixed descending
                // order: PriorityInteger first, then SortCreateDate, CreateDate and Priority.
                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 10", false);
                MainGrid.FieldLayouts[0].SortedFields.Clear();
                FieldSortDescription thisSort = new FieldSortDescription();
                thisSort.Direction = ListSortDirection.Descending;
                thisSort.FieldName = "PriorityInteger";
                MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                thisSort = new FieldSortDescription();
                thisSort.Direction = ListSortDirection.Descending;
                thisSort.FieldName = "SortCreateDate";
                MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                thisSort = new FieldSortDescription();
                thisSort.Direction = ListSortDirection.Descending;
                thisSort.FieldName = "CreateDate";
                MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                thisSort = new FieldSortDescription();
                thisSort.Direction = ListSortDirection.Descending;
                thisSort.FieldName = "Priority";
                MainGrid.FieldLayouts[0].SortedFields.Add(thisSort);
                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "SetSorting 11", false);
            }

        }
        /// <summary>
        /// Replaces the grid library's resource texts for the Outlook-style date group headers
        /// (Today, Yesterday, LastWeek and so on) and for the group item-count format with the
        /// strings from Localization.ucWFGrid, keyed by the library's resource names.
        /// </summary>
        private void SetLocalizationInfragistics()
        {
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_BeyondNextMonth", Localization.ucWFGrid.GroupByMode_Description_BeyondNextMonth);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_LastWeek", Localization.ucWFGrid.GroupByMode_Description_LastWeek);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_TwoWeeksAgo", Localization.ucWFGrid.GroupByMode_Description_TwoWeeksAgo);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_Older", Localization.ucWFGrid.GroupByMode_Description_Older);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_Today", Localization.ucWFGrid.GroupByMode_Description_Today);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_Yesterday", Localization.ucWFGrid.GroupByMode_Description_Yesterday);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_ThreeWeeksAgo", Localization.ucWFGrid.GroupByMode_Description_ThreeWeeksAgo);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("Outlook_GroupByMode_Description_LastMonth", Localization.ucWFGrid.GroupByMode_Description_LastMonth);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("GroupByDescription_Format_NotOneChild", Localization.ucWFGrid.GroupByMode_Description_NotOneItem);
            Infragistics.Windows.DataPresenter.Resources.Customizer.SetCustomizedString("GroupByDescription_Format_OneChild", Localization.ucWFGrid.GroupByMode_Description_OneItem);
        }

        private void ActivateRefreshTimer()
        {

        }

        /// <summary>
        /// Reloads the folder contents and rebinds the grid only when the list has changed, then
        /// restores the selection and the active record by file name. The obj argument is not read.
        /// </summary>
        private void ProcessRefreshWFView(object obj)
        {
            MethodInvoker LambdaMethodInvoker = new MethodInvoker(() =>
            {
                // While a cell is being edited, the whole refresh is skipped, so the grid keeps
                // its old list until a later call.
                if (isGridInEditMode == false)
                {
                    this.isGridRefreshing = true;
                    IEnumerable<DictationList> differences;
                    // The folder kind and the directory are chosen together: the network typist
                    // path plus subFolder by default, or the local typist path plus subFolder when
                    // isLocalFolder is set.
                    BackgroundProcess.DictationFolder thisDictationFolderv = BackgroundProcess.DictationFolder.NetBasePath;
                    string thisDirectory = ValreRiaIni.NetTypistPath + subFolder;
                    if (this.isLocalFolder)
                    {
                        thisDictationFolderv = BackgroundProcess.DictationFolder.LocalBasePath;
                        thisDirectory = ValreRiaIni.LocalTypistPath + subFolder;
                    }
                    DebugFile.SetDebugText(debugName, 16, "ProcessRefreshWFView", "Step 1", false);
                    // Passes the currently loaded file name and the directory details to whatever
                    // handles OnProcessingKey, before the folder is read.
                    this.OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.GetLoadedFile, CP.LoadedFilename);
                    DebugFile.SetDebugText(debugName, 16, "ProcessRefreshWFView", "Step 2: " + CP.LoadedFilename, false);
                    this.OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.SetErrTxt, "ThisDirectory: " + thisDirectory + "    NetTypistPath: " + ValreRiaIni.NetTypistPath + "     LocalTypist: " + ValreRiaIni.LocalTypistPath);
                    DebugFile.SetDebugText(debugName, 16, "ProcessRefreshWFView", "Step 3", false);
                    ObservableCollection<DictationList> thisDictationList = new ObservableCollection<DictationList>();
                    // thisFolder is replaced on every call, even when the comparison below finds
                    // no change and the grid keeps its old list.
                    this.thisFolder = BackgroundProcess.GetWorkFlowData(thisDictationFolderv, thisDirectory, CP);
                    thisDictationList = this.thisFolder.FolderDictationList;
                    DebugFile.SetDebugText(debugName, 16, "ProcessRefreshWFView", "Step 4", false);
                    this.OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.SetErrTxt, "ThisDirectory: " + thisDirectory + "    File Count: " + thisDictationList.ToList().Count.ToString());
                    DebugFile.SetDebugText(debugName, 16, "ProcessRefreshWFView", "Step 5", false);
                    // Except yields only the new items that the comparer finds absent from the old
                    // list, so removals are caught by the count comparison. For example, old
                    // {A,B,C} against new {A,B} gives no differences but counts 2 and 3, so the
                    // grid is still refreshed.
                    differences = thisDictationList.ToList().Except(dictationList.ToList(), new DictationListComparer());
                    if (differences.ToList().Count > 0 || thisDictationList.ToList().Count != dictationList.ToList().Count)
                    {
                        dictationList = thisDictationList;
                        DictationList activeDictation = null;
                        List<DictationList> selectedDictationsBeforeRefresh = new List<DictationList>();
                        // The active item is read before the DataContext is replaced, because
                        // afterwards the old records no longer exist. Without an active record,
                        // no active item is carried over.
                        Cell selectedCell = this.MainGrid.ActiveCell;
                        // With no selected records, only the active item is remembered. Otherwise
                        // every selected DataRecord's DictationList is collected as well, skipping
                        // non-data records such as group rows.
                        if (this.MainGrid.SelectedItems.Records.Count == 0)
                        {
                            if (this.MainGrid.ActiveRecord != null && this.MainGrid.ActiveRecord.DataPresenter.ActiveDataItem != null)
                            {
                                activeDictation = (DictationList)this.MainGrid.ActiveRecord.DataPresenter.ActiveDataItem;
                            }
                        }
                        else
                        {
                            if (this.MainGrid.ActiveRecord != null && this.MainGrid.ActiveRecord.DataPresenter.ActiveDataItem != null)
                            {
                                activeDictation = (DictationList)this.MainGrid.ActiveRecord.DataPresenter.ActiveDataItem;
                            }
                            foreach (Record thisRec in this.MainGrid.SelectedItems.Records)
                            {
                                DictationList dlRecord = thisRec is DataRecord ? ((DataRecord)thisRec).DataItem as DictationList : null;

                                if (dlRecord != null)
                                {
                                    selectedDictationsBeforeRefresh.Add(dlRecord);
                                }

                            }
                        }
                        // Rebinding creates new records, so the previous selection can only be
                        // restored by matching on data, not on record objects.
                        this.MainGrid.DataContext = dictationList;
                        if (selectedDictationsBeforeRefresh.Count > 0)
                        {
                            foreach (Record thisRec in this.MainGrid.Records)
                            {
                                DictationList dlRecord = thisRec is DataRecord ? ((DataRecord)thisRec).DataItem as DictationList : null;

                                if (dlRecord != null)
                                {
                                    DictationList itm = dlRecord;

                                    // Items are matched on Filename, ignoring case, because the
                                    // reloaded list holds new objects. A record is selected if any
                                    // remembered item has the same name.
                                    var same = selectedDictationsBeforeRefresh.Where(s => s.Filename.ToLower() == itm.Filename.ToLower());
                                    if (same.ToList().Count > 0)
                                    {
                                        thisRec.IsSelected = true;
                                    }
                                }
                            }
                        }
                        if (activeDictation != null)
                        {
                            foreach (Record thisRec in this.MainGrid.Records)
                            {
                                DictationList dlRecord = thisRec is DataRecord ? ((DataRecord)thisRec).DataItem as DictationList : null;

                                if (dlRecord != null)
                                {
                                    DictationList itm = dlRecord;
                                    // The record whose file name matches the former active item is
                                    // scrolled into view and made active again. If no name
                                    // matches, nothing becomes active.
                                    if (itm.Filename.ToLower() == activeDictation.Filename.ToLower())
                                    {
                                        this.MainGrid.BringRecordIntoView(thisRec);
                                        thisRec.IsActive = true;
                                    }
                                }
                            }

                        }
                    }
                    DebugFile.SetDebugText(debugName, 16, "ProcessRefreshWFView", "Step 6", false);
                    this.isGridRefreshing = false;
                }
            });
            DebugFile.SetDebugText("INVOKING", 16, "INVOKE", "4", false);
            // On the dispatcher thread the work runs at once. From any other thread it is queued
            // with BeginInvoke, so the caller returns before the grid is updated.
            if (this.Dispatcher.Thread == System.Threading.Thread.CurrentThread) { LambdaMethodInvoker(); } else this.Dispatcher.BeginInvoke(LambdaMethodInvoker);
        }
        /// <summary>
        /// Reloads the folder and rebinds the grid unconditionally, without comparing lists or
        /// restoring the selection. It touches MainGrid directly, so it must be called on the
        /// thread that owns the control.
        /// </summary>
        internal void DirectRefresh()
        {
            if (isGridInEditMode == false)
            {
                // When the DontShowFolders setting equals "a", message boxes show a marker here
                // and later each loaded file name.
                if (ValreRiaIni.DontShowFolders == "a")
                {
                    MessageBox.Show("Direct1");
                }
                this.isGridRefreshing = true;
                    BackgroundProcess.DictationFolder thisDictationFolderv = BackgroundProcess.DictationFolder.NetBasePath;
                    string thisDirectory = ValreRiaIni.NetTypistPath + subFolder;
                    if (this.isLocalFolder)
                    {
                        thisDictationFolderv = BackgroundProcess.DictationFolder.LocalBasePath;
                        thisDirectory = ValreRiaIni.LocalTypistPath + subFolder;
                    }
                    DebugFile.SetDebugText(debugName, 16, "DirectRefresh", "Step 1", false);
                    this.OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.GetLoadedFile, CP.LoadedFilename);
                    DebugFile.SetDebugText(debugName, 16, "DirectRefresh", "Step 2: " + CP.LoadedFilename, false);
                    ObservableCollection<DictationList> thisDictationList = new ObservableCollection<DictationList>();
                    this.thisFolder = BackgroundProcess.GetWorkFlowData(thisDictationFolderv, thisDirectory, CP);
                    // Unlike ProcessRefreshWFView, the freshly loaded list replaces dictationList
                    // straight away.
                    dictationList = this.thisFolder.FolderDictationList;
                    if (ValreRiaIni.DontShowFolders == "a")
                    {
                        foreach (DictationList thisDL in dictationList)
                        {
                            MessageBox.Show("Dictation: " + thisDL.Filename);
                        }
                    }
                    DebugFile.SetDebugText(debugName, 16, "DirectRefresh", "Step 3", false);
                    this.MainGrid.DataContext = dictationList;
                    DebugFile.SetDebugText(debugName, 16, "DirectRefresh", "Step 4: " + this.recordInView.ToString(), false);
                    // recordInView counts from 1, so the record at index recordInView - 1 is
                    // scrolled into view. Only values from 1 to Records.Count - 1 are used: with
                    // 10 records, recordInView 3 shows Records[2], while 0 or 10 scrolls nothing.
                    if (this.recordInView > 0 && this.recordInView <= this.MainGrid.Records.Count - 1)
                    {
                        this.MainGrid.BringRecordIntoView(this.MainGrid.Records[this.recordInView - 1]);
                    }
                    DebugFile.SetDebugText(debugName, 16, "DirectRefresh", "Step 5", false);
                    this.isGridRefreshing = false;
                }

        }

        /// <summary>
        /// Reloads the folder and rebinds the grid with no edit-mode check, no isGridRefreshing
        /// flag and no restoring of the selection or active record.
        /// </summary>
        private void thisWatcher_ProcessingKey()
        {
            MethodInvoker LambdaMethodInvoker = new MethodInvoker(() =>
            {

                BackgroundProcess.DictationFolder thisDictationFolderv = BackgroundProcess.DictationFolder.NetBasePath;
                string thisDirectory = ValreRiaIni.NetTypistPath + subFolder;
                if (this.isLocalFolder)
                {
                    thisDictationFolderv = BackgroundProcess.DictationFolder.LocalBasePath;
                    thisDirectory = ValreRiaIni.LocalTypistPath + subFolder;
                }
                // Same folder choice as the other refresh paths: the network typist path unless
                // isLocalFolder selects the local one, each followed by subFolder.
                this.thisFolder = BackgroundProcess.GetWorkFlowData(thisDictationFolderv, thisDirectory, CP);
                dictationList = this.thisFolder.FolderDictationList;
                this.MainGrid.DataContext = dictationList;
                return;
            });
            DebugFile.SetDebugText("INVOKING", 16, "INVOKE", "5", false);
            // Marshalled like ProcessRefreshWFView: it runs immediately on the dispatcher thread
            // and is queued asynchronously from any other thread.
            if (this.Dispatcher.Thread == System.Threading.Thread.CurrentThread) { LambdaMethodInvoker(); } else this.Dispatcher.BeginInvoke(LambdaMethodInvoker);
        }
    }
}
