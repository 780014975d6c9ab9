using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RalviDor
{
    // The converters, template selector and slider the grid windows name in their XAML
    // (GridRowConfiguration.xaml, GridColumnAdmin.xaml), written from those names.

    /// <summary>
    /// A row state (true/false) shown as one of two values.
    /// </summary>
    public abstract class StateConverter : IValueConverter
    {
        protected abstract object WhenSet { get; }
        protected abstract object WhenNotSet { get; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? WhenSet : WhenNotSet;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, WhenSet);
        }
    }

    public class StateToBackgroundCurrentConverter : StateConverter
    {
        protected override object WhenSet => Brushes.LightSkyBlue;
        protected override object WhenNotSet => Brushes.Transparent;
    }

    public class StateToBackgroundNotCurrentConverter : StateConverter
    {
        protected override object WhenSet => Brushes.Transparent;
        protected override object WhenNotSet => Brushes.LightSkyBlue;
    }

    public class StateToForegroundCurrentConverter : StateConverter
    {
        protected override object WhenSet => Brushes.Black;
        protected override object WhenNotSet => Brushes.Gray;
    }

    public class StateToForegroundNotCurrentConverter : StateConverter
    {
        protected override object WhenSet => Brushes.Gray;
        protected override object WhenNotSet => Brushes.Black;
    }

    public class StateToDuraDrucker : StateConverter
    {
        protected override object WhenSet => Visibility.Visible;
        protected override object WhenNotSet => Visibility.Collapsed;
    }

    public class StateToFrontConverter : StateConverter
    {
        protected override object WhenSet => FontWeights.Bold;
        protected override object WhenNotSet => FontWeights.Normal;
    }

    public class StateToLateConverter : StateConverter
    {
        protected override object WhenSet => Brushes.Red;
        protected override object WhenNotSet => Brushes.Black;
    }

    public class StateToCVZConverter : StateConverter
    {
        protected override object WhenSet => Brushes.LightBlue;
        protected override object WhenNotSet => Brushes.Transparent;
    }

    public class StateToOwnerMeConverter : StateConverter
    {
        protected override object WhenSet => FontStyles.Italic;
        protected override object WhenNotSet => FontStyles.Normal;
    }

    public class StateToArrowDarkConverter : StateConverter
    {
        protected override object WhenSet => Brushes.DimGray;
        protected override object WhenNotSet => Brushes.LightGray;
    }

    public class ILToBackgroundColorConverter : StateConverter
    {
        protected override object WhenSet => Brushes.LightYellow;
        protected override object WhenNotSet => Brushes.Transparent;
    }

    public class UrgencyConverter : StateConverter
    {
        protected override object WhenSet => Brushes.OrangeRed;
        protected override object WhenNotSet => Brushes.Transparent;
    }

    public class StopFlagVisibilityConverter : StateConverter
    {
        protected override object WhenSet => Visibility.Visible;
        protected override object WhenNotSet => Visibility.Hidden;
    }

    /// <summary>
    /// One radio button of a column's place (hidden, main row, details) checked from its bool cell.
    /// </summary>
    public class RadioCheckConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value;
        }
    }

    /// <summary>
    /// The row head: the template the resources hold under the item's type name, else none.
    /// </summary>
    public class RowHeadTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            return item == null || element == null ? null : element.TryFindResource(item.GetType().Name) as DataTemplate;
        }
    }

    /// <summary>
    /// A slider whose tooltip shows its value while the thumb moves.
    /// </summary>
    public class FormattedSlider : Slider
    {
        public FormattedSlider()
        {
            AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
        }
    }
}
