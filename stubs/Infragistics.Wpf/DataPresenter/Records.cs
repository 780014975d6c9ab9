// Stand-in for the Infragistics WPF DataPresenter (not served by any registry here): the records a
// data presenter makes from its data source, their cells, and the selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Infragistics.Windows.Selection;

namespace Infragistics.Windows.DataPresenter
{
    public enum RecordType { DataRecord, GroupByField, HeaderRecord, SummaryRecord }

    public abstract class Record : ISelectableItem, INotifyPropertyChanged
    {
        private bool isSelected, isActive, isExpanded;

        protected Record(XamDataPresenter presenter)
        {
            DataPresenter = presenter;
        }

        public XamDataPresenter DataPresenter { get; }
        public abstract RecordType RecordType { get; }
        public bool IsDataRecord => this is DataRecord;
        public Record ParentRecord { get; internal set; }
        public FieldLayout FieldLayout => DataPresenter?.DefaultFieldLayout;

        /// <summary>The record's position among its siblings.</summary>
        public int Index => ParentRecord is GroupByRecord g ? g.ChildRecords.IndexOf(this) : DataPresenter != null ? DataPresenter.Records.IndexOf(this) : -1;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                DataPresenter?.OnRecordSelectionChanged(this);
                Changed();
            }
        }

        public bool IsActive
        {
            get => isActive;
            set
            {
                if (isActive == value) return;
                if (value && DataPresenter != null) DataPresenter.ActiveRecord = this;
                else if (!value && DataPresenter != null && DataPresenter.ActiveRecord == this) DataPresenter.ActiveRecord = null;
                else SetActive(value);
            }
        }

        internal void SetActive(bool value)
        {
            if (isActive == value) return;
            isActive = value;
            Changed(nameof(IsActive));
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded == value) return;
                isExpanded = value;
                Changed();
                DataPresenter?.OnRecordExpansionChanged(this);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void Changed([CallerMemberName] string property = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }

    public class DataRecord : Record
    {
        internal DataRecord(XamDataPresenter presenter, object dataItem) : base(presenter)
        {
            DataItem = dataItem;
            Cells = new CellCollection(this);
        }

        public override RecordType RecordType => RecordType.DataRecord;
        public object DataItem { get; }
        public CellCollection Cells { get; }
    }

    /// <summary>The record over the data records that share one value of a grouped field.</summary>
    public class GroupByRecord : Record
    {
        internal GroupByRecord(XamDataPresenter presenter, Field field, object value) : base(presenter)
        {
            GroupByField = field;
            Value = value;
        }

        public override RecordType RecordType => RecordType.GroupByField;
        public Field GroupByField { get; }
        public object Value { get; }
        public RecordCollection ChildRecords { get; } = new RecordCollection();

        /// <summary>The group's values from the top group down, which keeps its expansion across rebuilds.</summary>
        internal string Path { get; set; }
        internal bool Silent { get; private set; }

        internal void SetExpandedSilently()
        {
            Silent = true;
            IsExpanded = true;
            Silent = false;
        }

        /// <summary>The group row's text: the value and the number of records in it.</summary>
        public string Description
        {
            get
            {
                int count = ChildRecords.Count;
                string format = Resources.Customizer.GetCustomizedString(count == 1 ? "GroupByDescription_Format_OneChild" : "GroupByDescription_Format_NotOneChild");
                if (format != null)
                {
                    try { return string.Format(format, Value, count); }
                    catch (FormatException) { }
                }
                return (Value ?? string.Empty) + " (" + count + ")";
            }
        }
    }

    /// <summary>The record that the field labels are shown in.</summary>
    public class HeaderRecord : Record
    {
        internal HeaderRecord(XamDataPresenter presenter) : base(presenter) { }
        public override RecordType RecordType => RecordType.HeaderRecord;
    }

    public abstract class RecordCollectionBase : IEnumerable<Record>
    {
        internal readonly List<Record> Items = new List<Record>();

        public int Count => Items.Count;
        public Record this[int index] => Items[index];
        public int IndexOf(Record record) => Items.IndexOf(record);
        public bool Contains(Record record) => Items.Contains(record);
        public IEnumerator<Record> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    public class RecordCollection : RecordCollectionBase
    {
        internal void Add(Record record) => Items.Add(record);
        internal void Clear() => Items.Clear();
    }

    /// <summary>The top-level records while a field is grouped (the stand-in keeps one RecordCollection).</summary>
    public class GroupByRecordCollection : RecordCollection
    {
    }

    public class Cell : ISelectableItem, INotifyPropertyChanged
    {
        private bool isSelected;

        internal Cell(DataRecord record, Field field)
        {
            Record = record;
            Field = field;
        }

        public DataRecord Record { get; }
        public Field Field { get; }

        /// <summary>The data item's value of the field; setting it writes the data item.</summary>
        public object Value
        {
            get => Record.DataPresenter.GetValue(Record.DataItem, Field.Name);
            set
            {
                if (Equals(Value, value)) return;
                Record.DataPresenter.SetValue(Record.DataItem, Field.Name, value);
                IsDataChanged = true;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                Record.DataPresenter.OnCellChanged(this);
            }
        }

        /// <summary>True once the cell's value was changed through the presenter.</summary>
        public bool IsDataChanged { get; internal set; }

        public bool IsActive => Record.DataPresenter.ActiveCell == this;

        public bool IsInEditMode => Record.DataPresenter.CellInEditMode == this;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                Record.DataPresenter.OnCellSelectionChanged(this);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        /// <summary>Ends this cell's edit, keeping what was typed.</summary>
        public bool EndEditMode() => !IsInEditMode || Record.DataPresenter.EndEditMode(true);

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class CellCollection : IEnumerable<Cell>
    {
        private readonly DataRecord record;
        private readonly Dictionary<Field, Cell> cells = new Dictionary<Field, Cell>();

        internal CellCollection(DataRecord record) { this.record = record; }

        public Cell this[Field field]
        {
            get
            {
                if (!cells.TryGetValue(field, out Cell cell))
                    cells[field] = cell = new Cell(record, field);
                return cell;
            }
        }

        public Cell this[string fieldName] => this[record.FieldLayout.Fields[fieldName]];

        public IEnumerator<Cell> GetEnumerator() => record.FieldLayout.Fields.Select(f => this[f]).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Gives the data records that pass the presenter's filter.</summary>
    public class RecordManager
    {
        private readonly XamDataPresenter presenter;

        internal RecordManager(XamDataPresenter presenter) { this.presenter = presenter; }

        /// <summary>
        /// Returns every data record in sorted order, because this stub has no record filters. In
        /// Infragistics, records that a record filter excludes are left out.
        /// </summary>
        public IEnumerable<DataRecord> GetFilteredInDataRecords() => presenter.AllDataRecords;
    }

    public class SelectedRecordCollection : ObservableCollection<Record>
    {
        /// <summary>Selects the records too; with clearExisting the earlier selection goes first.</summary>
        public void AddRange(Record[] records, bool clearExisting, bool select)
        {
            if (clearExisting) Clear();
            foreach (Record record in records)
                if (!Contains(record)) Add(record);
        }
    }

    public class SelectedCellCollection : ObservableCollection<Cell>
    {
    }

    /// <summary>The presenter's selected records and cells.</summary>
    public class SelectedItemHolder : IEnumerable<ISelectableItem>
    {
        public SelectedRecordCollection Records { get; } = new SelectedRecordCollection();
        public SelectedCellCollection Cells { get; } = new SelectedCellCollection();

        public int Count => Records.Count + Cells.Count;

        public IEnumerator<ISelectableItem> GetEnumerator() => Records.Cast<ISelectableItem>().Concat(Cells).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
