/*
 * Turns left-button presses, releases and pointer movement on the grid into selection changes and,
 * once the pointer has moved far enough over a data row, a file drag-and-drop. The press handler
 * stores _startPoint and sets _leftButtonPressed, and it may swallow the click. The release
 * handler clears that flag and publishes the current dictation. The move handler checks the drag
 * distance and calls StartDragInProcAdorner, which builds the file list, writes a marker file
 * beside each source, runs DoDragDrop, and then moves or deletes the transfer files. What happens
 * to those files depends on isDragInternal and on isDropEffectsNone, which OnGiveFeedback updates
 * during the drag. IsDragging, isDragInternal and buttonAttachmentDrag are shared between these
 * handlers and gate when a new drag may begin.
 */
using RalviDor;
using RalviDor.Localization;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Linq;

namespace RalviDor
{
    /// <summary>
    /// Interaction logic for ucWFGrid.xaml
    /// </summary>
    public partial class ucWFGrid : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Runs before the grid processes a left press. A click on the summary record outside its
        /// labels selects or clears all records. A click on a data row may end cell editing or be
        /// marked handled so the grid keeps its current selection. The handler also updates
        /// recordInView and disables dragging when the press lands on a Button.
        /// </summary>
        private void MainGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "1", false);

            // When no cell is being edited, listeners receive a GotFocus notification before any
            // selection logic runs.
            if (!isGridInEditMode)
            { OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.GotFocus, null); }
            // Set to true only in the summary-row select and clear branches; when true, the Button
            // check at the end is skipped.
            bool isMultiple = false;

            _leftButtonPressed = true;
            // The position is taken relative to the root element, the same reference
            // MainGrid_PreviewMouseMove uses, so the two points can be subtracted directly.
            _startPoint = e.GetPosition(null);
            DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "2", false);

            // Walks up the visual tree from the clicked element to the enclosing row presenter;
            // the result is null for clicks outside any record, and then only the view bookkeeping
            // below runs.
            DataRecordPresenter _currentRecordPresenter = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(DataRecordPresenter), true) as DataRecordPresenter;
            if (_currentRecordPresenter != null)
            {
                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "3", false);
                if (_currentRecordPresenter.Record.RecordType == RecordType.SummaryRecord)
                {
                    DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "4", false);
                    LabelPresenter _labelPresenter = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(LabelPresenter), true) as LabelPresenter;
                    DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "5", false);
                    // Only clicks on the summary row that are not on one of its label presenters
                    // toggle the selection.
                    if (_labelPresenter == null)
                    {
                        DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "6", false);
                            List<Infragistics.Windows.Selection.ISelectableItem> rows = MainGrid.SelectedItems.ToList();
                            // With nothing selected, every record is selected. Group-by records
                            // select their direct child records instead of themselves. The
                            // top-level record whose Index equals that of the last record becomes
                            // active. When something is already selected, the else branch clears
                            // everything and activates the first record instead.
                            if (rows.Count == 0)
                            {
                                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "7", false);
                                isMultiple = true;
                                foreach (Record record in MainGrid.Records)
                                {
                                    if (record is GroupByRecord)
                                    {
                                        GroupByRecord myGroupByRecord = record as GroupByRecord;
                                        foreach (Record childRecord in myGroupByRecord.ChildRecords)
                                        {
                                            childRecord.IsSelected = true;
                                        }
                                    }
                                    else
                                    {
                                        record.IsSelected = true;
                                        // For example, with top-level records indexed 0 to 4, only
                                        // record 4 becomes active here; group-by records never
                                        // reach this check.
                                        if (record.Index == MainGrid.Records.Last().Index)
                                        {
                                            record.IsActive = true;
                                        }
                                    }
                                }
                                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "8", false);
                            }
                            else
                            {
                                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "9", false);
                                isMultiple = true;
                                foreach (Record record in MainGrid.Records)
                                {
                                    if (record is GroupByRecord)
                                    {
                                        GroupByRecord myGroupByRecord = record as GroupByRecord;
                                        foreach (Record childRecord in myGroupByRecord.ChildRecords)
                                        {
                                            childRecord.IsSelected = false;
                                        }
                                    }
                                    else
                                    {
                                        record.IsSelected = false;
                                        // This mirrors the select-all branch, but activates the
                                        // record whose Index matches the first record's Index, for
                                        // example record 0.
                                        if (record.Index == MainGrid.Records.First().Index)
                                        {
                                            record.IsActive = true;
                                        }
                                    }
                                }
                                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "10", false);
                            }
                    }
                }
                else if (_currentRecordPresenter.Record.RecordType == RecordType.DataRecord)
                {
                    DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "11", false);
                    bool myCheckBox = false;
                    // Kept as a separate variable because it is reused below for the cell lookup.
                    var originalSourceType = e.OriginalSource as DependencyObject;
                    if (originalSourceType != null)
                    {
                        // A press anywhere inside the row's RecordSelector counts as a selector
                        // click and skips all the cell and e.Handled logic below, so the grid's
                        // own selector behaviour still receives it.
                        RecordSelector myRecordSelector = Infragistics.Windows.Utilities.GetAncestorFromType(originalSourceType, typeof(RecordSelector), true) as RecordSelector;
                        if (myRecordSelector != null)
                        {
                            myCheckBox = true;
                        }
                    }
                    DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "12", false);
                    if (!myCheckBox)
                    {
                        DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "13", false);
                        CellValuePresenter _cellValuePresenter = Infragistics.Windows.Utilities.GetAncestorFromType(originalSourceType, typeof(CellValuePresenter), true) as CellValuePresenter;
                        bool clickOnDictationStatus = false;
                        DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "14", false);
                        if (_cellValuePresenter != null)
                        {
                            DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "15", false);
							if (isGridInEditMode)
							{
                                // While a cell is being edited, a press on a different field whose
                                // cell is not itself editing ends the current edit, swallows the
                                // click and leaves edit mode. A press in the same field keeps
                                // editing.
                                if ((thisCellinEditMode == null || _cellValuePresenter.Field.Name != thisCellinEditMode.Field.Name) && _cellValuePresenter.IsInEditMode != true)
								{
									if (thisCellinEditMode != null)
									{ thisCellinEditMode.EndEditMode();}
									e.Handled = true;
									isGridInEditMode = false;
								}
							}else
                            {
                                // Presses on these status, detail and action columns are flagged
                                // so that the handled check below never swallows them, and the
                                // cell's own content receives the click.
                                if (_cellValuePresenter.Field.Name == "DictationStatus" || _cellValuePresenter.Field.Name == "DictationStateDocument" || _cellValuePresenter.Field.Name == "DictationStatePhoto" || _cellValuePresenter.Field.Name == "STM" || _cellValuePresenter.Field.Name == "AutoWriteChat" || _cellValuePresenter.Field.Name == "DeleteDictation" || _cellValuePresenter.Field.Name == "DictationStatusDetail" || _cellValuePresenter.Field.Name == "DictationStateDocumentDetail" || _cellValuePresenter.Field.Name == "RowDetails" || _cellValuePresenter.Field.Name == "DictationStatePhotoDetail" || _cellValuePresenter.Field.Name == "STMDetail" || _cellValuePresenter.Field.Name == "AutoWriteChatDetail")
                                {
                                    clickOnDictationStatus = true;
                                }

                            }
							
						}
						DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "16", false);
						bool isDetailed;

						// Rows shown by the presenter named MainGridDetail are flagged here so
						// that their presses are never swallowed below.
						if (_currentRecordPresenter.DataPresenter.Name == "MainGridDetail")
						{ 
							isDetailed = true;
						}
						else
						{
							isDetailed = false;
						}

						// A press on a row that is already active or selected is marked handled,
						// so the grid does not collapse a multi-row selection. This lets a drag
						// that starts on the selection carry all the selected rows. Edit mode, the
						// flagged columns and the detail grid are exempt.
						if (_currentRecordPresenter.IsActive || _currentRecordPresenter.IsSelected)
						{
							if (!isGridInEditMode && !clickOnDictationStatus && !isDetailed)
							{
								e.Handled = true;
							}
						}
					}
				}
			}
            DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "17", false);
            // The records currently visible are read here. recordInView is 0 when the first
            // visible record has Index 0. Otherwise it is the position in MainGrid.Records of the
            // last visible record; for example, if the view starts at record 10 and ends at
            // top-level data record 25, the result is 25.
            Record[] viewableRecords = MainGrid.GetRecordsInView(true);
            if (viewableRecords != null)
            {
                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "18", false);
                if (viewableRecords.Length > 0)
                {
                    if (viewableRecords.First().Index != 0)
                    {
                        DataRecord viewableRecord = viewableRecords[viewableRecords.Length - 1] as DataRecord;
					    recordInView = MainGrid.Records.IndexOf(viewableRecord);
                    }
                    else
                    {
                        recordInView = 0;
                    }
                }
                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "19", false);
            }
            // A press on a Button inside the grid sets _startPoint to (0,0). That fails the move
            // handler's positive X and Y test, so no drag can start from a button press.
            if (!isMultiple)
            {
                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "20", false);
                var button = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(Button), true) as Button;
                if (button != null)
                {
                    _startPoint = new Point(0, 0);
                }
                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "21", false);
            }
            DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonDown", "22", false);
        }

        /// <summary>
        /// Clears _leftButtonPressed so that later moves cannot start a drag from this press, then
        /// tells listeners which dictation is now current.
        /// </summary>
        private void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	    {
            DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonUp", "1", false);
		    _leftButtonPressed = false;
			DataRecordPresenter _currentRecordPresenter = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(DataRecordPresenter), true) as DataRecordPresenter;
            DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonUp", "2", false);
            if (MainGrid.ActiveRecord != null)
            {
                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonUp", "3", false);
                if (MainGrid.ActiveRecord is DataRecord)
                {
                    DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonUp", "4", false);
                    // The active record's data item is cast directly to DictationList; the branch
                    // below uses a soft cast instead.
                    DictationList myRecord = (DictationList)((DataRecord)MainGrid.ActiveRecord).DataItem;
                    if (myRecord != null)
                    {
                        // With fewer than two selected items, the shared
                        // DictationListing.selectedDictation list is replaced by just this record.
                        // With a multi-selection, the list is left unchanged.
                        if (MainGrid.SelectedItems.ToList().Count < 2)
                            {
								DictationListing.selectedDictation.Clear();
							    DictationListing.selectedDictation.Add(myRecord);
							}

						// SelectedDictation is raised here only when Filename is non-null.
						if (myRecord.Filename != null)
						{ OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.SelectedDictation, myRecord.Filename); }

                    }
            }
            DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonUp", "5", false);
		    }
		    else if (_currentRecordPresenter != null)
		    {
                // With no active record, the dictation under the pointer is reported instead, as
                // long as the pointer is over a data record.
                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonUp", "6", false);
                DictationList myRecord = _currentRecordPresenter.DataRecord != null ? _currentRecordPresenter.DataRecord.DataItem as DictationList : null;
                if (myRecord != null)
                {
                    OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.SelectedDictation, myRecord.Filename);
                }
                DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonUp", "7", false);
            }
            DebugFile.SetDebugText(debugName, 16, "MainGrid_PreviewMouseLeftButtonUp", "8", false);
        }

        /// <summary>
        /// Only the Main grid view starts drags. In other views this handler does nothing, not even
        /// the tooltip update.
        /// </summary>
        private void MainGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (thisGridView == GridViewHelper.GridViewType.Main)
            {
                // A drag is considered only when all of these hold: the button is down, no drag is
                // in progress, no combo box is open, no cell is being edited, the press stored a
                // positive start point, and no attachment drag is active. Any other move goes to
                // the else branch, which updates the tooltip and resets the flags.
                if (e.LeftButton == MouseButtonState.Pressed && !IsDragging && !isComboBoxOpened && !isGridInEditMode && _startPoint.X > 0 && _startPoint.Y > 0 && !buttonAttachmentDrag)
                {
				    isDragInternal = false;
				    var currentPosition = e.GetPosition(null);
				    var thisObject = e.OriginalSource as DependencyObject;
				    // Moves over a column label, moves after the release, and moves over an
				    // element whose type name contains ".thumb" set IsDragging. The condition
				    // above then fails for the rest of the press, until a move with the button
				    // released clears it in the else branch.
				    if (e.OriginalSource is LabelPresenter || _leftButtonPressed == false || thisObject.ToString().ToLower().IndexOf(".thumb") > -1)
				    {
                        this.IsDragging = true;
                        return;
                    }
				    var parent = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(DataRecordPresenter), true) as DataRecordPresenter;
				    if (parent == null && !(e.OriginalSource is LabelPresenter))
				    {
					    // When the pointer is not inside a row presenter, the first row presenter
					    // below the source element is searched for instead.
					    parent = Infragistics.Windows.Utilities.GetDescendantFromType(e.OriginalSource as DependencyObject, typeof(DataRecordPresenter), true) as DataRecordPresenter;
				    } 
				    if (parent != null)
				    { 
					    if (parent.Record.RecordType == RecordType.DataRecord)
					    {
							if (currentPosition.X > 0 && currentPosition.Y > 0)
							{
								// The threshold is three times the system minimum drag distance,
								// except for vertical movement over the DictationStatus column,
								// which needs eight times. Because && binds tighter than ||, the
								// test reads as: X above 3 times, or Y above 3 times off that
								// column, or X above 8 times, or Y above 8 times on that column.
								// With a 4-pixel minimum, 13 pixels in either direction starts a
								// drag, but vertical movement on DictationStatus needs 33.
								if ((Math.Abs(currentPosition.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance * 3 || (Math.Abs(currentPosition.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance * 3 && _columnNameClicked != "DictationStatus")
								|| (Math.Abs(currentPosition.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance * 8 || Math.Abs(currentPosition.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance * 8  && _columnNameClicked == "DictationStatus")))
								{
									// DoDragDrop inside this call blocks until the drop ends.
									// Clearing _leftButtonPressed afterwards stops the same press
									// from starting a second drag.
									StartDragInProcAdorner(sender, e);
									_leftButtonPressed = false;
									e.Handled = true;
								}
								else {
									isDragInternal = false;
								}
							}
							else
							{
								isDragInternal = false;
							}
					    }
					    else if (parent.Record.RecordType == RecordType.SummaryRecord)
					    {
                            // Summary rows never drag. Setting IsDragging blocks further drag
                            // attempts until the button is released.
                            IsDragging = true;
					    }
					    else
					    {
						    isDragInternal = false;
					    }

				    }else
					{
					    isDragInternal = false;
				    }
			    }
			    else
			    {
				    // This branch runs for every move that is not a drag candidate. IsDragging is
				    // only cleared once the button is up, so a blocked press stays blocked until
				    // it is released.
				    SetCentralGridToolTip(sender, e);
				    if (e.LeftButton != MouseButtonState.Pressed)
				    {
					    IsDragging = false;
				    }
				    isDragInternal = false;
                    buttonAttachmentDrag = false;
                }
            }
        }

        /// <summary>
        /// Builds the drag payload from the selected dictations, performs the drag, and then puts
        /// the files back in place. Listeners are told that drag mode is on at the start and off at
        /// the end.
        /// </summary>
        private void StartDragInProcAdorner(object sender, MouseEventArgs e)
        {
            isDragInternal = false;
            DebugFile.SetDebugText(debugName, 16, "StartDragInProcAdorner", "StartDragDrop", false);
            OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.IsInDragDropMode, "1");
            // thisDragList is emptied before GridViewHelper.DragDropFilename refills it through
            // its ref parameter.
            thisDragList.Clear();
            // isDragInternal was just set to false, so this is decided by the button state alone.
            // Setting it to true marks that a drag has begun, and the result is checked after
            // DoDragDrop returns.
            if (e.LeftButton == MouseButtonState.Pressed && !isDragInternal)
            {
                isDragInternal = true;
                List<string> selectedDictations = new List<string>();

                // With no selection, the row under the pointer becomes the only selected record so
                // that it is the one dragged. If that row is found only by searching downward, the
                // active record is selected instead.
                if (MainGrid.SelectedItems.Records.Count == 0)
                {
					//Original Source Element is the element that the LMB was clicked over
					var originalSource = e.OriginalSource as DependencyObject;
                    if (originalSource == null)
                         { return; }
                    var parent = Infragistics.Windows.Utilities.GetAncestorFromType(originalSource, typeof(DataRecordPresenter), true) as DataRecordPresenter;
					if (parent == null)
					{
						parent = Infragistics.Windows.Utilities.GetDescendantFromType(originalSource, typeof(DataRecordPresenter), true) as DataRecordPresenter;
						if (parent != null && MainGrid.ActiveRecord !=null)
						{
							MainGrid.SelectedItems.Records.Clear();
							MainGrid.SelectedItems.Records.Add(MainGrid.ActiveRecord);
						}
					}
                    else
                    {
						//Gets the dictation in the grid that was originally LMB clicked
						DictationList mDictation = parent.DataRecord != null ? parent.DataRecord.DataItem as DictationList : null;
                        if (mDictation != null)
                        {
                            MainGrid.SelectedItems.Records.Clear();
                            MainGrid.SelectedItems.Records.Add(parent.DataRecord);
                        }
                    }

                }
                if (MainGrid.SelectedItems.Records.Count > 0 )
                {
                    foreach (Infragistics.Windows.DataPresenter.Record selectedRecord in MainGrid.SelectedItems.Records)
                    {
                        // Summary records and non-data records add nothing to the drag list.
                        if (selectedRecord.RecordType != Infragistics.Windows.DataPresenter.RecordType.SummaryRecord)
                        {
                            if (selectedRecord is Infragistics.Windows.DataPresenter.DataRecord)
                            {
                                DictationList myRecord = (selectedRecord as Infragistics.Windows.DataPresenter.DataRecord).DataItem as DictationList;
                                string mPath = myRecord.Filename;
                                // This is the marker path. "_drd" is put in front of the file name
                                // and ".drd" is added at the end; for example, C:\work\a.wav
                                // becomes C:\work\_drda.wav.drd. If the marker already exists, the
                                // dictation counts as locked: a message is shown, the whole list
                                // collected so far is discarded, and the loop stops, so nothing is
                                // dragged.
                                mPath = mPath.Substring(0, mPath.LastIndexOf("\\") + 1) + "_drd" + mPath.Substring(mPath.LastIndexOf("\\") + 1) + ".drd";
                                MessageDialog md = new MessageDialog();
                                if (!System.IO.File.Exists(mPath))
                                {
                                    List<AttachmentList> mAttachments = myRecord.Attachment;
                                    bool isAttachmentLocked = false;
                                    // If any attachment is locked, a message names the first
                                    // locked one and this dictation is skipped, but the other
                                    // selected records are still checked.
                                    if (mAttachments != null && mAttachments.ToList().Count > 0)
                                    {
                                        foreach (AttachmentList item in mAttachments)
                                        {
                                            if (GridViewHelper.IsFileLocked(item.Filename))
                                            {
                                                md.ShowMessage(RalviDor.Localization.ucWFGrid.MessageLockedFile.Replace("##", item.Filename), RalviDor.Localization.ucWFGrid.MessageHeaderLockedFile, false, 1);
                                                isAttachmentLocked = true;
                                                break;
                                            }
                                        }
                                    }

                                    // A file is added only if its name, compared in lower case, is
                                    // not "none" and does not contain "2$stop@@", and only if
                                    // neither the file nor any of its attachments is locked.
                                    if (myRecord.Filename.ToLower() != "none" && myRecord.Filename.ToLower().IndexOf("2$stop@@") == -1
                                    && !GridViewHelper.IsFileLocked(myRecord.Filename) && !isAttachmentLocked)
                                    {
                                        selectedDictations.Add(myRecord.Filename);
                                    }
                                }
                                else
                                {
                                    md.ShowMessage(RalviDor.Localization.ucWFGrid.MessageLockedFile.Replace("##", myRecord.Filename), RalviDor.Localization.ucWFGrid.MessageHeaderLockedFile, false, 1);
                                    selectedDictations.Clear();
                                    break;
                                }
                            }

                        }
                    }

                    // Holds every filename whose marker file was created, so that each marker can
                    // be deleted after the drag or after an exception.
                    List<string> copyDragList = new List<string>();
                    if (selectedDictations.Count > 0)
                    {
                        try
                        {
                            var dataObject = new System.Windows.DataObject();

                            string onlyWaveProcessing = "";

                            List<GridViewHelper.DragDropFile> dragDropfiles = new List<GridViewHelper.DragDropFile>();

							if (selectedDictations.Count > 0)
                            {
                                foreach (string filename in selectedDictations)
                                {
                                    dragDropfiles.Add(new GridViewHelper.DragDropFile { SourceFilename = filename, TransferFilename = "" });
                                    string mPath = filename;
                                    mPath = mPath.Substring(0, mPath.LastIndexOf("\\") + 1) + "_drd" + mPath.Substring(mPath.LastIndexOf("\\") + 1) + ".drd";

                                    // Opening with OpenOrCreate and closing straight away leaves
                                    // an empty marker file for each dragged dictation. While it
                                    // exists, the check above treats that dictation as locked.
                                    System.IO.FileStream fs = new System.IO.FileStream(mPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
                                    fs.Close();
                                    copyDragList.Add(filename);
                                }
                            }
                            // Fills in TransferFilename, and OnlyWaveTransfer where used, for each
                            // entry, and updates thisDragList. Both arguments are passed by ref.
                            GridViewHelper.DragDropFilename(ref dragDropfiles, ref thisDragList);

                            foreach (GridViewHelper.DragDropFile myDragDropFile in dragDropfiles)
                            {
								if (myDragDropFile.OnlyWaveTransfer != "")
								{
									// Builds the text payload. Each entry with a non-empty
									// OnlyWaveTransfer adds
									// "<OnlyWaveTransfer>++<SourceFilename>##"; for example, two
									// such entries give "x++a##y++b##".
									onlyWaveProcessing = onlyWaveProcessing + myDragDropFile.OnlyWaveTransfer + "++" + myDragDropFile.SourceFilename + "##";
								}
							}

                            dataObject.SetData(System.Windows.DataFormats.Text, onlyWaveProcessing);

                            // The FileDrop payload lists the transfer filenames, not the source
                            // filenames.
                            dataObject.SetData(DataFormats.FileDrop,
                                        dragDropfiles.Select(x => x.TransferFilename).ToArray());

                            // The allow-drop checkbox stays unchecked while the drag runs and is
                            // checked again once the files have been put back.
                            AllowDropIsChecked.IsChecked = false;
                            IsDragging = true;

                            DependencyObject DragSource = sender as DependencyObject;
                            // The feedback handler is attached only for this drag and removed in
                            // the finally block, even if DoDragDrop throws.
                            DragDrop.AddGiveFeedbackHandler(DragSource, OnGiveFeedback);

                            try
                            {
                                // This call blocks until the drop completes or the drag is
                                // cancelled, and only Copy is offered to the target.
                                DragDrop.DoDragDrop(sender as DependencyObject, dataObject, DragDropEffects.Copy);
                            }
                            finally
                            {
                                DragDrop.RemoveGiveFeedbackHandler(DragSource, OnGiveFeedback);
                            }

                            // The marker files are removed as soon as the drag ends, before the
                            // transfer files are handled.
                            if (copyDragList.Count > 0)
                            {

                                foreach (var item in copyDragList)
                                {
                                    string mPath = item;
                                    mPath = mPath.Substring(0, mPath.LastIndexOf("\\") + 1) + "_drd" + mPath.Substring(mPath.LastIndexOf("\\") + 1) + ".drd";
                                    if (System.IO.File.Exists(mPath))
                                    {
                                        FileSystemHelper.LoggedFileDelete(mPath, "DTSL.ucWFGrid.StartDragInProcAdorner", "1");
                                    }
                                }
                            }

                            // isDragInternal was set to true before DoDragDrop. The external
                            // branch below runs only if the flag has been cleared by the time the
                            // drag returns.
                            if (!isDragInternal)
                            {
                                // If the last feedback reported an effect, transfer files under a
                                // \_cloud\ folder are deleted. All other transfer files are moved
                                // back to their source names, and each existing source has its
                                // DictationStatus set to "mai".
                                if (!isDropEffectsNone)
                                {
                                    foreach (GridViewHelper.DragDropFile file in dragDropfiles)
                                    {
                                        if (file.TransferFilename.IndexOf("\\_cloud\\") > -1)
                                        {
                                            if (System.IO.File.Exists(file.TransferFilename))
                                            {
                                                FileSystemHelper.LoggedFileDelete(file.TransferFilename, "DTSL.ucWFGrid.StartDragInProcAdorner", "2");
                                            }
                                        }
                                        else
                                        {
                                            if (System.IO.File.Exists(file.TransferFilename))
                                            {
                                                FileSystemHelper.LoggedFileMove(file.TransferFilename, file.SourceFilename, "DTSL.ucWFGrid.StartDragInProcAdorner", "1");
                                            }
                                            if (System.IO.File.Exists(file.SourceFilename))
                                            {
                                                GridViewHelper.EditDictationInfo("DictationStatus", "mai", file.SourceFilename);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // If the last feedback reported no effect, the files are
                                    // handled the same way, but no status is changed.
                                    foreach (GridViewHelper.DragDropFile file in dragDropfiles)
                                    {
                                        if (file.TransferFilename.IndexOf("\\_cloud\\") > -1)
                                        {
                                            if (System.IO.File.Exists(file.TransferFilename))
                                            {
                                                FileSystemHelper.LoggedFileDelete(file.TransferFilename, "DTSL.ucWFGrid.StartDragInProcAdorner", "3");
                                            }
                                        }
                                        else
                                        {
                                            if (System.IO.File.Exists(file.TransferFilename))
                                            {
                                                FileSystemHelper.LoggedFileMove(file.TransferFilename, file.SourceFilename, "DTSL.ucWFGrid.StartDragInProcAdorner", "2");
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For an internal drag, the transfer files are returned or deleted
                                // in the same way. The markers are deleted again here, so the
                                // Exists check skips any already removed above.
                                foreach (GridViewHelper.DragDropFile file in dragDropfiles)
                                {
                                    if (file.TransferFilename.IndexOf("\\_cloud\\") > -1)
                                    {
                                        if (System.IO.File.Exists(file.TransferFilename))
                                        {
                                            FileSystemHelper.LoggedFileDelete(file.TransferFilename, "DTSL.ucWFGrid.StartDragInProcAdorner", "4");
                                        }
                                    }
                                    else
                                    {
                                        if (System.IO.File.Exists(file.TransferFilename))
                                        {
                                            FileSystemHelper.LoggedFileMove(file.TransferFilename, file.SourceFilename, "DTSL.ucWFGrid.StartDragInProcAdorner", "3");
                                        }
                                    }
                                }

                                if (copyDragList.Count > 0)
                                {
                                    foreach (var item in copyDragList)
                                    {
                                        string mPath = item;
                                        mPath = mPath.Substring(0, mPath.LastIndexOf("\\") + 1) + "_drd" + mPath.Substring(mPath.LastIndexOf("\\") + 1) + ".drd";
                                        if (System.IO.File.Exists(mPath))
                                        {
                                            FileSystemHelper.LoggedFileDelete(mPath, "DTSL.ucWFGrid.StartDragInProcAdorner", "5");
                                        }
                                    }
                                }
                            }

                            AllowDropIsChecked.IsChecked = true;

                            // The grid is refreshed so that moved files and changed statuses
                            // appear.
                            SetSpecificOption(SetGridViewOptions.RefreshGridViewWithoutCheck, "");

                            IsDragging = false;
                        }
                        catch (Exception ex)
                        {
                            // If anything in the drag throws, the markers are still removed. The
                            // exception and its inner exception are then shown in two message
                            // boxes.
                            if (copyDragList.Count > 0)
                            {
                                foreach (var item in copyDragList)
                                {
                                    string mPath = item;
                                    mPath = mPath.Substring(0, mPath.LastIndexOf("\\") + 1) + "_drd" + mPath.Substring(mPath.LastIndexOf("\\") + 1) + ".drd";
                                    if (System.IO.File.Exists(mPath))
                                    {
                                        FileSystemHelper.LoggedFileDelete(mPath, "DTSL.ucWFGrid.StartDragInProcAdorner", "6");
                                    }
                                }
                            }
                            System.Windows.MessageBox.Show("Error: " + ex, "WFGrid StartDrag");
                            System.Windows.MessageBox.Show("Error (Inner): " + ex.InnerException, "WFGrid StartDrag");
                        }
                    }
                }
            }
            // Listeners are told the drag-and-drop has ended, whether or not any file was dragged.
            OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.IsInDragDropMode, "0");
            DebugFile.SetDebugText(debugName, 16, "StartDragInProcAdorner", "StartDragDrop End", false);
        }

        /// <summary>
        /// Called repeatedly while the drag runs. isDropEffectsNone keeps the value from the last
        /// call, which StartDragInProcAdorner reads after DoDragDrop returns to choose how to
        /// handle the files.
        /// </summary>
        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.None)
            {
                isDropEffectsNone = true;
            }
            else
            {
                isDropEffectsNone = false;
            }    
        }

    }
}
