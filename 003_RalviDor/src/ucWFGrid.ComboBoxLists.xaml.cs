/*
 * Reloads the combo box item providers that the grid's editable columns share. They are stored as
 * resources on MainGrid and filled from data files: either every list, or only the list for one
 * cell name. A full reload also rebuilds PriorityList with localized labels. Its key for the
 * deadline entry depends on the UI language, and an extra edit entry appears only for matching
 * files.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;

namespace RalviDor
{
	/// <summary>
	/// Interaktionslogik für ucWFGrid.xaml
	/// </summary>
	public partial class ucWFGrid : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Each column name and its "Detail" variant reload the same resource, and "all" reloads
		/// every list. Any other name reloads no list but still updates lastNetBasePath.
		/// </summary>
		internal void FillColumnComboBoxes(string cellName = "all")
		{
			var comboSource = MainGrid.FindResource("authorNames");
			// lastNetBasePath keeps the configured base path minus one trailing backslash, so a
			// path ending in "\" loses only that last character.
			lastNetBasePath = ValreRiaIni.NetBasePath;
			if (lastNetBasePath.EndsWith(@"\"))
			{
				lastNetBasePath = lastNetBasePath.Substring(0, lastNetBasePath.Length - 1);
			}

			ComboBoxItemsProvider comboBoxItems;
			if (cellName == "AuthorName" || cellName == "AuthorNameDetail" || cellName == "all")
			{
				// The author list is the only one read with true as the second argument; every
				// other list passes false.
				var authorList = GridViewHelper.ReadFromDataFile(GridViewHelper.ReadDataFilesName.AuthorList, true);
				comboSource = MainGrid.FindResource("authorNames");
				comboBoxItems = (ComboBoxItemsProvider)comboSource;
				// The shared provider is cleared before refilling, so repeated calls replace its
				// entries instead of appending duplicates.
				comboBoxItems.Items.Clear();
				foreach (var value in authorList)
				{
					comboBoxItems.Items.Add(new ComboBoxDataItem(value, value));
				}
			}

			if (cellName == "Notes" || cellName == "NotesDetail" || cellName == "all")
			{
				var notesList = GridViewHelper.ReadFromDataFile(GridViewHelper.ReadDataFilesName.UserNotesList, false);
				comboSource = MainGrid.FindResource("userNotes");
				comboBoxItems = (ComboBoxItemsProvider)comboSource;
				comboBoxItems.Items.Clear();
				foreach (var value in notesList)
				{
					comboBoxItems.Items.Add(new ComboBoxDataItem(value, value));
				}
			}

			if (cellName == "Column1" || cellName == "Column1Detail" || cellName == "all")
			{
				var column1List = GridViewHelper.ReadFromDataFile(GridViewHelper.ReadDataFilesName.Column1List, false);
				comboSource = MainGrid.FindResource("userColumn1");
				comboBoxItems = (ComboBoxItemsProvider)comboSource;
				comboBoxItems.Items.Clear();
				foreach (var value in column1List)
				{
					comboBoxItems.Items.Add(new ComboBoxDataItem(value, value));
				}
			}

			if (cellName == "Column2" || cellName == "Column2Detail" || cellName == "all")
			{
				var column2List = GridViewHelper.ReadFromDataFile(GridViewHelper.ReadDataFilesName.Column2List, false);
				comboSource = MainGrid.FindResource("userColumn2");
				comboBoxItems = (ComboBoxItemsProvider)comboSource;
				comboBoxItems.Items.Clear();
				foreach (var value in column2List)
				{
					comboBoxItems.Items.Add(new ComboBoxDataItem(value, value));
				}
			}

            if (cellName == "File" || cellName == "FileDetail" || cellName == "all")
            {
                var fileList = GridViewHelper.ReadFromDataFile(GridViewHelper.ReadDataFilesName.FileList, false);
                comboSource = MainGrid.FindResource("fileColumn");
                comboBoxItems = (ComboBoxItemsProvider)comboSource;
                comboBoxItems.Items.Clear();
                foreach (var value in fileList)
                {
                    comboBoxItems.Items.Add(new ComboBoxDataItem(value, value));
                }
            }

            if (cellName == "Typist" || cellName == "TypistDetail" || cellName == "all")
			{
				var typistList = GridViewHelper.ReadFromDataFile(GridViewHelper.ReadDataFilesName.TypistList, false);
				comboSource = MainGrid.FindResource("typistColumn");
				comboBoxItems = (ComboBoxItemsProvider)comboSource;
				comboBoxItems.Items.Clear();
				foreach (var value in typistList)
				{
					comboBoxItems.Items.Add(new ComboBoxDataItem(value, value));
				}
			}

			if (cellName == "BGSRID" || cellName == "BGSRIDDetail" || cellName == "all")
			{
				var bgsridList = GridViewHelper.ReadFromDataFile(GridViewHelper.ReadDataFilesName.BGSRIDList, false);
				comboSource = MainGrid.FindResource("bgsridColumn");
				comboBoxItems = (ComboBoxItemsProvider)comboSource;
				comboBoxItems.Items.Clear();
				foreach (var value in bgsridList)
				{
					// Null entries from the data file are skipped, so they add no item.
					if (value!=null)
					{
						var valueShort = "";
						if (value.IndexOf("*/*") > -1)
						{
							valueShort = value.Substring(0, value.IndexOf("*/*") - 1);
						}
						comboBoxItems.Items.Add(new ComboBoxDataItem(valueShort, valueShort));
					}
				}
				// After the file entries, one more item is added with an empty value and a
				// localized display text.
				comboBoxItems.Items.Add(new ComboBoxDataItem("",Localization.ucWFGrid.ComboBox_BGSR_KeinSprachprofil));
			}

			// Only a full reload rebuilds the priority list; a single-column refresh leaves it
			// unchanged.
			if (cellName == "all")
			{
				SetPriorityList();
			}
		}

		/// <summary>
		/// Each call replaces PriorityList with a new collection. Its order is normal, high,
		/// deadline, message, then the optional edit entry. With the default empty thisFile, the
		/// edit entry is never added.
		/// </summary>
		internal void SetPriorityList(string thisFile = "")
		{
			PriorityList = new ObservableCollection<PriorityValue>();
			PriorityList.Add(new PriorityValue { PriorityName = "normal", PriorityInfo = Localization.ucWFGrid.ComboBox_Priority_Normal, PriorityPicture = "PrioNormal" });
			PriorityList.Add(new PriorityValue { PriorityName = "hoch", PriorityInfo = Localization.ucWFGrid.ComboBox_Priority_Hoch, PriorityPicture = "PrioHoch" });
			// German uses the key "frist" with picture PrioFrist, and other languages use
			// "deadline" with PrioDeadline. Both share the same localized text.
			if (IsGermanLanguage())
			{
				PriorityList.Add(new PriorityValue { PriorityName = "frist", PriorityInfo = Localization.ucWFGrid.ComboBox_Priority_Frist, PriorityPicture = "PrioFrist" });
			}
			else
			{
				PriorityList.Add(new PriorityValue { PriorityName = "deadline", PriorityInfo = Localization.ucWFGrid.ComboBox_Priority_Frist, PriorityPicture = "PrioDeadline" });
			}
			PriorityList.Add(new PriorityValue { PriorityName = "msg", PriorityInfo = Localization.ucWFGrid.ComboBox_Priority_Message, PriorityPicture = "PrioMessage" });
			// Edit is offered only when not running as player and the lowercased file name
			// contains "@@3$" + converted shortcut + "@@". The converted shortcut is the
			// lowercased typist shortcut passed through ReplacePlaceHolders. For a converted
			// shortcut "ab", the name must contain "@@3$ab@@".
			if (!ValreRiaIni.IsPlayer && thisFile != "" && thisFile.ToLower().IndexOf("@@3$" + GridViewHelper.ReplacePlaceHolders(GridViewHelper.PlaceHolder.FromInfoToFile, ValreRiaIni.TypistShortcut.ToLower()) + "@@") > -1)
			{
				PriorityList.Add(new PriorityValue { PriorityName = "edit", PriorityInfo = Localization.ucWFGrid.ComboBox_Priority_Edit, PriorityPicture = "PrioEdit" });
			}
		}
	}
}
