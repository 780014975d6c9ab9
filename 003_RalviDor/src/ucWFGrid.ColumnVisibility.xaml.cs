/*
 * Applies the saved column settings for one grid view to the control's main grid and its detail
 * presenter, then sets the column checkboxes to match. Settings come from GridViewHelper as
 * ColumnOptions entries, each keyed by an integer FieldName. A first pass walks the main grid's
 * fields by name: it sets each field's Visibility from its entry's ShowColumnMainRow and clears
 * the matching checkbox when the column sits in the main row. The visible main-grid fields are
 * then renumbered left to right. A second pass over entries flagged for details or marked hidden
 * sets checkboxes, partly by testing whether any row of the passed dictation list has data for
 * that column. Finally the detail presenter's visible fields are renumbered the same way.
 */
#region Using Directives

using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter.Events;
using System.Drawing.Printing;
using System.IO;

#endregion // Using Directives

namespace RalviDor
{
    public partial class ucWFGrid : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Takes the rows the grid currently shows and the view type whose settings apply. The rows
        /// are only read in the second pass, to decide checkbox states. Both MainGrid and
        /// thisDetailPresenter must already have at least one FieldLayout: the calls to First()
        /// below throw InvalidOperationException on an empty FieldLayouts collection. Checkbox
        /// changes made here may raise their Checked and Unchecked handlers, so the order in which
        /// checkboxes are set can matter to those handlers.
        /// </summary>
        internal void SetColumnVisibility(ObservableCollection<DictationList> thisDictationList, GridViewHelper.GridViewType thisGridViewType)
        {
            ObservableCollection<ColumnOptions> GridColumnVisibility = new ObservableCollection<ColumnOptions>();

            // The collection created on the previous line is replaced here by the settings loaded
            // for thisGridViewType. Every later step works on this loaded collection, including
            // the in-memory edits made in the first pass.
            GridColumnVisibility = GridViewHelper.LoadGridColumnVisibility(thisGridViewType);



            // Entry 5 is the one the DictationStatus case below reads. If that entry is marked
            // hidden, it is moved into the main row, and the whole settings collection is saved
            // straight away so the change persists for later loads. ColumnOptions must be a
            // reference type for these property assignments on First() to compile, so the list
            // holds the same objects as GridColumnVisibility. The loop below therefore sees
            // ShowColumnInvisibility false for this entry whenever this step ran.
            var FilenameInvisibility = (from s in GridColumnVisibility where s.FieldName == 5 select s).ToList();
            if (FilenameInvisibility.Count >  0)
            {
                if (FilenameInvisibility.First().ShowColumnInvisibility)
                {
                    FilenameInvisibility.First().ShowColumnInvisibility = false;
                    FilenameInvisibility.First().ShowColumnMainRow = true;
                    GridViewHelper.SaveGridColumnVisibility(GridColumnVisibility, thisGridView);
                }
            }




            // With no saved entries at all, nothing below runs. Field visibility, column order and
            // every checkbox keep their current state.
            if (GridColumnVisibility.ToList().Count > 0)
            {
                // A running slot counter used when renumbering visible fields. It is reset before
                // the detail presenter is renumbered.
                int displayIndex = 0;

                // A separate list of the same Field objects, so they can be sorted by Column
                // without reordering the grid's own Fields collection.
                ObservableCollection<Field> MyFlds = new ObservableCollection<Field>();

                // Only the first FieldLayout of the main grid is handled. A field whose name has
                // no case below, such as RowDetails, keeps whatever Visibility it already had. The
                // same holds for a field whose case finds no matching entry.
                foreach (Field OneField in MainGrid.FieldLayouts.First().Fields)
                {
                    switch (OneField.Name)
                    {
                        // DictationStatus reads entry 5, and its handling depends on the view type
                        // rather than only on the saved flags.
                        case "DictationStatus":
                            var dictationStatus = from s in GridColumnVisibility where s.FieldName == 5 select s;
                            if (dictationStatus.Count() > 0)
                            {
                                // In the Input view, an entry still marked hidden is forced into
                                // the main row. That change is in memory only, because it is not
                                // saved here. The field is shown when the entry is in the main
                                // row, and in that case its checkbox is cleared. For example, an
                                // entry with ShowColumnInvisibility true and ShowColumnMainRow
                                // false ends up Visible, with VisibilityDictationStatus unchecked.
                                if (thisGridViewType == GridViewHelper.GridViewType.Input)
                                {
                                    if (dictationStatus.First().ShowColumnInvisibility == true)
                                    {
                                        dictationStatus.First().ShowColumnMainRow = true;
                                    }
                                    OneField.Visibility = dictationStatus.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                    if (dictationStatus.First().ShowColumnMainRow)
                                    {
                                        VisibilityDictationStatus.IsChecked = false;
                                    }
                                }
                                else
                                {
                                    // In every view other than Input, the status field is
                                    // collapsed and its checkbox cleared, whatever the saved flags
                                    // say. A hidden entry also has its main-row flag cleared in
                                    // memory.
                                    if (dictationStatus.First().ShowColumnInvisibility == true)
                                    {
                                        dictationStatus.First().ShowColumnMainRow = false;
                                    }
                                    OneField.Visibility = System.Windows.Visibility.Collapsed;
                                    VisibilityDictationStatus.IsChecked = false;

                                }

                            }
                            break;
                        // AutoWriteChat reads entry 28, but only when the
                        // ValreRiaIni.NewAutoWriteChat flag is set. When the flag is off, the
                        // field is collapsed and its checkbox cleared, whether or not a saved
                        // entry exists.
                        case "AutoWriteChat":
                            if (ValreRiaIni.NewAutoWriteChat)
                            {
                                var autowritechat = from s in GridColumnVisibility where s.FieldName == 28 select s;
                                if (autowritechat.Count() > 0)
                                {
                                    OneField.Visibility = autowritechat.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                    if (autowritechat.First().ShowColumnMainRow)
                                    {
                                        VisibilityAutoWriteChat.IsChecked = false;
                                    }
                                }
                            }
                            else
                            {
                                VisibilityAutoWriteChat.IsChecked = false;
                                OneField.Visibility = System.Windows.Visibility.Collapsed;
                            }

                            break;
                        // The usual pattern, shown here for AuthorName and entry 2, works as
                        // follows. If an entry exists, the field is Visible exactly when
                        // ShowColumnMainRow is true, and a main-row column has its checkbox
                        // cleared. If no entry exists, both the field and the checkbox are left as
                        // they were. For example, an entry with ShowColumnMainRow true gives a
                        // Visible field and unchecks VisibilityAuthorName; with ShowColumnMainRow
                        // false the field collapses and the checkbox is left for the second pass.
                        case "AuthorName":
                            var authorName = from s in GridColumnVisibility where s.FieldName == 2 select s;
                            if (authorName.Count() > 0)
                            {
                                OneField.Visibility = authorName.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (authorName.First().ShowColumnMainRow)
                                {
                                    VisibilityAuthorName.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: the BGSRID field reads entry 4 and drives
                        // VisibilityBGSRID.
                        case "BGSRID":
                            var BgsRID = from s in GridColumnVisibility where s.FieldName == 4 select s;
                            if (BgsRID.Count() > 0)
                            {
                                OneField.Visibility = BgsRID.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (BgsRID.First().ShowColumnMainRow)
                                {
                                    VisibilityBGSRID.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: ScheduleTime reads entry 8, and its checkbox is
                        // VisibilityScheduleTime.
                        case "ScheduleTime":
                            var scheduleTime = from s in GridColumnVisibility where s.FieldName == 8 select s;
                            if (scheduleTime.Count() > 0)
                            {
                                OneField.Visibility = scheduleTime.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (scheduleTime.First().ShowColumnMainRow)
                                {
                                    VisibilityScheduleTime.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: Priority reads entry 11, and its checkbox is
                        // VisibilityPriority.
                        case "Priority":
                            var priority = from s in GridColumnVisibility where s.FieldName == 11 select s;
                            if (priority.Count() > 0)
                            {
                                OneField.Visibility = priority.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (priority.First().ShowColumnMainRow)
                                {
                                    VisibilityPriority.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: Length reads entry 10, and its checkbox is
                        // VisibilityLength.
                        case "Length":
                            var length = from s in GridColumnVisibility where s.FieldName == 10 select s;
                            if (length.Count() > 0)
                            {
                                OneField.Visibility = length.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (length.First().ShowColumnMainRow)
                                {
                                    VisibilityLength.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: CreateDate reads entry 7. RealCreateDate further down uses
                        // the separate entry 25.
                        case "CreateDate":
                            var createDate = from s in GridColumnVisibility where s.FieldName == 7 select s;
                            if (createDate.Count() > 0)
                            {
                                OneField.Visibility = createDate.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (createDate.First().ShowColumnMainRow)
                                {
                                    VisibilityCreateDate.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: the File field reads entry 0 and drives VisibilityFile.
                        case "File":
                            var file = from s in GridColumnVisibility where s.FieldName == 0 select s;
                            if (file.Count() > 0)
                            {
                                OneField.Visibility = file.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (file.First().ShowColumnMainRow)
                                {
                                    VisibilityFile.IsChecked = false;
                                }
                            }
                            break;
                        // FolderName reads entry 27 and sets only the field's Visibility.
                        // VisibilityFolder is not touched in this pass; only the second pass sets
                        // it, through case 27.
                        case "FolderName":
                            var folder = from s in GridColumnVisibility where s.FieldName == 27 select s;
                            if (folder.Count() > 0)
                            {
                                if (folder.ToList().Count > 0)
                                {
                                    OneField.Visibility = folder.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                }
                            }
                            break;
                        // Same pattern: Column1 reads entry 23 and Column2 below reads entry 24,
                        // each with its own checkbox.
                        case "Column1":
                            var column1 = from s in GridColumnVisibility where s.FieldName == 23 select s;
                            if (column1.Count() > 0)
                            {
                                OneField.Visibility = column1.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (column1.First().ShowColumnMainRow)
                                {
                                    VisibilityColumn1.IsChecked = false;
                                }
                            }
                            break;
                        case "Column2":
                            var column2 = from s in GridColumnVisibility where s.FieldName == 24 select s;
                            if (column2.Count() > 0)
                            {
                                OneField.Visibility = column2.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (column2.First().ShowColumnMainRow)
                                {
                                    VisibilityColumn2.IsChecked = false;
                                }
                            }
                            break;
                        // Notes reads entry 3. If the field is collapsed now and is about to be
                        // shown, its Column is set to 23 before the renumbering step. The sort
                        // then places it after every field with a smaller Column value. For
                        // example, if visible fields hold Columns 0 to 5 and Notes gets 23,
                        // renumbering gives Notes slot 6, the right end. A Notes field that is
                        // already visible keeps its current position.
                        case "Notes":
                            var notes = from s in GridColumnVisibility where s.FieldName == 3 select s;
                            if (notes.Count() > 0)
                            {
                                if (OneField.Visibility == System.Windows.Visibility.Collapsed)
                                {
                                    if (notes.First().ShowColumnMainRow)
                                    {
                                        OneField.Column = 23;
                                    }
                                }
                                OneField.Visibility = notes.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (notes.First().ShowColumnMainRow)
                                {
                                    VisibilityNotes.IsChecked = false;
                                }
                            }
                            break;
                        // DeleteDictation mirrors AutoWriteChat. It reads entry 29 only when
                        // ValreRiaIni.NewDeleteDictation is set, and otherwise it is collapsed and
                        // unchecked. Entry 29 has no case in the second pass, so this is the only
                        // place its checkbox is set.
                        case "DeleteDictation":
                            if (ValreRiaIni.NewDeleteDictation)
                            {
                                var DeleteDictation = from s in GridColumnVisibility where s.FieldName == 29 select s;
                                if (DeleteDictation.Count() > 0)
                                {
                                    OneField.Visibility = DeleteDictation.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                    if (DeleteDictation.First().ShowColumnMainRow)
                                    {
                                        VisibilityDeleteDictation.IsChecked = false;
                                    }
                                }
                            }
                            else
                            {
                                VisibilityDeleteDictation.IsChecked = false;
                                OneField.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            break;
                        // Same pattern: Number reads entry 9. Its second-pass case is the only one
                        // that tests ShowColumnDetails rather than ShowColumnInvisibility.
                        case "Number":
                            var number = from s in GridColumnVisibility where s.FieldName == 9 select s;
                            if (number.Count() > 0)
                            {
                                OneField.Visibility = number.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (number.First().ShowColumnMainRow)
                                {
                                    VisibilityNumber.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: Title reads entry 18, and STM below reads entry 17.
                        case "Title":
                            var Title = from s in GridColumnVisibility where s.FieldName == 18 select s;
                            if (Title.Count() > 0)
                            {
                                OneField.Visibility = Title.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (Title.First().ShowColumnMainRow)
                                {
                                    VisibilityTitle.IsChecked = false;
                                }
                            }
                            break;
                        case "STM":
                            var stm = from s in GridColumnVisibility where s.FieldName == 17 select s;
                            if (stm.Count() > 0)
                            {
                                OneField.Visibility = stm.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (stm.First().ShowColumnMainRow)
                                {
                                    VisibilitySTM.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: RealCreateDate reads entry 25, its own entry, separate
                        // from CreateDate's entry 7.
                        case "RealCreateDate":
                            var realCreateDate = from s in GridColumnVisibility where s.FieldName == 25 select s;
                            if (realCreateDate.Count() > 0)
                            {
                                OneField.Visibility = realCreateDate.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (realCreateDate.First().ShowColumnMainRow)
                                {
                                    VisibilityRealCreateDate.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: DictationStatePhoto reads entry 14. Its second-pass case
                        // checks whether any row has photos.
                        case "DictationStatePhoto":
                            var dspFileDownload = from s in GridColumnVisibility where s.FieldName == 14 select s;
                            if (dspFileDownload.Count() > 0)
                            {
                                OneField.Visibility = dspFileDownload.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (dspFileDownload.First().ShowColumnMainRow)
                                {
                                    VisibilityDictationStatePhoto.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: SenderAdress reads entry 15 and SendTo below reads entry
                        // 16. Both keep the field names as spelled in the layout.
                        case "SenderAdress":
                            var senderAdress = from s in GridColumnVisibility where s.FieldName == 15 select s;
                            if (senderAdress.Count() > 0)
                            {
                                OneField.Visibility = senderAdress.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (senderAdress.First().ShowColumnMainRow)
                                {
                                    VisibilitySenderAdress.IsChecked = false;
                                }
                            }
                            break;
                        case "SendTo":
                            var sendTo = from s in GridColumnVisibility where s.FieldName == 16 select s;
                            if (sendTo.Count() > 0)
                            {
                                OneField.Visibility = sendTo.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (sendTo.First().ShowColumnMainRow)
                                {
                                    VisibilitySendTo.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: RunningNote reads entry 21, and ProcessedDate below reads
                        // entry 13.
                        case "RunningNote":
                            var runningNote = from s in GridColumnVisibility where s.FieldName == 21 select s;
                            if (runningNote.Count() > 0)
                            {
                                OneField.Visibility = runningNote.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (runningNote.First().ShowColumnMainRow)
                                {
                                    VisibilityRunningNote.IsChecked = false;
                                }
                            }
                            break;
                        case "ProcessedDate":
                            var ProcessedDate = from s in GridColumnVisibility where s.FieldName == 13 select s;
                            if (ProcessedDate.Count() > 0)
                            {
                                OneField.Visibility = ProcessedDate.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (ProcessedDate.First().ShowColumnMainRow)
                                {
                                    VisibilityProcessedDate.IsChecked = false;
                                }
                            }
                            break;
                        // McWritePrice reads entry 20, but ShowColumnMainRow is not consulted.
                        // Whenever the entry exists, the field is collapsed and its checkbox
                        // cleared; the second pass may then set the checkbox again through case
                        // 20.
                        case "McWritePrice":
                            var mcWritePrice = from s in GridColumnVisibility where s.FieldName == 20 select s;
                            if (mcWritePrice.Count() > 0)
                            {
                                OneField.Visibility = System.Windows.Visibility.Collapsed;
                                VisibilityMcWritePrice.IsChecked = false;
                            }
                            break;
                        // Same pattern: Typist reads entry 12, and Encrypted below reads entry 6.
                        case "Typist":
                            var Typist = from s in GridColumnVisibility where s.FieldName == 12 select s;
                            if (Typist.Count() > 0)
                            {
                                OneField.Visibility = Typist.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (Typist.First().ShowColumnMainRow)
                                {
                                    VisibilityTypist.IsChecked = false;
                                }
                            }
                            break;
                        case "Encrypted":
                            var Encrypted = from s in GridColumnVisibility where s.FieldName == 6 select s;
                            if (Encrypted.Count() > 0)
                            {
                                OneField.Visibility = Encrypted.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (Encrypted.First().ShowColumnMainRow)
                                {
                                    VisibilityEncrypted.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: DictationStateDocument reads entry 1 and drives
                        // VisibilityDictationStateDocuments. Its second-pass case checks the rows'
                        // attachments.
                        case "DictationStateDocument":
                            var DictationStateDocuments = from s in GridColumnVisibility where s.FieldName == 1 select s;
                            if (DictationStateDocuments.Count() > 0)
                            {
                                OneField.Visibility = DictationStateDocuments.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (DictationStateDocuments.First().ShowColumnMainRow)
                                {
                                    VisibilityDictationStateDocuments.IsChecked = false;
                                }
                            }
                            break;
                        // Same pattern: Filename reads entry 22. This is separate from the File
                        // field, which reads entry 0.
                        case "Filename":
                            var Filename = from s in GridColumnVisibility where s.FieldName == 22 select s;
                            if (Filename.Count() > 0)
                            {
                                OneField.Visibility = Filename.First().ShowColumnMainRow == true ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                                if (Filename.First().ShowColumnMainRow)
                                {
                                    VisibilityFilename.IsChecked = false;
                                }
                            }
                            break;
                    }
                }
                // Copies every main-grid field, visible or not, into MyFlds, which is then ordered
                // by the Column key. This puts fields in their current left-to-right order, with a
                // newly revealed Notes field at 23 near the end.
                foreach (Field OneField in MainGrid.FieldLayouts.First().Fields)
                {
                    MyFlds.Add(OneField);
                }
                ObservableCollection.Sort(MyFlds, s => s.Column, true);
                // Visible fields, apart from RowDetails, are given consecutive slots in sorted
                // order. For example, visible fields at Columns 2, 5 and 9 plus a collapsed field
                // at 3 become 0, 1 and 2, while the collapsed field keeps 3. Collapsed fields take
                // no slot and keep their old values, so gaps left by hidden columns close up.
                foreach (Field OneField in MyFlds)
                {
                    if (OneField.Visibility == System.Windows.Visibility.Visible && OneField.Name != "RowDetails")
                    {
                        // The field is found again by name in the live collection before its
                        // Column is written. A match exists because MyFlds was filled from that
                        // same collection. If two fields shared a name, only the first one would
                        // be renumbered.
                        MainGrid.FieldLayouts.First().Fields.Where(s => s.Name == OneField.Name).First().Column = displayIndex;
                        displayIndex++;
                    }
                }
                // The second pass considers only entries shown in the details area or marked
                // hidden. Entries that are only in the main row were handled in the first pass,
                // and their checkboxes stay cleared. Because this pass runs later, it overrides
                // the first pass for an entry that is both in the main row and in details.
                var dListDetails = from s in GridColumnVisibility where s.ShowColumnDetails == true || s.ShowColumnInvisibility == true select s;
                if (dListDetails.ToList().Count > 0)
                {
                    // Each case sets one checkbox. Any FieldName without a case here, such as 29,
                    // is skipped, so its checkbox keeps its first-pass state.
                    foreach (ColumnOptions oneFolder in dListDetails)
                    {
                        switch (oneFolder.FieldName)
                        {
                            // For File (entry 0), a hidden entry unchecks the box. Otherwise the
                            // box is checked if any row has a File value other than the empty
                            // string (a null File counts as a value), or if the entry is flagged
                            // for details. For example, three rows that all have File equal to ""
                            // and ShowColumnDetails false leave the box unchecked; a single row
                            // with File "x" checks it.
                            case 0:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.File != "");
                                        if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                        {
                                            VisibilityFile.IsChecked = false;
                                        }
                                        else
                                        {
                                            VisibilityFile.IsChecked = true;
                                        }
                                    }
                                    else
                                    {
                                        VisibilityFile.IsChecked = false;
                                    }
                                    break;

                                }
                            // For DictationStateDocuments (entry 1), the data test counts rows
                            // whose Attachment collection has at least one item. The rest follows
                            // the File case: hidden means unchecked, and rows with data or the
                            // details flag mean checked.
                            case 1:
                                {

                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.Attachment.Count > 0);
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilityDictationStateDocuments.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilityDictationStateDocuments.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilityDictationStateDocuments.IsChecked = false;
                                    }
                                    break;
                                }
                            // For AuthorName (entry 2), the test is whether any row has a
                            // non-empty AuthorName. The checkbox rule is the same as for File.
                            case 2:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.AuthorName != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilityAuthorName.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilityAuthorName.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilityAuthorName.IsChecked = false;
                                    }
                                    break;
                                }
                            // For Notes (entry 3), the test is whether any row has a non-empty
                            // Notes value. The box is checked when such a row exists or the entry
                            // is flagged for details, and unchecked when the entry is hidden.
                            case 3:
                                {

                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.Notes != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilityNotes.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilityNotes.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilityNotes.IsChecked = false;
                                    }
                                    break;
                                }
                            // For BGSRID (entry 4), the test is whether any row has a non-empty
                            // BGSRID value, with the same rule as above.
                            case 4:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.BGSRID != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilityBGSRID.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilityBGSRID.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilityBGSRID.IsChecked = false;
                                    }
                                    break;
                                }
                            // For ProcessedDate (entry 13), the test compares the value's
                            // ToString() text with the empty string. Whether a row counts as
                            // having data therefore depends on what that type's ToString returns.
                            case 13:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.ProcessedDate.ToString() != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilityProcessedDate.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilityProcessedDate.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilityProcessedDate.IsChecked = false;
                                    }
                                    break;
                                }
                            // For AutoWriteChat (entry 28), no row data is consulted. The box is
                            // checked unless the entry is hidden, which here means it is checked
                            // when the entry is only flagged for details.
                            case 28:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        VisibilityAutoWriteChat.IsChecked = true;
                                    }
                                    else
                                    {
                                        VisibilityAutoWriteChat.IsChecked = false;
                                    }
                                    break;
                                }
                            // For DictationStatus (entry 5), both branches check the box. Any
                            // entry 5 that reaches this pass therefore ends up checked, overriding
                            // the clear made in the first pass.
                            case 5:
                                {
                                    if (oneFolder.ShowColumnInvisibility)
                                    {
                                        VisibilityDictationStatus.IsChecked = true;
                                    }
                                    else
                                    {
                                        VisibilityDictationStatus.IsChecked = true;
                                    }
                                    break;
                                }
                            // For Encrypted (entry 6), no row data is consulted: the box is
                            // checked unless the entry is hidden.
                            case 6:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        VisibilityEncrypted.IsChecked = true;
                                    }
                                    else
                                    {
                                        VisibilityEncrypted.IsChecked = false;
                                    }
                                    break;
                                }
                            // For CreateDate (entry 7), the box is unchecked when hidden and
                            // checked otherwise. Since only details or hidden entries reach here,
                            // "otherwise" means flagged for details. The following cases for
                            // entries 25, 8, 22, 27, 10, 11 and 21 use this same rule without any
                            // row test.
                            case 7:
                                {
                                    if (oneFolder.ShowColumnInvisibility)
                                    {
                                        VisibilityCreateDate.IsChecked = false;
                                    }
                                    else
                                    {
                                        VisibilityCreateDate.IsChecked = true;
                                    }
                                    break;
                                }
                            // For RealCreateDate (entry 25), the rule is the same: unchecked if
                            // hidden, checked if only in details.
                            case 25:
                                {
                                    if (oneFolder.ShowColumnInvisibility)
                                    {
                                        VisibilityRealCreateDate.IsChecked = false;
                                    }
                                    else
                                    {
                                        VisibilityRealCreateDate.IsChecked = true;
                                    }
                                    break;
                                }
                            // For ScheduleTime (entry 8), the rule is the same: unchecked if
                            // hidden, checked if only in details.
                            case 8:
                                {
                                    if (oneFolder.ShowColumnInvisibility)
                                    {
                                        VisibilityScheduleTime.IsChecked = false;
                                    }
                                    else
                                    {
                                        VisibilityScheduleTime.IsChecked = true;
                                    }
                                    break;
                                }
                            // For Filename (entry 22), the rule is the same. This is the only
                            // place VisibilityFilename can become checked.
                            case 22:
                                {
                                    if (oneFolder.ShowColumnInvisibility)
                                    {
                                        VisibilityFilename.IsChecked = false;
                                    }
                                    else
                                    {
                                        VisibilityFilename.IsChecked = true;
                                    }
                                    break;
                                }
                            // For FolderName (entry 27), the rule is the same. This is the only
                            // place VisibilityFolder is set at all, because the first pass does
                            // not touch it.
                            case 27:
                                {
                                    if (oneFolder.ShowColumnInvisibility)
                                    {
                                        VisibilityFolder.IsChecked = false;
                                    }
                                    else
                                    {
                                        VisibilityFolder.IsChecked = true;
                                    }
                                    break;
                                }
                            // For Number (entry 9), the box follows ShowColumnDetails directly
                            // instead of the hidden flag. A hidden entry not flagged for details
                            // is unchecked; any entry flagged for details is checked, even if it
                            // is also hidden.
                            case 9:
                                {
                                    if (!oneFolder.ShowColumnDetails)
                                    {
                                        VisibilityNumber.IsChecked = false;
                                    }
                                    else
                                    {
                                        VisibilityNumber.IsChecked = true;
                                    }
                                    break;
                                }
                            // For Length (entry 10), the box is unchecked if the entry is hidden
                            // and checked if it is only in details.
                            case 10:
                                {
                                    if (oneFolder.ShowColumnInvisibility)
                                    {
                                        VisibilityLength.IsChecked = false;
                                    }
                                    else
                                    {
                                        VisibilityLength.IsChecked = true;
                                    }
                                    break;
                                }
                            // For DictationStatePhoto (entry 14), the data test counts rows whose
                            // Photos collection has at least one item. Otherwise the rule matches
                            // the File case.
                            case 14:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.Photos.Count > 0);
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilityDictationStatePhoto.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilityDictationStatePhoto.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilityDictationStatePhoto.IsChecked = false;
                                    }
                                    break;
                                }
                            // For McWritePrice (entry 20), the box is checked if any row has a
                            // non-empty McWritePrice or the entry is flagged for details, and
                            // unchecked if hidden. This is the only step that can check this box,
                            // because the first pass always clears it.
                            case 20:
                                {

                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.McWritePrice != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilityMcWritePrice.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilityMcWritePrice.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilityMcWritePrice.IsChecked = false;
                                    }
                                    break;
                                }
                            // For Priority (entry 11) and RunningNote (entry 21) below, no row
                            // data is consulted: the box is checked unless the entry is hidden.
                            case 11:
                                {
                                    if (oneFolder.ShowColumnInvisibility)
                                    {
                                        VisibilityPriority.IsChecked = false;
                                    }
                                    else
                                    {
                                        VisibilityPriority.IsChecked = true;
                                    }
                                    break;
                                }
                            case 21:
                                {
                                    if (oneFolder.ShowColumnInvisibility)
                                    {
                                        VisibilityRunningNote.IsChecked = false;
                                    }
                                    else
                                    {
                                        VisibilityRunningNote.IsChecked = true;
                                    }
                                    break;
                                }
                            // For Typist (entry 12), the test is whether any row has a non-empty
                            // Typist, with the same rule as the File case.
                            case 12:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.Typist != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilityTypist.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilityTypist.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilityTypist.IsChecked = false;
                                    }
                                    break;
                                }
                            // For SenderAdress (entry 15) and SendTo (entry 16) below, each test
                            // looks at its own row property. The box is checked when a row has a
                            // non-empty value or the entry is flagged for details.
                            case 15:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.SenderAdress != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilitySenderAdress.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilitySenderAdress.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilitySenderAdress.IsChecked = false;
                                    }
                                    break;
                                }
                            case 16:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.SendTo != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilitySendTo.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilitySendTo.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilitySendTo.IsChecked = false;
                                    }
                                    break;
                                }
                            // For Column1 (entry 23) and Column2 (entry 24) below, the box is
                            // checked if any row has a non-empty value in that column or the entry
                            // is flagged for details, and unchecked if hidden.
                            case 23:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.Column1 != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilityColumn1.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilityColumn1.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilityColumn1.IsChecked = false;
                                    }
                                    break;
                                }
                            case 24:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.Column2 != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilityColumn2.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilityColumn2.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilityColumn2.IsChecked = false;
                                    }
                                    break;
                                }
                            // For STM (entry 17) and Title (entry 18) below, the same data test
                            // and checkbox rule apply to their own row properties.
                            case 17:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.STM != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilitySTM.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilitySTM.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilitySTM.IsChecked = false;
                                    }
                                    break;
                                }
                            case 18:
                                {
                                    if (!oneFolder.ShowColumnInvisibility)
                                    {
                                        var query = thisDictationList.Where(s => s.Title != "");
                                        if (query != null)
                                        {
                                            if (query.ToList().Count == 0 && !oneFolder.ShowColumnDetails)
                                            {
                                                VisibilityTitle.IsChecked = false;
                                            }
                                            else
                                            {
                                                VisibilityTitle.IsChecked = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        VisibilityTitle.IsChecked = false;
                                    }
                                    break;
                                }
                        }
                    }
                }
                // MyFlds is reused for the detail presenter, so it is emptied first to avoid
                // mixing in main-grid fields. This method never sets the detail fields'
                // Visibility, so their current Visibility decides which of them get slots.
                MyFlds.Clear();
                foreach (Field OneField in thisDetailPresenter.FieldLayouts.First().Fields)
                {
                    MyFlds.Add(OneField);
                }
                ObservableCollection.Sort(MyFlds, s => s.Column, true);
                // The counter restarts at 0, so detail slots are numbered independently of the
                // main grid. For example, visible detail fields at Columns 4 and 1 become 1 and 0,
                // in sorted order.
                displayIndex = 0;
                foreach (Field OneField in MyFlds)
                {
                    // Unlike the main-grid renumbering, no field name is excluded here. Every
                    // visible detail field, including any named RowDetails, takes a slot.
                    if (OneField.Visibility == System.Windows.Visibility.Visible)
                    {
                        thisDetailPresenter.FieldLayouts.First().Fields.Where(s => s.Name == OneField.Name).First().Column = displayIndex;
                        displayIndex++;
                    }
                }
            }
        }
        
    }
}
