/*
 * Attached properties that flag when an element's reported ActualWidth reaches its MaxWidth. Both
 * width properties default to 0 and share one change path. A change that is not close to the old
 * value recomputes IsHorizontalExceed from the current values of both. IsHorizontalExceed has no
 * callback and serves only as the result.
 */
namespace SelleVan.Common
{
    using System.Windows;
using System.Windows.Controls;

    public class OutterContainer
    {
        /// <summary>
        /// These attached MaxWidth and ActualWidth are separate from FrameworkElement's own
        /// properties of the same names, so they change only when set or bound.
        /// </summary>
        public static readonly DependencyProperty MaxWidthProperty =
          DependencyProperty.RegisterAttached("MaxWidth", typeof(double),
          typeof(OutterContainer), new UIPropertyMetadata(0.0, new PropertyChangedCallback(OutterContainer.OnMaxWidthChanged)));

        public static double GetMaxWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(OutterContainer.MaxWidthProperty);
        }

        public static void SetMaxWidth(DependencyObject obj, double value)
        {
            obj.SetValue(OutterContainer.MaxWidthProperty, value);
        }

        public static readonly DependencyProperty ActualWidthProperty =
          DependencyProperty.RegisterAttached("ActualWidth", typeof(double),
          typeof(OutterContainer), new UIPropertyMetadata(0.0, new PropertyChangedCallback(OutterContainer.OnActualWidthChanged)));

        public static double GetActualWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(OutterContainer.ActualWidthProperty);
        }

        public static void SetActualWidth(DependencyObject obj, double value)
        {
            obj.SetValue(OutterContainer.ActualWidthProperty, value);
        }

        public static readonly DependencyProperty IsHorizontalExceedProperty =
            DependencyProperty.RegisterAttached("IsHorizontalExceed", typeof(bool),
            typeof(OutterContainer), new UIPropertyMetadata(false));

        public static bool GetIsHorizontalExceed(DependencyObject obj)
        {
            return (bool)obj.GetValue(OutterContainer.IsHorizontalExceedProperty);
        }

        public static void SetIsHorizontalExceed(DependencyObject obj, bool value)
        {
            obj.SetValue(OutterContainer.IsHorizontalExceedProperty, value);
        }

        private static void OnActualWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Changes within DoubleUtilities.AreClose of the old value are dropped, so tiny layout
            // jitter does not re-evaluate the flag.
            if (sender == null || DoubleUtilities.AreClose((double)e.OldValue, (double)e.NewValue))
            {
                return;
            }

            // Both widths are read back from the object because the result depends on the pair,
            // not just the one that changed.
            OutterContainer.UpdateHorizontal(sender, (double)sender.GetValue(ActualWidthProperty), (double)sender.GetValue(MaxWidthProperty));
        }

        private static void OnMaxWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender == null || DoubleUtilities.AreClose((double)e.OldValue, (double)e.NewValue))
            {
                return;
            }

            OutterContainer.UpdateHorizontal(sender, (double)sender.GetValue(ActualWidthProperty), (double)sender.GetValue(MaxWidthProperty));
        }

        private static void UpdateHorizontal(DependencyObject obj, double actualWidth, double maxWidth)
        {
            if (obj != null)
            {
                // Worked example: ActualWidth 199.6 with MaxWidth 200 gives -0.4, which counts as
                // exceeding; ActualWidth 199 gives -1, which does not.
                bool isExceed = actualWidth - maxWidth > -0.5;          // Sometimes, notice me that, ActualWidth==MaxWidth, but the outter container still report that it is exceed.  -_-
                // Writing only when the flag really changes avoids change notifications for an
                // unchanged value.
                if ((bool)obj.GetValue(IsHorizontalExceedProperty) != isExceed)
                {
                    obj.SetValue(IsHorizontalExceedProperty, isExceed);
                }
            }
        }
    }
}
