// Stand-in for the Infragistics WPF DataPresenter (not served by any registry here): the arguments
// of the data presenter's events.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Infragistics.Windows.DataPresenter.Events
{
    public class CellChangedEventArgs : EventArgs
    {
        public CellChangedEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; }
    }

    public class EditModeStartingEventArgs : CancelEventArgs
    {
        public EditModeStartingEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; }
    }

    public class EditModeStartedEventArgs : EventArgs
    {
        public EditModeStartedEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; }
    }

    public class EditModeEndedEventArgs : EventArgs
    {
        public EditModeEndedEventArgs(Cell cell, bool changesAccepted)
        {
            Cell = cell;
            ChangesAccepted = changesAccepted;
        }
        public Cell Cell { get; }
        public bool ChangesAccepted { get; }
        public bool Handled { get; set; }
    }

    public class FieldChooserOpeningEventArgs : EventArgs
    {
        public FieldChooserOpeningEventArgs(FieldChooser fieldChooser) { FieldChooser = fieldChooser; }
        public FieldChooser FieldChooser { get; }
    }

    public class FieldLayoutInitializedEventArgs : EventArgs
    {
        public FieldLayoutInitializedEventArgs(FieldLayout fieldLayout) { FieldLayout = fieldLayout; }
        public FieldLayout FieldLayout { get; }
    }

    public class FieldPositionChangedEventArgs : EventArgs
    {
        public FieldPositionChangedEventArgs(Field field) { Field = field; }
        public Field Field { get; }
    }

    public class GroupedEventArgs : EventArgs
    {
        public GroupedEventArgs(IList<FieldSortDescription> groups) { Groups = groups; }
        public IList<FieldSortDescription> Groups { get; }
    }

    public class SortingEventArgs : CancelEventArgs
    {
        public SortingEventArgs(Field field, FieldSortDescription sortDescription)
        {
            Field = field;
            SortDescription = sortDescription;
        }
        public Field Field { get; }
        public FieldSortDescription SortDescription { get; }
    }

    public class SortedEventArgs : EventArgs
    {
        public SortedEventArgs(Field field, FieldSortDescription sortDescription)
        {
            Field = field;
            SortDescription = sortDescription;
        }
        public Field Field { get; }
        public FieldSortDescription SortDescription { get; }
    }

    public class RecordExpandedEventArgs : EventArgs
    {
        public RecordExpandedEventArgs(Record record) { Record = record; }
        public Record Record { get; }
    }

    public class RecordCollapsedEventArgs : EventArgs
    {
        public RecordCollapsedEventArgs(Record record) { Record = record; }
        public Record Record { get; }
    }

    public class SelectedItemsChangedEventArgs : EventArgs
    {
        public SelectedItemsChangedEventArgs(Type type) { Type = type; }
        /// <summary>The kind of item whose selection changed (Record or Cell).</summary>
        public Type Type { get; }
    }
}
