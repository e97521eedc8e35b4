/*
 * Like the item lighten converter, this reports whether a transition item lies in the visible part
 * of the timeline, but it returns only 0 or -1. It gives 0 when the item overlaps the view and
 * converts to a width above 5. It gives -1 for unset inputs, items outside the view, zero-width
 * items and narrower ones.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class TransitionItemLightenConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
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
            // The span [start, start+width] must overlap [offsetX, offsetX+actualWidth] and have a
            // positive width.
            if (itemStartWidth <= offsetX + actualWidth && itemStartWidth + itemDurationWidth >= offsetX && itemDurationWidth > 0)
            {
                // A positive start time that still converts to a start width of zero gives -1.
                if (itemStartTime > 0 && itemStartWidth == 0)
                {
                    return -1;
                }

                // The test is strictly greater: a width of exactly 5 gives -1, and 5.1 gives 0.
                if (itemDurationWidth > 5)
                {
                    return 0;
                }
                else
                {
                    return -1;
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
