/*
 * Computes the width of the timeline's track content for a multi-binding. It uses a total length,
 * a zoom scale, a time that TimeLineConstant.GetScrollViewerTime converts for the scroll viewer,
 * and a minimum width that acts as a floor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class TimelineContentTracksWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = 10;

            try
            {
                double totalLength = (double)values[0];
                double scale = (double)values[1];
                long totalTime = TimeLineConstant.GetScrollViewerTime((long)values[2], scale);
                double minWidth = (double)values[3];
                result = TimeLineConstant.ConvertTimeToUIWidth(totalLength, totalTime);

                // Clamps up to the minimum: a computed 300 against a minimum of 800 returns 800,
                // so the content is never narrower than minWidth.
                if (DoubleUtilities.LessThanOrClose(result, minWidth))
                {
                    result = minWidth;
                }
            }
            catch
            {
                // A missing, null or wrongly typed input makes a cast throw; UnsetValue lets the
                // binding fall back instead of receiving a bad width.
                return DependencyProperty.UnsetValue;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("TimelineScrollViewerWidthConverter only support OneWay Binding");
        }
    }
}
