using System;
using System.Windows;
using System.Windows.Media;

namespace SelleVan.Common
{
    /// <summary>
    /// Finds elements above or below an element in the visual tree, by name or by type.
    /// Each method returns null when nothing matches.
    /// </summary>
    public static class FrameworkElementExtension
    {
        /// <summary>
        /// The first descendant, depth first, whose Name is the given name.
        /// </summary>
        public static FrameworkElement FindChildByName(this DependencyObject parent, string name)
        {
            return FindChild(parent, delegate(DependencyObject child)
            {
                FrameworkElement element = child as FrameworkElement;
                return element != null && element.Name == name;
            }) as FrameworkElement;
        }

        /// <summary>
        /// The first descendant, depth first, of the given type or a type derived from it.
        /// </summary>
        public static DependencyObject FindChildByType(this DependencyObject parent, Type type)
        {
            return FindChild(parent, delegate(DependencyObject child) { return type.IsInstanceOfType(child); });
        }

        public static FrameworkElement FindChildFromName(string name, DependencyObject parent)
        {
            return FindChildByName(parent, name);
        }

        /// <summary>
        /// The nearest ancestor whose Name is the given name.
        /// </summary>
        public static FrameworkElement FindParentByName(this DependencyObject element, string name)
        {
            return FindParent(element, delegate(DependencyObject parent)
            {
                FrameworkElement fe = parent as FrameworkElement;
                return fe != null && fe.Name == name;
            }) as FrameworkElement;
        }

        /// <summary>
        /// The nearest ancestor of the given type or a type derived from it.
        /// </summary>
        public static DependencyObject FindParentByType(DependencyObject element, Type type)
        {
            return FindParent(element, delegate(DependencyObject parent) { return type.IsInstanceOfType(parent); });
        }

        public static FrameworkElement FindParentFromName(string name, DependencyObject element)
        {
            return FindParentByName(element, name);
        }

        private static DependencyObject FindChild(DependencyObject parent, Predicate<DependencyObject> match)
        {
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (match(child))
                {
                    return child;
                }
                DependencyObject found = FindChild(child, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static DependencyObject FindParent(DependencyObject element, Predicate<DependencyObject> match)
        {
            DependencyObject parent = element == null ? null : GetParent(element);
            while (parent != null)
            {
                if (match(parent))
                {
                    return parent;
                }
                parent = GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// The visual parent, or the logical parent for elements outside the visual tree (a popup's content).
        /// </summary>
        private static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = null;
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                parent = VisualTreeHelper.GetParent(element);
            }
            if (parent == null)
            {
                FrameworkElement fe = element as FrameworkElement;
                if (fe != null)
                {
                    parent = fe.Parent;
                }
            }
            return parent;
        }
    }
}
