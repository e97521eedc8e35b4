/*
 * Turns an item's center, given as fractions of its actual width and height, into a left and top
 * margin in pixels. The values are width, height, X fraction and Y fraction. For example, 200 by
 * 100 with a center of 0.5, 0.25 gives Thickness(100, 25, 0, 0). Any value that is not a double
 * gives null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class CenterPointMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double actItemWidth = (double)values[0];
                double actItemHeight = (double)values[1];
                double itemCurXCenter = (double)values[2];
                double itemCurYCenter = (double)values[3];

                double centerXOffset = actItemWidth * itemCurXCenter;
                double centerYOffset = actItemHeight * itemCurYCenter;

                return new Thickness(centerXOffset, centerYOffset, 0, 0);
            }
            catch
            {
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
