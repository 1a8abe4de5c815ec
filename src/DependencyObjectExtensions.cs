using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Spreadsheet
{
    /// <summary>
    /// Walks of the visual tree. Elements that are not visuals (a Run in a FlowDocument, for
    /// example) are walked up through their logical parent.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T, or null; the element itself counts when includeSelf is
        /// set. A null element gives null.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child, bool includeSelf = true) where T : DependencyObject
        {
            var current = includeSelf ? child : GetParent(child);
            while (current != null && !(current is T))
            {
                current = GetParent(current);
            }
            return current as T;
        }

        /// <summary>
        /// All visual descendants of type T, depth first.
        /// </summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null || !(parent is Visual || parent is Visual3D))
                yield break;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                    yield return match;
                foreach (var descendant in child.ChildrenOfType<T>())
                    yield return descendant;
            }
        }

        /// <summary>
        /// The first visual descendant of type T with the given name, or null.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string name) where T : FrameworkElement
        {
            foreach (var child in parent.ChildrenOfType<T>())
            {
                if (child.Name == name)
                    return child;
            }
            return null;
        }

        /// <summary>
        /// The first visual descendant of type T, or null.
        /// </summary>
        public static T FindChildByType<T>(this DependencyObject parent) where T : DependencyObject
        {
            foreach (var child in parent.ChildrenOfType<T>())
                return child;
            return null;
        }

        /// <summary>
        /// The scroll viewer inside an items control's template, or null before it is applied.
        /// </summary>
        public static System.Windows.Controls.ScrollViewer GetScrollViewer(this System.Windows.Controls.ItemsControl control)
        {
            return control.FindChildByType<System.Windows.Controls.ScrollViewer>();
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child == null)
                return null;
            if (child is Visual || child is Visual3D)
                return VisualTreeHelper.GetParent(child) ?? LogicalTreeHelper.GetParent(child);
            return LogicalTreeHelper.GetParent(child);
        }
    }
}
