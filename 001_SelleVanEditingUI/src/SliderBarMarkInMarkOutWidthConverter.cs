/*
 * Gives the pixel width of the span between a mark-in value and a mark-out value, scaled from an
 * original width to the actual width. Mark-in 100, mark-out 300, original 1000 and actual 500 give
 * 100 px. A zero original width or non-double input gives 0.
 */
using System;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class SliderBarMarkInMarkOutWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double markIn = (double)values[0];
                double markOut = (double)values[1];
                double orginWidth = (double)values[2];
                double actualWidth = (double)values[3];
                return (orginWidth == 0) ? 0 : ((markOut - markIn) / orginWidth) * actualWidth;
            }
            catch {}

            return 0;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
