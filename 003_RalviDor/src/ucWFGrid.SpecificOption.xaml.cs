/*
 * Applies one grid command, chosen by a SetGridViewOptions key, to the dictation grid control,
 * with optionValue read as a string whose meaning depends on the key. Before the switch runs, it
 * records the network base and typist paths it sees, and a change of base path drops the saved
 * scroll position. The two folder-refresh branches share one sequence. First they save the active
 * item, the selection and an approximate scroll index from the current grid. Next they poll
 * isGridRefreshing until it is false, then load the folder's dictations through
 * BackgroundProcess.GetWorkFlowData and rebind MainGrid. Last they post the restore of the active
 * row, the selection and the scroll position to the Dispatcher so that it runs after the new
 * records exist.
 */
using System;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics;
using Infragistics.Windows.DataPresenter;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static RalviDor.BackgroundProcess;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using RalviDor;
using RalviDor.Localization;
using System.Collections.ObjectModel;
using Infragistics.Windows.Reporting;
using System.Printing;
using System.Windows.Media.Effects;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Windows.Interop;

namespace RalviDor
{
    /// <summary>
    /// Interaktionslogik für ucWFGrid.xaml
    /// </summary>
    public partial class ucWFGrid : UserControl, INotifyPropertyChanged
    {

        

        /// <summary>
        /// Dispatches on keyOption, and keys that no case names fall through the switch and do
        /// nothing. Several branches call optionValue.ToString(), so a null optionValue throws a
        /// NullReferenceException in the LaptopMode, IsDragInternal, LoadedDictation and all
        /// refresh branches except RefreshGridViewOnce.
        /// </summary>
        public void SetSpecificOption(SetGridViewOptions keyOption, object optionValue)
        {
            // The first call only records the current base path. A later call with a different
            // base path (compared case-insensitively) resets recordInView to -1, so a scroll
            // position from the old folder is never restored into the new one.
            // The base path before this call, without a trailing backslash, for the edit-mode check
            // of the refresh branches.
            string previousNetBasePath = lastNetBasePath ?? "";
            // Trimming one trailing backslash lets "D:\Data\" and "D:\Data" count as the same path
            // in the later edit-mode checks. After the trim, "D:\Data\" becomes "D:\Data".
            if (previousNetBasePath.EndsWith("\\")) previousNetBasePath = previousNetBasePath.Substring(0, previousNetBasePath.Length - 1);
            // A null or empty lastNetBasePath counts as the first call, so the current ini value
            // is stored and nothing is reset.
            if (string.IsNullOrEmpty(lastNetBasePath)) lastNetBasePath = ValreRiaIni.NetBasePath;
            else
            {
                // ToLower on both sides makes the comparison case-insensitive, so "N:\Typ" and
                // "n:\typ" count as equal and keep recordInView.
                if (lastNetBasePath.ToLower() != ValreRiaIni.NetBasePath.ToLower())
                {
                    lastNetBasePath = ValreRiaIni.NetBasePath;
                    recordInView = -1; // -1
                }
            }
            // On the first call the typist path is recorded in the same way, with an empty value
            // treated as unset.
            if (string.IsNullOrEmpty(lastNetTypistPath)) lastNetTypistPath = ValreRiaIni.NetTypistPath;
            else
            {
                if (lastNetBasePath.ToLower() != ValreRiaIni.NetBasePath.ToLower())
                {
                    lastNetTypistPath = ValreRiaIni.NetTypistPath;
                    recordInView = -1; // -1;
                }
            }
            // Each case ends in break, except the print case, which may return early. Nothing runs
            // after the switch, so return and break have the same effect here.
            switch (keyOption)
            {
                case (SetGridViewOptions.GridViewFunctions_LaptopMode):
                    // The flag is stored as a string in the button's Tag. The RefreshGridView
                    // branch reads it back and uses LocalTypistPath instead of NetTypistPath when
                    // it equals "1".
                    btnChangePath.Tag = optionValue.ToString();
                    // Only the exact string "1" selects the local-folder caption, and any other
                    // value, including "0" or "true", shows the network-folder caption.
                    if (btnChangePath.Tag.ToString() == "1") btnChangePath.Content = Localization.ucWFGrid.RowLocalFolder;
                    else btnChangePath.Content = Localization.ucWFGrid.RowNetFolder;
                    break;
                case (SetGridViewOptions.PrintListView):
                    // Builds a report with a single section that embeds the live MainGrid visual,
                    // so the preview prints the grid as it is currently laid out.
                    Report report = new Report();
                    EmbeddedVisualReportSection section = new EmbeddedVisualReportSection(MainGrid);
                    report.Sections.Add(section);
                    // The report is handed to progressInfo before the printer is chosen, so it is
                    // already set even when the method returns early for lack of a default
                    // printer.
                    progressInfo.Report = report;
                    // Drucker immer komplett neu einlesen (erspart Probleme beim Drucken zu überholten Warteliste-Drucker in Erde- und Editor-Versionen)
                    var defaultPrintQueue = LocalPrintServer.GetDefaultPrintQueue();
                    // Without a default print queue the method returns here, so the preview border
                    // stays hidden and no preview is generated.
                    if (defaultPrintQueue == null) return;
                    report.ReportSettings.PrintQueue = defaultPrintQueue;

                    // Landscape orientation is set on the report settings before the preview is
                    // generated, and the preview uses those settings.
                    report.ReportSettings.PageOrientation = Infragistics.Windows.Reporting.PageOrientation.Landscape;

                    // vertical/horizontal?
                    report.ReportSettings.HorizontalPaginationMode = HorizontalPaginationMode.Mosaic;

                    // The preview border is shown before GeneratePreview runs, so the preview
                    // appears in a visible container.
                    BorderReportPreview.Visibility = Visibility.Visible;

                    XamReportPreview1.GeneratePreview(report, false, true);
                    break;
                case (SetGridViewOptions.IsDragInternal):
                    // Only the exact string "1" sets the flag, and any other value clears it.
                    isDragInternal = (optionValue.ToString() == "1" ? true : false);
                    break;
                case (SetGridViewOptions.DeleteDropFiles):
                    // With an empty drag list the case ends at once and nothing is shown or
                    // deleted.
                    if (thisDragList.Count <= 0) break;
                    foreach (DropFilesToDeleteList dl in thisDragList)
                    {
                        // Entries whose file no longer exists are skipped without any message. For
                        // each existing file a modal message box appears first, so deleting
                        // several files needs one confirmation click per file.
                        if (File.Exists(dl.WFFilename))
                        {
                            MessageBox.Show("DropFileDelete: " + dl.WFFilename);
                            // The helper is given the full file name, and by its name it removes
                            // every file sharing that name. Its exact matching rule is not visible
                            // here.
                            GridViewHelper.DeleteAllFileswithSameFilename(dl.WFFilename);
                        }
                    }
                    break;
                case (SetGridViewOptions.DeleteSelectedDictate):
                    // The empty list created here is replaced at once by the result of
                    // GetSelectedRowFilenames, which supplies the names of the selected rows.
                    List<string> thisDeleteList = new List<string>();
                    thisDeleteList = GetSelectedRowFilenames();
                    // Deleting is not done here: the selected filenames go to OnProcessingKey
                    // under the Selected_Loeschen key, and that handler deletes them.
                    OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.Selected_Loeschen, thisDeleteList);
                    break;
                case (SetGridViewOptions.RePaintView):
                    // kleiner Hack, um manche Redraw-Probleme zu beheben
                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RePaintView 1");
                    // UpdateLayout forces an immediate measure and arrange pass of the grid.
                    // Setting the control's own Visibility to Visible afterwards also makes a
                    // collapsed or hidden control show again.
                    MainGrid.UpdateLayout();
                    this.Visibility = Visibility.Visible;
                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RePaintView 2");
                    break;
                // Reloads the folder and rebinds the grid every time, without comparing the new
                // list with the old one. optionValue carries the subfolder, which may be an
                // absolute path or may end in a "***" marker.
                case (SetGridViewOptions.RefreshGridViewWithoutCheck):
                    {
                        // -1 means no scroll index was captured, and the restore step at the end
                        // then falls back to recordInView.
                        int lastIndex = -1;
                        DataRecord rec;
                        // GetAllLists runs before any grid state is read, in both refresh branches
                        // and in RefreshGridViewOnce.
                        GridViewHelper.GetAllLists();
                        List<Record> thisSelectedItems = new List<Record>();
                        List<bool> selectResult = new List<bool>();
                        borderBtnChange.Visibility = Visibility.Collapsed;
                        // The shared selection list is created if it is null and then emptied, so
                        // nothing selected before the reload stays in it.
                        if (DictationListing.selectedDictation == null) DictationListing.selectedDictation = new BindingList<DictationList>();
                        DictationListing.selectedDictation.Clear();
                        // Wenn Basepath geändert -> Ende Editmode
                        try
                        {
                            // Edit mode ends only when a cell is being edited and the base path
                            // differs from the one seen before this call. previousNetBasePath is
                            // empty on the first call, so nothing ends then. For example, with a
                            // previous path of "D:\Net" and a current path of "D:\Other\", trimmed
                            // to "D:\Other", the cell leaves edit mode.
                            if (thisCellinEditMode != null)
                            {
                                string sBasePath = ValreRiaIni.NetBasePath;
                                if (sBasePath.EndsWith("\\")) sBasePath = sBasePath.Substring(0, sBasePath.Length - 1);
                                if (sBasePath.ToLower() != previousNetBasePath.ToLower() && previousNetBasePath != "")
                                {
                                    thisCellinEditMode.EndEditMode();
                                    thisCellinEditMode = null;
                                 }
                            }
                        }
                        catch { };
                        // hole mögliche existente Einträge der letzten Liste
                        if (MainGrid.Records.Count > 0)
                        {
                            DataRecord testRec = MainGrid.Records.First() as DataRecord;
                            if (testRec != null)
                            {
                                // State is captured only when the first row's filename contains
                                // the network typist path, compared case-insensitively. A grid
                                // that shows local files therefore keeps nothing, and the restore
                                // later falls back to recordInView.
                                if (((DictationList)testRec.DataItem).Filename.ToLower().IndexOf(ValreRiaIni.NetTypistPath.ToLower()) > -1)
                                {
                                    // hole - falls vorhanden den letzten Record
                                    Record[] records = MainGrid.GetRecordsInView(true);
                                    // The active item is saved as a data object, not a record,
                                    // because the rebind creates new records. The restore matches
                                    // it again by filename.
                                    lastActiveRecord = MainGrid.ActiveDataItem;

                                    // The selected records are copied into a new list, because the
                                    // grid's own selection collection changes with the rebind.
                                    foreach (Record thisItem in MainGrid.SelectedItems.Records)
                                    {
                                        thisSelectedItems.Add(thisItem);
                                    }
                                    // The scroll target is the last visible record. If it is the
                                    // grid's final record its own index is kept, otherwise the
                                    // index before it. With 50 records and the last visible one at
                                    // 20, lastIndex becomes 19, and if it is at 49 it stays 49. If
                                    // IndexOf gives -1, lastIndex becomes -2, and the range check
                                    // before the restore then rejects it.
                                    if (records.Length > 0)
                                    {
                                        rec = records[records.Length - 1] as DataRecord;
                                        if (MainGrid.Records.IndexOf(rec) == MainGrid.Records.Count - 1)
                                            lastIndex = MainGrid.Records.IndexOf(rec);
                                        else
                                            lastIndex = MainGrid.Records.IndexOf(rec) - 1;
                                    }
                                }
                            }
                            else
                            {
                                // prüfen ob Gruppierung
                                GroupByRecordCollection groupedRecord = MainGrid.Records as GroupByRecordCollection;
                                // If the first record is not a DataRecord and Records is a
                                // GroupByRecordCollection, the grid is grouped. Then only the
                                // active item is saved, and only when at least one data record
                                // passes the filter. No selection or scroll index is captured in
                                // that case.
                                if (groupedRecord != null)
                                {
                                    IEnumerable<DataRecord> inRecs = MainGrid.RecordManager.GetFilteredInDataRecords();
                                    if (inRecs.ToList().Count > 0)
                                        lastActiveRecord = MainGrid.ActiveDataItem;
                                }
                            }
                        }
                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 1");
                        // IndexOf and View Routines Check
                        if (ValreRiaIni.DontShowFolders == "a") MessageBox.Show("RefreshGridViewWithoutCheck");
                        while (isGridRefreshing) System.Threading.Thread.Sleep(250);
                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 2 (isGridRefreshing): " + isGridRefreshing);
                        // The loop above has already waited for the flag to clear, so this is true
                        // unless the flag was set again in the meantime.
                        if (!isGridRefreshing)
                        {
                            // neu suchen
                            subFolder = optionValue.ToString();
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 3");
                            DictationFolder myFolder = DictationFolder.NetBasePath;
                            string thisChoosenFolder = ValreRiaIni.NetTypistPath;
                            // A value that contains ":\" is taken as an absolute path and used as
                            // is. Any other value is appended to NetTypistPath by plain
                            // concatenation, with no separator inserted.
                            if (subFolder.IndexOf(":\\") > -1)
                            {
                                thisChoosenFolder = subFolder;
                            }
                            else
                            {
                                thisChoosenFolder += subFolder;
                            }
                            // böse: Temporärer Hack, ob Local oder Netbasepath benutzt wird, wird im Subfolder-Parameter mitübergeben
                            isLocalFolder = false;
                            // A "***" marker carries the folder kind inside the subfolder string.
                            // "***local", in any letter case, switches to LocalBasePath and builds
                            // the folder from LocalTypistPath plus the text before the marker. For
                            // example, "\erl***local" gives subFolder "\erl", the folder
                            // LocalTypistPath + "\erl", and isLocalFolder true.
                            if (subFolder.IndexOf("***") > -1)
                            {
                                if (subFolder.ToLower().IndexOf("***local") > -1)
                                {
                                    myFolder = DictationFolder.LocalBasePath;
                                    subFolder = subFolder.Substring(0, subFolder.IndexOf("***"));
                                    thisChoosenFolder = ValreRiaIni.LocalTypistPath + subFolder;
                                    isLocalFolder = true;
                                }
                                else
                                    subFolder = subFolder.Substring(0, subFolder.IndexOf("***"));
                            }
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 4.1");
                            // The filename in CP.LoadedFilename, which the LoadedDictation case
                            // sets, goes to OnProcessingKey under the GetLoadedFile key before the
                            // folder is read.
                            OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.GetLoadedFile, CP.LoadedFilename);
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 4.2");
                            ObservableCollection<DictationList> list = new ObservableCollection<DictationList>();
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 4 (vor GetWorkflowData) thischoosenfolder: " + thisChoosenFolder);
                            // Paths of four characters or fewer skip the suffix test and get the
                            // "created" column headers.
                            if (thisChoosenFolder.Length > 4)
                            {
                                // A folder ending in "\erl" or "\erl\", in any letter case,
                                // switches the date column headers to the "FertigAm" texts. For
                                // example, "N:\Typ\Erl\" lowers to "n:\typ\erl\", matches, and
                                // shows those headers.
                                if (thisChoosenFolder.ToLower().EndsWith("\\erl") || thisChoosenFolder.ToLower().EndsWith("\\erl\\"))
                                {
                                    ErstelltAmLabel.Text = Localization.ucWFGrid.ColumnHeaderFertigAm;
                                    ErstelltAmLabelDetail.Text = Localization.ucWFGrid.ColumnHeaderFertigAmDetail;
                                }
                                else
                                {
                                    ErstelltAmLabel.Text = Localization.ucWFGrid.ColumnHeaderErstelltAm;
                                    ErstelltAmLabelDetail.Text = Localization.ucWFGrid.ColumnHeaderErstelltAmDetail;
                                }
                            }
                            else
                            {
                                ErstelltAmLabel.Text = Localization.ucWFGrid.ColumnHeaderErstelltAm;
                                ErstelltAmLabelDetail.Text = Localization.ucWFGrid.ColumnHeaderErstelltAmDetail;
                            }
                            // BackgroundProcess.GetWorkFlowData reads the chosen folder for the
                            // given folder kind and returns a FolderInfo, whose
                            // FolderDictationList becomes the grid source.
                            FolderInfo thisData = BackgroundProcess.GetWorkFlowData(myFolder, thisChoosenFolder, CP);
                            list = thisData.FolderDictationList;
                            // Clear empties the old collection instance before the field points to
                            // the new one, so any other holder of that old instance sees it empty.
                            dictationList.Clear();
                            dictationList = list;
                            if (dictationList != null)
                            {
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 5 (Anzahl Diktat): " + dictationList.Count.ToString());
                            }
                            else
                            {
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 5 (is null)");
                            }
                            // The grid is rebound, set to UpdateMode.OnDataChange, laid out and
                            // then sorted, in this order, so that records exist before SetSorting
                            // runs.
                            MainGrid.DataContext = dictationList;
                            MainGrid.UpdateMode = UpdateMode.OnDataChange;
                            MainGrid.UpdateLayout();
                            SetSorting();
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 6 (Update)");
                            // The refresh timer is started again after each reload.
                            ActivateRefreshTimer();
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 7");
                        }
                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 8.1 (index): " + lastIndex.ToString() + " ----> " + MainGrid.Records.Count.ToString());
                        // The captured index is used only if it is zero or more and still lies
                        // within the new record count. For example, lastIndex 19 with only 15 new
                        // records skips to the fallback below.
                        if (lastIndex != -1 && MainGrid.Records.Count > lastIndex && lastIndex > -1)
                        {
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 9.1");
                            DebugFile.SetDebugText("INVOKING", 16, "INVOKE", "2");
                            // BeginInvoke posts the restore to the Dispatcher, so it runs later on
                            // the UI thread, after this method returns. The lambda captures
                            // lastIndex and thisSelectedItems, and it checks the range again
                            // because the record count can change before it runs.
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 10.1");
                                if (lastIndex <= MainGrid.Records.Count - 1)
                                {
                                    // Bringing this record into view puts the grid back near where
                                    // the bottom of the old viewport was.
                                    MainGrid.BringRecordIntoView(MainGrid.Records[lastIndex]);
                                }
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 11.1");
                                if (lastActiveRecord != null)
                                {
                                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 12.1");
                                    // Rows are matched by lower-cased filename, because the
                                    // reloaded items are new objects. Every record whose filename
                                    // equals the saved active item is made active and scrolled to.
                                    foreach (DataRecord dr in MainGrid.Records)
                                    {
                                        if (((DictationList)lastActiveRecord).Filename.ToLower() == ((DictationList)dr.DataItem).Filename.ToLower())
                                        {
                                            dr.IsActive = true;
                                            MainGrid.BringRecordIntoView(dr);
                                        }
                                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 13.1");
                                        // Every new record whose filename matches any previously
                                        // selected record is selected. This restore runs only
                                        // inside the lastActiveRecord check, so no selection comes
                                        // back when no active item was saved.
                                        foreach (DataRecord drs in thisSelectedItems)
                                        {
                                            if (((DictationList)dr.DataItem).Filename.ToLower() == ((DictationList)drs.DataItem).Filename.ToLower())
                                            {
                                                dr.IsSelected = true;
                                            }
                                        }
                                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 14.1");
                                        
                                    }
                                }
                            }));
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 15.1");
                        }
                        else // lastIndex == -1 = nichts selectiert
                        {
                            // Fallback when no index was captured. A recordInView of 0 or more
                            // that still fits the record count brings the record before it into
                            // view, or Records[0] when it is 0. For example, recordInView 10 shows
                            // Records[9]. A value of -1, set when the base path changes, skips
                            // this step.
                            if (recordInView >= 0)
                            {
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 15");
                                // View wieder herstellen
                                if (recordInView <= MainGrid.Records.Count - 1)
                                {
                                    if (recordInView > 0)
                                        MainGrid.BringRecordIntoView(MainGrid.Records[recordInView - 1]);
                                    else
                                        MainGrid.BringRecordIntoView(MainGrid.Records[recordInView]);
                                }
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 16");
                            }
                        }
                        // A final layout pass runs after the restore has been posted but before
                        // the posted restore executes.
                        MainGrid.UpdateLayout();
                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 16.1");
                    }
                    break;
                // RefreshGridView and RefreshGridNewFile share this branch. The only difference is
                // that RefreshGridNewFile resets the scroll target further down. Unlike the branch
                // above, the grid is rebound only when the folder's contents differ.
                case (SetGridViewOptions.RefreshGridView):
                case (SetGridViewOptions.RefreshGridNewFile):
                    {
                        int index = -1;
                        DataRecord rec;
                        GridViewHelper.GetAllLists();
                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.1");
                        List<Record> thisSelectedItems = new List<Record>();
                        borderBtnChange.Visibility = Visibility.Collapsed;
                        if (DictationListing.selectedDictation == null) DictationListing.selectedDictation = new BindingList<DictationList>();
                        DictationListing.selectedDictation.Clear();
                        // Wenn Basepath geändert -> Ende Editmode
                        
                        try
                        {
                            if (thisCellinEditMode != null)
                            {
                                string sBasePath = ValreRiaIni.NetBasePath;
                                if (sBasePath.EndsWith("\\")) sBasePath = sBasePath.Substring(0, sBasePath.Length - 1);
                                if (sBasePath.ToLower() != previousNetBasePath.ToLower() && previousNetBasePath != "")
                                {
                                    thisCellinEditMode.EndEditMode();
                                    thisCellinEditMode = null;
                                }
                            }
                        }
                        catch { };
                        // hole mögliche existente Einträge der letzen Liste
                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.2");
                        if (MainGrid.Records.Count > 0)
                        {
                            DataRecord testRec = MainGrid.Records.First() as DataRecord;
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.3");
                            if (testRec != null)
                            {
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.4");
                                // Unlike the branch above, the first record's data item is checked
                                // for null before its filename is read.
                                if (((DictationList)testRec.DataItem) != null)
                                {
                                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.4.1");
                                    if (((DictationList)testRec.DataItem).Filename.ToLower().IndexOf(ValreRiaIni.NetTypistPath.ToLower()) > -1)
                                    {
                                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.4.2");
                                        try
                                        {
                                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.4.3");
                                            // Nothing is captured unless an active item exists.
                                            // The selection and scroll index are read only when
                                            // SelectedItems is not null as well.
                                            if (MainGrid.ActiveDataItem != null)
                                            {
                                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.4.4");
                                                // hole - falls vorhanden den letzten Record
                                                lastActiveRecord = MainGrid.ActiveDataItem;
                                                if (MainGrid.SelectedItems != null)
                                                {
                                                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.4.5");
                                                    foreach (Record thisItem in MainGrid.SelectedItems.Records)
                                                    {
                                                        thisSelectedItems.Add(thisItem);
                                                    }
                                                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.4.6");
                                                    Record[] records = MainGrid.GetRecordsInView(true);
                                                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.4.6.1");
                                                    if (records.Length > 0)
                                                    {
                                                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.4.6.2");
                                                        rec = records[records.Length - 1] as DataRecord;
                                                        if (MainGrid.Records.IndexOf(rec) == MainGrid.Records.Count - 1)
                                                            index = MainGrid.Records.IndexOf(rec);
                                                        else
                                                            index = MainGrid.Records.IndexOf(rec) - 1;
                                                    }
                                                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.4.7");
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            // Any failure while capturing is logged and swallowed,
                                            // so the refresh continues with whatever was captured
                                            // up to that point.
                                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.4.x");
                                        }
                                    }
                                }
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.5");
                            }
                            else
                            {
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.6");
                                // prüfen ob Gruppierung
                                GroupByRecordCollection groupedRecord = MainGrid.Records as GroupByRecordCollection;
                                if (groupedRecord != null)
                                {
                                    IEnumerable<DataRecord> inRecs = MainGrid.RecordManager.GetFilteredInDataRecords();
                                    if (inRecs.ToList().Count > 0)
                                        lastActiveRecord = MainGrid.ActiveDataItem;
                                }
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 0.7");
                            }
                        }
                        // For a new file the captured index is discarded and recordInView is set
                        // to 0. The fallback below then brings the first record into view, and
                        // recordInView stays 0 for later calls.
                        if (keyOption == SetGridViewOptions.RefreshGridNewFile)
                        {
                            recordInView = 0;
                            index = -1;
                        }
                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 1");
                        while (isGridRefreshing) System.Threading.Thread.Sleep(250);
                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 2 (isGridRefreshing): " + isGridRefreshing);
                        if (!isGridRefreshing)
                        {
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 3");
                            // neu suchen
                            subFolder = optionValue.ToString();
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 4");
                            DictationFolder myFolder = DictationFolder.NetBasePath;
                            string thisChoosenFolder;
                            // This branch has no absolute-path check: the subfolder is always
                            // appended to a typist path. A Tag of "1", set in laptop mode, picks
                            // LocalTypistPath, but myFolder stays NetBasePath unless a "***local"
                            // marker follows.
                            thisChoosenFolder = ValreRiaIni.NetTypistPath + subFolder;
                            if (btnChangePath.Tag.ToString() == "1") thisChoosenFolder = ValreRiaIni.LocalTypistPath + subFolder;
                            // böse: Temporärer Hack, ob Local oder Netbasepath benutzt wird, wird im Subfolder-Parameter mitübergeben
                            isLocalFolder = false;
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 4.0: " + thisChoosenFolder);
                            if (subFolder.IndexOf("***") > -1)
                            {
                                if (subFolder.ToLower().IndexOf("***local") > -1)
                                {
                                    myFolder = DictationFolder.LocalBasePath;
                                    subFolder = subFolder.Substring(0, subFolder.IndexOf("***"));
                                    thisChoosenFolder = ValreRiaIni.LocalTypistPath + subFolder;
                                    isLocalFolder = true;
                                }
                                else
                                    subFolder = subFolder.Substring(0, subFolder.IndexOf("***"));
                            }
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 4.1");
                            OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.GetLoadedFile, CP.LoadedFilename);
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 4.2: " + CP.LoadedFilename);
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 5 (Vor GetWorkflowFolder) thisChoosenFolder: " + thisChoosenFolder);
                            // Änderungen
                            IEnumerable<DictationList> changes;
                            ObservableCollection<DictationList> list = new ObservableCollection<DictationList>();
                            // Except with DictationListComparer yields the distinct new items that
                            // have no equal in the current list by that comparer's rules, so
                            // removed items alone do not show up in changes.
                            FolderInfo thisData = BackgroundProcess.GetWorkFlowData(myFolder, thisChoosenFolder, CP);
                            list = thisData.FolderDictationList;
                            changes = list.ToList().Except(dictationList.ToList(), new DictationListComparer());

                            // Änderung nur, wenn 1. einmal anders
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 5.1 (Anzahl Diktat): " + dictationList.Count.ToString());
                            if (thisChoosenFolder.Length > 4)
                            {
                                if (thisChoosenFolder.ToLower().EndsWith("\\erl") || thisChoosenFolder.ToLower().EndsWith("\\erl\\"))
                                {
                                    ErstelltAmLabel.Text = Localization.ucWFGrid.ColumnHeaderFertigAm;
                                    ErstelltAmLabelDetail.Text = Localization.ucWFGrid.ColumnHeaderFertigAmDetail;
                                }
                                else
                                {
                                    ErstelltAmLabel.Text = Localization.ucWFGrid.ColumnHeaderErstelltAm;
                                    ErstelltAmLabelDetail.Text = Localization.ucWFGrid.ColumnHeaderErstelltAmDetail;
                                }
                            }
                            else
                            {
                                ErstelltAmLabel.Text = Localization.ucWFGrid.ColumnHeaderErstelltAm;
                                ErstelltAmLabelDetail.Text = Localization.ucWFGrid.ColumnHeaderErstelltAmDetail;
                            }
                            // Rebinding happens when an item is new or changed, or when the counts
                            // differ. For example, an old list of 12 and a new list of 11 with no
                            // new items has empty changes but unequal counts, so it rebinds. If
                            // both hold the same 12 items, the old collection and grid binding are
                            // kept.
                            if (changes.ToList().Count > 0 || list.ToList().Count != dictationList.ToList().Count)
                            {
                                dictationList.Clear();
                                dictationList = list;
                                if (dictationList != null)
                                {
                                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 5.2 (Anzahl Diktat): " + dictationList.Count.ToString());
                                }
                                else
                                {
                                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 5.3 (is null)");
                                }
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 5.3.1");
                                MainGrid.DataContext = dictationList;
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 5.3.2");
                                MainGrid.UpdateMode = UpdateMode.OnDataChange;
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 5.3.3");
                                MainGrid.UpdateLayout();
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridViewWithoutCheck 5.3.4");
                                SetSorting();
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 6 (Update)");
                            }
                            else
                            {
                                // When nothing changed and the list is empty, the empty collection
                                // is bound again so that the grid shows no rows.
                                if (dictationList.Count == 0)
                                {
                                    MainGrid.DataContext = dictationList;
                                    MainGrid.UpdateLayout();
                                }
                            }
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 6.1: (" + MainGrid.Records.Count.ToString() + "/" + dictationList.Count.ToString() + ")");
                            // The grid is rebound and sorted again whenever its top-level record
                            // count differs from the list count, even when the comparison above
                            // found no change.
                            if (MainGrid.Records.Count != dictationList.Count)
                            {
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 6.2");
                                MainGrid.DataContext = dictationList;
                                MainGrid.UpdateMode = UpdateMode.OnDataChange;
                                MainGrid.UpdateLayout();
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 6.3");
                                SetSorting();
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 6.4");
                            }
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 7");
                            // The refresh timer is started again after every reload that got past
                            // the wait loop, whether or not the grid was rebound.
                            ActivateRefreshTimer();
                        }

                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 8 (index): " + index.ToString() + " ----> " + MainGrid.Records.Count.ToString());
                        // The same restore as in the branch above. For RefreshGridNewFile the
                        // index is -1, so this posted step is skipped and only the fallback runs.
                        if (index != -1 && MainGrid.Records.Count > index && index > -1)
                        {
                            DebugFile.SetDebugText("INVOKING", 16, "INVOKE", "3");
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 9");
                                if (index <= MainGrid.Records.Count - 1)
                                {
                                    MainGrid.BringRecordIntoView(MainGrid.Records[index]);
                                }
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 10");
                                if (lastActiveRecord != null)
                                {
                                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 11");
                                    // Matching by lower-cased filename restores the active row and
                                    // every previously selected row in the new records. The
                                    // selection restore runs only when an active item was saved.
                                    foreach (DataRecord dr in MainGrid.Records)
                                    {
                                        if (((DictationList)lastActiveRecord).Filename.ToLower() == ((DictationList)dr.DataItem).Filename.ToLower())
                                        {
                                            dr.IsActive = true;
                                            MainGrid.BringRecordIntoView(dr);
                                        }
                                        foreach(DataRecord drs in thisSelectedItems)
                                        {
                                            if (((DictationList)dr.DataItem).Filename.ToLower() == ((DictationList)drs.DataItem).Filename.ToLower())
                                            {
                                                dr.IsSelected = true;
                                            }
                                        }   
                                   }
                                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 12");
                                }
                            }));
                            DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 13");
                        }
                        else // hier hohle der letzte selectierte Eintrag
                        {
                            // Fallback scroll restore, the same as above. recordInView 0 from
                            // RefreshGridNewFile brings Records[0] into view, and -1 skips the
                            // step.
                            if (recordInView >= 0)
                            {
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 15");
                                // View wieder herstellen
                                if (recordInView <= MainGrid.Records.Count - 1)
                                {
                                    if (recordInView > 0)
                                        MainGrid.BringRecordIntoView(MainGrid.Records[recordInView - 1]);
                                    else
                                        MainGrid.BringRecordIntoView(MainGrid.Records[recordInView]);
                                }
                                DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 16");
                            }
                        }
                        // The final layout pass runs before the posted restore executes.
                        MainGrid.UpdateLayout();
                        DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "RefreshGridView 14");
                    }
                    break;
                case (SetGridViewOptions.LoadedDictation):
                    // Stores the given filename in CP.LoadedFilename. Both folder-refresh branches
                    // pass that value to OnProcessingKey under the GetLoadedFile key.
                    CP.LoadedFilename = optionValue.ToString();
                    break;
                // This key, like GetDropFiles below, does nothing.
                case (SetGridViewOptions.GetSelectedItems):
                    // Deprecated
                    break;
                case (SetGridViewOptions.GetDropFiles):
                    // Deprecated
                    break;
                case (SetGridViewOptions.RefreshGridViewOnce):
                    {
                        // Reloads through DirectRefresh after GetAllLists, without capturing or
                        // restoring the active row, the selection or the scroll position, and
                        // without waiting on isGridRefreshing.
                        GridViewHelper.GetAllLists();
                        DirectRefresh();
                        break;
                    }
                // Both initialize keys are accepted and do nothing here.
                case (SetGridViewOptions.InitializeGrid):
                case (SetGridViewOptions.InitializeWorkList):
                    break;
            }
        }
    }
}
