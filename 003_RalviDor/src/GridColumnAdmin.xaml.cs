/*
 * Lets the user place each column of the dictation folder grid in the main row, in the detail row
 * or nowhere, and then save or discard that choice. On construction the column list is loaded
 * through GridViewHelper and set as the data grid's DataContext. The radio button handler edits
 * those same thisColumns objects in place. Only the Save button writes them back before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter.Events;
using System.Collections.ObjectModel;

namespace RalviDor
{
    /// <summary>
    /// Interaction logic for GridColumnAdmin.xaml
    /// </summary>
    public partial class GridColumnAdmin : Window
    {
        /// <summary>
        /// The same instances are bound to the grid, changed by ShowColumnCheck_Checked and passed
        /// to SaveGridColumnVisibility on Save.
        /// </summary>
        internal ObservableCollection<ColumnOptions> thisColumns { get; set; }

        public GridColumnAdmin()
        {
            try
            {
                InitializeComponent();

                InitializeWindow();
            }
            catch (Exception ex)
            {
                // A failure in InitializeComponent or the loading step is shown in two message
                // boxes instead of propagating, so the constructor still returns. With no inner
                // exception, the second box shows only its prefix.
                MessageBox.Show(this, "Error: " + ex.ToString(), "ValreRia GridColumnAdmin");
                MessageBox.Show(this, "Error (Inner): " + ex.InnerException?.ToString(), "ValreRia GridColumnAdmin");
            }
        }

        private void InitializeWindow()
        {
            //  Lade die Grid Column Konfigurationsdatei

            thisColumns = GridViewHelper.LoadGridColumnVisibility(GridViewHelper.GridViewType.GridViewDictationFolder);

            ColumnVisibilityGrid.DataContext = thisColumns;
        }

        private void ColumnVisibilityGrid_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Each binding target update resizes the window to the grid's Width and Height.
            Width = ColumnVisibilityGrid.Width;
            Height = ColumnVisibilityGrid.Height;
        }

        private void ColumnVisibilityGrid_Sorting(object sender, SortingEventArgs e)
        {
            // Only the ColumnName field can be sorted; clicks on any other header are cancelled.
            if (e.Field.Name != "ColumnName")
                e.Cancel = true;
        }
        private void ButtonAction_Click(object sender, RoutedEventArgs e)
        {
            Button ThisButton = (sender as Button);

            switch (ThisButton.Name)
            {
                case "ButtonSave":

                    //  Save Column Configuration if questioned

                    GridViewHelper.SaveGridColumnVisibility(thisColumns, GridViewHelper.GridViewType.GridViewDictationFolder);

                    Close();
                    break;

                case "ButtonCancel":

                    //  do not save

                    Close();
                    break;

            }
        }

        //############################################# Event Changed stuff ########################################################

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        private void ShowColumnCheck_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.RadioButton thisRadioButton = (System.Windows.Controls.RadioButton)sender;

            // The radio button's GroupName is the lookup key: it is compared with ColumnName to
            // find the column to change.
            string groupName = thisRadioButton.GroupName;

            // Where is lazy, so each First() below reruns the search over the list copy. If no
            // column matches, First throws InvalidOperationException; with duplicate names only
            // the first match changes.
            IEnumerable<ColumnOptions> results =  thisColumns.ToList().Where(s => s.ColumnName == groupName);

            switch (thisRadioButton.Name)
            {
                // Each case sets one of the three flags true and the other two false, so a column
                // sits in exactly one place. For example, choosing Details clears
                // ShowColumnMainRow and ShowColumnInvisibility.
                case "ShowColumnRadioMainRow":

                    //  ausgewählte Spalte stehen in der Hauptzeile

                    results.First().ShowColumnMainRow = true;
                    results.First().ShowColumnDetails = false;
                    results.First().ShowColumnInvisibility = false;
                    break;

                case "ShowColumnRadioDetails":

                    //  ausgewählte Spalte stehen in der Detail Zeile

                    results.First().ShowColumnMainRow = false;
                    results.First().ShowColumnDetails = true;
                    results.First().ShowColumnInvisibility = false;
                    break;

                case "ShowColumnRadioInvisibility":

                    //  ausgewählte Spalte sind versteckt

                    results.First().ShowColumnMainRow = false;
                    results.First().ShowColumnDetails = false;
                    results.First().ShowColumnInvisibility = true;
                    break;

                default:
                    break;
            }
        }
    }
}
