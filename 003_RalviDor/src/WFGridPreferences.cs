using System;
using System.Xml.Serialization;

namespace RalviDor
{
    /// <summary>
    /// Plain settings object that XmlSerializer reads and writes through its public read/write
    /// properties, so every property needs both a getter and a setter.
    /// </summary>
    public class WFGridPreferences
    {
        /// <summary>
        /// NaN means no row height has been chosen yet.
        /// </summary>
        private double _rowHeight = Double.NaN; 
        private double _gridFontSize = 14;
        private string _gridFontFamily = "Calibri";
        private string _gridAlternateBackground = "#ffffff";
        private double _gridImageSize = 18; 
        private double _sliderRowHeight = 1;
        private double _sliderFontRowHeight = 1;
        private bool _isFileWatcher;

        public bool IsFileWatcher
        {
            get { return _isFileWatcher; }
            set { _isFileWatcher = value; }
        }

        public double RowHeight
        {
            get { return _rowHeight; }
            set { _rowHeight = value; }
        }
        public double GridFontSize
        {
            get { return _gridFontSize; }
            set { _gridFontSize = value; }
        }
        public string GridFontFamily
        {
            get { return _gridFontFamily; }
            set { _gridFontFamily = value; }
        }
        public String GridAlternateBackground
        {
            get { return "#ffffff"; }
            set { _gridAlternateBackground = value; }
        }
        public double GridImageSize
        {
            get { return _gridImageSize; }
            set { _gridImageSize = value; }
        }
        public double SliderRowHeight
        {
            // Values outside 1 to 62, and NaN, which fails both comparisons, read back as 1.
            get { if(!(_sliderRowHeight < 1) && !(_sliderRowHeight > 62)) return _sliderRowHeight; else return 1;}
            set { _sliderRowHeight = value; }
        }
        public double SliderFontRowHeight
        {
            // Same 1 to 62 range as SliderRowHeight; NaN or out-of-range values read as 1.
            get { if (!(_sliderFontRowHeight < 1) && !(_sliderFontRowHeight > 62)) return _sliderFontRowHeight; else return 1; }
            set { _sliderFontRowHeight = value; }
        }
    }
}
