// Stand-in for the Infragistics WPF XamDataTree (not served by any registry here): a tree on the WPF
// TreeView. Each data item becomes a XamDataTreeNode; the NodeLayout whose TargetTypeName is the
// item's type name gives its templates, and a property of the item named like the Key of another
// layout gives its child items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Menus
{
    public enum TreeSelectionType { None, Single, Multiple }

    public class TreeEditingSettings
    {
        public bool AllowEditing { get; set; }
    }

    public class TreeSelectionSettings
    {
        public TreeSelectionType NodeSelection { get; set; } = TreeSelectionType.Single;
    }

    public class NodeLayout
    {
        /// <summary>The name of the parent item's property that holds items of this layout.</summary>
        public string Key { get; set; }
        /// <summary>The type name of the items this layout shows.</summary>
        public string TargetTypeName { get; set; }
        public string DisplayMemberPath { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate EditorTemplate { get; set; }
    }

    public class NodeLayoutCollection : ObservableCollection<NodeLayout>
    {
    }

    public class InitializeNodeEventArgs : EventArgs
    {
        public InitializeNodeEventArgs(XamDataTreeNode node) { Node = node; }
        public XamDataTreeNode Node { get; }
    }

    public class XamDataTreeNodesCollection : ReadOnlyObservableCollection<XamDataTreeNode>
    {
        internal XamDataTreeNodesCollection(ObservableCollection<XamDataTreeNode> list) : base(list) { }
    }

    public class XamDataTreeNode : INotifyPropertyChanged
    {
        private readonly XamDataTree tree;
        private readonly ObservableCollection<XamDataTreeNode> children = new ObservableCollection<XamDataTreeNode>();
        private IEnumerable childSource;
        private bool isSelected, isActive, isExpanded, isEditing;
        private object valueAtEditStart;

        internal XamDataTreeNode(XamDataTree tree, object data, XamDataTreeNode parent)
        {
            this.tree = tree;
            Data = data;
            Parent = parent;
            Nodes = new XamDataTreeNodesCollection(children);
        }

        public object Data { get; }
        public XamDataTreeNode Parent { get; }
        public XamDataTreeNodeControl Control { get; internal set; }
        public NodeLayout NodeLayout => tree.LayoutFor(Data);

        public XamDataTreeNodesCollection Nodes
        {
            get
            {
                SyncChildren();
                return nodes;
            }
            private set => nodes = value;
        }
        private XamDataTreeNodesCollection nodes;

        public bool HasChildren => Nodes.Count > 0;

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded == value) return;
                isExpanded = value;
                if (Control != null) Control.IsExpanded = value;
                Changed(nameof(IsExpanded));
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                if (Control != null) Control.IsSelected = value;
                tree.OnNodeSelectionChanged(this);
                Changed(nameof(IsSelected));
            }
        }

        public bool IsActive
        {
            get => isActive;
            set
            {
                if (isActive == value) return;
                if (value) tree.ActiveNode = this;
                else if (tree.ActiveNode == this) tree.ActiveNode = null;
            }
        }

        internal void SetActive(bool value)
        {
            isActive = value;
            Changed(nameof(IsActive));
        }

        public bool IsEditing => isEditing;

        internal void SetEditing(bool value, bool acceptChanges)
        {
            var member = NodeLayout?.DisplayMemberPath;
            var property = member != null && Data != null ? TypeDescriptor.GetProperties(Data).Find(member, false) : null;
            if (value) valueAtEditStart = property?.GetValue(Data);
            else if (!acceptChanges && property != null && !property.IsReadOnly) property.SetValue(Data, valueAtEditStart);
            isEditing = value;
            Control?.ApplyTemplates();
            Changed(nameof(IsEditing));
        }

        /// <summary>Brings the node list in line with the data item's child items.</summary>
        internal void SyncChildren()
        {
            IEnumerable source = tree.ChildItemsOf(Data);
            if (!ReferenceEquals(source, childSource))
            {
                if (childSource is INotifyCollectionChanged oldNotify) oldNotify.CollectionChanged -= OnChildItemsChanged;
                childSource = source;
                if (childSource is INotifyCollectionChanged newNotify) newNotify.CollectionChanged += OnChildItemsChanged;
            }
            tree.Sync(children, source, this);
        }

        private void OnChildItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => tree.Sync(children, childSource, this);

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }

    /// <summary>The element that shows a node; its header is the node, so templates bind Data.*.</summary>
    public class XamDataTreeNodeControl : TreeViewItem
    {
        private XamDataTreeNode node;

        public XamDataTreeNode Node
        {
            get => node;
            internal set
            {
                node = value;
                node.Control = this;
                Header = node;
                ItemsSource = node.Nodes;
                IsExpanded = node.IsExpanded;
                IsSelected = node.IsSelected;
                ApplyTemplates();
            }
        }

        internal void ApplyTemplates()
        {
            var layout = node?.NodeLayout;
            if (layout == null) { HeaderTemplate = null; return; }
            HeaderTemplate = node.IsEditing && layout.EditorTemplate != null ? layout.EditorTemplate : layout.ItemTemplate;
            if (HeaderTemplate == null && layout.DisplayMemberPath != null)
                HeaderTemplate = XamDataTree.TextTemplate(layout.DisplayMemberPath);
        }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is XamDataTreeNodeControl;
        protected override DependencyObject GetContainerForItemOverride() => new XamDataTreeNodeControl();

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is XamDataTreeNodeControl control && item is XamDataTreeNode child) control.Node = child;
        }

        protected override void OnExpanded(RoutedEventArgs e)
        {
            base.OnExpanded(e);
            if (node != null && e.OriginalSource == this) node.IsExpanded = true;
        }

        protected override void OnCollapsed(RoutedEventArgs e)
        {
            base.OnCollapsed(e);
            if (node != null && e.OriginalSource == this) node.IsExpanded = false;
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            if (node != null && e.OriginalSource == this)
            {
                node.IsSelected = true;
                node.IsActive = true;
            }
        }

        protected override void OnUnselected(RoutedEventArgs e)
        {
            base.OnUnselected(e);
            if (node != null && e.OriginalSource == this) node.IsSelected = false;
        }
    }

    /// <summary>
    /// Built on the WPF TreeView, so it also carries TreeView members such as Items and
    /// SelectedItem, which the Infragistics XamDataTree does not offer.
    /// </summary>
    public class XamDataTree : TreeView
    {
        private readonly ObservableCollection<XamDataTreeNode> rootNodes = new ObservableCollection<XamDataTreeNode>();
        private XamDataTreeNode activeNode;

        public XamDataTree()
        {
            Nodes = new XamDataTreeNodesCollection(rootNodes);
        }

        public TreeEditingSettings EditingSettings { get; set; } = new TreeEditingSettings();
        public TreeSelectionSettings SelectionSettings { get; set; } = new TreeSelectionSettings();
        public NodeLayoutCollection GlobalNodeLayouts { get; } = new NodeLayoutCollection();
        public XamDataTreeNodesCollection Nodes { get; }

        public event EventHandler<InitializeNodeEventArgs> InitializeNode;

        /// <summary>The data of the selected nodes.</summary>
        public object[] SelectedDataItems => AllNodes(rootNodes).Where(n => n.IsSelected).Select(n => n.Data).ToArray();

        public XamDataTreeNode ActiveNode
        {
            get => activeNode;
            set
            {
                if (activeNode == value) return;
                activeNode?.SetActive(false);
                activeNode = value;
                activeNode?.SetActive(true);
            }
        }

        internal NodeLayout LayoutFor(object data) =>
            data == null ? null : GlobalNodeLayouts.FirstOrDefault(l => l.TargetTypeName == data.GetType().Name) ?? GlobalNodeLayouts.FirstOrDefault(l => l.TargetTypeName == null);

        /// <summary>The items of the first property of data whose name is the Key of a layout.</summary>
        internal IEnumerable ChildItemsOf(object data)
        {
            if (data == null) return null;
            var properties = TypeDescriptor.GetProperties(data);
            foreach (NodeLayout layout in GlobalNodeLayouts)
            {
                var property = layout.Key != null ? properties.Find(layout.Key, false) : null;
                if (property != null && typeof(IEnumerable).IsAssignableFrom(property.PropertyType) && property.PropertyType != typeof(string))
                    return property.GetValue(data) as IEnumerable;
            }
            return null;
        }

        internal static DataTemplate TextTemplate(string path)
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Data." + path));
            return new DataTemplate { VisualTree = text };
        }

        /// <summary>Makes the node list match the items, keeping the nodes of items still there.</summary>
        internal void Sync(ObservableCollection<XamDataTreeNode> nodes, IEnumerable items, XamDataTreeNode parent)
        {
            var wanted = items?.Cast<object>().ToList() ?? new List<object>();
            var existing = nodes.ToList();
            nodes.Clear();
            foreach (object item in wanted)
            {
                var node = existing.FirstOrDefault(n => ReferenceEquals(n.Data, item));
                bool created = node == null;
                if (created) node = new XamDataTreeNode(this, item, parent);
                nodes.Add(node);
                if (created) InitializeNode?.Invoke(this, new InitializeNodeEventArgs(node));
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldNotify) oldNotify.CollectionChanged -= OnSourceChanged;
            if (newValue is INotifyCollectionChanged newNotify) newNotify.CollectionChanged += OnSourceChanged;
            source = newValue;
            base.OnItemsSourceChanged(oldValue, newValue);
            Refresh();
        }
        private IEnumerable source;

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        /// <summary>Makes the nodes anew from the items and shows them.</summary>
        public void Refresh()
        {
            Sync(rootNodes, source, null);
            foreach (var node in AllNodes(rootNodes).ToList()) node.Control?.ApplyTemplates();
            Items.Refresh();
        }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is XamDataTreeNodeControl;
        protected override DependencyObject GetContainerForItemOverride() => new XamDataTreeNodeControl();

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var node = rootNodes.FirstOrDefault(n => ReferenceEquals(n.Data, item));
            if (element is XamDataTreeNodeControl control && node != null) control.Node = node;
        }

        internal void OnNodeSelectionChanged(XamDataTreeNode node)
        {
            // In Multiple mode the WPF TreeView underneath still unselects the previously selected
            // element, and that clears its node's IsSelected, so users cannot pick several nodes
            // here as they can in the XamDataTree.
            if (!node.IsSelected || SelectionSettings?.NodeSelection == TreeSelectionType.Multiple) return;
            foreach (var other in AllNodes(rootNodes).Where(n => n != node && n.IsSelected).ToList()) other.IsSelected = false;
        }

        /// <summary>Expands the node's parents and scrolls its element into view.</summary>
        public void ScrollNodeIntoView(XamDataTreeNode node)
        {
            if (node == null) return;
            for (var parent = node.Parent; parent != null; parent = parent.Parent) parent.IsExpanded = true;
            UpdateLayout();
            node.Control?.BringIntoView();
        }

        /// <summary>Shows the node's editor template, where editing is allowed.</summary>
        public bool EnterEditMode(XamDataTreeNode node)
        {
            // No NodeEnteringEditMode or NodeEnteredEditMode event is raised here, unlike the
            // XamDataTree, so no handler can cancel the edit.
            if (node == null || EditingSettings?.AllowEditing != true) return false;
            ExitEditMode(true);
            node.SetEditing(true, true);
            return true;
        }

        /// <summary>Closes the open editor; without acceptChanges the display member gets its old value back.</summary>
        public void ExitEditMode(bool acceptChanges)
        {
            foreach (var node in AllNodes(rootNodes).Where(n => n.IsEditing).ToList()) node.SetEditing(false, acceptChanges);
        }

        private static IEnumerable<XamDataTreeNode> AllNodes(IEnumerable<XamDataTreeNode> nodes)
        {
            foreach (var node in nodes)
            {
                yield return node;
                foreach (var child in AllNodes(node.Nodes)) yield return child;
            }
        }
    }
}
