/*
 * Prepares the dictation grid of this control and resets the auto widths of its columns. The
 * path-switch button is labelled by comparing the local and network base paths. User grid
 * preferences then set the font, image size and row height, and for the work-list view dictation
 * files are loaded, marked locked, sorted and bound. Saved layout and a context menu are applied
 * only for the dictation-folder view, after which a DictationCount sort is appended when other
 * sorts exist. Any exception is caught and shown in two message boxes instead of being passed to
 * the caller.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter;
using System.Collections.ObjectModel;
using System.Xaml;
using System.Windows.Markup;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;
using RalviDor.Localization;

namespace RalviDor
{
    /// <summary>
    /// Interaktionslogik für ucWFGrid.xaml
    /// </summary>
    public partial class ucWFGrid : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Nine named fields of the first field layout each get two width assignments in a row,
        /// InitialAuto and then Auto, and the Auto value is the one left in place; the method
        /// assumes MainGrid already has at least one field layout.
        /// </summary>
        private void SetColumnAutoWidth()
        {
            MainGrid.FieldLayouts[0].Fields["CreateDate"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            MainGrid.FieldLayouts[0].Fields["CreateDate"].Width = new FieldLength(1, FieldLengthUnitType.Auto);
            MainGrid.FieldLayouts[0].Fields["DictationStatus"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            MainGrid.FieldLayouts[0].Fields["DictationStatus"].Width = new FieldLength(1, FieldLengthUnitType.Auto);
            MainGrid.FieldLayouts[0].Fields["Encrypted"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            MainGrid.FieldLayouts[0].Fields["Encrypted"].Width = new FieldLength(1, FieldLengthUnitType.Auto);
            MainGrid.FieldLayouts[0].Fields["Length"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            MainGrid.FieldLayouts[0].Fields["Length"].Width = new FieldLength(1, FieldLengthUnitType.Auto);
            MainGrid.FieldLayouts[0].Fields["ProcessedDate"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            MainGrid.FieldLayouts[0].Fields["ProcessedDate"].Width = new FieldLength(1, FieldLengthUnitType.Auto);
            MainGrid.FieldLayouts[0].Fields["RealCreateDate"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            MainGrid.FieldLayouts[0].Fields["RealCreateDate"].Width = new FieldLength(1, FieldLengthUnitType.Auto);
            MainGrid.FieldLayouts[0].Fields["McWritePrice"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            MainGrid.FieldLayouts[0].Fields["McWritePrice"].Width = new FieldLength(1, FieldLengthUnitType.Auto);
            MainGrid.FieldLayouts[0].Fields["SenderAdress"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            MainGrid.FieldLayouts[0].Fields["SenderAdress"].Width = new FieldLength(1, FieldLengthUnitType.Auto);
            MainGrid.FieldLayouts[0].Fields["SendTo"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            MainGrid.FieldLayouts[0].Fields["SendTo"].Width = new FieldLength(1, FieldLengthUnitType.Auto);
            MainGrid.FieldLayouts[0].Fields["RunningNote"].Width = new FieldLength(0, FieldLengthUnitType.InitialAuto);
            MainGrid.FieldLayouts[0].Fields["RunningNote"].Width = new FieldLength(1, FieldLengthUnitType.Auto);

        }


        /// <summary>
        /// Both parameters are optional, so a bare call sets up the dictation-folder view;
        /// thisDictationPath is read only for the work-list view, where an empty string means the
        /// network base path.
        /// </summary>
        internal void InitializeGridView(GridViewHelper.GridViewType thisgridview = GridViewHelper.GridViewType.GridViewDictationFolder, string thisDictationPath = "")
        {
            try
            {
                string lwpath = ValreRiaIni.LocalBasePath;
                string nwpath = ValreRiaIni.NetBasePath;
                // Exactly one trailing backslash is removed and both paths are lowercased, so
                // "C:\Data\" and "c:\data" count as the same folder; a null path throws here and
                // ends in the catch block below.
                if (lwpath.EndsWith("\\")) { lwpath = lwpath.Substring(0, (lwpath.Length - 1)); } ;
                if (nwpath.EndsWith("\\")) { nwpath = nwpath.Substring(0, (nwpath.Length - 1)); } ;
                lwpath = lwpath.ToLower();
                nwpath = nwpath.ToLower();
                if (nwpath == lwpath)
                {
                    // Tag "1" records that local and network paths are the same folder, and "0"
                    // that they differ.
                    btnChangePath.Tag = "1";
                    btnChangePath.Content = Localization.ucWFGrid.RowLocalFolder;
                }
                else
                {
                    btnChangePath.Tag = "0";
                    btnChangePath.Content = Localization.ucWFGrid.RowNetFolder;
                }
                thisGridView = thisgridview;
                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 1");

                this.isGridRefreshing = false;
                this.isComboBoxOpened = false;

                // Preferences come from "WFGrid.xml" and must be loaded before the font, image and
                // row-height values below are read from GP.
                this.UGP = new UserGridPreferences("WFGrid.xml");
                this.GP = this.UGP.GP;
                this.CP = new CentralParamter();

                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 2 FillCombo");
                FillColumnComboBoxes("all");

                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 3 SetLocalization");
                this.gridFontSize = this.GP.GridFontSize;
                this.gridImageSize = this.GP.GridImageSize;
                // Row height is the slider value plus 21, so a slider value of 10 gives a cell
                // height of 31.
                this.gridCellHeight = this.GP.SliderRowHeight + 21;
                this.gridFontFamily = new FontFamily(this.GP.GridFontFamily);
                this.gridAlternateBackground = this.GP.GridAlternateBackground;
                SetLocalizationInfragistics();
                this.isGridInEditMode = false;

                this.OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.GetLoadedFile, this.CP.LoadedFilename);


                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 4 GetWorkflowData Start: " + ValreRiaIni.NetTypistPath);
                CheckLayoutFiles();
                // Views other than the work list keep this empty collection, and this method does
                // not bind it to MainGrid.
                dictationList = new ObservableCollection<DictationList>();

                if (thisgridview == GridViewHelper.GridViewType.GridViewWorkList)
                {

                    if (thisDictationPath == "")
                    {
                        dictationList = BackgroundProcess.GetAllFolderFilesWithFilter(ValreRiaIni.NetBasePath);
                    }
                    else
                    {
                        // When the given folder does not exist, the list stays the empty
                        // collection created above and an empty grid is bound.
                        if (Directory.Exists(thisDictationPath))
                        {
                            dictationList = BackgroundProcess.GetAllFolderFilesWithFilter(thisDictationPath);
                        }
                    }

                    if (this.dictationList.Count > 0)
                    {
                        // Every dictation and every one of its detail entries is set to "locked"
                        // before binding.
                        foreach (DictationList item in this.dictationList)
                        {
                            item.DictationStatus = "locked";
                            foreach (DictationDetail item2 in item.DictationInfo)
                            {
                                item2.DictationStatusDetail = "locked";
                            }

                        }
                    }

                    // Sorting is applied before the collection becomes the grid's DataContext.
                    SetSorting();
                    MainGrid.DataContext = this.dictationList;
                }


                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 5 GetWorkflowData End");

                // The control becomes its own DataContext, while MainGrid keeps the dictation list
                // set on it directly, because a DataContext set on a child overrides the inherited
                // one.
                this.DataContext = this;
                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 7 Layout");
                if (thisgridview == GridViewHelper.GridViewType.GridViewDictationFolder)
                {
                    this.LoadGridLayout(this.MainGrid);
                }

                // FindResource throws when "gl" is missing, which ends setup in the catch block.
                object objRes1 = this.MainGrid.FindResource("gl");
                GridLayoutData objRes = (GridLayoutData)objRes1;
                // When the cell height is no more than twice the font size, rows size
                // automatically; for example height 31 with font 16 (31 <= 32) gives NaN and
                // default sizing, while font 12 (31 > 24) fixes rows at 31 and lets each row be
                // resized.
                if (Math.Truncate(this.gridCellHeight) <= (this.gridFontSize * 2))
                {
                    objRes.DataRecordCellHeight = Double.NaN;
                    this.MainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.Default;
                }
                else
                {
                    this.MainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.SizedToContentAndIndividuallySizable;
                    objRes.DataRecordCellHeight = this.gridCellHeight;
                }
                objRes.DataRecordFontSize = this.gridFontSize;
                objRes.DataRecordImageSize = this.gridImageSize;
                objRes.DataRecordFontFamily = this.gridFontFamily;
                objRes.DataRecordAlternateBackground = Brushes.Transparent;


                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 7 StandardMenu");
                // Only the dictation-folder view gets the "UnSelectedMenu" context menu.
                if (thisgridview == GridViewHelper.GridViewType.GridViewDictationFolder)
                {
                    DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 7.1 StandardMenu");
                    object objRes2 = this.MainGrid.FindResource("UnSelectedMenu");
                    ContextMenu resMenu = (ContextMenu)objRes2;
                    this.MainGrid.ContextMenu = resMenu;

                }




                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 7.2 StandardMenu");
                {
                    // DictationCount is added only when the grid already has sorted fields and
                    // none of them is DictationCount; appended last, it becomes the
                    // lowest-priority sort, descending and not grouped.
                    if (this.MainGrid.FieldLayouts[0].SortedFields.Count > 0)
                    {
                        bool fieldExists = false;
                        foreach (FieldSortDescription item in this.MainGrid.FieldLayouts[0].SortedFields)
                        {
                            if (item.FieldName == "DictationCount") { fieldExists = true; };
                        }
                        if (!fieldExists) { this.MainGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("DictationCount", ListSortDirection.Descending, false)); };
                    }
                }

                // With the chat feature on, the typist shortcut becomes the chat username and chat
                // key events are routed to AutoWriteChatMessage_ProcessingKey; otherwise the chat
                // visibility toggle is cleared.
                if (ValreRiaIni.NewAutoWriteChat)
                {
                    AutoWriteChatMessage.Username = ValreRiaIni.TypistShortcut;
                    AutoWriteChatMessage.ProcessingKey += new AutoWriteChatMessage.ProcessingAutoWriteChatMessageControlKeyDel(AutoWriteChatMessage_ProcessingKey);
                }
                else
                {
                    VisibilityAutoWriteChat.IsChecked = false;
                }

                borderBtnChange.Visibility = Visibility.Collapsed;

                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 7.3 StandardMenu");
            }
            catch(Exception ex)
            {
                MessageBox.Show("Error: " + ex.ToString(), "WFGrid Initialize");
                // This second box appears even when there is no inner exception, and then it shows
                // only the label text.
                MessageBox.Show("Error (Inner): " + ex.InnerException?.ToString(), "WFGrid Initialize");
            }
        }
    }
}
