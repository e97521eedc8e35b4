/*
 * Gives the width of the largest box with a given ratio that fits inside a maximum width and
 * height, the counterpart of AspectRatioHeightConverter. A box of 1600 by 900 with ratio 4/3 is
 * wider than the ratio, so the width is 900 × 4/3 = 1200. A box of 800 by 900 keeps its width of
 * 800. Bad inputs give 0.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.Windows.Data;

    public class AspectRatioWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                var maxWidth = (double)values[0];
                var maxHeight = (double)values[1];
                var aspectRatio = (double)values[2];
                if (maxWidth / maxHeight > aspectRatio)
                {
                    return maxHeight * aspectRatio;
                }
                else
                {
                    return maxWidth;
                }
            }
            catch { }
            return (double)0;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
