/*
 * Builds the dictation grid's right-click context menu from where the click landed and what is
 * selected, and records which rows are in view. The preview handler finds the row under the
 * pointer, resets or reads the selection, and picks one of the HeaderMenu, SendAbortMenu,
 * LockedFileMenu, SelectedMenu or UnSelectedMenu resources. It sets the IsChecked flags of the
 * menu items from dictation status, file path, file size and channel settings before assigning the
 * menu. Selection state is shared across three places: the grid records, the dictationList items
 * and the static DictationListing.selectedDictation list. A cell click handler stores the clicked
 * column's name, and a window handle is resolved once and then cached.
 */
using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Selection;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Control = System.Windows.Controls.Control;
using Cursors = System.Windows.Input.Cursors;
using DragDrop = System.Windows.DragDrop;
using FlowDirection = System.Windows.FlowDirection;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Screen = System.Windows.Forms.Screen;

namespace RalviDor
{
    public partial class ucWFGrid
    {
        #region Events

        private void MainGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Timestamps for each step of the handler, with slots 0 to 16 used as fixed step
            // markers. Slots that are never reached keep the default DateTime, and the log at the
            // end uses that default to tell which steps ran.
            DateTime[] debug = new DateTime[17];
            debug[0] = DateTime.Now;
            // These two flags are refreshed on every right-click, before any branch, so they hold
            // for whichever menu is chosen.
            ContextMenuVisibilitySendeZuOSE.IsChecked = ValreRiaIni.IsPlayer;

            debug[1] = DateTime.Now;
            // Checked only when the user path is non-empty.
            ContextMenuVisibilitySendeZuElo.IsChecked = Helper.GetSELVOLIOUserPath() != "";

            debug[2] = DateTime.Now;
            if (thisGridView == GridViewHelper.GridViewType.Editor)
            {
                debug[3] = DateTime.Now;
                // The first branch covers no selection or exactly one selected record; two or more
                // selected records go to the multi-selection branch below.
                if (MainGrid.SelectedItems.ToList().Count == 0 || MainGrid.SelectedItems.Records.Count == 0 || MainGrid.SelectedItems.Records.Count == 1)
                {
                    debug[4] = DateTime.Now;
                    // Walks up from the clicked element to its row presenter; this is null when
                    // the click hit empty grid space rather than a row or header.
                    DataRecordPresenter dataRecordPresenter = Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(DataRecordPresenter), false) as DataRecordPresenter;
                    debug[5] = DateTime.Now;
                    if (dataRecordPresenter != null)
                    {
                        // A right-click on a row with at most one selection replaces the
                        // selection. The grid records, the dictationList items and the static
                        // selectedDictation list are all reset, so the three stay in step.
                        foreach (var item in MainGrid.Records)
                        {
                            item.IsSelected = false;
                        }

                        foreach (var item in dictationList)
                        {
                            item.IsSelected = false;
                        }
                        debug[6] = DateTime.Now;
                        DictationListing.selectedDictation.Clear();
                        // A header row gets the header menu, with its multi-sort item synced from
                        // the setting.
                        if (dataRecordPresenter.Record.RecordType == RecordType.HeaderRecord)
                        {
                            ContextMenuIsCheckedSetColumnSorting.IsChecked = ValreRiaIni.MultiSort;
                            MainGrid.ContextMenu = (ContextMenu)MainGrid.FindResource("HeaderMenu");
                            dataRecordPresenter.Record.IsSelected = true;
                        }
                        else
                        {
                            // Activating the clicked record makes MainGrid.ActiveDataItem point at
                            // it, which the next check reads.
                            dataRecordPresenter.Record.IsActive = true;

                            // Starts as an empty instance. It is replaced by the active grid item,
                            // which also becomes the only entry in selectedDictation, or else by
                            // the detail presenter's active item. The latter cast yields null when
                            // that presenter has no active item, and the status checks below are
                            // then skipped.
                            DictationList selectedDictation = new DictationList();
                            if (MainGrid.ActiveDataItem != null)
                            {
                                selectedDictation = (DictationList)MainGrid.ActiveDataItem;
                                DictationListing.selectedDictation.Clear();
                                DictationListing.selectedDictation.Add(selectedDictation);
                            }
                            else if (thisDetailPresenter != null)
                            {
                                selectedDictation = (DictationList)thisDetailPresenter.ActiveDataItem;
                            }

                            debug[7] = DateTime.Now;
                            if (selectedDictation != null)
                            {
                                // The reset item is offered for status roh, or for status wav when
                                // the filename matches @@93$ followed by non-@ characters and then
                                // W, ignoring case. In either case the file must exist and be at
                                // least 37000 bytes; a 36999-byte file leaves it unchecked.
                                if (selectedDictation.DictationStatus == "roh" || (selectedDictation.DictationStatus == "wav" && Regex.IsMatch(selectedDictation.Filename, @"@@93\$[^@]*W", RegexOptions.IgnoreCase)))
                                {
                                    debug[8] = DateTime.Now;
                                    FileInfo wavFileInfo = new FileInfo(selectedDictation.Filename);
                                    ContextMenuVisibilitySetzeSpracherkennungZurueck.IsChecked = wavFileInfo.Exists && wavFileInfo.Length >= 37000;
                                }
                                else
                                {
                                    debug[8] = DateTime.Now;
                                    ContextMenuVisibilitySetzeSpracherkennungZurueck.IsChecked = false;
                                }

                                debug[9] = DateTime.Now;
                                // Status decides the menu in this order: send gets the abort menu,
                                // the five stop/mai statuses get the locked-file menu, and
                                // everything else is handled in the final else.
                                if (selectedDictation.DictationStatus == "send")
                                {
                                    MainGrid.ContextMenu = (ContextMenu)MainGrid.FindResource("SendAbortMenu");
                                    dataRecordPresenter.Record.IsSelected = true;
                                }
                                else if (selectedDictation.DictationStatus == "stop" ||
                                        selectedDictation.DictationStatus == "stoprecorder" ||
                                        selectedDictation.DictationStatus == "stopplayer" ||
                                        selectedDictation.DictationStatus == "stopdragon" ||
                                        selectedDictation.DictationStatus == "mai")
                                {
                                    // Slots 10 to 13 time only this locked-file path. Slot 13 is
                                    // set here but not in the multi-selection path, and the log
                                    // uses it to report which path ran.
                                    debug[10] = DateTime.Now;
                                    var mainGridContextMenu = MainGrid.FindResource("LockedFileMenu");
                                    debug[11] = DateTime.Now;
                                    MainGrid.ContextMenu = (ContextMenu)mainGridContextMenu;
                                    debug[12] = DateTime.Now;
                                    dataRecordPresenter.Record.IsSelected = true;
                                    debug[13] = DateTime.Now;
                                }
                                else
                                {
                                    // Status NAN removes the context menu entirely.
                                    if (selectedDictation.DictationStatus != "NAN")
                                    {
                                        if (MainGrid.ActiveDataItem != null)
                                        {
                                            // Menu flags follow the lowercased path. A path
                                            // containing \send\ or \docs\ hides all three items. A
                                            // path without \erl\ shows Erledigt and background
                                            // recognition. A path containing \erl\, such as
                                            // C:\x\erl\a.wav, shows only Unerledigt.
                                            if (selectedDictation.Filename.ToLower().IndexOf(@"\send\") > -1 || selectedDictation.Filename.ToLower().IndexOf(@"\docs\") > -1)
                                            {
                                                ContextMenuVisibilityErledigt.IsChecked = false;
                                                ContextMenuVisibilityUnerledigt.IsChecked = false;
                                                ContextMenuVisibilitySendeZurHintergrundSpracherkennung.IsChecked = false;

                                            }
                                            else if (selectedDictation.Filename.ToLower().IndexOf(@"\erl\") == -1)
                                            {
                                                ContextMenuVisibilityErledigt.IsChecked = true;
                                                ContextMenuVisibilityUnerledigt.IsChecked = false;
                                                ContextMenuVisibilitySendeZurHintergrundSpracherkennung.IsChecked = true;

                                            }
                                            else
                                            {
                                                ContextMenuVisibilityErledigt.IsChecked = false;
                                                ContextMenuVisibilityUnerledigt.IsChecked = true;
                                                ContextMenuVisibilitySendeZurHintergrundSpracherkennung.IsChecked = false;
                                            }
                                            // Applied after the path rules, so status roh or a
                                            // missing Dragon install always turns background
                                            // recognition off.
                                            if (selectedDictation.DictationStatus == "roh" || !Dragon.IsDragonInstalled())
                                            {
                                                ContextMenuVisibilitySendeZurHintergrundSpracherkennung.IsChecked = false;
                                            }
                                            ContextMenuVisibilitySendeDNKontakt.IsChecked = GridViewHelper.ChannelActivated((int)ValreRiaCommunicator.SliceType.PlayerContact);
                                            // When the player contact channel is active and this
                                            // instance is a player, the player channel check has
                                            // the final say.
                                            if (ContextMenuVisibilitySendeDNKontakt.IsChecked == true && ValreRiaIni.IsPlayer)
                                            {
                                                ContextMenuVisibilitySendeDNKontakt.IsChecked = GridViewHelper.PlayerChannelActivated();
                                            }
                                            ContextMenuVisibilitySendIrcContact.IsChecked = GridViewHelper.ChannelActivated((int)ValreRiaCommunicator.SliceType.IrcContact);
                                            MainGrid.ContextMenu = (ContextMenu)MainGrid.FindResource("SelectedMenu");
                                        }
                                        else
                                        {
                                            var unSelectedMenu = MainGrid.FindResource("UnSelectedMenu");
                                            MainGrid.ContextMenu = (ContextMenu)unSelectedMenu;
                                        }
                                    }
                                    else
                                    {
                                        MainGrid.ContextMenu = null;
                                    }

                                    // Marking the event handled stops the right-click from routing
                                    // further once a menu has been chosen for this row.
                                    e.Handled = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The empty-space click re-checks the same selection condition and clears
                        // the dictation selection only when at most one record was selected.
                        if (MainGrid.SelectedItems.ToList().Count == 0 || MainGrid.SelectedItems.Records.Count == 0 || MainGrid.SelectedItems.Records.Count == 1)
                        {
                            foreach (var item in dictationList)
                            {
                                item.IsSelected = false;
                            }

                            DictationListing.selectedDictation.Clear();
                        }
                        ContextMenuIsCheckedTooltipsAnzeigen.IsChecked = ValreRiaIni.DictationGridToolTip;

                        // Clearing the active record means a later ActiveDataItem read sees
                        // nothing, which matches the unselected menu shown here.
                        if (sender is XamDataPresenter)
                        {
                            (sender as XamDataPresenter).ActiveRecord = null;
                            var unSelectedMenu = MainGrid.FindResource("UnSelectedMenu");
                            MainGrid.ContextMenu = (ContextMenu)unSelectedMenu;
                        }
                        e.Handled = true;
                    }
                }
                else
                {
                    debug[4] = DateTime.Now;
                    // Multi-selection path: the existing selection is kept, and the menu is chosen
                    // from all selected records together.
                    DataRecordPresenter dataRecordPresenter = Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(DataRecordPresenter), false) as DataRecordPresenter;
                    debug[5] = DateTime.Now;
                    if (dataRecordPresenter != null)
                    {
                        if (dataRecordPresenter.Record.RecordType != RecordType.HeaderRecord)
                        {
                            List<string> items = new List<string>();
                            List<DictationList> selectedDictations = new List<DictationList>();
                            debug[6] = DateTime.Now;
                            // Each selected record's data item is cast to DictationList and
                            // collected in selection order, so First() below is the first selected
                            // record.
                            foreach (DataRecord dataItem in MainGrid.SelectedItems.Records)
                            {
                                DictationList ditactionItem = (DictationList)dataItem.DataItem;
                                selectedDictations.Add(ditactionItem);
                                items.Add(ditactionItem.Filename);
                            }
                            debug[7] = DateTime.Now;
                            // These queries are lazy and run only when Any() is called. Because of
                            // that, the file checks in removeNoMoreFiles touch the disk at that
                            // point.
                            IEnumerable<DictationList> hasLockedFile = selectedDictations.Where(s => s.DictationStatus == "stop" || s.DictationStatus == "stoprecorder" || s.DictationStatus == "stopplayer" || s.DictationStatus == "stopdragon" || s.DictationStatus == "mai");
                            IEnumerable<DictationList> hasSendFiles = selectedDictations.Where(s => s.DictationStatus == "send");
                            IEnumerable<DictationList> removeNoMoreFiles;
                            removeNoMoreFiles = from s in selectedDictations
                                                where s.DictationStatus == "roh" || (s.DictationStatus == "wav" && Regex.IsMatch(s.Filename, @"@@93\$[^@]*W", RegexOptions.IgnoreCase))
                                                let wavFile = new FileInfo(s.Filename)
                                                where wavFile.Exists && wavFile.Length >= 37000
                                                select s;
                            // Checked if at least one selected dictation passes the same status,
                            // filename and 37000-byte rule used for a single row.
                            ContextMenuVisibilitySetzeSpracherkennungZurueck.IsChecked = removeNoMoreFiles.Any();

                            debug[9] = DateTime.Now;
                            // If any selected dictation has status send, the abort menu wins, even
                            // when locked files are also selected.
                            if (hasSendFiles.Any())
                            {
                                MainGrid.ContextMenu = (ContextMenu)MainGrid.FindResource("SendAbortMenu");
                            }
                            else if (hasLockedFile.Any())
                            {
                                debug[10] = DateTime.Now;
                                var mainGridContextMenu = MainGrid.FindResource("LockedFileMenu");
                                debug[11] = DateTime.Now;
                                MainGrid.ContextMenu = (ContextMenu)mainGridContextMenu;
                                debug[12] = DateTime.Now;
                            }
                            else
                            {
                                // With several rows selected, only the first selected dictation's
                                // path decides the Erledigt, Unerledigt and background flags,
                                // using the same folder rules as the single-row case.
                                if (selectedDictations.Count > 0)
                                {
                                    if (selectedDictations.First().Filename.ToLower().IndexOf(@"\send\") > -1 || selectedDictations.First().Filename.ToLower().IndexOf(@"\docs\") > -1)
                                    {
                                        ContextMenuVisibilityErledigt.IsChecked = false;
                                        ContextMenuVisibilityUnerledigt.IsChecked = false;
                                        ContextMenuVisibilitySendeZurHintergrundSpracherkennung.IsChecked = false;
                                    }
                                    else if (selectedDictations.First().Filename.ToLower().IndexOf(@"\erl\") == -1)
                                    {
                                        ContextMenuVisibilityErledigt.IsChecked = true;
                                        ContextMenuVisibilityUnerledigt.IsChecked = false;
                                        ContextMenuVisibilitySendeZurHintergrundSpracherkennung.IsChecked = true;
                                    }
                                    else
                                    {
                                        ContextMenuVisibilityErledigt.IsChecked = false;
                                        ContextMenuVisibilityUnerledigt.IsChecked = true;
                                        ContextMenuVisibilitySendeZurHintergrundSpracherkennung.IsChecked = false;
                                    }
                                }
                                else
                                {
                                    ContextMenuVisibilityErledigt.IsChecked = true;
                                    ContextMenuVisibilityUnerledigt.IsChecked = false;
                                    ContextMenuVisibilitySendeZurHintergrundSpracherkennung.IsChecked = false;
                                }

                                // Only the first selected dictation's status is checked for roh
                                // here. Dragon installation is not consulted on this path.
                                if (selectedDictations.First().DictationStatus == "roh")
                                {
                                    ContextMenuVisibilitySendeZurHintergrundSpracherkennung.IsChecked = false;
                                }

                                // Channel flags are computed the same way as for a single row: the
                                // player contact check first, then the player channel check when
                                // this is a player, then the IRC contact channel.
                                ContextMenuVisibilitySendeDNKontakt.IsChecked = GridViewHelper.ChannelActivated((int)ValreRiaCommunicator.SliceType.PlayerContact);
                                if (ContextMenuVisibilitySendeDNKontakt.IsChecked == true && ValreRiaIni.IsPlayer)
                                {
                                    ContextMenuVisibilitySendeDNKontakt.IsChecked = GridViewHelper.PlayerChannelActivated();
                                }
                                ContextMenuVisibilitySendIrcContact.IsChecked = GridViewHelper.ChannelActivated((int)ValreRiaCommunicator.SliceType.IrcContact);
                                MainGrid.ContextMenu = (ContextMenu)MainGrid.FindResource("SelectedMenu");
                                e.Handled = true;
                            }
                        }
                        else
                        {
                            // A right-click on the header keeps the multi-selection and only marks
                            // the header record selected.
                            MainGrid.ContextMenu = (ContextMenu)MainGrid.FindResource("HeaderMenu");
                            dataRecordPresenter.Record.IsSelected = true;
                            e.Handled = true;
                        }
                    }
                    else if (sender is XamDataPresenter)
                    {
                        (sender as XamDataPresenter).ActiveRecord = null;
                        var unSelectedMenu = MainGrid.FindResource("UnSelectedMenu");
                        MainGrid.ContextMenu = (ContextMenu)unSelectedMenu;
                        e.Handled = true;
                    }
                }
            }
            debug[14] = DateTime.Now;
            // Works out which row to remember as in view. If the first visible record is not at
            // index 0, the grid index of the last visible record is stored; otherwise 0 is stored.
            // For example, with rows 20 to 35 visible, recordInView becomes the index of record
            // 35.
            Record[] recordsInView = MainGrid.GetRecordsInView(true);
            debug[15] = DateTime.Now;
            if (recordsInView != null && recordsInView.Length > 0)
            {
                if (recordsInView.First().Index != 0)
                {
                    Record last = recordsInView[recordsInView.Length - 1];
                    DataRecord thisRecordInView = last as DataRecord;
                    recordInView = MainGrid.Records.IndexOf(thisRecordInView);
                }
                else
                {
                    recordInView = 0;
                }
                debug[16] = DateTime.Now;
            }

            DateTime lastTime = new DateTime();
            // Debug slot 12 is only set when the locked-file menu was chosen, so timing is logged
            // only for that menu, and only when bit 32 of DebugMode is on.
            if (debug[12] != new DateTime())
            {
                if ((DebugFile.DebugMode & 32) > 0)
                {
                    // The total runs from slot 0 to slot 16, or to slot 15 when no records were in
                    // view. Path is 1 when slot 13 is set (single row) and 2 otherwise. Each set
                    // slot is listed as index:ms since the previous set slot; the first entry is
                    // skipped because it is measured from the default DateTime. For example, slots
                    // 0 at t and 1 at t+2 ms give "1:2".
                    DebugFile.SetDebugText(debugName, 32, "PreviewMouseRightButtonDown", $"Diktat-freigeben-Menü: Dauer: {((int)(debug[debug[16] != new DateTime() ? 16 : 15] - debug[0]).TotalMilliseconds).ToString()} ms; Pfad {(debug[13] != new DateTime() ? 1 : 2)}; Schritte: {string.Join(" ", Enumerable.Range(0, debug.Length).Zip(debug, (Index, Time) => new { Index, Time }).Where(t => t.Time != new DateTime()).Select(t => { string step = $"{t.Index}:{((int)(t.Time - lastTime).TotalMilliseconds).ToString()}"; lastTime = t.Time; return step; }).Skip(1))} (ms)", false);
                }
            }
        }

        /// <summary>
        /// The handle is looked up on the first read through Helper.GetWindowHandle(this) and
        /// cached in the nullable backing field. Later reads return the cached value until the
        /// setter replaces it.
        /// </summary>
        private int parentWindowHandle
        {
            get
            {
                return (_parentWindowHandle = _parentWindowHandle ?? Helper.GetWindowHandle(this)).Value;
            }
            set
            {
                _parentWindowHandle = value;
            }
        }

        /// <summary>
        /// Wraps _isDragging with no side effects; setting it does not start or stop any drag.
        /// </summary>
        public bool IsDragging
        {
            get
            {
                return _isDragging;
            }
            set
            {
                _isDragging = value;
            }
        }
        #endregion

        /// <summary>
        /// Remembers the field name of the clicked cell for later use. Because sender is cast
        /// directly, the empty-string branch is taken only when sender is null.
        /// </summary>
        private void CellClicked(object sender, MouseButtonEventArgs e)
        {
            CellValuePresenter targetCell = (CellValuePresenter)sender;
            if (targetCell != null)
            {
                _columnNameClicked = targetCell.Field.Name;
            }
            else
            {
                _columnNameClicked = "";
            }
        }
    }
}
