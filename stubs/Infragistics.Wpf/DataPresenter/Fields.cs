// Stand-in for the Infragistics WPF DataPresenter (not served by any registry here): fields, field
// layouts, their settings and sort descriptions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows.DataPresenter
{
    public enum FieldLengthUnitType { Auto, InitialAuto, Pixel, Star }

    /// <summary>A field's width: a number of pixels or star parts, or sized to its content.</summary>
    public struct FieldLength
    {
        public FieldLength(double value, FieldLengthUnitType unitType)
        {
            Value = value;
            UnitType = unitType;
        }

        public FieldLength(double pixels) : this(pixels, FieldLengthUnitType.Pixel) { }

        public double Value { get; }
        public FieldLengthUnitType UnitType { get; }

        public override string ToString() => UnitType == FieldLengthUnitType.Pixel ? Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + UnitType;
    }

    public enum DataRecordSizingMode { Default, SizableSynchronized, SizedToContentAndIndividuallySizable }

    public enum GroupByAreaLocation { AboveDataArea, None }

    public enum UpdateMode { OnCellChange, OnDataChange }

    /// <summary>What a customization call covers.</summary>
    [Flags]
    public enum CustomizationType
    {
        None = 0,
        FieldPosition = 1,
        FieldExtent = 2,
        GroupingAndSorting = 4,
        All = FieldPosition | FieldExtent | GroupingAndSorting
    }

    public class FieldSettings
    {
        public Style CellValuePresenterStyle { get; set; }
        public bool? AllowEdit { get; set; }
    }

    public class FieldLayoutSettings
    {
        public bool AutoGenerateFields { get; set; } = true;
        public bool HighlightAlternateRecords { get; set; }
        /// <summary>
        /// Never read by this stub, so the mode changes nothing here; in Infragistics it decides
        /// whether records can be resized and whether they size to their content.
        /// </summary>
        public DataRecordSizingMode DataRecordSizingMode { get; set; }
    }

    /// <summary>The settings of the grid view (kept as a resource by the pages).</summary>
    public class GridViewSettings
    {
    }

    /// <summary>Resource keys of the brushes the presenters draw records and cells with.</summary>
    public static class GridBase
    {
        private static ComponentResourceKey Key(string name) => new ComponentResourceKey(typeof(GridBase), name);

        public static readonly ResourceKey ItemAreaActiveBackground = Key(nameof(ItemAreaActiveBackground));
        public static readonly ResourceKey SelectedItemBackground = Key(nameof(SelectedItemBackground));
        public static readonly ResourceKey SelectedItemHighlightBackground = Key(nameof(SelectedItemHighlightBackground));
        public static readonly ResourceKey ItemHoverBackground = Key(nameof(ItemHoverBackground));
        public static readonly ResourceKey ActiveCellBackground = Key(nameof(ActiveCellBackground));
        public static readonly ResourceKey ActiveItemIndicatorBrush = Key(nameof(ActiveItemIndicatorBrush));
        public static readonly ResourceKey ActiveCellBorderBrush = Key(nameof(ActiveCellBorderBrush));
        public static readonly ResourceKey ActiveCellForeground = Key(nameof(ActiveCellForeground));
        public static readonly ResourceKey ActiveItemForeground = Key(nameof(ActiveItemForeground));
        public static readonly ResourceKey SelectedItemForeground = Key(nameof(SelectedItemForeground));
        public static readonly ResourceKey SelectedItemHighlightForeground = Key(nameof(SelectedItemHighlightForeground));
        public static readonly ResourceKey InactiveItemForeground = Key(nameof(InactiveItemForeground));
        public static readonly ResourceKey ItemAreaBackground = Key(nameof(ItemAreaBackground));
    }

    /// <summary>Texts the presenter shows (group rows), which the host may replace.</summary>
    public static class Resources
    {
        public static ResourceCustomizer Customizer { get; } = new ResourceCustomizer();
    }

    public class ResourceCustomizer
    {
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public void SetCustomizedString(string name, string value) => strings[name] = value;

        public string GetCustomizedString(string name) => strings.TryGetValue(name, out string value) ? value : null;
    }

    public class Field : INotifyPropertyChanged
    {
        private string name;
        private object label;
        private Visibility visibility = Visibility.Visible;
        private int column = -1;
        private FieldLength width = new FieldLength(1, FieldLengthUnitType.Auto);

        public string Name { get => name; set => Set(ref name, value); }
        public object Label { get => label; set => Set(ref label, value); }
        public Visibility Visibility { get => visibility; set => Set(ref visibility, value); }
        /// <summary>The field's position among the layout's columns.</summary>
        public int Column { get => column; set => Set(ref column, value); }
        public FieldLength Width { get => width; set => Set(ref width, value); }
        public FieldSettings Settings { get; set; } = new FieldSettings();
        public FieldLayout Owner { get; internal set; }

        /// <summary>Sizes the field to its widest content.</summary>
        public void PerformAutoSize() => Width = new FieldLength(1, FieldLengthUnitType.Auto);

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T store, T value, [CallerMemberName] string property = null)
        {
            if (EqualityComparer<T>.Default.Equals(store, value)) return;
            store = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public override string ToString() => Name;
    }

    public class FieldCollection : ObservableCollection<Field>
    {
        private readonly FieldLayout owner;

        internal FieldCollection(FieldLayout owner) { this.owner = owner; }

        public Field this[string name] => this.FirstOrDefault(f => f.Name == name) ?? throw new ArgumentException("No field named " + name, nameof(name));

        public int IndexOf(string name) => this.ToList().FindIndex(f => f.Name == name);

        protected override void InsertItem(int index, Field item)
        {
            item.Owner = owner;
            if (item.Column < 0) item.Column = Count;
            base.InsertItem(index, item);
        }
    }

    public class FieldSortDescription
    {
        public FieldSortDescription() { }

        public FieldSortDescription(string fieldName, ListSortDirection direction, bool isGroupBy)
        {
            FieldName = fieldName;
            Direction = direction;
            IsGroupBy = isGroupBy;
        }

        public string FieldName { get; set; }
        public ListSortDirection Direction { get; set; }
        public bool IsGroupBy { get; set; }
        public Field Field { get; set; }

        internal string Name => FieldName ?? Field?.Name;
    }

    public class FieldSortDescriptionCollection : ObservableCollection<FieldSortDescription>
    {
    }

    public class FieldLayout
    {
        public FieldLayout()
        {
            Fields = new FieldCollection(this);
        }

        public FieldCollection Fields { get; }
        public FieldSortDescriptionCollection SortedFields { get; } = new FieldSortDescriptionCollection();
        public FieldLayoutSettings Settings { get; set; } = new FieldLayoutSettings();
        public FieldSettings FieldSettings { get; set; } = new FieldSettings();
        public object Key { get; set; }
        public XamDataPresenter DataPresenter { get; internal set; }

        /// <summary>The visible fields in column order.</summary>
        internal IEnumerable<Field> VisibleFields => Fields.Where(f => f.Visibility == Visibility.Visible).OrderBy(f => f.Column);
    }

    public class FieldLayoutCollection : ObservableCollection<FieldLayout>
    {
    }

    /// <summary>A field as the field chooser lists it.</summary>
    public class FieldItem
    {
        public string Name { get; }
    }

    // The field chooser: the stand-in never opens it (FieldChooserOpening is not raised), so its parts
    // keep nothing they are given.
    public class FieldChooserFilter
    {
        public FieldChooserFilter(string name, Predicate<FieldItem> filter, string description) { }
    }

    public class FieldChooserGroup
    {
    }

    public class FieldChooser
    {
        public ObservableCollection<FieldChooserFilter> FieldFilters { get; } = new ObservableCollection<FieldChooserFilter>();
        public ObservableCollection<FieldChooserGroup> FieldGroups { get; } = new ObservableCollection<FieldChooserGroup>();
        public FieldChooserGroup CurrentFieldGroup { get; set; }
        public event EventHandler<System.Windows.Data.DataTransferEventArgs> TargetUpdated;
    }
}
