/*
 * Gives the height of the largest box with a given width-to-height ratio that fits inside a
 * maximum width and height. The values are max width, max height and ratio. A box of 800 by 900
 * with ratio 16/9 is narrower than the ratio, so the height is 800 / 1.78 = 450. A box of 1600 by
 * 900 keeps its height of 900. Non-double inputs give 0.
 */
using System;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class AspectRatioHeightConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                var maxWidth = (double)values[0];
                var maxHeight = (double)values[1];
                var aspectRatio = (double)values[2];
                if (maxWidth / maxHeight < aspectRatio)
                {
                    return maxWidth / aspectRatio;
                }
                else
                {
                    return maxHeight;
                }
            }
            catch
            {
            }
            return (double)0;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
