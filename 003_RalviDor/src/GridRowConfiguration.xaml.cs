/*
 * Edits the row look of the dictation grid or the e-mail grid: font family, alternate background
 * colour, a text size slider and a row height slider, all previewed live. InitializeWindow copies
 * the stored preferences into the preview controls and the "gr" GridLayoutData resource, then
 * attaches the slider handlers and sets the slider ranges and values. The slider handlers derive
 * the sizes and keep height at or above size. Save copies the working fields and slider values
 * into GP; Cancel only closes.
 */
using Infragistics.Controls.Editors;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalviDor
{
    /// <summary>
    /// Interaction logic for GridRowConfiguration.xaml
    /// </summary>
    public partial class GridRowConfiguration : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// EMailGrid reads EMailClientGrid.xml; WFGrid, the default, reads WFGrid.xml.
        /// </summary>
        public enum GridType
        {
            WFGrid = 0,
            EMailGrid,
        }

        private UserGridPreferences UGP;
        private WFGridPreferences GP;

        private double gridFontSize = 11;
        private double gridImageSize = 18;
        private System.Windows.Media.FontFamily gridFontFamily = new System.Windows.Media.FontFamily("Segoe UI");
        private String gridAlternateBackground = "#ffffff";
        
        private GridType gridType;

        public GridRowConfiguration(GridType thisGridType = GridType.WFGrid)
        {
            gridType = thisGridType;

            try
            {
                InitializeComponent();

                InitializeWindow();
            }
            catch (Exception ex)
            {
                // Errors, such as an unreadable colour string in the preferences, end up here. The
                // constructor returns with whatever was set before the failure.
                MessageBox.Show( "Error: " + ex.ToString(), "WFRowConfiguration");
                MessageBox.Show("Error (Inner): " + ex.InnerException?.ToString(), "WFRowConfiguration");
            }
        }

        private void InitializeWindow()
        {
            UGP = new UserGridPreferences(gridType == GridType.EMailGrid ? "EMailClientGrid.xml" : "WFGrid.xml");
            GP = UGP.GP;

            gridFontFamily = new System.Windows.Media.FontFamily(GP.GridFontFamily);
            previewText.FontFamily = gridFontFamily;
            cmbFontFamily.SelectedItem = gridFontFamily;

            BrushConverter bc = new BrushConverter();

            // The colour string is parsed twice: into a brush for the preview border and into a
            // Color for the picker. A value either converter cannot read throws here.
            gridAlternateBackground = GP.GridAlternateBackground;

            GridBorder.Background = (System.Windows.Media.Brush)bc.ConvertFrom(gridAlternateBackground);
            AlternateBackGroundColor.SelectedColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(gridAlternateBackground);

            // "gr" comes from GridSortierSchema's resources, so the instance the preview bindings
            // use receives the stored sizes.
            GridLayoutData gr = (GridLayoutData)GridSortierSchema.FindResource("gr");

            gr.DataRecordFontSize = GP.GridFontSize;
            gr.DataRecordImageSize = GP.GridImageSize;

            // The range is set before Value, because the XAML range -31..-21 would clamp a stored
            // value such as 10 to -21. Values outside 1..50 are coerced into range.
            // The handlers keep size and height in step from here on.
            sldHeight.ValueChanged += sldHeight_ValueChanged;
            // The handlers are attached before Minimum, Maximum and Value are set. Any change
            // these assignments cause therefore already updates the preview.
            sldSize.ValueChanged += sldSize_ValueChanged;
            sldHeight.Minimum = 1;
            sldHeight.Maximum = 50;
            sldHeight.TickFrequency = 2;
            // Height is set before size. If the stored size is larger, sldSize_ValueChanged raises
            // sldHeight to match.
            sldHeight.Value = GP.SliderRowHeight;

            sldSize.Minimum = 1;
            sldSize.Maximum = 50;
            sldSize.TickFrequency = 2;
            sldSize.Value = GP.SliderFontRowHeight;

        }

        void ButtonAction_Click(object sender, RoutedEventArgs e)
        {
            Button ThisButton = (sender as Button);

            switch (ThisButton.Name)
            {
                case "ButtonSave":

                    //  save configuration if changed

                    GP.GridFontSize = gridFontSize;
                    GP.GridImageSize = gridImageSize;
                    GP.SliderFontRowHeight = sldSize.Value;
                    GP.SliderRowHeight = sldHeight.Value;

                    GP.GridFontFamily = gridFontFamily.ToString();
                    GP.GridAlternateBackground = gridAlternateBackground;

                    // The edited GP is handed back through the UGP.GP setter; Cancel never reaches
                    // this.
                    UGP.GP = GP;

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

        private void sldSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double diff = e.NewValue + 21;
            GridLayoutData gr = (GridLayoutData)GridSortierSchema.FindResource("gr");

            // Slider values are offset by 21. For example, value 10 gives diff 31, font
            // trunc(15.5)=15 and image trunc(18.6)=18. Value 1 gives diff 22, so the floors 11 and
            // 18 apply, since 13 < 18 for the image.
            gridFontSize = Math.Truncate(0.5 * diff) < 11 ? 11 : Math.Truncate(0.5 * diff);
            gridImageSize = Math.Truncate(0.6 * diff) < 18 ? 18 : Math.Truncate(0.6 * diff);

            // GridLayoutData is bound to resources
            gr.DataRecordFontSize = gridFontSize;
            gr.DataRecordImageSize = gridImageSize;

            // The preview border is 1.8 times taller when the whole parts of the two sliders
            // differ. For example, diff 31 gives 63 instead of 35.
            if (Math.Truncate(sldHeight.Value) != Math.Truncate(e.NewValue))
            {
                GridBorder.Height = (diff + 4) * 1.8;
            }
            else
            {
                GridBorder.Height = (diff+4);
            }

            // Raising size drags sldHeight up. That handler then sees equal values and changes
            // nothing, so the chain stops.
            if (e.NewValue > sldHeight.Value) sldHeight.Value = e.NewValue;


        }
        private void sldHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double diff = e.NewValue + 21;
            GridLayoutData gr = (GridLayoutData)GridSortierSchema.FindResource("gr");

            // Cell height follows the slider directly. For example, value 19 gives 40.
            gr.DataRecordCellHeight = diff;

            if (Math.Truncate(sldSize.Value) != Math.Truncate(e.NewValue))
            {
                GridBorder.Height = (diff + 4) * 1.8;
            }
            else
            {
                GridBorder.Height = (diff + 4);
            }

            // Mirrors sldSize: lowering height below size pulls sldSize down with it.
            if (e.NewValue < sldSize.Value) sldSize.Value = e.NewValue;
        }

        private void cmbFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection keeps the previous family. The items must be FontFamily objects
            // for this cast.
            if ((sender as ComboBox).SelectedItem != null)
            {
                gridFontFamily = (System.Windows.Media.FontFamily)(sender as ComboBox).SelectedItem;
                previewText.FontFamily = gridFontFamily;
            }
        }

        private void AlternateBackGroundColor_SelectedColorChanged(object sender, Infragistics.Controls.Editors.SelectedColorChangedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            // Color.ToString yields #AARRGGBB. That string is what Save stores and
            // InitializeWindow parses again.
            gridAlternateBackground= e.NewColor.ToString();
            GridBorder.Background = (System.Windows.Media.Brush)bc.ConvertFrom(e.NewColor.ToString());
        }

    }
}
