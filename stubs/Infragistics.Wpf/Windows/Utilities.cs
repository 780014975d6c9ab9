// Stand-in for the Infragistics WPF libraries (not served by any registry here): visual-tree helpers.
using System;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows
{
    public static class Utilities
    {
        /// <summary>The first element of the given type from the start element up the visual (else logical)
        /// tree; with includeStart false the start element itself is skipped.</summary>
        public static DependencyObject GetAncestorFromType(DependencyObject start, Type type, bool includeStart)
        {
            if (start == null || type == null) return null;
            DependencyObject current = includeStart ? start : Parent(start);
            while (current != null)
            {
                if (type.IsInstanceOfType(current)) return current;
                current = Parent(current);
            }
            return null;
        }

        /// <summary>The first element of the given type below the start element (breadth first).</summary>
        public static DependencyObject GetDescendantFromType(DependencyObject start, Type type, bool includeStart)
        {
            if (start == null || type == null) return null;
            if (includeStart && type.IsInstanceOfType(start)) return start;
            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                int count = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(current) : 0;
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (type.IsInstanceOfType(child)) return child;
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        private static DependencyObject Parent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(element);
                if (parent != null) return parent;
            }
            if (element is FrameworkContentElement content) return content.Parent;
            return LogicalTreeHelper.GetParent(element);
        }
    }
}

namespace Infragistics.Windows.Selection
{
    /// <summary>Something a presenter can select: a record or a cell.</summary>
    public interface ISelectableItem
    {
        bool IsSelected { get; set; }
    }
}
