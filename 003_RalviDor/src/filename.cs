/*
 * Handles the grid's event callbacks for this user control and defines the small helper types its
 * XAML uses. The expand and collapse handlers keep gbrList as a record of which top-level group
 * rows are open. The size handler saves the grid layout when the data row height changes. The
 * click handlers on the state borders and buttons take a file name from the control's Tag and pass
 * it to OnProcessingKey or to a modal chat window. The tooltip handler fills in a send date, and
 * the nested and top-level types supply a comparer, a date converter, a select-all command and a
 * cached resource dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;

namespace RalviDor
{
    public partial class ucWFGrid : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Nothing is recorded while dontSaveExpandGroup is set, and rows that are not
        /// GroupByRecord instances are ignored.
        /// </summary>
        private void MainGrid_RecordExpanded(object sender, RecordExpandedEventArgs e)
        {
            GroupByRecord thisGroup = e.Record as GroupByRecord;
            if (thisGroup == null || dontSaveExpandGroup)
            {
                return;
            }

            // A top-level group is added only if no entry with an equal Value (by object.Equals)
            // is already in the list.
            if (thisGroup.ParentRecord == null)
            {
                if (!gbrList.Exists(s => object.Equals(s.Value, thisGroup.Value)))
                {
                    gbrList.Add(thisGroup);
                }
                return;
            }

            // Walks up to the root group. For example, expanding a group two levels below root "A"
            // leaves thisGroup as "A".
            while (thisGroup.ParentRecord != null)
            {
                thisGroup = thisGroup.ParentRecord as GroupByRecord;
            }

            // The nested case compares Value.ToString() rather than object.Equals. It drops any
            // entry whose text matches the root and then appends the root, so that root ends up
            // last in the list.
            List<GroupByRecord> remaining = new List<GroupByRecord>();
            foreach (GroupByRecord group in gbrList)
            {
                if (group.Value.ToString() != thisGroup.Value.ToString())
                {
                    remaining.Add(group);
                }
            }
            gbrList.Clear();
            gbrList = remaining;
            gbrList.Add(thisGroup);
        }

        /// <summary>
        /// Only top-level groups are removed, matched by Value. Collapsing a nested group leaves
        /// gbrList unchanged.
        /// </summary>
        private void MainGrid_RecordCollapsed(object sender, RecordCollapsedEventArgs e)
        {
            GroupByRecord thisGroup = e.Record as GroupByRecord;
            if (thisGroup != null && thisGroup.ParentRecord == null)
            {
                gbrList.RemoveAll(s => object.Equals(s.Value, thisGroup.Value));
            }
        }

        private void BorderDictationState_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void MainGrid_Sorting(object sender, SortingEventArgs e)
        {
            MessageBox.Show(e.SortDescription.FieldName);
        }

        /// <summary>
        /// Sorting is applied once the grid has loaded, with a trace entry written before and after
        /// it.
        /// </summary>
        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 7.1 Sortierung", false);
            SetSorting();
            DebugFile.SetDebugText(debugName, 16, "InitializeGridView", "Step 7.2 Sortierung", false);
        }

        /// <summary>
        /// Reacts only to height changes on a RecordPresenter whose data item is a DictationList.
        /// </summary>
        private void DataRecordPresenter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.HeightChanged)
            {
                return;
            }

            RecordPresenter presenter = sender as RecordPresenter;
            if (presenter == null)
            {
                return;
            }

            DataRecord record = presenter.Record as DataRecord;
            DictationList item = record.DataItem as DictationList;
            if (item == null)
            {
                return;
            }

            // Rows whose DictationStatus is null mark the event handled and do not change the
            // stored height.
            if (item.DictationStatus == null)
            {
                e.Handled = true;
                return;
            }

            // While gridRowHeight is -1, the new height is only stored. After that, a different
            // height is stored and the layout is saved. For example, with 22 stored and a row
            // resized to 30, gridRowHeight becomes 30 and SaveGridLayout(MainGrid) runs.
            if (gridRowHeight != -1d && e.NewSize.Height != gridRowHeight)
            {
                gridRowHeight = e.NewSize.Height;
                SaveGridLayout(MainGrid);
                return;
            }

            gridRowHeight = e.NewSize.Height;
        }

        /// <summary>
        /// The border's Tag holds the file name that is sent with LoadFile. The event is marked
        /// handled only when a Tag is present.
        /// </summary>
        private void BorderDictationState_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = (Border)sender;
            if (border.Tag != null)
            {
                OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.LoadFile, border.Tag.ToString());
                e.Handled = true;
            }
        }

        /// <summary>
        /// Unlike the border version, this marks the click handled even when Tag is null.
        /// </summary>
        private void ButtonDictationState_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button button = (Button)sender;
            if (button.Tag != null)
            {
                OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.LoadFile, button.Tag.ToString());
            }
            e.Handled = true;
        }

        private void BorderAutoWriteChatState_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = (Border)sender;
            if (border.Tag != null)
            {
                OpenChatDialog(border.Tag.ToString());
            }
            e.Handled = true;
        }

        private void ButtonAutoWriteChatState_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button button = (Button)sender;
            if (button.Tag != null)
            {
                OpenChatDialog(button.Tag.ToString());
            }
            e.Handled = true;
        }

        /// <summary>
        /// The value returned by PauseFolderCheck is kept in resumeFolderCheck and handed back to
        /// ResumeFolderCheck after ShowModal returns. This keeps the folder check paused for the
        /// whole time the chat window is shown.
        /// </summary>
        private void OpenChatDialog(string thisTag)
        {
            resumeFolderCheck = GridViewHelper.PauseFolderCheck(ProcessingKey);
            string fileName = thisTag.ToString();
            ChatMessageWindow chatWindow = new ChatMessageWindow();
            chatWindow.ShowModal(ValreRiaIni.TypistShortcut, fileName);
            GridViewHelper.ResumeFolderCheck(ProcessingKey, resumeFolderCheck);
        }

        private void ButtonDeleteDictationState_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button button = (Button)sender;
            if (button.Tag != null)
            {
                DeleteThisDictation(button.Tag.ToString());
            }
            e.Handled = true;
        }

        private void BorderDeleteDictationState_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = (Border)sender;
            if (border.Tag != null)
            {
                DeleteThisDictation(border.Tag.ToString());
            }
            e.Handled = true;
        }

        /// <summary>
        /// The file name is wrapped in a one-item list because the Selected_Loeschen key is sent
        /// with a list of file names.
        /// </summary>
        private void DeleteThisDictation(string fileName)
        {
            List<string> fileNames = new List<string>();
            fileNames.Add(fileName);
            OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.Selected_Loeschen, fileNames);
        }

        /// <summary>
        /// The sender is a Rectangle inside a Grid in a Button's template. That Button's Tag is the
        /// file name used to find the matching DictationList entry.
        /// </summary>
        private void ButtonDictationState_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            Rectangle rectangle = sender as Rectangle;
            if (rectangle == null)
            {
                return;
            }

            Grid parentGrid = rectangle.Parent as Grid;
            if (parentGrid == null)
            {
                return;
            }

            Button thisButton = parentGrid.TemplatedParent as Button;
            if (thisButton == null || thisButton.Tag == null)
            {
                return;
            }

            IEnumerable<DictationList> matches = dictationList.Where(s => s.Filename == thisButton.Tag.ToString());
            // The "#1#" placeholder is replaced only while the tooltip still contains it. Because
            // the tooltip is overwritten here, the substitution happens the first time it opens.
            if (matches.Count() > 0 && rectangle.ToolTip.ToString().IndexOf("#1#") > -1)
            {
                if (matches.First().SendDate != "")
                {
                    rectangle.ToolTip = rectangle.ToolTip.ToString().Replace("#1#", Localization.ucWFGrid.ToolTipReplaceAt + " " + matches.First().SendDate);
                    return;
                }
                // When SendDate is empty, the placeholder and its leading space are removed
                // instead.
                rectangle.ToolTip = rectangle.ToolTip.ToString().Replace(" #1#", "");
            }
        }

        /// <summary>
        /// Flips btnChangePath.Tag between "1" and "0", where any value other than "1" becomes "1".
        /// The new value is then sent with LaptopModus.
        /// </summary>
        private void borderBtnChange_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (btnChangePath.Tag.ToString() == "1")
            {
                btnChangePath.Tag = "0";
            }
            else
            {
                btnChangePath.Tag = "1";
            }
            OnProcessingKey(GridViewHelper.ProcessingWFGridKeys.LaptopModus, btnChangePath.Tag.ToString());
        }

        /// <summary>
        /// Wraps an XmlDataProvider and raises PropertyChanged for XMLData on every set, including
        /// the one in the constructor.
        /// </summary>
        public class XamGridData : INotifyPropertyChanged
        {
            private XmlDataProvider _xmlData;

            public event PropertyChangedEventHandler PropertyChanged;

            public XmlDataProvider XMLData
            {
                get
                {
                    return _xmlData;
                }
                set
                {
                    _xmlData = value;
                    OnPropertyChanged("XMLData");
                }
            }

            public XamGridData(XmlDataProvider xmlData)
            {
                XMLData = xmlData;
            }

            protected void OnPropertyChanged(string name)
            {
                // The handler is copied to a local variable, so an unsubscribe between the null
                // check and the call cannot leave it null.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
        }

        /// <summary>
        /// Two entries are equal when Filename, attachment count and AutoWriteChat all match.
        /// Hashing on Filename alone stays consistent, because equal items always share a Filename.
        /// </summary>
        internal class DictationListComparer : IEqualityComparer<DictationList>
        {
            public bool Equals(DictationList x, DictationList y)
            {
                return x.Filename == y.Filename
                    && x.Attachment.Count == y.Attachment.Count
                    && x.AutoWriteChat == y.AutoWriteChat;
            }

            public int GetHashCode(DictationList obj)
            {
                return obj.Filename.GetHashCode();
            }
        }

        private enum MenuKeys
        {
            Print = 0,
            Delete = 1,
            SendToFinished = 2,
            Select = 3,
            EMail = 4,
        }
    }

    /// <summary>
    /// Formats DateTime values as "yyyy-MM-dd HH:mm:ss" no matter what culture is passed in. Any
    /// other value returns Binding.DoNothing, so the bound target keeps its current value.
    /// </summary>
    public class DateTimeFormat : IValueConverter
    {
        public object Convert(object v, Type t, object p, CultureInfo c)
        {
            if (v is DateTime)
            {
                return System.Convert.ToDateTime(v).ToString("yyyy-MM-dd HH:mm:ss");
            }
            return Binding.DoNothing;
        }

        /// <summary>
        /// The converter is one-way only.
        /// </summary>
        public object ConvertBack(object v, Type t, object p, CultureInfo c)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The command can always execute. Its CanExecuteChanged subscribers are forwarded to
    /// CommandManager.RequerySuggested, so WPF re-queries them whenever input changes.
    /// </summary>
    public class MyCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// The command parameter must be the XamDataPresenter whose top-level records are to be
        /// selected.
        /// </summary>
        public void Execute(object parameter)
        {
            IterateRecords((parameter as XamDataPresenter).Records);
        }

        /// <summary>
        /// Group records are not selected themselves, but their direct child records are, one level
        /// deep only.
        /// </summary>
        public void IterateRecords(RecordCollectionBase records)
        {
            foreach (Record record in records)
            {
                GroupByRecord group = record as GroupByRecord;
                if (group != null)
                {
                    foreach (Record child in group.ChildRecords)
                    {
                        child.IsSelected = true;
                    }
                    continue;
                }

                record.IsSelected = true;
                // The record whose Index equals the last record's Index also becomes the active
                // record. Last() is evaluated again on each pass.
                if (record.Index == records.Last().Index)
                {
                    record.IsActive = true;
                }
            }
        }
    }

    /// <summary>
    /// A static cache keyed by Uri lets every instance pointing at the same source reuse one loaded
    /// dictionary.
    /// </summary>
    public class SharedResourceDictionary : ResourceDictionary
    {
        public static Dictionary<Uri, ResourceDictionary> _sharedDictionaries = new Dictionary<Uri, ResourceDictionary>();

        private Uri _sourceUri;

        public new Uri Source
        {
            get
            {
                return _sourceUri;
            }
            set
            {
                _sourceUri = value;
                // The first set for a Uri loads it through Application.LoadComponent. Later sets
                // reuse the cached instance, and its contents are copied into this dictionary.
                if (!_sharedDictionaries.ContainsKey(value))
                {
                    ResourceDictionary loaded = (ResourceDictionary)Application.LoadComponent(value);
                    _sharedDictionaries.Add(value, loaded);
                }
                CopyInto(this, _sharedDictionaries[value]);
            }
        }

        /// <summary>
        /// Recursively rebuilds each merged dictionary as a fresh ResourceDictionary before adding
        /// the top-level entries. Each entry value is the same object reference as in the cached
        /// original.
        /// </summary>
        private static void CopyInto(ResourceDictionary copy, ResourceDictionary original)
        {
            foreach (ResourceDictionary merged in original.MergedDictionaries)
            {
                ResourceDictionary mergedCopy = new ResourceDictionary();
                CopyInto(mergedCopy, merged);
                copy.MergedDictionaries.Add(mergedCopy);
            }
            foreach (DictionaryEntry entry in original)
            {
                copy.Add(entry.Key, entry.Value);
            }
        }
    }
}
