/*
 * Supplies the layout and colours of effect items on a timeline through multi-value converters,
 * each reading its inputs by position in the binding. The two margin converters turn time spans
 * into widths with TimeLineConstant.ConvertTimeToUIWidth. The background, separator and foreground
 * converters pick brushes by the item's parent view model type, by selection and by visibility.
 * The clip marker converter places a marker in proportion to a total time. Depending on the
 * converter, a failure yields DependencyProperty.UnsetValue, a fallback brush or a zero margin,
 * and none of them supports converting back.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Extends an effect item beyond its layout slot with negative left and right margins, so its
    /// drawn area covers time outside the slot it is given.
    /// </summary>
    public class EffectItemMarginConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double left = 0.0;
            double right = 0.0;
            double unitWidth = 0;
            double totalTime = 0;
            long effectTime = 0;
            long offset = 0;
            long duration = 0;
            // Any cast failure, such as an unset value or an int boxed where a long is expected,
            // returns DependencyProperty.UnsetValue so the binding uses its FallbackValue or
            // default.
            try
            {
                unitWidth = (double)values[0];
                totalTime = (double)values[1];
                effectTime = (long)values[2];
                duration = (long)values[3];
                offset = (long)values[4];
                long start = (long)values[5];
                // Example: effectTime 100, offset 300, duration 1000 and start 500 give
                // targetStart 1000 - 200 = 800. Since 800 > 500, the right extension is the width
                // of 300 plus one pixel. Since 100 < 300, the left extension is the width of 200.
                long targetStart = duration - (offset - effectTime);
                if (targetStart > start)
                {
                    right = TimeLineConstant.ConvertTimeToUIWidth(unitWidth, targetStart - start) + 1;
                }
                if (effectTime < offset)
                {
                    left = TimeLineConstant.ConvertTimeToUIWidth(unitWidth, offset - effectTime);
                }
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }

            // The widths are negated so that positive values push the edges outward; when neither
            // condition holds the result is a zero Thickness.
            return new Thickness(-left, 0, -right, 0);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("ItemWidthConverter only support OneWay Binding");
        }

        #endregion
    }

    /// <summary>
    /// Indents an effect item's label by 4 plus the width of the span by which the effect time lies
    /// after the offset, but only when the item asks for its text to move.
    /// </summary>
    public class EffectItemTextMarginConverter : IMultiValueConverter
    {
        private const double defaultTextLeftMargin = 4;

        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double left = defaultTextLeftMargin;
            try
            {
                double unitWidth = (double)values[0];
                double totalTime = (double)values[1];
                long offset = (long)values[2];
                bool isTextNeedToMove = (bool)values[3];
                long effectTime = (long)values[4];

                // Example: offset 200 and effectTime 500 with isTextNeedToMove true give the width
                // of 300 plus 4. With the offset at or past effectTime, or with the flag false,
                // the margin stays at 4.
                if (offset < effectTime)
                {
                    if (isTextNeedToMove)
                    {
                        left = TimeLineConstant.ConvertTimeToUIWidth(unitWidth, effectTime - offset) + defaultTextLeftMargin;
                    }
                }
            }
            catch
            {
                // A failed cast returns UnsetValue rather than the default 4 margin.
                return DependencyProperty.UnsetValue;
            }

            return new Thickness(left, 0, 0, 0);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("ItemWidthConverter only support OneWay Binding");
        }

        #endregion
    }

    /// <summary>
    /// Chooses a solid background for an effect item from its parent kind, the parent's selection,
    /// and whether the child effect is visible and has its background enabled.
    /// </summary>
    public class VideoEffectItemBackgroundConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Extensibility Notice: Do not Change the Order of the parameters
            // 参数根据binding时的顺序排列
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue)
            {
                // While any of the first three values is still unset, null is returned and no
                // brush is applied.
                return null;
            }

            bool isChildEffectVisible = (bool)values[0];
            bool backgroundEnable = (bool)values[1];
            FrameworkElement frameworkElement = (FrameworkElement)values[2];
            bool isParentSelected = (bool)values[3];

            // The item view model comes from the element's DataContext, not from the binding
            // values; any other DataContext type yields a transparent brush.
            EffectItemViewModel itemViewModel = frameworkElement.DataContext as EffectItemViewModel;
            if (itemViewModel == null)
            {
                return Brushes.Transparent;
            }

            bool isPlaceHolderChildEffect = false;
            if (itemViewModel.Parent is PlaceHolderViewModel)
            {
                isPlaceHolderChildEffect = true;
            }

            Color[] Colors;
            // Placeholder and composite parents share one colour set, text parents have another,
            // and every other parent uses a third; each set has a selected and an unselected
            // variant of three colours.
            if (isPlaceHolderChildEffect || (itemViewModel.Parent is CompositeItemViewModel))
            {
                Colors = isParentSelected ?
                    new[] { Color.FromArgb(255, 17, 82, 67), Color.FromArgb(255, 7, 235, 127), Color.FromArgb(255, 0, 197, 111) } :
                    new[] { Color.FromArgb(255, 175, 215, 194), Color.FromArgb(255, 46, 107, 77), Color.FromArgb(255, 52, 121, 87) };
            }
            else if (itemViewModel.Parent is TextItemViewModel)
            {
                Colors = isParentSelected ?
                    new[] { Color.FromArgb(255, 74, 41, 8), Color.FromArgb(255, 246, 129, 12), Color.FromArgb(255, 200, 104, 9) } :
                    new[] { Color.FromArgb(255, 243, 205, 162), Color.FromArgb(255, 210, 121, 20), Color.FromArgb(255, 222, 144, 55) };
            }
            else
            {
                Colors = isParentSelected ?
                    new[] { Color.FromArgb(255, 10, 33, 68), Color.FromArgb(255, 13, 110, 253), Color.FromArgb(255, 9, 87, 200) } :
                    new[] { Color.FromArgb(255, 194, 217, 229), Color.FromArgb(255, 61, 116, 143), Color.FromArgb(255, 89, 141, 166) };
            }

            Color color;
            // Index 0 is used whenever the child effect is hidden, whatever the background flag
            // says; index 1 is for a visible effect with background enabled, index 2 otherwise.
            // Example: a visible effect under an unselected text parent with background disabled
            // gets Colors[2] of the unselected text set.
            if (isChildEffectVisible == false)
            {
                color = Colors[0];
            }
            else if (backgroundEnable)
            {
                color = Colors[1];
            }
            else
            {
                color = Colors[2];
            }
            // A new brush is created on each conversion.
            return new SolidColorBrush(color);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Returns a coloured separator only for effects under a text item with background enabled;
    /// every other case, including too few or unset inputs, gets DarkGray.
    /// </summary>
    public class VideoEffectItemSeparatorConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Extensibility Notice: Do not Change the Order of the parameters
            // 参数根据binding时的顺序排列
            if (values.Length < 3 || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return Brushes.DarkGray;
            }

            FrameworkElement frameworkElement = values[0] as FrameworkElement;
            // Non-bool values for either flag count as false instead of throwing.
            bool backgroundEnable = values[1] is bool ? (bool)values[1] : false;
            bool isParentSelected = values[2] is bool ? (bool)values[2] : false;

            // A null or non-FrameworkElement first value leaves the view model null, which falls
            // through to DarkGray.
            EffectItemViewModel itemViewModel = frameworkElement == null ? null : frameworkElement.DataContext as EffectItemViewModel;
            if (backgroundEnable && itemViewModel != null && itemViewModel.Parent is TextItemViewModel)
            {
                if (isParentSelected)
                {
                    return new SolidColorBrush(Color.FromArgb(255, 139, 66, 3));
                }
                else
                {
                    return new SolidColorBrush(Color.FromArgb(255, 44, 24, 6));
                }
            }
            return Brushes.DarkGray;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion

    }

    /// <summary>
    /// Picks the label colour of an effect item from child-effect visibility, parent selection and
    /// whether the parent is a placeholder.
    /// </summary>
    public class VideoEffectItemTextForegroundConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Extensibility Notice: Do not Change the Order of the parameters
            // 参数根据binding时的顺序排列
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            bool isChildEffectVisible = (bool)values[0];
            FrameworkElement frameworkElement = (FrameworkElement)values[1];
            bool isParentSelected = (bool)values[2];
            bool isPlaceHolderChildEffect = false;

            EffectItemViewModel itemViewModel = frameworkElement.DataContext as EffectItemViewModel;
            if (itemViewModel == null)
            {
                return Brushes.Transparent;
            }

            // The placeholder flag only matters when the child effect is hidden and the parent is
            // not selected; both selected-and-hidden branches use the same colour.
            if (itemViewModel != null && itemViewModel.Parent is PlaceHolderViewModel)
            {
                isPlaceHolderChildEffect = true;
            }

            Color color;
            // Example: a hidden effect under an unselected placeholder parent gets the 37, 85, 61
            // colour, while the same case under any other parent gets Black.
            if (isChildEffectVisible == true)
            {
                if (isParentSelected == true)
                {
                    color = Color.FromArgb(255, 241, 239, 236);
                }
                else
                {
                    color = Colors.White;
                }
            }
            else
            {
                if (isPlaceHolderChildEffect)
                {
                    if (isParentSelected == true)
                    {
                        color = Color.FromArgb(255, 178, 176, 174);
                    }
                    else
                    {
                        color = Color.FromArgb(255, 37, 85, 61);
                    }
                }
                else
                {
                    if (isParentSelected == true)
                    {
                        color = Color.FromArgb(255, 178, 176, 174);
                    }
                    else
                    {
                        color = Colors.Black;
                    }
                }
            }

            return new SolidColorBrush(color);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Positions a clip marker as a left margin proportional to clipOffset over totalTime, with
    /// unitWidth acting as the full width.
    /// </summary>
    public class ItemClipMarkerPositionConverter : IMultiValueConverter
    {        
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double left = 0;
            try
            {
                double unitWidth = (double)values[0];
                long totalTime = (long)values[1];
                long clipOffset = (long)values[2];

                // An offset at either end puts the marker at -5; this branch also catches offset 0
                // with a zero totalTime, so that case never reaches the division.
                if (clipOffset == 0 || clipOffset == totalTime)
                {
                    left = -5;
                }
                else
                {
                    // Example: unitWidth 200, totalTime 1000 and clipOffset 250 give 200 * 250 /
                    // 1000 = 50.
                    left = unitWidth * clipOffset / totalTime;
                }
            }
            catch(System.Exception ex)
            {
                // The exception is logged through NVTrace and the margin stays at 0.
                SelleVan.Common.NVTrace.ExceptionOutput(ex);
            }

            // The left value is truncated toward zero before the Thickness is built, so 50.9
            // becomes 50.
            return new Thickness((long)left, 0, 0, 0);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("ItemWidthConverter only support OneWay Binding");
        }

        #endregion

    }    
}
