/*
 * Holds five display values of a grid row. Each is kept in a backing field and announced through
 * PropertyChanged under its property name, so bound XAML elements pick up every change.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;


namespace RalviDor
{
    /// <summary>
    /// Row look of a grid: the preview values of GridRowConfiguration (its "gr" resource) and the
    /// "gl" resource of the dictation and e-mail grids. Its handlers set them and the XAML
    /// bindings follow.
    /// </summary>
    public class GridLayoutData : INotifyPropertyChanged
    {
        /// <summary>
        /// These are the start values before any handler sets them. 11 and 18 equal the floors
        /// GridRowConfiguration applies to font and image size, and 40 is the cell height its
        /// height slider gives at value 19.
        /// </summary>
        private double dataRecordCellHeight = 40;
        private FontFamily dataRecordFontFamily = new FontFamily("Segoe UI");
        private double dataRecordFontSize = 11;
        private double dataRecordImageSize = 18;
        public double DataRecordCellHeight
        {
            get
            {
                return dataRecordCellHeight;
            }
            set
            {
                dataRecordCellHeight = value;
                // Notifies on every set, even when the value is unchanged. The string must match
                // the property name for the binding to refresh.
                NotifyPropertyChanged("DataRecordCellHeight");
            }
        }
        public FontFamily DataRecordFontFamily
        {
            get
            {
                return dataRecordFontFamily;
            }
            set
            {
                dataRecordFontFamily = value;
                NotifyPropertyChanged("DataRecordFontFamily");
            }
        }
        public double DataRecordFontSize
        {
            get
            {
                return dataRecordFontSize;
            }
            set
            {
                dataRecordFontSize = value;
                NotifyPropertyChanged("DataRecordFontSize");
            }
        }
        public double DataRecordImageSize
        {
            get
            {
                return dataRecordImageSize;
            }
            set
            {
                dataRecordImageSize = value;
                NotifyPropertyChanged("DataRecordImageSize");
            }
        }


        private Brush dataRecordAlternateBackground = Brushes.Transparent;
        public Brush DataRecordAlternateBackground
        {
            get
            {
                return dataRecordAlternateBackground;
            }
            set
            {
                dataRecordAlternateBackground = value;
                NotifyPropertyChanged("DataRecordAlternateBackground");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            // Without subscribers nothing is raised, so a set outside any binding only stores the
            // value.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
