/*
 * Decides, for a WPF multi-binding, how a timeline item relates to the visible part of the
 * timeline. It returns -1 when the item is out of view or the inputs are incomplete, 1 when it is
 * on screen but narrower than TimeLineConstant.MIN_THUMBNAIL_SHOW_WIDTH, and 0 when it is on
 * screen and at least that wide. Start time and duration are first turned into widths with
 * TimeLineConstant.ConvertTimeToUIWidth at the bound scale.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class ItemLightenConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If any of the six bound values is still unset, the binding is not ready, so the
            // result is -1 instead of a failing cast.
            if (values[0] == DependencyProperty.UnsetValue ||
               values[1] == DependencyProperty.UnsetValue ||
               values[2] == DependencyProperty.UnsetValue ||
               values[3] == DependencyProperty.UnsetValue ||
               values[4] == DependencyProperty.UnsetValue ||
               values[5] == DependencyProperty.UnsetValue)
            {
                return -1;
            }

            double scale = (double)values[0];
            double itemHeight = (double)values[1];
            long itemStartTime = (long)values[2];
            double itemStartWidth = TimeLineConstant.ConvertTimeToUIWidth(scale, itemStartTime);
            long itemDuration = (long)values[3];
            double itemDurationWidth = TimeLineConstant.ConvertTimeToUIWidth(scale, itemDuration);

            double offsetX = (double)values[4];
            double actualWidth = (double)values[5];
            // The span [start, start+width] must overlap [offsetX, offsetX+actualWidth] and be
            // wider than zero; with offset 100 and width 500 the view is 100..600, so an item
            // starting at 550 and 80 wide passes, and one starting at 650 does not.
            if (itemStartWidth <= offsetX + actualWidth && itemStartWidth + itemDurationWidth >= offsetX && itemDurationWidth > 0)
            {
                // A positive start time that still converts to a start width of zero gives -1.
                if (itemStartTime > 0 && itemStartWidth == 0)
                {
                    return -1;
                }

                if (itemDurationWidth < TimeLineConstant.MIN_THUMBNAIL_SHOW_WIDTH)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            else
            {
                return -1;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("ItemThumbnailTemplateConverter only support OneWay Binding");
        }
    }
}
