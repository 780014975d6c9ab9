/*
 * A WPF value converter that gives true for any non-null bound value and false for null.
 * Converting back always throws, so it only works in one-way bindings.
 */
using System;
using System.Globalization;


using System.Windows.Controls;

using System.Windows;
using System.Windows.Data;


namespace RalviDor
{
    public class IsImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
        }
    }
}
