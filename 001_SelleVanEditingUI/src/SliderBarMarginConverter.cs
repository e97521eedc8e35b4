/*
 * Rescales a left margin from an original width to the bar's actual width and adds a fixed 6.5 px
 * right margin. A margin of 30 out of 300 on a 600 px bar gives Thickness(60, 0, 6.5, 0). A zero
 * original width zeroes only the left margin, while bad input gives all zeros.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class SliderBarMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double orginMargin = (double)values[0];
                double orginWidth = (double)values[1];
                double actualWidth = (double)values[2];

                return new Thickness((orginWidth == 0) ? 0 : ((orginMargin / orginWidth) * actualWidth), 0, 6.5, 0);
            }
            catch { }
            return new Thickness(0, 0, 0, 0);
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
