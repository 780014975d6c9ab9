/*
 * Runs the dictation grid's group actions, its context-menu commands and its selection queries,
 * and sets hover tooltips on its rows. A group action asks for a group number in a dialog and
 * gathers the dictationList entries whose Number contains it. It then either selects their grid
 * records or sends their filenames to OnProcessingKey with a processing key. The menu handlers
 * filter the selected or active records by DictationStatus and forward the filenames the same way,
 * each list starting with an empty string. The internal getters give other code the drag list, the
 * current filenames, the selected filenames and a global selection that each read clears.
 */
using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Selection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;

namespace RalviDor
{
    /// <summary>
    /// Interaktionslogik für ucWFGrid.xaml
    /// </summary>
    public partial class ucWFGrid : UserControl, INotifyPropertyChanged
    {
        #region GetDictationGroup
        /// <summary>
        /// Runs one group action for the chosen menu key. Print, Delete, SendToFinished and EMail
        /// build the same filename list and differ only in the processing key passed to
        /// OnProcessingKey. Select changes the grid selection instead. Menu keys without a case do
        /// nothing, and so does a cancelled or empty group.
        /// </summary>
        private void GetDictationGroup(MenuKeys menuKey)
        {
            List<DictationList> dictationGroup = new List<DictationList>();
            switch (menuKey)
            {
                // Each branch calls GetFilesByGroup itself, so the group-number dialog appears
                // only for menu keys handled here.
                case MenuKeys.Print:
                    dictationGroup = GetFilesByGroup(false);
                    if (dictationGroup.Count > 0)
                    {
                        List<string> filenames = new List<string>();
                        // The filename list always starts with an empty string, and the group's
                        // filenames follow it in dictationList order.
                        filenames.Add("");
                        foreach (DictationList ditem in dictationGroup)
                        {
                            filenames.Add(ditem.Filename);
                        }
                        OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.Group_PrintViewNote, filenames);
                    }
                    break;
                // Matches group entries to grid records by Filename, comparing each group entry
                // with every record in MainGrid.Records.
                case MenuKeys.Select:
                    dictationGroup = GetFilesByGroup(false);
                    if (dictationGroup.Count > 0)
                    {
                        List<Record> selRecords = new List<Record>();
                        foreach (DictationList ditem in dictationGroup)
                        {
                            foreach (Record dr in MainGrid.Records)
                            {
                                // Records that are not DataRecords, or whose DataItem is not a
                                // DictationList, give null here and are skipped.
                                DictationList aDataItem = dr is DataRecord ? ((DataRecord)dr).DataItem as DictationList : null;
                                if (aDataItem != null && aDataItem.Filename == ditem.Filename)
                                {
                                    selRecords.Add(dr);
                                }
                            }
                        }
                        // The current selection is replaced only when at least one record matched,
                        // so a group with no visible records leaves the selection as it was.
                        if (selRecords.Count > 0)
                        {
                            MainGrid.SelectedItems.Records.Clear();
                            MainGrid.SelectedItems.Records.AddRange(selRecords.ToArray(), false, true);
                        }
                    }
                    break;
                // The same steps as Print, sent with the Group_Loeschen key.
                case MenuKeys.Delete:
                    dictationGroup = GetFilesByGroup(false);
                    if (dictationGroup.Count > 0)
                    {
                        List<string> filenames = new List<string>();
                        filenames.Add("");
                        foreach (DictationList ditem in dictationGroup)
                        {
                            filenames.Add(ditem.Filename);
                        }
                        OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.Group_Loeschen, filenames);
                    }
                    break;
                // The same steps as Print, sent with the Group_AufErledigtSetzen key.
                case MenuKeys.SendToFinished:
                    dictationGroup = GetFilesByGroup(false);
                    if (dictationGroup.Count > 0)
                    {
                        List<string> filenames = new List<string>();
                        filenames.Add("");
                        foreach (DictationList ditem in dictationGroup)
                        {
                            filenames.Add(ditem.Filename);
                        }
                        OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.Group_AufErledigtSetzen, filenames);
                    }
                    break;
                // The same steps as Print, sent with the Group_SendTo_SendMail key.
                case MenuKeys.EMail:
                    dictationGroup = GetFilesByGroup(false);
                    if (dictationGroup.Count > 0)
                    {
                        List<string> filenames = new List<string>();
                        filenames.Add("");
                        foreach (DictationList ditem in dictationGroup)
                        {
                            filenames.Add(ditem.Filename);
                        }
                        OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.Group_SendTo_SendMail, filenames);
                    }
                    break;
            }

        }

        /// <summary>
        /// Ermittelt aus der Diktat-Gruppe alle Elemente
        /// </summary>
        /// <param name="withoutLockedFiles">Mit oder ohne lockFile</param>
        private List<DictationList> GetFilesByGroup(bool withoutLockedFiles)
        {
            List<DictationList> dictationGroup = new List<DictationList>();
            // The dialog is created in the mode that asks for a group main number.
            GetValueForTask valueForTask = new GetValueForTask(GetValueForTask.AskForTask.GetGroupMainNumber);
            // GetValueOrDefault turns a dialog result of null into false, so closing or cancelling
            // the dialog both count as no input.
            bool result = GridViewHelper.WithoutFolderCheck(ProcessingKey, () => valueForTask.ShowDialog().GetValueOrDefault());
            // A group number is read only when the dialog returned true; otherwise it stays null
            // and the method returns an empty list.
            string groupNumber = result ? valueForTask.thisValue : null;
            if (groupNumber != null)
            {
                // Matches by substring on the Number. With group number 12, "A-12/3" matches,
                // while "A-123/3" and "A-12" do not, because the dash and the slash must sit
                // directly around the value.
                IEnumerable<DictationList> group = dictationList.Where(s => s.Number.IndexOf("-" + groupNumber + "/") > -1); //Es ist der LS in der Nummer enthalten
                if (group.ToList().Count > 0)
                {
                    dictationGroup = group.ToList();
                }
            }
            return dictationGroup;
        }

        /// <summary>
        /// Unlocks the chosen dictations. It collects the selected records, or the active record
        /// when nothing is selected, keeps only those in a stop-type or "mai" status, and sends
        /// their filenames with the unlock key. It restarts the refresh timer afterwards.
        /// </summary>
        private void LockedFile_Menu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mn = (MenuItem)sender;
            List<string> filoList = new List<string>();
            // check for row changed...wait maximal 3 sec
            int waitTime = 0;
            // Polls isGridRefreshing every 100 ms and gives up after at most 30 sleeps (3000 ms).
            // The thread is blocked while it waits, and the code goes on even if the refresh has
            // not finished.
            while(isGridRefreshing && waitTime < 3000)
            {
                Thread.Sleep(100);
                waitTime += 100;
            }
            List<DictationList> selectedRecords = new List<DictationList>();
            // When the selection holds only cells or fields, Records can be empty, so nothing is
            // collected and the active record is not used either.
            if (MainGrid.SelectedItems.ToList<ISelectableItem>().Count > 0)
            {
                foreach (DataRecord rec in MainGrid.SelectedItems.Records)
                {
                    selectedRecords.Add((DictationList)rec.DataItem);
                }
            }
            else
            if (MainGrid.ActiveRecord != null && MainGrid.ActiveRecord is DataRecord)
            {
                selectedRecords.Add((DictationList)((DataRecord)MainGrid.ActiveRecord).DataItem);
            }
            // Only these five status values are accepted. Any other status is dropped, and if none
            // are left no key is sent.
            IEnumerable<DictationList> filteredRecords = selectedRecords.Where(s => s.DictationStatus == "stop" ||
                                                                                    s.DictationStatus == "stopplayer" ||
                                                                                    s.DictationStatus == "stoprecorder" ||
                                                                                    s.DictationStatus == "stopdragon" ||
                                                                                    s.DictationStatus == "mai");
            if (filteredRecords.ToList().Count > 0)
            {
                filoList.Add("");
                foreach(DictationList fil in filteredRecords)
                {
                    filoList.Add(fil.Filename);
                }
                // Only the menu item named LockedFile_Menu_UnlockFile sends a key; other names
                // fall through with no action.
                switch (mn.Name)
                {
                    case "LockedFile_Menu_UnlockFile":
                        OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.LockedFile_Menu_UnlockFile, filoList);
                        break;
                }
            }
            // This runs on every path, including when nothing was sent.
            ActivateRefreshTimer();
        }

        /// <summary>
        /// Sends the abort key for selected records whose DictationStatus is "send". Unlike the
        /// unlock handler, it ignores the active record when nothing is selected and does not
        /// restart the refresh timer.
        /// </summary>
        private void SendAbort_Menu_AbortSend_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mn = (MenuItem)sender;
            List<string> filoList = new List<string>();
            if (MainGrid.SelectedItems.ToList<ISelectableItem>().Count > 0)
            {
                List<DictationList> selectedRecords = new List<DictationList>();
                foreach (DataRecord rec in MainGrid.SelectedItems.Records)
                {
                    selectedRecords.Add((DictationList)rec.DataItem);
                }
                IEnumerable<DictationList> filteredRecords = selectedRecords.Where(s => s.DictationStatus == "send");
                if (filteredRecords.ToList().Count > 0)
                {
                    filoList.Add("");
                    foreach (DictationList fil in filteredRecords)
                    {
                        filoList.Add(fil.Filename);
                    }
                    switch (mn.Name)
                    {
                        case "SendAbort_Menu_AbortSend":
                            OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.SendAbort_AbortSend, filoList);
                            break;
                    }
                }
            }
        }
        #endregion

        private void ButtonDictationState_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns the thisDragList instance itself, so the caller and this control share the same
        /// list object.
        /// </summary>
        internal List<DropFilesToDeleteList> GetDraggedFilenames()
        {
            return thisDragList;
        }

        /// <summary>
        /// Joins every filename in dictationList, each followed by the character with code 1,
        /// including after the last one. Names "a" and "b" give "a", U+0001, "b", U+0001. An empty
        /// list gives "".
        /// </summary>
        internal string GetActualDictationList()
        {
            string thisRow = "";
            foreach (DictationList line in dictationList)
            {
                thisRow += line.Filename + Convert.ToChar(1);
            }
            return thisRow;
        }

        /// <summary>
        /// Copies thisGlobalSelection and then clears it, so each selection is handed out once and
        /// a second call returns an empty list until the set is filled again.
        /// </summary>
        internal List<string> GetGlobalSelection()
        {
            List<string> returnList = new List<string>();
            foreach(string s in thisGlobalSelection)
            {
                returnList.Add(s);
            }
            thisGlobalSelection.Clear();
            return returnList;
        }

        /// <summary>
        /// Gives the filenames of the current choice, with an empty string in each place where no
        /// DictationList can be found. With no selection it returns one entry for the active
        /// record. With selected cells it returns one entry, taken from the first cell's record.
        /// Otherwise it returns one entry per selected record.
        /// </summary>
        internal List<string> GetSelectedRowFilenames()
        {
            List<string> selectedFilenames = new List<string>();
            if (MainGrid.SelectedItems.ToList<ISelectableItem>().Count == 0 )
            {
                if (MainGrid.ActiveRecord != null)
                {
                    // The filename comes from the presenter's ActiveDataItem, not from the active
                    // record's own DataItem.
                    DictationList aDictationList = MainGrid.ActiveRecord.DataPresenter.ActiveDataItem as DictationList;
                    if (aDictationList != null)
                    {
                        DictationList dicte = (DictationList)MainGrid.ActiveRecord.DataPresenter.ActiveDataItem;
                        if (dicte != null)
                            selectedFilenames.Add(dicte.Filename);
                        else
                            selectedFilenames.Add("");
                    }
                    else
                    {
                        selectedFilenames.Add("");
                    }
                }
                else
                {
                    selectedFilenames.Add("");
                }
            }
            else if (MainGrid.SelectedItems.ToList<ISelectableItem>().Count > 0)
            {
                // If any cells are selected, only the record of the first selected cell is used,
                // even when cells from several records are selected.
                if (MainGrid.SelectedItems.Cells.Count > 0)
                {
                    DictationList aDictationList = MainGrid.SelectedItems.Cells[0].Record.DataItem as DictationList;
                    if (aDictationList != null)
                    {
                        DictationList dicte = (DictationList)MainGrid.SelectedItems.Cells[0].Record.DataItem;
                        if (dicte != null)
                            selectedFilenames.Add(dicte.Filename);
                        else
                            selectedFilenames.Add("");
                    }
                    else
                    {
                        selectedFilenames.Add("");
                    }
                }
                else
                {
                    // If the loop throws part way through, an empty string is added after the
                    // filenames already collected.
                    try
                    {
                        foreach (DataRecord rec in MainGrid.SelectedItems.Records)
                        {
                            DictationList aDictationList = rec.DataItem as DictationList;
                            if (aDictationList != null)
                            {
                                DictationList dicte = (DictationList)rec.DataItem;
                                if (dicte != null)
                                    selectedFilenames.Add(dicte.Filename);
                                else
                                    selectedFilenames.Add("");
                            }
                            else
                            {
                                selectedFilenames.Add("");
                            }
                        }
                    }
                    catch
                    {
                        selectedFilenames.Add("");
                    }
                }
            }
            return selectedFilenames;
        }

        /// <summary>
        /// Only the ClosePrintPreview button is handled. It hides the report preview border, and
        /// clicks on other buttons named here are ignored.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button thisButton = (Button)sender;
            switch (thisButton.Name)
            {
                case "ClosePrintPreview":
                    BorderReportPreview.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Sets a tooltip for the grid element under the mouse. It does this only while no mouse
        /// button is held and the ValreRiaIni.DictationGridToolTip setting is on.
        /// </summary>
        private void SetCentralGridToolTip(object sender, MouseEventArgs e)
        {
            // Reset on every move so the check box shows true only when this pass actually found a
            // tooltip text.
            IsStatusCheckedToolTipExists.IsChecked = false;
            if (e.LeftButton !=MouseButtonState.Pressed 
                && e.RightButton !=MouseButtonState.Pressed 
                && e.MiddleButton !=MouseButtonState.Pressed 
                && ValreRiaIni.DictationGridToolTip)
            {
                DependencyObject thisElement = e.OriginalSource as DependencyObject;
                if (thisElement == null) return;
                // Searches upward from the hovered element for the record presenter, cell area and
                // cell. The cell area and cell are also used in the branch that finds the
                // presenter below the element.
                DataRecordPresenter presenter = Utilities.GetAncestorFromType(thisElement, typeof(DataRecordPresenter), true) as DataRecordPresenter;
                var cellArea = Utilities.GetAncestorFromType(thisElement, typeof(DataRecordCellArea), false) as DataRecordCellArea;
                var cell = Utilities.GetAncestorFromType(thisElement, typeof(CellValuePresenter), false) as CellValuePresenter;
                if (presenter == null)
                {
                    // When no record presenter encloses the pointer, the code looks for one below
                    // the element. If it finds one, the tip is built from the grid's active
                    // record, not from the hovered row.
                    presenter = Utilities.GetDescendantFromType(thisElement, typeof(DataRecordPresenter), true) as DataRecordPresenter;
                    if (presenter != null && MainGrid.ActiveRecord != null)
                    {
                        if (MainGrid.ActiveRecord is DataRecord)
                        {
                            DictationList aDictationList = (DictationList)((DataRecord)MainGrid.ActiveRecord).DataItem;
                            if (aDictationList != null)
                            {
                                string thisTip = "";
                                // A filename containing "2$stop@@", compared in lower case, gets
                                // the name of the user working on it. Any other filename gets
                                // receipt information.
                                if (aDictationList.Filename.ToLower().IndexOf("2$stop@@") > -1)
                                {
                                    thisTip = GridViewHelper.GetInWorkUsername(aDictationList.Filename);
                                }
                                else
                                {
                                    thisTip = GridViewHelper.GetReceiptInfo(aDictationList.Filename);
                                }
                                // A non-empty record tip goes on the whole cell area. Only when it
                                // is empty does the cell get its own tip, looked up by field name.
                                if (thisTip != "")
                                {
                                    if (cellArea != null)
                                    {
                                        cellArea.ToolTip = thisTip;
                                    }
                                }
                                else
                                {
                                    if (cell != null)
                                    {
                                        thisTip = GridViewHelper.CellTipText(cell.Field.Name);
                                        if (thisTip != "")
                                        {
                                            cell.ToolTip = thisTip;
                                        }
                                        else
                                        {
                                            cell.ToolTip = null;
                                        }
                                    }
                                    // A cell-level tip is left on the cell alone; the cell area's
                                    // tooltip is cleared only when no tip text was found at all.
                                    if (thisTip == "" && cellArea != null)
                                    {
                                        cellArea.ToolTip = null;
                                    }
                                }
                                IsStatusCheckedToolTipExists.IsChecked = (thisTip != "");
                            }
                            else
                            {
                                if (cellArea != null)
                                {
                                    cellArea.ToolTip = null;
                                }
                            }
                        }
                        else
                        {
                            if (cellArea != null)
                            {
                                cellArea.ToolTip = null;
                            }
                        }
                    }
                }
                else
                {
                    if (presenter.DataRecord != null)
                    {
                        // Header rows get no record tip; the label under the pointer gets the
                        // field-name tip instead.
                        if (presenter.Record.RecordType != RecordType.HeaderRecord)
                        {
                            bool subRow = false;
                            DictationList aDictationList = presenter.DataRecord != null ? presenter.DataRecord.DataItem as DictationList : null;
                            string dicNumber = "";
                            // A data item that is not a DictationList is treated as a
                            // DictationDetail child row, and its FilenameDetail is used as the
                            // number.
                            if (aDictationList == null)
                            {
                                DictationDetail numItem = (DictationDetail)presenter.DataRecord.DataItem;
                                if (numItem != null)
                                {
                                    subRow = true;
                                    dicNumber = numItem.FilenameDetail;
                                }
                            }
                            else
                            {
                                DictationList numItem = (DictationList)presenter.DataRecord.DataItem;
                                if (numItem != null)
                                {
                                    dicNumber = numItem.Filename;
                                }
                            }
                            if (dicNumber != "")
                            {
                                string thisTip = "";
                                if (dicNumber.ToLower().IndexOf("2$stop@@") > -1)
                                {
                                    thisTip = GridViewHelper.GetInWorkUsername(dicNumber);
                                }
                                else
                                {
                                    thisTip = GridViewHelper.GetReceiptInfo(dicNumber);
                                }
                                if (thisTip != "")
                                {
                                    if (cellArea != null)
                                    {
                                        cellArea.ToolTip = thisTip;
                                    }
                                }
                                else
                                {
                                    if (cell != null)
                                    {
                                        // Field-name tips on single cells are given only to
                                        // DictationDetail child rows; main rows keep whatever
                                        // tooltip the cell already had.
                                        if (subRow)
                                        {
                                            thisTip = GridViewHelper.CellTipText(cell.Field.Name);
                                            if (thisTip != "")
                                            {
                                                cell.ToolTip = thisTip;
                                            }
                                            else
                                            {
                                                cell.ToolTip = null;
                                            }
                                        }
                                    }
                                    if (thisTip == "" && cellArea != null)
                                    {
                                        cellArea.ToolTip = null;
                                    }
                                }
                                IsStatusCheckedToolTipExists.IsChecked = (thisTip != "");
                            }
                            else
                            {
                                if (cellArea != null)
                                {
                                    cellArea.ToolTip = null;
                                }
                            }
                        }
                        else
                        {
                            // The label's tooltip is always overwritten, with an empty string when
                            // CellTipText has nothing for that field.
                            LabelPresenter thisHandle = Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(LabelPresenter), true) as LabelPresenter;
                            if (thisHandle != null)
                            {
                                string setTip = "";
                                setTip = GridViewHelper.CellTipText(thisHandle.Field.Name);
                                thisHandle.ToolTip = setTip;
                            }
                        }
                    }
                }
            }
        }

    }
}
