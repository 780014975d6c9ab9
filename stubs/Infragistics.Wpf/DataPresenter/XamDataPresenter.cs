// Stand-in for the Infragistics WPF DataPresenter (not served by any registry here): a grid on an
// ItemsControl. It makes a record for each item of DataSource, sorts and groups them by the field
// layout's SortedFields, shows a label row and one row of cells per record, and keeps the active
// record, the selection, cell editing and saved column customizations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Infragistics.Windows.DataPresenter.Events;

namespace Infragistics.Windows.DataPresenter
{
    public class XamDataPresenter : ItemsControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            nameof(DataSource), typeof(IEnumerable), typeof(XamDataPresenter), new PropertyMetadata(null, (d, e) => ((XamDataPresenter)d).OnDataSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));

        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register(nameof(Theme), typeof(string), typeof(XamDataPresenter));

        private readonly ObservableCollection<Record> displayed = new ObservableCollection<Record>();
        private readonly Dictionary<object, DataRecord> recordsByItem = new Dictionary<object, DataRecord>();
        private readonly Dictionary<string, bool> expandedGroups = new Dictionary<string, bool>();
        private readonly List<CellValuePresenter> cellPresenters = new List<CellValuePresenter>();
        private readonly RecordPresenter headerPresenter = new DataRecordPresenter();
        private List<DataRecord> allDataRecords = new List<DataRecord>();
        private XElement initialLayout;
        private bool layoutInitialized, rebuilding;
        private Record activeRecord;
        private Cell activeCell;
        private FieldLayout observedLayout;

        public XamDataPresenter()
        {
            RecordManager = new RecordManager(this);
            Records = new RecordCollection();
            FieldLayouts.CollectionChanged += (s, e) => Rebuild();
            SelectedItems.Records.CollectionChanged += (s, e) => SyncSelection(e, SelectedItems.Records.Cast<object>());
            SelectedItems.Cells.CollectionChanged += (s, e) => SyncSelection(e, SelectedItems.Cells.Cast<object>());
            ItemsSource = displayed;
            Grid.SetIsSharedSizeScope(this, true);

            var root = new FrameworkElementFactory(typeof(DockPanel));
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(HeaderPresenter)) { RelativeSource = RelativeSource.TemplatedParent });
            var scroll = new FrameworkElementFactory(typeof(ScrollViewer));
            scroll.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scroll.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scroll.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            root.AppendChild(header);
            root.AppendChild(scroll);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BackgroundProperty, new Binding(nameof(Background)) { RelativeSource = RelativeSource.TemplatedParent });
            border.AppendChild(root);
            Template = new ControlTemplate(typeof(XamDataPresenter)) { VisualTree = border };
        }

        #region properties
        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        /// <summary>
        /// Only stored here; no theme resources are applied, unlike Infragistics, where setting
        /// Theme restyles the control.
        /// </summary>
        public string Theme { get => (string)GetValue(ThemeProperty); set => SetValue(ThemeProperty, value); }
        /// <summary>
        /// Only stored here; this stub draws no group-by area wherever the value puts it. In
        /// Infragistics the value places that area or hides it.
        /// </summary>
        public GroupByAreaLocation GroupByAreaLocation { get; set; }
        public FieldLayoutCollection FieldLayouts { get; } = new FieldLayoutCollection();
        public FieldLayoutSettings FieldLayoutSettings { get; set; }
        public FieldSettings FieldSettings { get; set; }
        public UpdateMode UpdateMode { get; set; }
        public RecordManager RecordManager { get; }
        /// <summary>The top-level records: data records, or the groups while a field is grouped.</summary>
        public RecordCollection Records { get; }
        public SelectedItemHolder SelectedItems { get; } = new SelectedItemHolder();
        public RecordPresenter HeaderPresenter => headerPresenter;

        public FieldLayout DefaultFieldLayout
        {
            get
            {
                // Only the first layout is ever used, and reading this adds an empty one when
                // there is none. Key is never matched against the data items, unlike Infragistics,
                // which picks a layout for each kind of item.
                if (FieldLayouts.Count == 0) FieldLayouts.Add(new FieldLayout());
                var layout = FieldLayouts[0];
                layout.DataPresenter = this;
                if (observedLayout != layout)
                {
                    observedLayout = layout;
                    layout.SortedFields.CollectionChanged += OnSortedFieldsChanged;
                    layout.Fields.CollectionChanged += (s, e) => { foreach (Field f in layout.Fields) Observe(f); RefreshPresenters(); };
                    foreach (Field f in layout.Fields) Observe(f);
                }
                return layout;
            }
        }

        /// <summary>The data records in sorted order, whatever groups are expanded.</summary>
        internal IEnumerable<DataRecord> AllDataRecords => allDataRecords;

        public Record ActiveRecord
        {
            get => activeRecord;
            set
            {
                if (activeRecord == value) return;
                activeRecord?.SetActive(false);
                activeRecord = value;
                activeRecord?.SetActive(true);
                if (activeCell != null && activeCell.Record != value) ActiveCell = null;
            }
        }

        public object ActiveDataItem
        {
            get => (ActiveRecord as DataRecord)?.DataItem;
            set => ActiveRecord = value != null && recordsByItem.TryGetValue(value, out DataRecord record) ? record : null;
        }

        public Cell ActiveCell
        {
            get => activeCell;
            set
            {
                activeCell = value;
                if (value != null) ActiveRecord = value.Record;
                foreach (var p in cellPresenters) p.IsActive = p.Cell == activeCell;
            }
        }

        internal Cell CellInEditMode { get; private set; }
        #endregion

        #region events
        public event RoutedPropertyChangedEventHandler<IEnumerable> DataSourceChanged;
        public event EventHandler<SortingEventArgs> Sorting;
        public event EventHandler<SortedEventArgs> Sorted;
        public event EventHandler<GroupedEventArgs> Grouped;
        public event EventHandler<FieldPositionChangedEventArgs> FieldPositionChanged;
        public event EventHandler<FieldLayoutInitializedEventArgs> FieldLayoutInitialized;
        public event EventHandler<CellChangedEventArgs> CellChanged;
        public event EventHandler<EditModeStartingEventArgs> EditModeStarting;
        public event EventHandler<EditModeStartedEventArgs> EditModeStarted;
        public event EventHandler<EditModeEndedEventArgs> EditModeEnded;
        public event EventHandler<FieldChooserOpeningEventArgs> FieldChooserOpening;
        public event EventHandler<RecordExpandedEventArgs> RecordExpanded;
        public event EventHandler<RecordCollapsedEventArgs> RecordCollapsed;
        public event EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged;
        #endregion

        #region records
        private void OnDataSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldNotify) oldNotify.CollectionChanged -= OnDataSourceCollectionChanged;
            if (newValue is INotifyCollectionChanged newNotify) newNotify.CollectionChanged += OnDataSourceCollectionChanged;
            Rebuild();
            DataSourceChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<IEnumerable>(oldValue, newValue));
        }

        private void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private void OnSortedFieldsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool groupsChanged = (e.NewItems?.Cast<FieldSortDescription>().Any(d => d.IsGroupBy) ?? false)
                || (e.OldItems?.Cast<FieldSortDescription>().Any(d => d.IsGroupBy) ?? false)
                || e.Action == NotifyCollectionChangedAction.Reset;
            Rebuild();
            if (groupsChanged) Grouped?.Invoke(this, new GroupedEventArgs());
        }

        private void Observe(Field field)
        {
            field.PropertyChanged -= OnFieldChanged;
            field.PropertyChanged += OnFieldChanged;
        }

        private void OnFieldChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshPresenters();
            if (e.PropertyName == nameof(Field.Column)) FieldPositionChanged?.Invoke(this, new FieldPositionChangedEventArgs());
        }

        /// <summary>Makes the records anew from the data source and the layout's sort descriptions.</summary>
        private void Rebuild()
        {
            if (rebuilding) return;
            rebuilding = true;
            try
            {
                var layout = DefaultFieldLayout;
                var items = DataSource?.Cast<object>().ToList() ?? new List<object>();
                bool autoGenerate = FieldLayoutSettings?.AutoGenerateFields ?? layout.Settings.AutoGenerateFields;
                if (layout.Fields.Count == 0 && autoGenerate && items.Count > 0)
                    foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(items[0]))
                        layout.Fields.Add(new Field { Name = property.Name, Label = property.DisplayName });
                if (!layoutInitialized && layout.Fields.Count > 0)
                {
                    layoutInitialized = true;
                    initialLayout = WriteCustomizations(layout);
                    FieldLayoutInitialized?.Invoke(this, new FieldLayoutInitializedEventArgs());
                }

                var old = new Dictionary<object, DataRecord>(recordsByItem);
                recordsByItem.Clear();
                var records = new List<DataRecord>();
                foreach (object item in items)
                {
                    if (item == null || recordsByItem.ContainsKey(item)) continue;
                    if (!old.TryGetValue(item, out DataRecord record)) record = new DataRecord(this, item);
                    recordsByItem[item] = record;
                    records.Add(record);
                }

                var sorts = layout.SortedFields.Where(d => d.IsGroupBy).Concat(layout.SortedFields.Where(d => !d.IsGroupBy)).ToList();
                IOrderedEnumerable<DataRecord> ordered = null;
                foreach (var sort in sorts)
                {
                    string name = sort.Name;
                    Func<DataRecord, object> key = r => GetValue(r.DataItem, name);
                    bool descending = sort.Direction == ListSortDirection.Descending;
                    ordered = ordered == null
                        ? (descending ? records.OrderByDescending(key, ValueComparer.Instance) : records.OrderBy(key, ValueComparer.Instance))
                        : (descending ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance));
                }
                allDataRecords = ordered != null ? ordered.ToList() : records;

                Records.Clear();
                var groups = sorts.Where(d => d.IsGroupBy).ToList();
                foreach (Record record in Group(allDataRecords, groups, 0, null, ""))
                    Records.Add(record);

                foreach (var selected in SelectedItems.Records.Where(r => r is DataRecord d && !recordsByItem.ContainsValue(d)).ToList())
                    SelectedItems.Records.Remove(selected);
                if (activeRecord is DataRecord active && !recordsByItem.ContainsValue(active)) ActiveRecord = null;
                RefreshDisplayed();
            }
            finally
            {
                rebuilding = false;
            }
        }

        private IEnumerable<Record> Group(List<DataRecord> records, List<FieldSortDescription> groups, int level, GroupByRecord parent, string path)
        {
            if (level >= groups.Count)
            {
                foreach (var record in records) record.ParentRecord = parent;
                return records;
            }
            string name = groups[level].Name;
            Field field = DefaultFieldLayout.Fields.FirstOrDefault(f => f.Name == name);
            var result = new List<Record>();
            foreach (var bucket in records.GroupBy(r => GetValue(r.DataItem, name)))
            {
                var group = new GroupByRecord(this, field, bucket.Key) { ParentRecord = parent };
                string key = path + "/" + bucket.Key;
                foreach (Record child in Group(bucket.ToList(), groups, level + 1, group, key))
                    group.ChildRecords.Add(child);
                if (expandedGroups.TryGetValue(key, out bool expanded) && expanded) group.SetExpandedSilently();
                group.Path = key;
                result.Add(group);
            }
            return result;
        }

        /// <summary>Lists the records to show: top-level records, and the children of expanded groups.</summary>
        private void RefreshDisplayed()
        {
            var list = new List<Record>();
            void Add(Record record)
            {
                list.Add(record);
                if (record is GroupByRecord group && group.IsExpanded)
                    foreach (Record child in group.ChildRecords) Add(child);
            }
            foreach (Record record in Records) Add(record);
            cellPresenters.Clear();
            displayed.Clear();
            foreach (Record record in list) displayed.Add(record);
            headerPresenter.Record = new HeaderRecord(this);
        }

        private void RefreshPresenters()
        {
            if (rebuilding) return;
            cellPresenters.Clear();
            headerPresenter.Build();
            foreach (Record record in displayed)
                (ItemContainerGenerator.ContainerFromItem(record) as RecordPresenter)?.Build();
        }

        internal int DisplayIndexOf(DataRecord record) => displayed.IndexOf(record);

        internal void RegisterCellPresenter(CellValuePresenter presenter) => cellPresenters.Add(presenter);

        internal void OnRecordExpansionChanged(Record record)
        {
            var group = record as GroupByRecord;
            if (group?.Path != null) expandedGroups[group.Path] = group.IsExpanded;
            if (group != null && group.Silent) return;
            RefreshDisplayed();
            if (record.IsExpanded) RecordExpanded?.Invoke(this, new RecordExpandedEventArgs(record));
            else RecordCollapsed?.Invoke(this, new RecordCollapsedEventArgs(record));
        }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RecordPresenter;

        protected override DependencyObject GetContainerForItemOverride() => new DataRecordPresenter();

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is RecordPresenter presenter && item is Record record)
            {
                presenter.ContentTemplate = null;
                presenter.Record = record;
            }
        }

        /// <summary>Shows the record, expanding the groups it is in.</summary>
        public void BringRecordIntoView(Record record)
        {
            if (record == null) return;
            for (Record parent = record.ParentRecord; parent != null; parent = parent.ParentRecord) parent.IsExpanded = true;
            UpdateLayout();
            (ItemContainerGenerator.ContainerFromItem(record) as FrameworkElement)?.BringIntoView();
        }

        /// <summary>The shown records whose rows lie (wholly, or with includePartiallyVisible also in part)
        /// inside the visible area of the grid.</summary>
        public Record[] GetRecordsInView(bool includePartiallyVisible)
        {
            var result = new List<Record>();
            var scroll = Utilities.GetDescendantFromType(this, typeof(ScrollViewer), false) as ScrollViewer;
            if (scroll == null) return result.ToArray();
            var viewport = new Rect(0, 0, scroll.ViewportWidth, scroll.ViewportHeight);
            foreach (Record record in displayed)
            {
                if (!(ItemContainerGenerator.ContainerFromItem(record) is FrameworkElement container) || !container.IsVisible) continue;
                Rect bounds = container.TransformToAncestor(scroll).TransformBounds(new Rect(container.RenderSize));
                bool inView = includePartiallyVisible ? bounds.Bottom > viewport.Top && bounds.Top < viewport.Bottom : bounds.Top >= viewport.Top && bounds.Bottom <= viewport.Bottom;
                if (inView) result.Add(record);
            }
            return result.ToArray();
        }
        #endregion

        #region values
        internal object GetValue(object item, string fieldName)
        {
            if (item == null || fieldName == null) return null;
            return TypeDescriptor.GetProperties(item).Find(fieldName, false)?.GetValue(item);
        }

        internal void SetValue(object item, string fieldName, object value)
        {
            var property = TypeDescriptor.GetProperties(item).Find(fieldName, false);
            if (property == null || property.IsReadOnly) return;
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                Type target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (value is string text && text.Length == 0 && !target.IsValueType) value = null;
                else value = value is string s ? property.Converter.ConvertFromString(null, CultureInfo.CurrentCulture, s) : Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            }
            property.SetValue(item, value);
        }

        private sealed class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null) return y == null ? 0 : -1;
                if (y == null) return 1;
                if (x is string a && y is string b) return string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
                if (x is IComparable c && x.GetType() == y.GetType()) return c.CompareTo(y);
                return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCultureIgnoreCase);
            }
        }
        #endregion

        #region sorting
        /// <summary>Sorts by the field (the other way round when it is sorted already), after asking Sorting.</summary>
        internal void SortByField(Field field)
        {
            var layout = DefaultFieldLayout;
            var current = layout.SortedFields.FirstOrDefault(d => !d.IsGroupBy && d.Name == field.Name);
            var direction = current != null && current.Direction == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            var description = new FieldSortDescription(field.Name, direction, false) { Field = field };
            var args = new SortingEventArgs(field, description);
            Sorting?.Invoke(this, args);
            if (args.Cancel) return;
            foreach (var old in layout.SortedFields.Where(d => !d.IsGroupBy).ToList()) layout.SortedFields.Remove(old);
            layout.SortedFields.Add(description);
            Sorted?.Invoke(this, new SortedEventArgs(description));
        }
        #endregion

        #region selection
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            var source = e.OriginalSource as DependencyObject;
            var cellPresenter = Utilities.GetAncestorFromType(source, typeof(CellValuePresenter), true) as CellValuePresenter;
            if (CellInEditMode != null && cellPresenter?.Cell != CellInEditMode) EndEditMode(true);
            var recordPresenter = Utilities.GetAncestorFromType(source, typeof(RecordPresenter), true) as RecordPresenter;
            if (!(recordPresenter?.Record is DataRecord record)) return;

            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                record.IsSelected = !record.IsSelected;
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0 && activeRecord is DataRecord anchor)
            {
                int from = displayed.IndexOf(anchor), to = displayed.IndexOf(record);
                foreach (var r in displayed.Where((r, i) => i >= Math.Min(from, to) && i <= Math.Max(from, to) && r is DataRecord).ToList())
                    r.IsSelected = true;
            }
            else
            {
                foreach (var r in SelectedItems.Records.ToList()) if (r != record) r.IsSelected = false;
                record.IsSelected = true;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0) ActiveRecord = record;
            if (cellPresenter?.Cell != null) ActiveCell = cellPresenter.Cell;
            if (e.ClickCount == 2 && cellPresenter?.Cell != null) StartEditMode(cellPresenter.Cell);
        }

        internal void OnRecordSelectionChanged(Record record)
        {
            if (record.IsSelected && !SelectedItems.Records.Contains(record)) SelectedItems.Records.Add(record);
            else if (!record.IsSelected && SelectedItems.Records.Contains(record)) SelectedItems.Records.Remove(record);
        }

        internal void OnCellSelectionChanged(Cell cell)
        {
            if (cell.IsSelected && !SelectedItems.Cells.Contains(cell)) SelectedItems.Cells.Add(cell);
            else if (!cell.IsSelected && SelectedItems.Cells.Contains(cell)) SelectedItems.Cells.Remove(cell);
        }

        private void SyncSelection(NotifyCollectionChangedEventArgs e, IEnumerable<object> current)
        {
            if (e.NewItems != null) foreach (Selection.ISelectableItem item in e.NewItems) item.IsSelected = true;
            if (e.OldItems != null) foreach (Selection.ISelectableItem item in e.OldItems) if (!current.Contains(item)) item.IsSelected = false;
            SelectedItemsChanged?.Invoke(this, new SelectedItemsChangedEventArgs());
        }
        #endregion

        #region editing
        private CellValuePresenter PresenterOf(Cell cell) => cellPresenters.FirstOrDefault(p => p.Cell == cell);

        /// <summary>Opens the cell's editor unless the field forbids editing or EditModeStarting cancels.</summary>
        public bool StartEditMode(Cell cell)
        {
            bool? allow = cell.Field.Settings?.AllowEdit ?? cell.Field.Owner?.FieldSettings?.AllowEdit ?? FieldSettings?.AllowEdit;
            if (allow == false || CellInEditMode == cell) return false;
            if (CellInEditMode != null) EndEditMode(true);
            var presenter = PresenterOf(cell);
            if (presenter == null) return false;
            var args = new EditModeStartingEventArgs();
            EditModeStarting?.Invoke(this, args);
            if (args.Cancel) return false;
            CellInEditMode = cell;
            ActiveCell = cell;
            presenter.ShowEditor();
            EditModeStarted?.Invoke(this, new EditModeStartedEventArgs(cell));
            return true;
        }

        /// <summary>Closes the open editor; with accept the typed text becomes the cell's value.</summary>
        public bool EndEditMode(bool accept)
        {
            var cell = CellInEditMode;
            if (cell == null) return false;
            CellInEditMode = null;
            string text = PresenterOf(cell)?.HideEditor();
            if (accept && text != null) CommitText(cell, text);
            EditModeEnded?.Invoke(this, new EditModeEndedEventArgs(cell));
            return true;
        }

        internal void CommitText(Cell cell, string text)
        {
            try { cell.Value = text; }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is InvalidCastException || ex is ArgumentException) { }
        }

        internal void OnCellChanged(Cell cell) => CellChanged?.Invoke(this, new CellChangedEventArgs(cell));
        #endregion

        #region customizations
        /// <summary>Writes the fields' positions, widths and visibility and the sort descriptions as XML.</summary>
        public void SaveCustomizations(Stream stream, bool closeStream)
        {
            var document = new XDocument(WriteCustomizations(DefaultFieldLayout));
            var writer = new StreamWriter(stream);
            document.Save(writer);
            writer.Flush();
            if (closeStream) stream.Close();
        }

        /// <summary>Applies saved customizations, leaving out the kinds named in skip.</summary>
        public void LoadCustomizations(Stream stream, CustomizationType skip)
        {
            ApplyCustomizations(XDocument.Load(stream).Root, ~skip & CustomizationType.All);
        }

        /// <summary>Puts the given kinds of customization back to the layout first shown.</summary>
        public void ClearCustomizations(CustomizationType types)
        {
            if (initialLayout != null) ApplyCustomizations(initialLayout, types);
        }

        private static XElement WriteCustomizations(FieldLayout layout)
        {
            return new XElement("Customizations",
                layout.Fields.Select(f => new XElement("Field",
                    new XAttribute("Name", f.Name ?? string.Empty),
                    new XAttribute("Column", f.Column),
                    new XAttribute("Visibility", f.Visibility),
                    new XAttribute("Width", f.Width.Value.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("Unit", f.Width.UnitType))),
                layout.SortedFields.Select(d => new XElement("Sort",
                    new XAttribute("Field", d.Name ?? string.Empty),
                    new XAttribute("Direction", d.Direction),
                    new XAttribute("GroupBy", d.IsGroupBy))));
        }

        private void ApplyCustomizations(XElement root, CustomizationType types)
        {
            var layout = DefaultFieldLayout;
            foreach (var element in root.Elements("Field"))
            {
                var field = layout.Fields.FirstOrDefault(f => f.Name == (string)element.Attribute("Name"));
                if (field == null) continue;
                if ((types & CustomizationType.FieldPosition) != 0)
                {
                    field.Column = (int)element.Attribute("Column");
                    field.Visibility = (Visibility)Enum.Parse(typeof(Visibility), (string)element.Attribute("Visibility"));
                }
                if ((types & CustomizationType.FieldExtent) != 0)
                    field.Width = new FieldLength(double.Parse((string)element.Attribute("Width"), CultureInfo.InvariantCulture),
                        (FieldLengthUnitType)Enum.Parse(typeof(FieldLengthUnitType), (string)element.Attribute("Unit")));
            }
            if ((types & CustomizationType.GroupingAndSorting) != 0)
            {
                layout.SortedFields.Clear();
                foreach (var element in root.Elements("Sort"))
                    layout.SortedFields.Add(new FieldSortDescription((string)element.Attribute("Field"),
                        (ListSortDirection)Enum.Parse(typeof(ListSortDirection), (string)element.Attribute("Direction")), (bool)element.Attribute("GroupBy")));
            }
        }
        #endregion
    }
}
