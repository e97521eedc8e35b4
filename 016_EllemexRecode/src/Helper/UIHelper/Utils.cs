using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Ellemex.Recode.Helper.UIHelper
{
    /// <summary>
    /// Helpers for the visual tree and the mouse cursor.
    /// </summary>
    public static class Utils
    {
        private static bool _isBusy;

        /// <summary>
        /// The first descendant of the element of type T (depth first), or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The nearest ancestor of the element of type T (visual, then logical tree), or null.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null)
            {
                DependencyObject parent = current is Visual ? VisualTreeHelper.GetParent(current) : null;
                if (parent == null)
                {
                    parent = LogicalTreeHelper.GetParent(current);
                }
                if (parent is T)
                {
                    return (T)parent;
                }
                current = parent;
            }
            return null;
        }

        /// <summary>
        /// True when the text does not fit into the control's width.
        /// </summary>
        public static bool CalculateIsTextTrimmed<T>(T control, string text, bool checkHeight, double lineSpacing) where T : Control
        {
            if (control == null || string.IsNullOrEmpty(text))
            {
                return false;
            }
            Typeface typeface = new Typeface(control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch);
            FormattedText formatted = new FormattedText(text, CultureInfo.CurrentCulture, control.FlowDirection, typeface, control.FontSize, Brushes.Black);
            double available = control.ActualWidth - control.Padding.Left - control.Padding.Right - control.BorderThickness.Left - control.BorderThickness.Right;
            return formatted.Width > available;
        }

        /// <summary>
        /// Shows the wait cursor until the dispatcher is idle again.
        /// </summary>
        public static void SetBusyState()
        {
            if (_isBusy)
            {
                return;
            }
            _isBusy = true;
            Mouse.OverrideCursor = Cursors.Wait;
            Dispatcher.CurrentDispatcher.BeginInvoke(new System.Action(() =>
            {
                _isBusy = false;
                Mouse.OverrideCursor = null;
            }), DispatcherPriority.ApplicationIdle);
        }
    }
}
