/*
 * Multiplies a current scale by a preview size and rounds to a whole number with Math.Round's
 * default banker's rounding. For example, 0.5 × 301 = 150.5 gives 150. Non-double inputs give
 * null.
 */
using System;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class ItemPreviewSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double curScale = (double)values[0];
                double preSizeValue = (double)values[1];
                return Math.Round(curScale * preSizeValue);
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
