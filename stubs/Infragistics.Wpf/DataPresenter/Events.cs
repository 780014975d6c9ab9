// Stand-in for the Infragistics WPF DataPresenter (not served by any registry here): the arguments
// of the data presenter's events, with the values their handlers read.
using System;
using System.ComponentModel;

namespace Infragistics.Windows.DataPresenter.Events
{
    /// <summary>
    /// These derive from EventArgs here, while the DataPresenter's own event arguments are routed
    /// event arguments, so none carries OriginalSource or routing.
    /// </summary>
    public class CellChangedEventArgs : EventArgs
    {
        public CellChangedEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; }
    }

    public class EditModeStartingEventArgs : CancelEventArgs
    {
    }

    public class EditModeStartedEventArgs : EventArgs
    {
        public EditModeStartedEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; }
    }

    public class EditModeEndedEventArgs : EventArgs
    {
        public EditModeEndedEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; }
        public bool Handled { get; set; }
    }

    /// <summary>Never raised: the stand-in has no field chooser to open.</summary>
    public class FieldChooserOpeningEventArgs : EventArgs
    {
        public FieldChooser FieldChooser { get; }
    }

    public class FieldLayoutInitializedEventArgs : EventArgs
    {
    }

    public class FieldPositionChangedEventArgs : EventArgs
    {
    }

    public class GroupedEventArgs : EventArgs
    {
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
        public SortedEventArgs(FieldSortDescription sortDescription) { SortDescription = sortDescription; }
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
    }
}
