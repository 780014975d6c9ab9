// Stand-in for the Infragistics WPF DataPresenter (not served by any registry here): the elements a
// data presenter shows its records, cells and field labels with.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>Shows one record: the cells of a data record, the text of a group, or the field labels.</summary>
    public class RecordPresenter : ContentControl
    {
        private Record record;

        public Record Record
        {
            get => record;
            internal set
            {
                if (record != null) record.PropertyChanged -= OnRecordChanged;
                record = value;
                if (record != null) record.PropertyChanged += OnRecordChanged;
                DataContext = record;
                Build();
                UpdateState();
            }
        }

        public XamDataPresenter DataPresenter => record?.DataPresenter;
        public bool IsSelected => record != null && record.IsSelected;
        public bool IsActive => record != null && record.IsActive;

        private void OnRecordChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => UpdateState();

        private void UpdateState()
        {
            if (IsSelected) SetResourceReference(BackgroundProperty, GridBase.SelectedItemBackground);
            else if (IsActive) SetResourceReference(BackgroundProperty, GridBase.ItemAreaActiveBackground);
            else ClearValue(BackgroundProperty);
            if (IsSelected) SetResourceReference(ForegroundProperty, GridBase.SelectedItemForeground);
            else if (IsActive) SetResourceReference(ForegroundProperty, GridBase.ActiveItemForeground);
            else ClearValue(ForegroundProperty);
        }

        /// <summary>Rebuilds the record's content (after the fields changed).</summary>
        internal void Build()
        {
            var presenter = DataPresenter;
            if (record == null || presenter == null) { Content = null; return; }
            var layout = presenter.DefaultFieldLayout;
            if (record is GroupByRecord group)
            {
                var toggle = new ToggleButton { Content = group.Description, HorizontalContentAlignment = HorizontalAlignment.Left, Margin = new Thickness(Depth(group) * 16, 0, 0, 0) };
                toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(Record.IsExpanded)) { Source = group, Mode = BindingMode.TwoWay });
                Content = toggle;
                return;
            }
            // Each field is a column of a shared size group, so the columns of all records line up.
            var row = new Grid();
            foreach (Field field in layout.VisibleFields)
            {
                var column = new ColumnDefinition { SharedSizeGroup = "Field" + layout.Fields.IndexOf(field) };
                if (field.Width.UnitType == FieldLengthUnitType.Pixel) column.Width = new GridLength(field.Width.Value);
                else if (field.Width.UnitType == FieldLengthUnitType.Star) column.Width = new GridLength(field.Width.Value, GridUnitType.Star);
                else column.Width = GridLength.Auto;
                row.ColumnDefinitions.Add(column);
                FrameworkElement element = record is DataRecord data ? (FrameworkElement)new CellValuePresenter(data.Cells[field]) : new LabelPresenter(field);
                Grid.SetColumn(element, row.ColumnDefinitions.Count - 1);
                row.Children.Add(element);
            }
            if (record is DataRecord dataRecord)
            {
                var area = new DataRecordCellArea { Content = row };
                area.IsAlternate = (presenter.FieldLayoutSettings?.HighlightAlternateRecords ?? layout.Settings.HighlightAlternateRecords) && presenter.DisplayIndexOf(dataRecord) % 2 == 1;
                Content = new DockPanel { Children = { new RecordSelector(), area } };
                DockPanel.SetDock((UIElement)((DockPanel)Content).Children[0], Dock.Left);
            }
            else
            {
                var header = new DockPanel();
                var spacer = new Border { Width = 12 };
                DockPanel.SetDock(spacer, Dock.Left);
                header.Children.Add(spacer);
                header.Children.Add(row);
                Content = header;
            }
        }

        private static int Depth(Record record)
        {
            int depth = 0;
            for (Record r = record.ParentRecord; r != null; r = r.ParentRecord) depth++;
            return depth;
        }
    }

    public class DataRecordPresenter : RecordPresenter
    {
        public DataRecord DataRecord => Record as DataRecord;
    }

    /// <summary>The area of a data record that holds its cells; alternate records take BackgroundAlternate.</summary>
    public class DataRecordCellArea : ContentControl
    {
        public static readonly DependencyProperty BackgroundAlternateProperty = DependencyProperty.Register(
            nameof(BackgroundAlternate), typeof(Brush), typeof(DataRecordCellArea), new PropertyMetadata(null, (d, e) => ((DataRecordCellArea)d).UpdateBackground()));

        private bool isAlternate;

        public Brush BackgroundAlternate
        {
            get => (Brush)GetValue(BackgroundAlternateProperty);
            set => SetValue(BackgroundAlternateProperty, value);
        }

        internal bool IsAlternate
        {
            get => isAlternate;
            set { isAlternate = value; UpdateBackground(); }
        }

        private void UpdateBackground()
        {
            if (isAlternate && BackgroundAlternate != null) Background = BackgroundAlternate;
            else ClearValue(BackgroundProperty);
        }
    }

    /// <summary>The handle at the left of a data record.</summary>
    public class RecordSelector : Control
    {
        /// <summary>
        /// This stub's selector only takes up 12 pixels at the left of the record. In Infragistics
        /// the record selector also shows the state of the record, such as whether it is the active
        /// one.
        /// </summary>
        public RecordSelector()
        {
            Width = 12;
        }
    }

    /// <summary>Base of the presenters that show one field of a data item.</summary>
    public abstract class DataItemPresenter : ContentControl
    {
        public abstract Field Field { get; }
    }

    /// <summary>Shows one cell; its DataContext is the record, so templates bind DataItem.*.</summary>
    public class CellValuePresenter : DataItemPresenter
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(object), typeof(CellValuePresenter));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(CellValuePresenter));

        private TextBox editor;

        public CellValuePresenter() { }

        internal CellValuePresenter(Cell cell)
        {
            Cell = cell;
            DataContext = cell.Record;
            Style style = cell.Field.Settings?.CellValuePresenterStyle ?? cell.Field.Owner?.FieldSettings?.CellValuePresenterStyle ?? cell.Record.DataPresenter.FieldSettings?.CellValuePresenterStyle;
            if (style != null) Style = style;
            if (cell.Field.Width.UnitType == FieldLengthUnitType.Pixel) Width = cell.Field.Width.Value;
            else MinWidth = 60;
            var binding = new Binding("DataItem." + cell.Field.Name) { Mode = BindingMode.OneWay };
            SetBinding(ValueProperty, binding);
            SetBinding(ContentProperty, binding);
            IsActive = cell.IsActive;
            cell.Record.DataPresenter.RegisterCellPresenter(this);
        }

        public Cell Cell { get; }
        public override Field Field => Cell?.Field;
        public DataRecord Record => Cell?.Record;
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }
        public bool IsInEditMode => editor != null;

        internal void ShowEditor()
        {
            editor = new TextBox { Text = System.Convert.ToString(Cell.Value) };
            BindingOperations.ClearBinding(this, ContentProperty);
            Content = editor;
            editor.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter) Cell.Record.DataPresenter.EndEditMode(true);
                else if (e.Key == Key.Escape) Cell.Record.DataPresenter.EndEditMode(false);
            };
            editor.TextChanged += (s, e) =>
            {
                if (Cell.Record.DataPresenter.UpdateMode == UpdateMode.OnDataChange) Cell.Record.DataPresenter.CommitText(Cell, editor.Text);
            };
            editor.LostKeyboardFocus += (s, e) => { if (editor != null) Cell.Record.DataPresenter.EndEditMode(true); };
            editor.Loaded += (s, e) => { editor?.Focus(); editor?.SelectAll(); };
        }

        internal string HideEditor()
        {
            string text = editor?.Text;
            editor = null;
            SetBinding(ContentProperty, new Binding("DataItem." + Cell.Field.Name) { Mode = BindingMode.OneWay });
            return text;
        }
    }

    /// <summary>Shows a field's label; a click sorts by the field.</summary>
    public class LabelPresenter : ContentControl
    {
        public LabelPresenter() { }

        internal LabelPresenter(Field field)
        {
            Field = field;
            Content = field.Label ?? field.Name;
            ToolTip = field.Label ?? field.Name;
            if (field.Width.UnitType == FieldLengthUnitType.Pixel) Width = field.Width.Value;
            else MinWidth = 60;
            FontWeight = FontWeights.Bold;
            Padding = new Thickness(4, 2, 4, 2);
            MouseLeftButtonUp += (s, e) => field.Owner?.DataPresenter?.SortByField(field);
        }

        public Field Field { get; }
    }
}
