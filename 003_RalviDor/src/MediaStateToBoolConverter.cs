/*
 * Turns a media-state string into a bool for WPF bindings. It returns true for the codes of every
 * MediaStates value except recording ("4"), and false for anything else. Converting back always
 * yields true.
 */
using System;
using System.Windows.Data;

namespace RalviDor
{
    public class MediaStateToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;
            // A null value throws NullReferenceException here. Matching is exact string equality,
            // so "04" or " 2" yields false.
            String thisMediaState = value.ToString();
            if (thisMediaState == "0" || 
                thisMediaState == "1" ||
                thisMediaState == "2" ||
                thisMediaState == "8" ||
                thisMediaState == "16" )
            {
                result = true;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return true;
        }
    }
}
