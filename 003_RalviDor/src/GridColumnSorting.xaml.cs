/*
 * Lets the user pick up to three sort columns, each with an ascending or descending direction, for
 * a grid whose column list comes from GridViewHelper. InitializeWindow loads the ColumnSorting
 * list into thisColumns. It fills the three combo item providers and then selects the stored
 * choice in each combo and its radio pair. Combo and radio handlers write each change straight
 * into thisColumns and persist it at once. The Save and Cancel buttons only switch
 * ValreRiaIni.MultiSort and close. Two flags silence those handlers while the code itself changes
 * combos or radios, so a programmatic selection is never taken for a user edit.
 */
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RalviDor
{
    /// <summary>
    /// Interaktionslogik für GridColumnSorting.xaml
    /// </summary>
    public partial class GridColumnSorting : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Field name stored for each level when the window first loaded it; -2 means nothing
        /// recorded yet, and -1 is set once all three combos return to index 0. A selection is
        /// compared with these to decide whether Save becomes enabled.
        /// </summary>
        private int selectedFirst = -2;
        private int selectedSecond = -2;
        private int selectedThird = -2;

        /// <summary>
        /// While true, radioSortDirectionColumn_Checked does nothing, so setting IsChecked during
        /// loading does not rewrite or save directions.
        /// </summary>
        private bool dontCheckRadio = false;
        /// <summary>
        /// While true, sortColumnComboBox_SelectedItemChanged does nothing; set around every
        /// SelectedIndex assignment made by code.
        /// </summary>
        private bool ignoreItemChange = false;

        /// <summary>
        /// Shared model for all handlers: one entry per selectable column, carrying the three level
        /// flags and the two direction flags.
        /// </summary>
        public ObservableCollection<ColumnSorting> thisColumns { get; set; }

        public GridColumnSorting()
        {
            try
            {
                InitializeComponent();
                // Applies the style stored under the Window type key to this window.
                this.Style = (Style)this.FindResource(typeof(Window));

                InitializeWindow();
            }
            catch (Exception ex)
            {
                // Any failure during construction is reported in two message boxes, the second
                // holding the inner exception text, which is empty when there is none.
                MessageBox.Show(this, "Error: " + ex.ToString(), "ValreRia GridColumnSorting");
                MessageBox.Show(this, "Error (Inner): " + ex.InnerException?.ToString(), "ValreRia GridColumnSorting");
            }
        }

        private void InitializeWindow()
        {
            // Order matters: the item providers must be filled before InitializeLoadedValues,
            // because it finds each combo's index by walking those items.
            thisColumns = GridViewHelper.LoadGridColumnSort();

            InitializeColumnComboBoxes();
            InitializeLoadedValues();
        }

        /// <summary>
        /// Syncs the combos and radios with the flags in thisColumns, one level at a time. It also
        /// derives the enabled state of both buttons from ValreRiaIni.MultiSort.
        /// </summary>
        private void InitializeLoadedValues()
        {
            int selectedItemIndex = 0;
            // Both handler guards are raised here and lowered at the end, including when this is
            // called from EditModeStarting.
            ignoreItemChange = true;
            dontCheckRadio = true;

            ComboBoxItemsProvider itemsProvider;

            List<ColumnSorting> selectedColumn;

            // Only the first flagged column is used if several carry the same level flag.
            selectedColumn = thisColumns.Where(s => s.ColumnSortFirst == true).ToList();

            if (selectedColumn.Count > 0)
            {
                itemsProvider = (ComboBoxItemsProvider)GridSortierSchema.FindResource("sortColumn1");

                // Finds the position of the flagged column among the provider items. Example:
                // items with values -1, 4, 9 and a flagged FieldName of 9 give SelectedIndex 2. If
                // no item matches, the combo keeps its previous index.
                foreach (var item in itemsProvider.Items)
                {
                    if (selectedColumn.First().FieldName == (int)((ComboBoxDataItem)item).Value)
                    {
                        // Records the initial choice only once; later reloads leave selectedFirst
                        // unchanged.
                        if (selectedFirst == -2)
                            selectedFirst = selectedColumn.First().FieldName;

                        sortColumn1ComboBox.SelectedIndex = selectedItemIndex;
                        break;
                    }

                    selectedItemIndex++;
                }
            }
            else
            {
                sortColumn1ComboBox.SelectedIndex = 0;
            }

            if (selectedColumn.Count > 0)
            {
                // The radio Tags carry the field name so the direction handler can find the
                // matching column.
                radioAscendingColumn1.Tag = selectedColumn.First().FieldName.ToString();
                radioDescendingColumn1.Tag = selectedColumn.First().FieldName.ToString();
                // A column with neither direction set defaults to descending, and that default is
                // written back into the model.
                if (!selectedColumn.First().ColumnSortDirectionAscending && !selectedColumn.First().ColumnSortDirectionDescending)
                {
                    radioDescendingColumn1.IsChecked = true;
                    selectedColumn.First().ColumnSortDirectionDescending = true;
                }
                else
                {
                    radioAscendingColumn1.IsChecked = selectedColumn.First().ColumnSortDirectionAscending;
                    radioDescendingColumn1.IsChecked = selectedColumn.First().ColumnSortDirectionDescending;
                }
            }
            else
            {
                radioAscendingColumn1.IsChecked = false;
                radioDescendingColumn1.IsChecked = true;
            }

            // Level two repeats the level-one steps using the ColumnSortSecond flag and the
            // sortColumn2 provider.
            selectedItemIndex = 0;
            selectedColumn = thisColumns.Where(s => s.ColumnSortSecond == true).ToList();

            if (selectedColumn.Count > 0)
            {
                itemsProvider = (ComboBoxItemsProvider)GridSortierSchema.FindResource("sortColumn2");

                foreach (var item in itemsProvider.Items)
                {
                    if (selectedColumn.First().FieldName == (int)((ComboBoxDataItem)item).Value)
                    {
                        if (selectedSecond == -2)
                            selectedSecond = selectedColumn.First().FieldName;

                        sortColumn2ComboBox.SelectedIndex = selectedItemIndex;
                        break;
                    }

                    selectedItemIndex++;
                }
            }
            else
            {
                sortColumn2ComboBox.SelectedIndex = 0;
            }

            if (selectedColumn.Count > 0)
            {
                radioAscendingColumn2.Tag = selectedColumn.First().FieldName.ToString();
                radioDescendingColumn2.Tag = selectedColumn.First().FieldName.ToString();
                if (!selectedColumn.First().ColumnSortDirectionAscending && !selectedColumn.First().ColumnSortDirectionDescending)
                {
                    radioDescendingColumn2.IsChecked = true;
                    selectedColumn.First().ColumnSortDirectionDescending = true;
                }
                else
                {
                    radioAscendingColumn2.IsChecked = selectedColumn.First().ColumnSortDirectionAscending;
                    radioDescendingColumn2.IsChecked = selectedColumn.First().ColumnSortDirectionDescending;
                }
            }
            else
            {
                radioAscendingColumn2.IsChecked = false;
                radioDescendingColumn2.IsChecked = true;
            }


            // Level three repeats the same steps using the ColumnSortThird flag and the
            // sortColumn3 provider.
            selectedItemIndex = 0;
            selectedColumn = thisColumns.Where(s => s.ColumnSortThird == true).ToList();

            if (selectedColumn.Count > 0)
            {
                itemsProvider = (ComboBoxItemsProvider)GridSortierSchema.FindResource("sortColumn3");

                foreach (var item in itemsProvider.Items)
                {
                    if (selectedColumn.First().FieldName == (int)((ComboBoxDataItem)item).Value)
                    {
                        if (selectedThird == -2)
                            selectedThird = selectedColumn.First().FieldName;

                        sortColumn3ComboBox.SelectedIndex = selectedItemIndex;
                        break;
                    }

                    selectedItemIndex++;
                }
            }
            else
            {
                sortColumn3ComboBox.SelectedIndex = 0;
            }

            if (selectedColumn.Count > 0)
            {
                radioAscendingColumn3.Tag = selectedColumn.First().FieldName.ToString();
                radioDescendingColumn3.Tag = selectedColumn.First().FieldName.ToString();
                if (!selectedColumn.First().ColumnSortDirectionAscending && !selectedColumn.First().ColumnSortDirectionDescending)
                {
                    radioDescendingColumn3.IsChecked = true;
                    selectedColumn.First().ColumnSortDirectionDescending = true;
                }
                else
                {
                    radioAscendingColumn3.IsChecked = selectedColumn.First().ColumnSortDirectionAscending;
                    radioDescendingColumn3.IsChecked = selectedColumn.First().ColumnSortDirectionDescending;
                }
            }
            else
            {
                radioAscendingColumn3.IsChecked = false;
                radioDescendingColumn3.IsChecked = true;
            }

            // With every combo at its first entry, multi-sort is switched off.
            if (sortColumn1ComboBox.SelectedIndex == 0 && sortColumn2ComboBox.SelectedIndex == 0 && sortColumn3ComboBox.SelectedIndex == 0)
                ValreRiaIni.MultiSort = false;

            // Save starts enabled only when multi-sort is off and at least one level is chosen;
            // Cancel is enabled only while multi-sort is on.
            ButtonSave.IsEnabled = (!ValreRiaIni.MultiSort && (sortColumn1ComboBox.SelectedIndex != 0 || sortColumn2ComboBox.SelectedIndex != 0 || sortColumn3ComboBox.SelectedIndex != 0));
            ButtonCancel.IsEnabled = ValreRiaIni.MultiSort;
            dontCheckRadio = false;
            ignoreItemChange = false;
        }

        /// <summary>
        /// Rebuilds the three item lists so each one leaves out columns already used on the other
        /// two levels. Example: a column flagged second is absent from lists one and three. The
        /// FieldName -1 entry is always kept.
        /// </summary>
        private void InitializeColumnComboBoxes()
        {
            ComboBoxItemsProvider itemsProvider = (ComboBoxItemsProvider)GridSortierSchema.FindResource("sortColumn1");
            itemsProvider.Items.Clear();
            foreach (var item in thisColumns)
            {
                if ((item.ColumnSortSecond == false && item.ColumnSortThird == false) || item.FieldName == -1)
                    itemsProvider.Items.Add(new ComboBoxDataItem(item.FieldName, item.ColumnName));
            }

            itemsProvider = (ComboBoxItemsProvider)GridSortierSchema.FindResource("sortColumn2");
            itemsProvider.Items.Clear();
            foreach (var item in thisColumns)
            {
                if ((item.ColumnSortFirst == false && item.ColumnSortThird == false) || item.FieldName == -1)
                    itemsProvider.Items.Add(new ComboBoxDataItem(item.FieldName, item.ColumnName));
            }

            itemsProvider = (ComboBoxItemsProvider)GridSortierSchema.FindResource("sortColumn3");
            itemsProvider.Items.Clear();
            foreach (var item in thisColumns)
            {
                if ((item.ColumnSortFirst == false && item.ColumnSortSecond == false) || item.FieldName == -1)
                    itemsProvider.Items.Add(new ComboBoxDataItem(item.FieldName, item.ColumnName));
            }
        }

        /// <summary>
        /// Buttons are told apart by their Name. Save turns multi-sort on and persists thisColumns;
        /// Cancel only turns multi-sort off. Selection and direction changes have already been
        /// saved by their own handlers.
        /// </summary>
        private void ButtonAction_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)e.Source;

            switch (button.Name)
            {
                case "ButtonSave":
                    ValreRiaIni.MultiSort = true;
                    GridViewHelper.SaveGridColumnSort(thisColumns);

                    Close();
                    break;
                case "ButtonCancel":
                    ValreRiaIni.MultiSort = false;
                    Close();
                    break;
            }
        }

        #region PropertiesChangedHandling

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given arguments when a handler is attached.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Handles a new selection in any of the three combos. It moves that level's flag to the
        /// chosen column, updates the radio Tags, resets lower levels when needed through
        /// ResetSearch, and persists the list.
        /// </summary>
        private void sortColumnComboBox_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!ignoreItemChange)
            {
                XamComboEditor thisComboBox = (XamComboEditor)sender;
                // The combo's Value is the FieldName stored in its ComboBoxDataItem.
                int thisItemIndex = Convert.ToInt32(thisComboBox.Value);
                List<ColumnSorting> selectedColumns;

                switch (thisComboBox.Name)
                {
                    case "sortColumn1ComboBox":
                        // All flags for this level are cleared first, so at most one column holds
                        // it after the selection below.
                        foreach (ColumnSorting item in thisColumns)
                        {
                            item.ColumnSortFirst = false;
                        }
                        break;
                    case "sortColumn2ComboBox":
                        foreach (ColumnSorting item in thisColumns)
                        {
                            item.ColumnSortSecond = false;
                        }
                        break;
                    case "sortColumn3ComboBox":
                        foreach (ColumnSorting item in thisColumns)
                        {
                            item.ColumnSortThird = false;
                        }
                        break;
                    default:
                        break;
                }

                switch (thisComboBox.Name)
                {
                    case "sortColumn1ComboBox":
                        // Expects a column in thisColumns whose FieldName equals the selected
                        // value.
                        selectedColumns = thisColumns.Where(s => s.FieldName == thisItemIndex).ToList();
                        radioAscendingColumn1.Tag = thisItemIndex.ToString();
                        radioDescendingColumn1.Tag = thisItemIndex.ToString();
                        selectedColumns.First().ColumnSortFirst = true;

                        // Save is enabled only when the choice differs from the field recorded for
                        // this level.
                        if (selectedColumns.First().FieldName != selectedFirst)
                            ButtonSave.IsEnabled = true;

                        ResetSearch();
                        break;
                    case "sortColumn2ComboBox":
                        selectedColumns = thisColumns.Where(s => s.FieldName == thisItemIndex).ToList();
                        radioAscendingColumn2.Tag = thisItemIndex.ToString();
                        radioDescendingColumn2.Tag = thisItemIndex.ToString();
                        selectedColumns.First().ColumnSortSecond = true;

                        if (selectedColumns.First().FieldName != selectedSecond)
                            ButtonSave.IsEnabled = true;

                        ResetSearch();
                        break;
                    case "sortColumn3ComboBox":
                        selectedColumns = thisColumns.Where(s => s.FieldName == thisItemIndex).ToList();
                        radioAscendingColumn3.Tag = thisItemIndex.ToString();
                        radioDescendingColumn3.Tag = thisItemIndex.ToString();
                        selectedColumns.First().ColumnSortThird = true;

                        if (selectedColumns.First().FieldName != selectedThird)
                            ButtonSave.IsEnabled = true;

                        ResetSearch();
                        break;
                    default:
                        break;
                }

                // Every selection change is persisted immediately, independent of the Save button.
                GridViewHelper.SaveGridColumnSort(thisColumns);

                // When all three combos are back at index 0, the sentinels become -1 and both
                // buttons are disabled. Because they are no longer -2, a later reload will not
                // overwrite them.
                if (sortColumn1ComboBox.SelectedIndex == 0 && sortColumn2ComboBox.SelectedIndex == 0 && sortColumn3ComboBox.SelectedIndex == 0)
                {
                    selectedFirst = -1;
                    selectedSecond = -1;
                    selectedThird = -1;
                    ValreRiaIni.MultiSort = false;
                    ButtonSave.IsEnabled = false;
                    ButtonCancel.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Uses the entry at position 0 of thisColumns to detect a reset. If that entry holds the
        /// first level, levels two and three move to index 0 as well. If it holds only the second
        /// level, level three does. Entries with FieldName -1 or lower receive the cleared levels'
        /// flags, and all other entries lose them.
        /// </summary>
        private void ResetSearch()
        {
            // Guards the SelectedIndex assignments below against re-entering the selection
            // handler.
            ignoreItemChange = true;

            if (thisColumns.First().ColumnSortFirst)
            {
                foreach (ColumnSorting item in thisColumns)
                {
                    if(item.FieldName > -1)
                    {
                        item.ColumnSortSecond = false;
                        item.ColumnSortThird = false;
                    } 
                    else
                    {
                        item.ColumnSortSecond = true;
                        item.ColumnSortThird = true;
                    }
                }
                sortColumn1ComboBox.SelectedIndex = 0;
                sortColumn2ComboBox.SelectedIndex = 0;
                sortColumn3ComboBox.SelectedIndex = 0;
            } else if (thisColumns.First().ColumnSortSecond)
            {
                // Second-level case: only the third level is reset.
                foreach (ColumnSorting item in thisColumns)
                {
                    if (item.FieldName > -1)
                    {
                        item.ColumnSortThird = false;
                    }
                    else
                    {
                        item.ColumnSortThird = true;
                    }
                }
                sortColumn2ComboBox.SelectedIndex = 0;
                sortColumn3ComboBox.SelectedIndex = 0;
            }
            ignoreItemChange = false;
        }

        /// <summary>
        /// Applies a direction choice to the column named in the radio's Tag and persists the list.
        /// </summary>
        private void radioSortDirectionColumn_Checked(object sender, RoutedEventArgs e)
        {
            if (!dontCheckRadio)
            {
                RadioButton thisRadioButton = (RadioButton)sender;

                int fieldName = Convert.ToInt32(thisRadioButton.Tag);
                List<ColumnSorting> selectedColumn = thisColumns.Where(s => s.FieldName == fieldName).ToList();

                // The direction is taken from the radio's Name: any name containing "Ascending"
                // sets ascending, and every other name sets descending.
                if (thisRadioButton.Name.IndexOf("Ascending") > -1)
                {
                    selectedColumn.First().ColumnSortDirectionAscending = true;
                    selectedColumn.First().ColumnSortDirectionDescending = false;
                }
                else
                {
                    selectedColumn.First().ColumnSortDirectionAscending = false;
                    selectedColumn.First().ColumnSortDirectionDescending = true;
                }

                // A direction change enables Save only when at least one level has a column
                // chosen.
                if (sortColumn1ComboBox.SelectedIndex != 0 || sortColumn2ComboBox.SelectedIndex != 0 || sortColumn3ComboBox.SelectedIndex != 0)
                    ButtonSave.IsEnabled = true;

                GridViewHelper.SaveGridColumnSort(thisColumns);
            }
        }

        /// <summary>
        /// Each time a combo enters edit mode, the lists are rebuilt and reselected. This keeps
        /// every list current with the choices made on the other levels.
        /// </summary>
        private void sortColumnComboBox_EditModeStarting(object sender, EditModeStartingEventArgs e)
        {
            ignoreItemChange = true;
            InitializeColumnComboBoxes();
            InitializeLoadedValues();
            ignoreItemChange = false;
        }
    }
}
