using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace RalviDor
{
    /// <summary>
    /// Interaction logic for ucWFGrid.xaml
    /// </summary>
    public partial class ucWFGrid : UserControl, INotifyPropertyChanged
    {
        //Handling multiple selection of Priority
        private void priorityXComEditor_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Infragistics.Windows.Editors.XamComboEditor xamCombo = (Infragistics.Windows.Editors.XamComboEditor)sender;
            xamCombo.EndEditMode(true, true);
        }

        private void SetColumnNumber() { }
        #region Events

        #region MainGrid - Cell Changed Event
        /// <summary>
        /// Since the XCD has problem updating the Filename related fields (Filename, AttName, Priority) when using multiselection, we need to handle the edit of this columns with our own code
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainGrid_CellChanged(object sender, Infragistics.Windows.DataPresenter.Events.CellChangedEventArgs e)
        {
            if (e.Cell.IsDataChanged)
                if (e.Cell.Field.Name.ToString() == "Priority")
                {
                    // Leave edit mode first so the cell's Value holds the newly chosen priority
                    // before it is written into the filename.
                    e.Cell.EndEditMode();
                    var value = e.Cell.Value.ToString();
                    var valueRecord = (DictationList)((DataRecord)e.Cell.Record).DataItem;
                    // Index 0 is the name before the edit and index 1 the name after it; the
                    // ProtocolChangeName handler gets them in that order.
                    List<string> OldNewNames = new List<string>();
                    OldNewNames.Add(valueRecord.Filename);
                    // The priority is stored inside the filename, so changing it gives the
                    // dictation a new filename.
                    valueRecord.Filename = GridViewHelper.EditDictationInfo(e.Cell.Field.Name.ToString(), value, valueRecord.Filename);
                    var newFilename = valueRecord.Filename;
                    // Strip ".enc" first and then the real extension, so only the base name
                    // remains. Example: "abc.wav.enc" becomes "abc.wav" and then "abc".
                    if (newFilename.ToLower().EndsWith(".enc"))
                        newFilename = newFilename.Substring(0, newFilename.LastIndexOf("."));

                    newFilename = newFilename.Substring(0, newFilename.LastIndexOf("."));

                    string attfile = "";
                    string attexpired = "";
                    // Only attachments whose base name contains "@@." are renamed. Every other
                    // attachment keeps its current Filename.
                    foreach (AttachmentList att in valueRecord.Attachment)
                    {
                        attfile = att.Filename;
                        string attenc = "";
                        // Set the ".enc" suffix aside so it can be added back after the rename.
                        if (attfile.ToLower().EndsWith(".enc"))
                        {
                           attfile = attfile.Substring(0, attfile.LastIndexOf("."));
                            attenc=".enc";
                        }

                        attfile = attfile.Substring(0, attfile.LastIndexOf("."));
                        
                        if (attfile.LastIndexOf("@@.") > -1) //if this attachment has been expired
                        {
                            // Keep the text after the last dot as the expired tag. Example:
                            // "base@@.tag.pdf.enc" becomes "base@@.tag" once both extensions are
                            // stripped, so the tag is "tag" and the new name is newFilename +
                            // ".tag" + Extension + ".enc".
                            attexpired = attfile.Substring(attfile.LastIndexOf(".") + 1);
                            attfile = attfile.Substring(0, attfile.LastIndexOf("."));
                            att.Filename = newFilename + "." + attexpired + att.Extension + attenc;
                        }
                    }
                    OldNewNames.Add(valueRecord.Filename);
                    // Report the rename before the selection, so the selected dictation is already
                    // known by its new name.
                    OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.ProtocolChangeName, OldNewNames);
                    OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.SelectedDictation, valueRecord.Filename);
                }

        }
        #endregion

        #region MainGrid - Edit Mode Started Event
        /// <summary>
        /// Capture when the entering at edit mode and get the current value of the cell.
        /// Also verify which cell is being edited and do one specific operation for each one.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainGrid_EditModeStarted(object sender, Infragistics.Windows.DataPresenter.Events.EditModeStartedEventArgs e)
        {

            // The folder check stays paused while a cell is edited. MainGrid_EditModeEnded resumes
            // it with the token stored here, so these two must stay paired.
            resumeFolderCheck = GridViewHelper.PauseFolderCheck(ProcessingKey);
            isGridInEditMode = true;

            //get the actual value to see if we need to put the editor in Single line or Multiline mode
            if (e.Cell.Value != null)
            {
                thisCellinEditMode = e.Cell; //Save the current cell (thisCell) to use in Display Editor to modify the formatting.
                string thisCellName = e.Cell.Field.Name.ToString(); //Get the current cell's name

                // The combo lists are filled for the column being edited before the editor shows
                // them.
                FillColumnComboBoxes(thisCellName);

                //The Priority column is a dropdown box, but if there are multiple selections, we need remove the "editmode" after the user select one options.
                //This is necessary because Priority column (show combobox field) has two weak points (the source of this weak is actually the XCD control):
                //1) It does not show correctly the field colors in edit mode
                //2) It does not update the other cells correctly when in multiselect mode
                if (e.Cell != null) //this conditional was necessary because if we click in an empty cell, the record is null
                {
                    if (e.Cell.Value != null)
                    {
                        if (thisCellName.IndexOf("Detail") == -1) //avoid setting this with columns that are editable while Ctz == 1
                        {
                            if (thisCellName == "Priority")
                            {
                                var value = e.Cell.Value.ToString();
                                var valueRecord = (DictationList)((DataRecord)e.Cell.Record).DataItem;
                                // Fill the priority dropdown for this dictation's own filename.
                                SetPriorityList(valueRecord.Filename);
                            }
                        }
                        if (thisCellName == "Notes")
                        {
                            var value = e.Cell.Value.ToString();
                            // Notes longer than 40 characters are not edited inline; the cell
                            // leaves edit mode straight away.
                            if (value.Length > 40)
                                e.Cell.EndEditMode(); //exit edit mode
                        }
                    }
                }

            }
        }
        #endregion

        #region MainGrid - Edit Mode Ended Event
        /// <summary>
        /// Save the edited information in the correct format
        /// This will be thrown for a valid edition or for a changed selection in combo box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainGrid_EditModeEnded(object sender, Infragistics.Windows.DataPresenter.Events.EditModeEndedEventArgs e)
        {
            // Clear the stored cell first, so the display editor no longer formats a cell that has
            // left edit mode.
            thisCellinEditMode = null;
            if (e.Cell.IsDataChanged)
            {
                var thisCellName = e.Cell.Field.Name.ToString();
                if (e.Cell.Value != null)//only update if it is not null
                {
                    if (thisCellName.IndexOf("Detail") == -1) //avoid setting this with columns that are editable while Ctz == 1
                    {
                        if (thisCellName != "Priority") //avoid setting this with columns that are managed by CellChanged and the cell exit the edit mode earlier
                        {
                            // Marking the event handled stops the checkbox change from reaching
                            // the parent record.
                            if (thisCellName == "IsSelected") //avoid update the parent record
                                e.Handled = true;
                            else
                            {
                                //Ok, now that we are allowing the exit of edit mode on Message and Filename, we need to check the format of the filenames for the new Files added
                                DebugFile.SetDebugText(debugName, 16, "MainGrid_EditModeEnded", "Other Columns");

                                // Leave edit mode before reading Value, so the committed text is
                                // what gets processed.
                                e.Cell.EndEditMode(); //exit edit mode
                                var thisCellValue = (e.Cell.Value ?? "").ToString();

                                var thisRecordDataItem = (DictationList)((DataRecord)e.Cell.Record).DataItem;
                                DebugFile.SetDebugText(debugName, 16, "MainGrid_EditModeEnded", "thisCellName: " + thisCellName);
                                DebugFile.SetDebugText(debugName, 16, "MainGrid_EditModeEnded", "thisCellValue: " + thisCellValue);

                                if (thisCellName == "File")
                                {
                                    // A File value is normalised, and the cleaned value is written
                                    // back into the cell. The combos, the parent and child
                                    // records and the filename get this cleaned value.
                                    thisCellValue = GridViewHelper.CheckFilesFormat(thisCellValue);
                                    e.Cell.Value = thisCellValue;
                                }

                                // Add the variables to the smart combos used in SummaryGridView
                                // This is not possible to be done while editing because the filter get fired when anything is changed on combo
                                GridViewHelper.AddComboValues(thisCellName, thisCellValue);
                                DebugFile.SetDebugText(debugName, 16, "MainGrid_EditModeEnded", "After add Combo");

                                //This should be done early to save performance and to avoid extra changes in the grid
                                GridViewHelper.ChangeParentChildValue(thisRecordDataItem, true, thisCellName, thisCellValue);

                                DebugFile.SetDebugText(debugName, 16, "MainGrid_EditModeEnded", "After ChangeParent");

                                List<string> OldNewNames = new List<string>();
                                OldNewNames.Add(thisRecordDataItem.Filename);

                                // Rebuild the filename from the edited column. Each column is a
                                // part of the name.
                                thisRecordDataItem.Filename = GridViewHelper.EditDictationInfo(thisCellName, thisCellValue, thisRecordDataItem.Filename);


                                var newFilename = thisRecordDataItem.Filename;
                                // This uses the same base-name and attachment rule as
                                // MainGrid_CellChanged: only attachments marked "@@." are renamed
                                // to follow the new base name.
                                if (newFilename.ToLower().EndsWith(".enc"))
                                    newFilename = newFilename.Substring(0, newFilename.LastIndexOf("."));

                                newFilename = newFilename.Substring(0, newFilename.LastIndexOf("."));

                                string attfile = "";
                                string attexpired = "";
                                foreach (AttachmentList att in thisRecordDataItem.Attachment)
                                {
                                    attfile = att.Filename;
                                    string attenc = "";
                                    if (attfile.ToLower().EndsWith(".enc"))
                                    {
                                        attfile = attfile.Substring(0, attfile.LastIndexOf("."));
                                        attenc = ".enc";
                                    }

                                    attfile = attfile.Substring(0, attfile.LastIndexOf("."));

                                    if (attfile.LastIndexOf("@@.") > -1) //if this attachment has been expired
                                    {
                                        attexpired = attfile.Substring(attfile.LastIndexOf(".") + 1);
                                        attfile = attfile.Substring(0, attfile.LastIndexOf("."));
                                        att.Filename = newFilename + "." + attexpired + att.Extension + attenc;
                                    }
                                }
                                OldNewNames.Add(thisRecordDataItem.Filename);
                                // Both names go out together so the old file can be matched to its
                                // new name.
                                OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.ProtocolChangeName, OldNewNames);

                                OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.SelectedDictation, thisRecordDataItem.Filename);

                                DebugFile.SetDebugText(debugName, 16, "MainGrid_EditModeEnded", "After EditDictationInfo");

                                e.Handled = true;
                            }
                        }
                    }
                }
            }
            // This is reached on every exit path, including unchanged or null values, so the edit
            // flag and folder check are always restored.
            isGridInEditMode = false;
            GridViewHelper.ResumeFolderCheck(ProcessingKey, resumeFolderCheck);
        }
        #endregion

        #region MainGrid - Field Chooser Open Event
        /// <summary>
        /// The chooser hides the "RowDetails" field. It then opens on the second field group, so at
        /// least two groups must exist.
        /// </summary>
        private void MainGrid_FieldChooserOpening(
             object sender, Infragistics.Windows.DataPresenter.Events.FieldChooserOpeningEventArgs e)
        {
            // Create a callback to determine which fields should be
            // shown in the new field filter.
            Predicate<FieldItem> filterCallback = delegate (FieldItem field)
            {
                // Check the name of the field and permit it to
                // be shown only if it is not named "RowDetails".
                return field.Name != "RowDetails";
            };

            // Create a new field filter that filters fields based on
            // the value of their Name properties.
            FieldChooserFilter filter =
                new FieldChooserFilter("Standard",
                    filterCallback,
                    "Standard");

            // Add the field filter to the FieldChooser's FieldFilters collection.
            e.FieldChooser.FieldFilters.Add(filter);

            // FieldGroups[1] is the second group. This throws if the chooser has only one group.
            e.FieldChooser.CurrentFieldGroup =
                e.FieldChooser.FieldGroups[1];

            // Create a handler for this event.
            e.FieldChooser.TargetUpdated += new EventHandler
                <System.Windows.Data.DataTransferEventArgs>
                (this.FieldChooser_TargetUpdated);
        }
        #endregion

        private void FieldChooser_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
        }

        #region MainGrid - Field PropertyChanged Event
        //Save the layout only at the change, some changes fires different at GridView or Export
        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Field myField = (Field)sender;


            switch (e.PropertyName)
            {
                case "CellWidthResolved"://FIRES EVERY TIME AND AFTER DRAG THE COLUMN OR WHEN THE COLUMN CHANGE SIZE 
                    // Until the control has loaded, width changes come from applying the saved
                    // layout itself. Saving them then would overwrite the stored layout.
                    if (ControlIsLoaded)
                        SaveGridLayout(MainGrid);
                    break;
                case "VisibilityResolved":
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region MainGridDetail - Edit Mode Event
        private void MainGridDetail_EditModeStarting
                (object sender, Infragistics.Windows.DataPresenter.Events.EditModeStartingEventArgs e)
        {
            // Only the edit flag is set here. The detail grid does not pause the folder check.
            isGridInEditMode = true;
        }
        #endregion

        #region MainGridDetail - Edit Mode Ended Event
        private void MainGridDetail_EditModeEnded
            (object sender, Infragistics.Windows.DataPresenter.Events.EditModeEndedEventArgs e)
        {
            if (e.Cell.IsDataChanged)
            {
                var thisCellName = e.Cell.Field.Name.ToString();
                if (e.Cell.Value != null) //only update if it is not null
                {
                    // PriorityDetail is handled in MainGridDetail_CellChanged, which has already
                    // left edit mode.
                    if (thisCellName != "PriorityDetail") //avoid setting this with columns that are managed by CellChanged and the cell exit the edit mode earlier
                    {
                        //Ok, now that we are allowing the exit of edit mode on Message and Filename, we need to check the format of the filenames for the new Files added
                        DebugFile.SetDebugText(debugName, 16, "MainGridDetail_EditModeEnded", "Other Columns");
                        e.Cell.EndEditMode(); //exit edit mode
                        var thisCellValue = (e.Cell.Value ?? "").ToString();
                        DebugFile.SetDebugText(debugName, 16, "MainGridDetail_EditModeEnded", "thisCellName: " + thisCellName);
                        DebugFile.SetDebugText(debugName, 16, "MainGridDetail_EditModeEnded", "thisCellValue: " + thisCellValue);

                        var thisRecordDataItem = (DictationDetail)((DataRecord)e.Cell.Record).DataItem;

                        if (thisCellName == "FileDetail")
                        {
                            thisCellValue = GridViewHelper.CheckFilesFormat(thisCellValue);
                            e.Cell.Value = thisCellValue;
                        }
                        DebugFile.SetDebugText(debugName, 16, "MainGridDetail_EditModeEnded", thisCellValue + " 2");
                        // Add the variables to the smart combos used in SummaryGridView
                        // This is not possible to be done while editing because the filter get fired when anything is changed on combo
                        GridViewHelper.AddComboValues(thisCellName, thisCellValue);

                        // Keep the old detail filename. The parent dictation is looked up by it
                        // after the rename.
                        var searchValue = thisRecordDataItem.FilenameDetail;


                        // Detail columns carry a "Detail" suffix. Removing it gives the column
                        // name that EditDictationInfo expects, for example "FileDetail" becomes
                        // "File".
                        thisRecordDataItem.FilenameDetail = GridViewHelper.EditDictationInfo(thisCellName.Replace("Detail", ""), thisCellValue, thisRecordDataItem.FilenameDetail);
                        // This lookup ignores case.
                        var itemDictation = dictationList.Where(s => s.Filename.ToLower() == searchValue.ToLower());

                        DebugFile.SetDebugText(debugName, 16, "MainGridDetail_EditModeEnded", thisCellValue + " 3");

                        // When no parent dictation has the old name, only the detail row changes
                        // and no attachments are renamed.
                        if (itemDictation.ToList().Count > 0)
                        {
                            var newFilename = thisRecordDataItem.FilenameDetail;
                            if (newFilename.ToLower().EndsWith(".enc"))
                                newFilename = newFilename.Substring(0, newFilename.LastIndexOf("."));

                            newFilename = newFilename.Substring(0, newFilename.LastIndexOf("."));

                            string attfile = "";
                            string attexpired = "";

                            //Since it is not possible to edit the Detail list Values, this code is OK.
                            foreach (AttachmentList att in (itemDictation.First()).Attachment)
                            {
                                attfile = att.Filename;
                                string attenc = "";
                                if (attfile.ToLower().EndsWith(".enc"))
                                {
                                    attfile = attfile.Substring(0, attfile.LastIndexOf("."));
                                    attenc = ".enc";
                                }

                                attfile = attfile.Substring(0, attfile.LastIndexOf("."));

                                if (attfile.LastIndexOf("@@.") > -1) //if this attachment has been expired
                                {
                                    attexpired = attfile.Substring(attfile.LastIndexOf(".") + 1);
                                    attfile = attfile.Substring(0, attfile.LastIndexOf("."));
                                    att.Filename = newFilename + "." + attexpired + att.Extension + attenc;
                                }
                            }




                            // This copies the edited value onto the parent dictation (false here
                            // where the main grid passes true), after its attachments have been
                            // renamed.
                            GridViewHelper.ChangeParentChildValue((itemDictation.First()), false, thisCellName, thisCellValue);

                        }
                        DebugFile.SetDebugText(debugName, 16, "MainGridDetail_EditModeEnded", thisCellValue + " 4");
                    }
                }
            }

            isGridInEditMode = false;

        }
        #endregion

        #region MainGridDetail - Cell Changed Event
        private void MainGridDetail_CellChanged(
            object sender, Infragistics.Windows.DataPresenter.Events.CellChangedEventArgs e)
        {
            if (e.Cell.IsDataChanged)
            {
                var thisCellName = e.Cell.Field.Name.ToString();
                if (thisCellName == "PriorityDetail")
                {
                    DebugFile.SetDebugText(debugName, 16, "MainGridDetail_CellChanged", "Priority 1");
                    // Leave edit mode so Value holds the chosen priority.
                    e.Cell.EndEditMode();
                    var value = e.Cell.Value.ToString();
                    var valueRecord = (DictationDetail)((DataRecord)e.Cell.Record).DataItem;

                    List<string> OldNewNames = new List<string>();
                    OldNewNames.Add(valueRecord.FilenameDetail);


                    var searchString = valueRecord.FilenameDetail;
                    valueRecord.FilenameDetail = GridViewHelper.EditDictationInfo(thisCellName.Replace("Detail", ""), value, valueRecord.FilenameDetail);
                    OldNewNames.Add(valueRecord.FilenameDetail);
                    // The rename is reported whether or not a parent dictation is found.
                    OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.ProtocolChangeName, OldNewNames);                
                    // This lookup compares the old filename with exact case.
                    var itemDictation = dictationList.Where(s => s.Filename == searchString);

                    DebugFile.SetDebugText(debugName, 16, "MainGridDetail_CellChanged", "Priority 2");
                    if (itemDictation.ToList().Count > 0)
                    {
                        //Needs to change the list values also
                        var newFilename = valueRecord.FilenameDetail;
                        if (newFilename.ToLower().EndsWith(".enc"))
                            newFilename = newFilename.Substring(0, newFilename.LastIndexOf("."));

                        newFilename = newFilename.Substring(0, newFilename.LastIndexOf("."));

                        string attfile = "";
                        string attexpired = "";

                        //Since it is not possible to edit the Detail list Values, this code is OK.
                        foreach (AttachmentList att in (itemDictation.First()).Attachment)
                        {
                            attfile = att.Filename;
                            string attenc = "";
                            if (attfile.ToLower().EndsWith(".enc"))
                            {
                                attfile = attfile.Substring(0, attfile.LastIndexOf("."));
                                attenc = ".enc";
                            }

                            attfile = attfile.Substring(0, attfile.LastIndexOf("."));

                            if (attfile.LastIndexOf("@@.") > -1) //if this attachment has been expired
                            {
                                attexpired = attfile.Substring(attfile.LastIndexOf(".") + 1);
                                attfile = attfile.Substring(0, attfile.LastIndexOf("."));
                                att.Filename = newFilename + "." + attexpired + att.Extension + attenc;
                            }
                        }

                        // The column name passed here still carries its "Detail" suffix.
                        GridViewHelper.ChangeParentChildValue((itemDictation.First()), false, thisCellName, value);

                    }
                    DebugFile.SetDebugText(debugName, 16, "MainGridDetail_CellChanged", "Priority End");
                }
            }
        }
        #endregion
        #region SelectedItems - StartDragging Event
        /// <summary>
        /// Select multiple lines in grid and drag them to another messaging box
        /// </summary>
        /// <param name="sender"></param>
        private void SelectedItemsStartDragging(object sender, MouseButtonEventArgs e)
        {
            DebugFile.SetDebugText(debugName, 16, "SelectedItemsStartDragging", "1");
            // Deferring to Render priority lets the grid finish updating its selection before the
            // filenames are collected.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                List<string> selectedGroup = new List<string>();
                // Nothing is dragged when no row is selected.
                if (MainGrid.SelectedItems.Records.Count > 0)
                {
                    foreach (var record in MainGrid.SelectedItems.Records)
                    {
                        // Group-by rows and other non-data records are skipped; only dictation
                        // filenames are dragged.
                        if (record is DataRecord)
                        {
                            DictationList thisDictation = ((record as DataRecord).DataItem as DictationList);
                            selectedGroup.Add(thisDictation.Filename);
                        }
                    }
                    // The drop target receives a List<string> of filenames.
                    DragDrop.DoDragDrop(sender as DependencyObject, selectedGroup, DragDropEffects.Copy);
                }

            }), DispatcherPriority.Render, null);

            DebugFile.SetDebugText(debugName, 16, "SelectedItemsStartDragging", "2");


        }
        #endregion

        #region MainGridDetail Field PropertyChanged Event
        private void Field_Detail_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {


            switch (e.PropertyName)
            {
                case "CellWidthResolved"://FIRES EVERY TIME AND AFTER DRAG THE COLUMN OR WHEN THE COLUMN CHANGE SIZE 
                    // The detail grid also saves on visibility changes, which the main grid
                    // ignores. Both saves are skipped until the control has loaded.
                    if (ControlIsLoaded)
                        SaveGridLayout(thisDetailPresenter);
                    break;
                case "VisibilityResolved":
                    if (ControlIsLoaded)
                        SaveGridLayout(thisDetailPresenter);
                    break;

                default:
                    break;
            }
        }
        #endregion

        #region MainGrid - Grouped Event
        //Save the layout when grouping
        private void MainGrid_Grouped(object sender, Infragistics.Windows.DataPresenter.Events.GroupedEventArgs e)
        {

            SaveGridLayout((XamDataPresenter)sender);
        }
        #endregion

        #region MainGrid - Sorted Event
        //Save the layout when sorting
        private void MainGrid_Sorted(object sender, Infragistics.Windows.DataPresenter.Events.SortedEventArgs e)
        {
            ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Add(e.SortDescription);
            ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Add(new FieldSortDescription("DictationCount", ListSortDirection.Descending, false));

            // Priority, CreateDate and File sort by a helper field first (PriorityInteger,
            // SortCreateDate, FileInteger), then by the displayed field, then by DictationCount
            // descending. The helper field is checked for first, so the replacement is not
            // repeated.
            if (((XamDataPresenter)sender).FieldLayouts[0].SortedFields.First().FieldName == "Priority")
            {
                // The helper fields keep the direction the user clicked.
                System.ComponentModel.ListSortDirection direction = ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.First().Direction;

                bool thisIsSortedBy = false;
                foreach (FieldSortDescription item in ((XamDataPresenter)sender).FieldLayouts[0].SortedFields)
                {
                    if (item.FieldName == "PriorityInteger")
                        thisIsSortedBy = true;
                }
                if (!thisIsSortedBy)
                {
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Clear();
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Add(new FieldSortDescription("PriorityInteger", direction, false));
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Add(new FieldSortDescription("Priority", direction, false));
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Add(new FieldSortDescription("DictationCount", ListSortDirection.Descending, false));
                }
            }
            else if (((XamDataPresenter)sender).FieldLayouts[0].SortedFields.First().FieldName == "CreateDate")
            {
                System.ComponentModel.ListSortDirection direction = ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.First().Direction;

                bool thisIsSortedBy = false;
                foreach (FieldSortDescription item in ((XamDataPresenter)sender).FieldLayouts[0].SortedFields)
                {
                    if (item.FieldName == "SortCreateDate")
                        thisIsSortedBy = true;
                }
                if (!thisIsSortedBy)
                {
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Clear();
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Add(new FieldSortDescription("SortCreateDate", direction, false));
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Add(new FieldSortDescription("CreateDate", direction, false));
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Add(new FieldSortDescription("DictationCount", ListSortDirection.Descending, false));
                }
            }
            else if (((XamDataPresenter)sender).FieldLayouts[0].SortedFields.First().FieldName == "File")
            {
                System.ComponentModel.ListSortDirection direction = ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.First().Direction;

                bool thisIsSortedBy = false;
                foreach (FieldSortDescription item in ((XamDataPresenter)sender).FieldLayouts[0].SortedFields)
                {
                    if (item.FieldName == "FileInteger")
                        thisIsSortedBy = true;
                }
                if (!thisIsSortedBy)
                {
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Clear();
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Add(new FieldSortDescription("FileInteger", direction, false));
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Add(new FieldSortDescription("File", direction, false));
                    ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Add(new FieldSortDescription("DictationCount", ListSortDirection.Descending, false));
                }
            }

            // Fewer than three sort fields, or a helper field in first place, is treated as a
            // single-column sort.
            if (((XamDataPresenter)sender).FieldLayouts[0].SortedFields.Count < 3
                || ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.First().FieldName == "FileInteger"
                || ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.First().FieldName == "SortCreateDate"
                || ((XamDataPresenter)sender).FieldLayouts[0].SortedFields.First().FieldName == "PriorityInteger")
            {
                ValreRiaIni.MultiSort = false;
            }

            SaveGridLayout((XamDataPresenter)sender);
        }
        #endregion

        #region MainGrid - Field Position Changed Event
        //avoid width collapse of autowidth columns
        private void MainGrid_FieldPositionChanged(object sender, Infragistics.Windows.DataPresenter.Events.FieldPositionChangedEventArgs e)
        {
            // Width changes after a move would collapse auto-width columns, so widths are set
            // again before saving.
            SetColumnAutoWidth();
            SaveGridLayout((XamDataPresenter)sender);
        }
        #endregion

        #region MainGridDetail - Field Position Changed Event
        private void MainGridDetail_FieldLayoutInitialized(object sender, Infragistics.Windows.DataPresenter.Events.FieldLayoutInitializedEventArgs e)
        {
            // Saves stay disabled while the detail layout is initialised. MainGridDetail_Loaded
            // turns them back on.
            ControlIsLoaded = false;
            // The detail layout is loaded only for the first detail presenter.
            if (thisDetailPresenter == null)
            {
                thisDetailPresenter = (XamDataPresenter)sender;
                LoadGridLayout((XamDataPresenter)thisDetailPresenter);
                SetColumnVisibility(dictationList, thisGridView);
            }
        }
        private void MainGridDetail_FieldPositionChanged(object sender, Infragistics.Windows.DataPresenter.Events.FieldPositionChangedEventArgs e)
        {
            // The presenter that raised the event becomes the one whose layout is saved.
            thisDetailPresenter = (XamDataPresenter)sender;
            SaveGridLayout(thisDetailPresenter);
        }
        #endregion

        #region MainGridDetail - Loaded Event
        private void MainGridDetail_Loaded(object sender, RoutedEventArgs e)
        {
            // The layout is reloaded when no presenter is stored yet or when initialisation has
            // disabled saving.
            if (thisDetailPresenter == null || ControlIsLoaded == false)
            {
                thisDetailPresenter = (XamDataPresenter)sender;
                LoadGridLayout((XamDataPresenter)thisDetailPresenter);
                SetColumnVisibility(dictationList, thisGridView);
            }
            // Layout saves are enabled only after loading, so applying the layout does not save it
            // again.
            ControlIsLoaded = true;
        }
        #endregion

        #endregion

        #region Methods
        private void CheckLayoutFiles()
        {
            // Both layout files sit under ApplicationData\ValreRia\WFGrid. Nothing is checked when
            // that folder does not exist.
            var appDataPath = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
            if (System.IO.Directory.Exists(appDataPath))
            {
                appDataPath = System.IO.Path.Combine(appDataPath, "MainGridLayout.xml");

                if (System.IO.File.Exists(appDataPath))
                {
                    // A layout file that fails validation is deleted so the grid does not load it.
                    if (GridViewHelper.ValidateXMLLayoutFile(appDataPath) == false)
                    {
                        RalviDor.FileSystemHelper.LoggedFileDelete(appDataPath, "DTSL.ucWFGrid.CheckLayoutFiles", "1");
                    }

                    // CheckLayoutXml is still called with this path after a delete.
                    CheckLayoutXml(appDataPath);
                }

                // The folder path is rebuilt because appDataPath now points at the main layout
                // file.
                appDataPath = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                appDataPath = System.IO.Path.Combine(appDataPath, "MainDetailGridLayout.xml");
                if (System.IO.File.Exists(appDataPath))
                {
                    if (GridViewHelper.ValidateXMLLayoutFile(appDataPath) == false)
                    {
                        RalviDor.FileSystemHelper.LoggedFileDelete(appDataPath, "DTSL.ucWFGrid.CheckLayoutFiles", "2");
                    }

                    CheckLayoutXml(appDataPath);
                }
            }
        }
        #endregion

    }
}
