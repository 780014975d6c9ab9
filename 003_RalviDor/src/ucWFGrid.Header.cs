using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter;

namespace RalviDor
{
    /// <summary>
    /// The column header menu of the dictation grid ("HeaderMenu" in ucWFGrid.xaml): opens the
    /// column places, the sort levels and the row look, and applies them when the window closes.
    /// </summary>
    public partial class ucWFGrid
    {
        private void HeaderMenu_Click(object sender, RoutedEventArgs e)
        {
            switch (((MenuItem)sender).Name)
            {
                case "Header_ColumnVisibility":
                    // Each dialog runs inside WithoutFolderCheck; the grid takes over its settings
                    // only after it closes.
                    GridViewHelper.WithoutFolderCheck(ProcessingKey, () => new GridColumnAdmin().ShowDialog());
                    SetColumnVisibility(dictationList, thisGridView);
                    break;
                case "Header_ColumnSorting":
                    GridViewHelper.WithoutFolderCheck(ProcessingKey, () => new GridColumnSorting().ShowDialog());
                    SetSorting();
                    break;
                case "Header_ChangeRowHeight":
                    GridViewHelper.WithoutFolderCheck(ProcessingKey, () => new GridRowConfiguration(GridRowConfiguration.GridType.WFGrid).ShowDialog());
                    UGP.RefreshInfo();
                    // GP is read again after RefreshInfo so the values saved by the dialog are
                    // used.
                    GP = UGP.GP;
                    gridFontSize = GP.GridFontSize;
                    gridImageSize = GP.GridImageSize;
                    // For example, a slider value of 20 gives a cell height of 41.
                    gridCellHeight = GP.SliderRowHeight + 21.0;
                    gridFontFamily = new FontFamily(GP.GridFontFamily);
                    var layout = (GridLayoutData)MainGrid.FindResource("gl");
                    // too low a row for the font: the rows size themselves
                    if (Math.Truncate(gridCellHeight) <= gridFontSize * 2)
                    {
                        // For example, font 14 with slider 6: height 27 is not above 28, so each
                        // row takes its content's height.
                        layout.DataRecordCellHeight = double.NaN;
                        MainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.Default;
                    }
                    else
                    {
                        MainGrid.FieldLayouts[0].Settings.DataRecordSizingMode = DataRecordSizingMode.SizedToContentAndIndividuallySizable;
                        layout.DataRecordCellHeight = gridCellHeight;
                    }
                    layout.DataRecordFontSize = gridFontSize;
                    layout.DataRecordImageSize = gridImageSize;
                    layout.DataRecordFontFamily = gridFontFamily;
                    // Columns are sized again because font, image size and row height may have
                    // changed.
                    foreach (Field field in MainGrid.FieldLayouts[0].Fields)
                        field.PerformAutoSize();
                    break;
            }
        }
    }
}
