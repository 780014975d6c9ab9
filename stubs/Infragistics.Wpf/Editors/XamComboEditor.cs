// Stand-in for the Infragistics WPF Editors (not served by any registry here): a combo box editor
// on the WPF ComboBox whose items come from a ComboBoxItemsProvider.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Editors.Events;

namespace Infragistics.Windows.Editors
{
    /// <summary>An item of a combo editor: the value it stands for and the text it shows.</summary>
    public class ComboBoxDataItem
    {
        public ComboBoxDataItem(object value, string displayText)
        {
            Value = value;
            DisplayText = displayText;
        }

        public object Value { get; set; }
        public string DisplayText { get; set; }

        public override string ToString() => DisplayText;
    }

    /// <summary>The item list that one or more combo editors show.</summary>
    public class ComboBoxItemsProvider
    {
        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();
    }

    public class XamComboEditor : ComboBox
    {
        public static readonly DependencyProperty ItemsProviderProperty = DependencyProperty.Register(
            nameof(ItemsProvider), typeof(ComboBoxItemsProvider), typeof(XamComboEditor),
            new PropertyMetadata(null, (d, e) => ((XamComboEditor)d).ItemsSource = ((ComboBoxItemsProvider)e.NewValue)?.Items));

        private object itemAtEditStart;
        private bool inEditMode;

        public XamComboEditor()
        {
            DisplayMemberPath = nameof(ComboBoxDataItem.DisplayText);
        }

        public ComboBoxItemsProvider ItemsProvider
        {
            get => (ComboBoxItemsProvider)GetValue(ItemsProviderProperty);
            set => SetValue(ItemsProviderProperty, value);
        }

        /// <summary>The Value of the selected ComboBoxDataItem (or the selected item itself).</summary>
        public object Value
        {
            get => SelectedItem is ComboBoxDataItem data ? data.Value : SelectedItem;
            set
            {
                foreach (object item in Items)
                    if (Equals(item is ComboBoxDataItem data ? data.Value : item, value)) { SelectedItem = item; return; }
                SelectedItem = null;
            }
        }

        public bool IsInEditMode => inEditMode;

        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;
        public event EventHandler<EditModeStartingEventArgs> EditModeStarting;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            object newItem = e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
            SelectedItemChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(oldItem, newItem));
        }

        /// <summary>Opening the list starts edit mode, which EditModeStarting may refuse.</summary>
        protected override void OnDropDownOpened(EventArgs e)
        {
            if (!inEditMode)
            {
                var args = new EditModeStartingEventArgs { Source = this };
                EditModeStarting?.Invoke(this, args);
                if (args.Cancel)
                {
                    IsDropDownOpen = false;
                    return;
                }
                inEditMode = true;
                itemAtEditStart = SelectedItem;
            }
            base.OnDropDownOpened(e);
        }

        /// <summary>Leaves edit mode; without acceptChanges the selection goes back to what it was.</summary>
        public bool EndEditMode(bool acceptChanges, bool force)
        {
            if (!inEditMode && !force) return false;
            if (inEditMode && !acceptChanges) SelectedItem = itemAtEditStart;
            inEditMode = false;
            IsDropDownOpen = false;
            return true;
        }
    }
}

namespace Infragistics.Windows.Editors.Events
{
    public class EditModeStartingEventArgs : RoutedEventArgs
    {
        public bool Cancel { get; set; }
    }
}
