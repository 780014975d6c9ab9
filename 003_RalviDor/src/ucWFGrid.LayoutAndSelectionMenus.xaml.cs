/*
 * Saves, loads, repairs and resets the grid's layout customizations as XML files in the user's
 * AppData folder, and passes grid clicks, selection changes and context-menu commands to the host
 * through the ProcessingKey event. SaveGridLayout and LoadGridLayout pick the file from the
 * presenter's name, so the main grid and any other presenter each keep their own layout file.
 * LoadGridLayout repairs the file before loading it and then relabels the column fields from ini
 * values. DeleteGridLayout removes every stored file, clears the in-memory customizations and
 * reapplies the size and font settings from UGP.GP. The selection and menu handlers collect the
 * chosen dictations' filenames and then raise a ProcessingWFGridKeys value, call
 * GetDictationGroup, or act in this control.
 */
using RalviDor;
using RalviDor.Localization;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Reporting;
using Infragistics.Windows.Selection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using static RalviDor.GridViewHelper;
using PageOrientation = Infragistics.Windows.Reporting.PageOrientation;

namespace RalviDor
{
    /// <summary>
    /// Interaktionslogik für ucWFGrid.xaml
    /// </summary>
    public partial class ucWFGrid : UserControl, INotifyPropertyChanged
    {
        #region GridLayout Filehandling

        /// <summary>
        /// Löscht bereits vorhandene gespeichert Grid Einstellungen
        /// </summary>
        private void DeleteGridLayout()
        {
            // Cleared while the reset runs and set again at the end. It is set back to true even
            // when the layout folder does not exist.
            ControlIsLoaded = false;
            string appPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
            // If the WFGrid folder is missing, no file is deleted and no customization is cleared
            // or reapplied. Only the ControlIsLoaded flag is toggled.
            if (Directory.Exists(appPath))
            {
                appPath = Path.Combine(appPath, "MainGridLayout.xml");
                if (File.Exists(appPath))
                {
                    // The five layout files are deleted one after another. The last argument ("1"
                    // to "5") is passed unchanged to LoggedFileDelete to tell the calls apart.
                    FileSystemHelper.LoggedFileDelete(appPath, "DTSL.ucWFGrid.DeleteGridLayout", "1");
                }

                // The folder path is rebuilt here because appPath now holds the previous file's
                // full path.
                appPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                appPath = Path.Combine(appPath, "MainDetailGridLayout.xml");
                if (File.Exists(appPath))
                {
                    FileSystemHelper.LoggedFileDelete(appPath, "DTSL.ucWFGrid.DeleteGridLayout", "2");
                }

                appPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                appPath = Path.Combine(appPath, "ColumnSorting.xml");
                if (File.Exists(appPath))
                {
                    FileSystemHelper.LoggedFileDelete(appPath, "DTSL.ucWFGrid.DeleteGridLayout", "3");
                }
                appPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                appPath = Path.Combine(appPath, "ColumnVisibility.xml");
                if (File.Exists(appPath))
                {
                    FileSystemHelper.LoggedFileDelete(appPath, "DTSL.ucWFGrid.DeleteGridLayout", "4");
                }

                appPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                appPath = Path.Combine(appPath, "WFGrid.xml");
                if (File.Exists(appPath))
                {
                    FileSystemHelper.LoggedFileDelete(appPath, "DTSL.ucWFGrid.DeleteGridLayout", "5");
                }

                // Deleting the files does not change the grid on screen, so the loaded
                // customizations are also cleared in memory. The detail presenter may not exist
                // yet.
                MainGrid.ClearCustomizations(CustomizationType.All);
                if (thisDetailPresenter != null)
                {
                    thisDetailPresenter.ClearCustomizations(CustomizationType.All);
                }

                // Column visibility is reapplied for the current view type once customizations are
                // cleared.
                SetColumnVisibility(dictationList, thisGridView);

                // The settings are refreshed first so the values copied below are current and not
                // cached.
                UGP.RefreshInfo();
                GP = UGP.GP;

                gridFontSize = GP.GridFontSize;
                gridImageSize = GP.GridImageSize;
                // The row height is the slider value plus 21. For example, a slider value of 10
                // gives 31.
                gridCellHeight = GP.SliderRowHeight + 21;
                gridFontFamily = new FontFamily(GP.GridFontFamily);
                gridAlternateBackground = GP.GridAlternateBackground;
                var gridSettings = (GridLayoutData)MainGrid.FindResource("gl");
                // Rows keep automatic height unless the whole-number height is more than twice the
                // font size. With font size 16, a height of 31 is not above 32, so the height
                // becomes NaN with default sizing. A height of 33 is fixed with synchronized
                // sizing.
                if (Math.Truncate(gridCellHeight) <= gridFontSize * 2)
                {
                    gridSettings.DataRecordCellHeight = double.NaN;
                    MainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.Default;
                }
                else
                {
                    MainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.SizableSynchronized;
                    gridSettings.DataRecordCellHeight = gridCellHeight;
                }
                gridSettings.DataRecordFontSize = gridFontSize;
                gridSettings.DataRecordImageSize = gridImageSize;
                gridSettings.DataRecordFontFamily = gridFontFamily;
                // The alternate row background is set to Transparent here. The GP value read into
                // gridAlternateBackground above is kept in the field but not assigned to
                // gridSettings.
                gridSettings.DataRecordAlternateBackground = Brushes.Transparent;
                DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 7 StandardMenu");
                // DictationCount (descending) is added as an extra sort only if a sort already
                // exists and it is not already among the sorted fields. An unsorted grid stays
                // unsorted.
                if (MainGrid.FieldLayouts[0].SortedFields.Count > 0)
                {
                    bool isDictationCount = false;
                    foreach (var sortfields in MainGrid.FieldLayouts[0].SortedFields)
                    {
                        if (sortfields.FieldName == "DictationCount")
                            isDictationCount = true;
                    }
                    if (!isDictationCount)
                        MainGrid.FieldLayouts[0].SortedFields.Add(new FieldSortDescription("DictationCount", ListSortDirection.Descending, false));
                }
            }
            ControlIsLoaded = true;
        }

        /// <summary>
        /// Speichert das Grid als Layout Einstellung in den AppData des Benutzers
        /// </summary>
        /// <param name="thisXamDataOresenter"></param>
        private void SaveGridLayout(XamDataPresenter thisXamDataOresenter)
        {
            // Layouts are written only for a non-null presenter in the Normal view. Other view
            // types never change the stored files.
            if (thisXamDataOresenter != null && thisGridView == GridViewType.Normal)
            {
                string appPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
                if (!Directory.Exists(appPath))
                {
                    Directory.CreateDirectory(appPath);
                }

                // Only a presenter named exactly "MainGrid" uses MainGridLayout.xml. Any other
                // name writes MainDetailGridLayout.xml, matching the choice in LoadGridLayout.
                if (thisXamDataOresenter.Name == "MainGrid")
                    appPath = Path.Combine(appPath, "MainGridLayout.xml");
                else
                    appPath = Path.Combine(appPath, "MainDetailGridLayout.xml");

                // FileMode.Create truncates an existing file, so each save fully replaces the
                // previous layout.
                using (FileStream fs = new FileStream(appPath, FileMode.Create, FileAccess.Write))
                {
                    thisXamDataOresenter.SaveCustomizations(fs, false);
                }
            }
        }

        /// <summary>
        /// Removes cellWidth and labelWidth attributes whose whole-number part is above 100000 from
        /// every "field" element in a layout file. The file is rewritten only if something was
        /// removed. A missing file is left alone.
        /// </summary>
        private void CheckLayoutXml(string layoutPath)
        {
            if (File.Exists(layoutPath))
            {
                bool xmlChange = false;

                XmlDocument xd = new XmlDocument();
                xd.Load(layoutPath);
                XmlNodeList xnl = xd.GetElementsByTagName("field");
                for (int n = 0; n < xnl.Count; n++)
                {
                    //Prüfen, ob die Spaltenbreite > 100000 ist.... (übler Schwindel)
                    if (xnl[n].Attributes["cellWidth"] != null)
                    {
                        string cellWidth = xnl[n].Attributes["cellWidth"].Value;
                        // Digits after the first dot are dropped before parsing. "123456.78"
                        // becomes 123456 and is removed, while "250.5" becomes 250 and stays.
                        if (cellWidth.IndexOf(".") > -1)
                            cellWidth = cellWidth.Substring(0, cellWidth.IndexOf("."));
                        // Values that do not parse as int are kept as they are. This includes
                        // non-numbers and numbers too large for int, such as "9999999999".
                        if (int.TryParse(cellWidth, out int val))
                        {
                            if (val > 100000)
                            {
                                xnl[n].Attributes.RemoveNamedItem("cellWidth");
                                xmlChange = true;
                            }
                        }
                    }
                    // labelWidth goes through the same truncate, parse and limit steps as
                    // cellWidth.
                    if (xnl[n].Attributes["labelWidth"] != null)
                    {
                        string labelWidth = xnl[n].Attributes["labelWidth"].Value;
                        if (labelWidth.IndexOf(".") > -1)
                            labelWidth = labelWidth.Substring(0, labelWidth.IndexOf("."));
                        if (int.TryParse(labelWidth, out int val))
                        {
                            if (val > 100000)
                            {
                                xnl[n].Attributes.RemoveNamedItem("labelWidth");
                                xmlChange = true;
                            }
                        }
                    }
                }
                if (xmlChange)
                {
                    xd.Save(layoutPath);
                }


            }
        }


        private void LoadGridLayout(XamDataPresenter thisXamDataPresenter)
        {
            // The folder is created even though this method only reads, so later saves find it in
            // place.
            string appPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFGrid");
            if (!Directory.Exists(appPath))
            {
                Directory.CreateDirectory(appPath);
            }

            // The same name rule as SaveGridLayout: "MainGrid" reads MainGridLayout.xml, and any
            // other presenter reads MainDetailGridLayout.xml.
            if (thisXamDataPresenter.Name == "MainGrid")
                appPath = Path.Combine(appPath, "MainGridLayout.xml");
            else
                appPath = Path.Combine(appPath, "MainDetailGridLayout.xml");

            if (File.Exists(appPath))
            {
                XmlDocument xd = new XmlDocument();
                xd.Load(appPath);
                // A saved RowDetails field whose XML contains "cellwidthauto" (in any letter case)
                // is removed, and the file is saved before loading. Later loads therefore no
                // longer see that entry.
                var delNode = xd.SelectSingleNode("//field[@name='RowDetails']");
                if (delNode != null && delNode.OuterXml.ToString().ToLower().IndexOf("cellwidthauto") > -1)
                {
                    delNode.ParentNode.RemoveChild(delNode);
                    xd.Save(appPath);
                }
                using (FileStream fs = new FileStream(appPath, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // Any exception while applying the stored layout is swallowed, and the
                        // presenter keeps its current layout.
                        thisXamDataPresenter.LoadCustomizations(fs, default(CustomizationType));
                    }
                    catch { }
                }
            }

            // Runs whether or not a layout file was found, so column labels always come from the
            // ini and not from the stored layout. Only the first field layout is checked.
            foreach (Field thisField in thisXamDataPresenter.FieldLayouts[0].Fields)
            {
                string ColumnText = "";
                // Names are matched in lower case, so "Column1" and "COLUMN1" both match. An empty
                // ini value falls back to the localized default header.
                switch (thisField.Name.ToLower())
                {
                    case "column1":
                        ColumnText = ValreRiaIni.ColColumn1;
                        if (ColumnText == "")
                            ColumnText = Localization.ucWFGrid.ColumnHeaderSpalte1;
                        thisField.Label = ColumnText;
                        break;
                    case "column2":
                        ColumnText = ValreRiaIni.ColColumn2;
                        if (ColumnText == "")
                            ColumnText = Localization.ucWFGrid.ColumnHeaderSpalte2;
                        thisField.Label = ColumnText;
                        break;
                    case "column1detail":
                        ColumnText = ValreRiaIni.ColColumn1;
                        if (ColumnText == "")
                            ColumnText = Localization.ucWFGrid.ColumnHeaderSpalte1;
                        thisField.Label = ColumnText;
                        // The detail columns also set the "vm" FieldInfos resource, looked up on
                        // MainGrid, with a trailing colon. An ini value "Patient" gives the label
                        // "Patient" and Column1Name "Patient:".
                        var viewValue = (FieldInfos)MainGrid.FindResource("vm");
                        viewValue.Column1Name = ColumnText + ":";
                        break;
                    case "column2detail":
                        ColumnText = ValreRiaIni.ColColumn2;
                        if (ColumnText == "")
                            ColumnText = Localization.ucWFGrid.ColumnHeaderSpalte2;
                        thisField.Label = ColumnText;
                        var viewValue2 = (FieldInfos)MainGrid.FindResource("vm");
                        viewValue2.Column2Name = ColumnText + ":";
                        break;
                    // RowDetails and any unlisted field keep whatever label they already have.
                    case "rowdetails":
                        break;
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Raises ProcessingKey and returns the handler's result, or null when nobody subscribed.
        /// Copying the delegate first means a handler removed between the check and the call cannot
        /// leave a null to invoke. With several handlers, the last one's result is returned. All
        /// callers in this file ignore the result.
        /// </summary>
        protected object OnProcessingKey(ProcessingWFGridKeys processKey, object keyValue)
        {
            ProcessingGridKeyDel tmp = this.ProcessingKey;
            if (tmp != null)
                return tmp(processKey, keyValue);
            return null;
        }
        public event ProcessingGridKeyDel ProcessingKey;

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when there is at least one subscriber.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        #endregion
        /// <summary>
        /// The clicked button's Tag is sent to the host as text with ButtonOpenAttachment. The
        /// event is marked handled so the click does not also reach the grid.
        /// </summary>
        private void AttachementButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            DebugFile.SetDebugText(debugName, 16, "AttachementButton", "ButtonOpenAttachment: " + button.Tag?.ToString());
            OnProcessingKey(ProcessingWFGridKeys.ButtonOpenAttachment, button.Tag.ToString());
            e.Handled = true;
        }

        /// <summary>
        /// Only buttons named ButtonSTM or DetailButtonSTM send their Tag to the host as
        /// ColumnButtonSTM. Clicks on other buttons are marked handled and do nothing else.
        /// </summary>
        private void ColumnButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            Button button = (Button)sender;
            switch (button.Name)
            {
                case "ButtonSTM":
                case "DetailButtonSTM":
                    OnProcessingKey(ProcessingWFGridKeys.ColumnButtonSTM, button.Tag.ToString());
                    break;
            }
        }

        /// <summary>
        /// Sets track on Selectedt Items in Grid to open a Sound Wave Player (only one can be played)
        /// </summary>
        private void MainGrid_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            // Stays empty unless the single-selection branch ends with the dictation marked as
            // selected. Only then is the host told about the file.
            string file = "";
            // Nothing happens unless the active record is a data record, such as when a group or
            // header row is active.
            if (MainGrid.ActiveRecord is DataRecord && MainGrid.ActiveRecord.IsDataRecord)
            {
                DataRecord thisRecord = (DataRecord)MainGrid.ActiveRecord;
                // Zero or one selected item takes the single path. Two or more rebuild the shared
                // list from the whole selection.
                if (MainGrid.SelectedItems.ToList().Count < 2)
                {
                    if (thisRecord.RecordType != RecordType.SummaryRecord)
                    {
                        DictationList thisDL = (DictationList)thisRecord.DataItem;
                        // The shared static list is created on first use, then holds only the
                        // active dictation.
                        if (DictationListing.selectedDictation == null)
                            DictationListing.selectedDictation = new BindingList<DictationList>();
                        DictationListing.selectedDictation.Clear();
                        DictationListing.selectedDictation.Add(thisDL);
                        // The IsSelected flag is flipped each time this runs for the same
                        // dictation. If it ends up true, the filename is sent as
                        // SelectedDictation. If it ends up false, no event is raised.
                        thisDL.IsSelected = !thisDL.IsSelected;
                        if (file == "" && thisDL.IsSelected)
                            file = thisDL.Filename;
                        if (file != "")
                            OnProcessingKey(ProcessingWFGridKeys.SelectedDictation, file);
                    }
                }
                else//Mehrfachauswahl
                {
                    if (thisRecord.RecordType != RecordType.SummaryRecord)
                    {
                        DictationList thisDL = (DictationList)thisRecord.DataItem;
                        // This depends on the shared list having already been created, which the
                        // single-selection branch does. Every selected item is cast to DataRecord.
                        DictationListing.selectedDictation.Clear();
                        foreach (ISelectableItem selectedRec in MainGrid.SelectedItems)
                        {
                            DataRecord thisSelectedRecord = (DataRecord)selectedRec;
                            DictationList thisSelectedDL = (DictationList)thisSelectedRecord.DataItem;
                            DictationListing.selectedDictation.Add(thisSelectedDL);
                        }
                        // This applies when the grid has deselected the active record but its
                        // dictation still has IsSelected set. The inner test is then false, so
                        // nothing is added, and the flag is flipped to false.
                        if (!thisRecord.IsSelected && thisDL.IsSelected)
                        {
                            if (!thisDL.IsSelected)
                                DictationListing.selectedDictation.Add(thisDL);
                            thisDL.IsSelected = !thisDL.IsSelected;
                        }
                    }
                }
            }
        }

        private void Selected_Menu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            DictationList thisActiveDictation = null;
            // The first dictation found is kept as the active one for the attachment window. All
            // filenames go into the list sent to the host.
            List<string> OutputFileNames = new List<string>();
            if (MainGrid.SelectedItems.ToList().Count > 0 || MainGrid.ActiveDataItem != null)
            {
                // Whole selected records come first. Otherwise only the record of the first
                // selected cell is used. Otherwise the active data item is used. So the list holds
                // one or more names.
                if (MainGrid.SelectedItems.Records.Count > 0)
                {
                    foreach (DataRecord thisrec in MainGrid.SelectedItems.Records)
                    {
                        DictationList thisDict = (DictationList)thisrec.DataItem;
                        if (thisActiveDictation == null)
                            thisActiveDictation = thisDict;
                        OutputFileNames.Add(thisDict.Filename);
                    }
                }
                else if (MainGrid.SelectedItems.Cells.Count > 0)
                {
                    DictationList thisDict = (DictationList)MainGrid.SelectedItems.Cells[0].Record.DataItem;
                    if (thisActiveDictation == null)
                        thisActiveDictation = thisDict;
                    OutputFileNames.Add(thisDict.Filename);
                }
                else if (MainGrid.ActiveDataItem != null)
                {
                    DictationList thisDict = (DictationList)(DictationList)MainGrid.ActiveDataItem;
                    if (thisActiveDictation == null)
                        thisActiveDictation = thisDict;
                    OutputFileNames.Add(thisDict.Filename);
                }

                // The menu item's name picks the action. Most entries forward the filename list
                // with the matching key. Group entries call GetDictationGroup and do not use the
                // list. Unknown names do nothing.
                switch (item.Name)
                {
                    case "Selected_Erledigt":
                        OnProcessingKey(ProcessingWFGridKeys.Selected_Erledigt, OutputFileNames);
                        break;
                    case "Selected_Unerledigt":
                        OnProcessingKey(ProcessingWFGridKeys.Selected_Unerledigt, OutputFileNames);
                        break;
                    case "Selected_Loeschen":
                        OnProcessingKey(ProcessingWFGridKeys.Selected_Loeschen, OutputFileNames);
                        break;
                    case "Selected_SendMail":
                        OnProcessingKey(ProcessingWFGridKeys.Selected_SendMail, OutputFileNames);
                        break;
                    case "Selected_SendDNContact":
                        OnProcessingKey(ProcessingWFGridKeys.Selected_SendDNContact, OutputFileNames);
                        break;
                    case "Selected_SendIrcContact":
                        ContactManager.SendFileToContactDialog(OutputFileNames);
                        break;
                    case "Selected_Group_Select":
                        GetDictationGroup(MenuKeys.Select);
                        break;
                    case "Selected_Group_SendTo_SendMail":
                        GetDictationGroup(MenuKeys.EMail);
                        break;
                    case "Selected_Group_AufErledigtSetzen":
                        GetDictationGroup(MenuKeys.SendToFinished);
                        break;
                    case "Selected_Group_PrintViewNote":
                        GetDictationGroup(MenuKeys.Print);
                        break;
                    case "Selected_Group_Loeschen":
                        GetDictationGroup(MenuKeys.Delete);
                        break;
                    case "Selected_SendeZurHintergrundSpracherkennung":
                        OnProcessingKey(ProcessingWFGridKeys.Selected_SendeZurHintergrundSpracherkennung, OutputFileNames);
                        break;
                    case "Selected_More_Ausschneiden":
                        // Cut stores the filenames from GetSelectedRowFilenames in
                        // thisGlobalSelection instead of using the list collected above.
                        thisGlobalSelection = GetSelectedRowFilenames();
                        break;
                    case "Selected_More_GeschriebenesDokument":

                        // With the new-window option off, the host handles the command. With it
                        // on, both attachment entries open the same WFLinkAttachment window for
                        // the first collected dictation, and its change notices come back through
                        // ThisFileLinks_PropertyChanged.
                        if (ValreRiaIni.NewAttachmentWindow == false)
                        {
                            OnProcessingKey(ProcessingWFGridKeys.Selected_More_GeschriebenesDokument, OutputFileNames);
                        }
                        else
                        {
                            WFLinkAttachment fl = new WFLinkAttachment(thisActiveDictation);
                            fl.PropertyChangedControl += ThisFileLinks_PropertyChanged;
                            fl.Show();
                        }
                        break;
                    case "Selected_More_Dateienanhaengen":
                        if (ValreRiaIni.NewAttachmentWindow == false)
                        {
                            OnProcessingKey(ProcessingWFGridKeys.Selected_More_Dateienanhaengen, OutputFileNames);
                        }
                        else
                        {
                            WFLinkAttachment fl = new WFLinkAttachment(thisActiveDictation);
                            fl.PropertyChangedControl += ThisFileLinks_PropertyChanged;
                            fl.Show();
                        }
                        break;
                    case "Selected_More_KloneMarkiertesDiktat":
                        OnProcessingKey(ProcessingWFGridKeys.Selected_More_KloneMarkiertesDiktat, OutputFileNames);
                        break;
                    case "Selected_More_DiktatLebenslauf":
                        OnProcessingKey(ProcessingWFGridKeys.Selected_More_DiktatLebenslauf, OutputFileNames);
                        break;
                    case "Selected_More_MarkiertesDiktatAlsLaufzettelDrucken":
                        OnProcessingKey(ProcessingWFGridKeys.Selected_More_MarkiertesDiktatAlsLaufzettelDrucken, OutputFileNames);
                        break;
                    case "Selected_SetzeSpracherkennungZurueck":
                        // The speech-recognition state is reset for all listed files, then the
                        // grid is refreshed so their new state appears.
                        GridViewHelper.SetBGSRFileToWAVE(OutputFileNames);
                        this.SetSpecificOption(SetGridViewOptions.RefreshGridNewFile, "");
                        break;
                    case "Selected_SendeZuOSE":
                        OnProcessingKey(ProcessingWFGridKeys.Selected_SendeZuOSE, OutputFileNames);
                        break;
                    case "Selected_SendeZuElo":
                        OnProcessingKey(ProcessingWFGridKeys.Selected_SendeZuElo, OutputFileNames);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the window's PropertyName as a command. "OpenFiles#+#rest" and
        /// "DeleteFiles#+#rest" send only the text after the first marker. Any other name is sent
        /// whole as AddFilesToDictation.
        /// </summary>
        private void ThisFileLinks_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WFLinkAttachment fl = (WFLinkAttachment)sender; ;
            string pEntry = e.PropertyName;
            if (pEntry.IndexOf("#+#") > -1 && pEntry.Substring(0, pEntry.IndexOf("#+#")) == "OpenFiles")
            {
                // For example, "OpenFiles#+#A#+#B" leaves pEntry as "A#+#B" and sends it with
                // OpenAttachmentFiles.
                pEntry = pEntry.Substring(pEntry.IndexOf("#+#") + 3);
                OnProcessingKey(ProcessingWFGridKeys.OpenAttachmentFiles, pEntry);
            }
            else if (pEntry.IndexOf("#+#") > -1 && pEntry.Substring(0, pEntry.IndexOf("#+#")) == "DeleteFiles")
            {
                pEntry = pEntry.Substring(pEntry.IndexOf("#+#") + 3);
                OnProcessingKey(ProcessingWFGridKeys.DeleteAttachmentFiles, pEntry);
            }
            else
            {
                OnProcessingKey(ProcessingWFGridKeys.AddFilesToDictation, pEntry);
            }

            // The grid is refreshed after every command before the window's list is updated.
            DirectRefresh();

            //Refresh the Attachmentlist
            if (e.PropertyName.IndexOf("#+#") > -1)
            {
                string[] fPath = pEntry.Split(new string[] { "#+#" }, StringSplitOptions.None);
                DictationInfos thisInfo = GridViewHelper.FilterDictationInfos(fPath[1]);
                // Matches grid dictations whose SenderAdress equals the DictationID found for that
                // segment. The first match refreshes the window's attachment list, and no match
                // leaves it as it is.
                var findDictation = from s in dictationList
                                    where s.SenderAdress == thisInfo.DictationID
                                    select s;
                if (findDictation.Count() > 0)
                {
                    fl.RefreshAttachmentList(findDictation.First());
                }
            }
        }




        /// <summary>
        /// Handles context-menu entries that do not work on selected rows: group actions, print
        /// preview, the tooltip switch and the layout reset.
        /// </summary>
        private void UnSelected_Menu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;

            // This local Path hides System.IO.Path inside this method. It stays empty and is only
            // passed to the host.
            string Path = string.Empty;
            switch (item.Name)
            {
                case "UnSelected_Group_Select":
                    GetDictationGroup(MenuKeys.Select);
                    break;
                case "UnSelected_Group_SendTo_SendMail":
                    GetDictationGroup(MenuKeys.EMail);
                    break;
                case "UnSelected_Group_AufErledigtSetzen":
                    GetDictationGroup(MenuKeys.SendToFinished);
                    break;
                case "UnSelected_Group_PrintViewNote":
                    GetDictationGroup(MenuKeys.Print);
                    break;
                case "UnSelected_Group_Loeschen":
                    GetDictationGroup(MenuKeys.Delete);
                    break;
                case "UnSelected_Print_SeiteEinrichten":
                    // Builds a report with the whole MainGrid as one embedded section and gives it
                    // to progressInfo before the print queue is checked.
                    Report report1 = new Report();
                    EmbeddedVisualReportSection section1 = new EmbeddedVisualReportSection(this.MainGrid);
                    report1.Sections.Add(section1);
                    progressInfo.Report = report1;

                    PrintQueue pq = LocalPrintServer.GetDefaultPrintQueue();
                    // Without a default print queue the method returns here, before the preview is
                    // shown and before the host is notified.
                    if (pq == null)
                        return;
                    report1.ReportSettings.PrintQueue = pq;

                    // Landscape orientation with mosaic pagination spreads wide grids over more
                    // pages instead of cutting off columns.
                    report1.ReportSettings.PageOrientation = PageOrientation.Landscape;
                    report1.ReportSettings.HorizontalPaginationMode = HorizontalPaginationMode.Mosaic;

                    BorderReportPreview.Visibility = Visibility.Visible;

                    // Use the XamReportPreview to generate a preview of the report.
                    this.XamReportPreview1.GeneratePreview(report1, false, true);
                    OnProcessingKey(ProcessingWFGridKeys.UnSelected_Print_SeiteEinrichten, Path);

                    break;
                case "UnSelected_View_TooltipsAnzeigen":
                    // The ini value is set to the opposite of the current check state, then the
                    // check state is flipped, so the two end up equal.
                    ValreRiaIni.DictationGridToolTip = !item.IsChecked;
                    item.IsChecked = !item.IsChecked;
                    OnProcessingKey(ProcessingWFGridKeys.UnSelected_View_TooltipsAnzeigen, Path);
                    break;
                case "UnSelected_View_GrundeinstellungWiederherstellen":
                    // Restores the default layout by deleting the stored files and reapplying the
                    // settings.
                    DeleteGridLayout();
                    break;
            }
        }

    }



}
