/*
 * Places and styles key frames on a timeline through three multi-value converters that read their
 * inputs by position. One turns a frame time into a horizontal offset. One computes the rotation
 * angle of the line between a key frame and its parent from their time and level differences. One
 * picks a brush resource by sticky state, selection and parent kind. Only the position converter
 * catches exceptions.
 */
using SelleVan.Common;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Converts a key frame time into a whole-number horizontal offset through
    /// TimeLineConstant.ConvertTimeToUIWidth.
    /// </summary>
    public class KeyFramePositionConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Extensibility Notice: Do not Change the Order of the parameters
            // 参数根据binding时的顺序排列
            double left = 10;
            try
            {
                double unitWidth = (double)values[0];
                double verticalScale = (double)values[1];
                long frameTime;
                // The time can arrive boxed as a double or a long; a double is truncated toward
                // zero, and any other type throws into the catch.
                if (values[2] is double)
                {
                    frameTime = (long)(double)values[2];
                }
                else
                {
                    frameTime = (long)values[2];
                }
                
                // An optional fourth bool that is true adds one to the time; with only three
                // values no shift happens.
                if (values.Length >= 4 && ((bool)values[3] == true))
                {
                    frameTime++;
                }

                left = TimeLineConstant.ConvertTimeToUIWidth(unitWidth, frameTime);
            }
            catch (Exception ex)
            {
                // The exception is logged and the offset keeps its initial 10.
                NVTrace.ExceptionOutput(ex);
            }

            // Casting through long drops the fraction, so 37.8 becomes 37.0.
            return (double)(long)left;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("KeyFramePositionConverter only support OneWay Binding");
        }

        #endregion
    }

    /// <summary>
    /// Gives the angle in degrees for the line drawn from a key frame toward its parent, from the
    /// horizontal gap between their times and the vertical gap between their levels.
    /// </summary>
    public class KeyFrameLineAngleConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Extensibility Notice: Do not Change the Order of the parameters
            // 参数根据binding时的顺序排列
            double pixelsPerSecond = (double)values[0];
            double pixelsPerDecibel = (double)values[1];
            double keyFrameHeight = (double)values[2];
            long keyFrameTime = (long)values[3];
            long parentTime = (long)values[4];
            double keyFrameValue = (double)values[5];
            double parentValue = (double)values[6];

            // rakeRange is the horizontal gap from key frame to parent, and slopeRange is the
            // vertical gap as mapped by AudioLevelToDouble over keyFrameHeight. With no try block,
            // a wrong value type throws out of Convert.
            double rakeRange = TimeLineConstant.ConvertTimeToUIWidth(pixelsPerSecond, parentTime) - TimeLineConstant.ConvertTimeToUIWidth(pixelsPerSecond, keyFrameTime);
            // Example: gaps of 10 and 10 give Atan(1) = 45 degrees, and subtracting 90 yields -45.
            double slopeRange = TimeLineConstant.AudioLevelToDouble(parentValue, keyFrameHeight) - TimeLineConstant.AudioLevelToDouble(keyFrameValue, keyFrameHeight);

            // A zero vertical difference gives an infinite ratio. Atan then returns ±π/2, which
            // maps to 0 or -180. Two key frames at the same spot give NaN.
            return Math.Atan(rakeRange / slopeRange) / Math.PI * 180 - 90;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Returns a key frame point brush found by resource key on the bound element. The sticky state
    /// picks the family of keys, and within a family selection wins over parent kind.
    /// </summary>
    public class KeyFrameBackgroundConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Extensibility Notice: Do not Change the Order of the parameters
            // 参数根据Bind时的顺序排列
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            _ = (bool)values[0];
            FrameworkElement frameworkElement = (FrameworkElement)values[1];
            bool isPlaceHolderChildEffect = false;
            bool isTitleChild = false;

            KeyFramePropertyViewModel itemViewModel = frameworkElement.DataContext as KeyFramePropertyViewModel;
            if (itemViewModel == null)
            {
                // Any other DataContext type gets a transparent brush.
                return Brushes.Transparent;
            }
            // if the keyframe is point keyframe
            EffectItemViewModel effectItemViewModel = itemViewModel.Parent as EffectItemViewModel;
            // A key frame whose parent is not an effect item, or whose effect sits under any other
            // parent, gets the plain brush of its family.
            if (effectItemViewModel != null && effectItemViewModel.Parent is PlaceHolderViewModel)
            {
                isPlaceHolderChildEffect = true;
            }
            else if (effectItemViewModel != null && effectItemViewModel.Parent is TextItemViewModel)
            {
                isTitleChild = true;
            }

            // Start sticky is checked before end sticky, so a key frame flagged as both uses the
            // start brushes. Within each family the order is selected, placeholder, subtitle, then
            // default, and TryFindResource returns null when a key is missing.
            if (itemViewModel.IsStartSticky)
            {
                if (itemViewModel.IsSelected)
                {
                    return frameworkElement.TryFindResource("StartStickyKeyFramePointSelectedBrush");
                }
                else if (isPlaceHolderChildEffect)
                {
                    return frameworkElement.TryFindResource("PlaceHolderStartStickyKeyFramePointBrush");
                }
                else if (isTitleChild)
                {
                    return frameworkElement.TryFindResource("SubtitleStartStickyKeyFramePointBrush");
                }
                else
                {
                    return frameworkElement.TryFindResource("StartStickyKeyFramePointBrush");
                }
            }
            else if (itemViewModel.IsEndSticky)
            {
                if (itemViewModel.IsSelected)
                {
                    return frameworkElement.TryFindResource("EndStickyKeyFramePointSelectedBrush");
                }
                else if (isPlaceHolderChildEffect)
                {
                    return frameworkElement.TryFindResource("PlaceHolderEndStickyKeyFramePointBrush");
                }
                else if (isTitleChild)
                {
                    return frameworkElement.TryFindResource("SubtitleEndStickyKeyFramePointBrush");
                }
                else
                {
                    return frameworkElement.TryFindResource("EndStickyKeyFramePointBrush");
                }
            }
            else
            {
                if (itemViewModel.IsSelected)
                {
                    return frameworkElement.TryFindResource("KeyFramePointSelectedBrush");
                }
                else if (isPlaceHolderChildEffect)
                {
                    return frameworkElement.TryFindResource("PlaceHolderKeyFramePointBrush");
                }
                else if (isTitleChild)
                {
                    return frameworkElement.TryFindResource("SubtitleKeyFramePointBrush");
                }
                else
                {
                    return frameworkElement.TryFindResource("KeyFramePointBrush");
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
