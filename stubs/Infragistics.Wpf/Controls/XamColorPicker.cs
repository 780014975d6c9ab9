// Stand-in for the Infragistics WPF color picker (not served by any registry here): a ComboBox of
// the named WPF colors, each shown as a swatch.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Infragistics.Controls.Editors
{
    public class SelectedColorChangedEventArgs : EventArgs
    {
        public SelectedColorChangedEventArgs(Color? newColor) { NewColor = newColor; }

        public Color? NewColor { get; }
    }

    public class XamColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color?), typeof(XamColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((XamColorPicker)d).OnSelectedColorChanged((Color?)e.NewValue)));

        private bool syncing;

        public XamColorPicker()
        {
            foreach (var property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
                Items.Add(Swatch((Color)property.GetValue(null), property.Name));
        }

        public Color? SelectedColor
        {
            get => (Color?)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public event EventHandler<SelectedColorChangedEventArgs> SelectedColorChanged;

        private static ComboBoxItem Swatch(Color color, string name)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new Rectangle { Width = 16, Height = 16, Fill = new SolidColorBrush(color), Stroke = Brushes.Gray, Margin = new Thickness(0, 0, 6, 0) });
            panel.Children.Add(new TextBlock { Text = name });
            return new ComboBoxItem { Content = panel, Tag = color };
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!syncing && SelectedItem is ComboBoxItem item) SelectedColor = (Color)item.Tag;
        }

        private void OnSelectedColorChanged(Color? newColor)
        {
            syncing = true;
            try
            {
                var item = Items.OfType<ComboBoxItem>().FirstOrDefault(i => newColor.HasValue && (Color)i.Tag == newColor.Value);
                if (item == null && newColor.HasValue)
                {
                    item = Swatch(newColor.Value, newColor.Value.ToString());
                    Items.Add(item);
                }
                SelectedItem = item;
            }
            finally
            {
                syncing = false;
            }
            SelectedColorChanged?.Invoke(this, new SelectedColorChangedEventArgs(newColor));
        }
    }
}
