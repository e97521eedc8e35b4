/*
 * Multi-binding converter that centres an item in a track by putting (trackWidth - itemWidth) / 2
 * on the margin side named by the converter parameter.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;


namespace SelleVan.EditingUI
{
    public class RulerMarginConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// values[0] and values[1] must be boxed doubles. Example: track 100 and item 20 give 40,
        /// set as Left for "Left" and Top for "Top"; any other parameter gives a zero margin, and
        /// an item wider than its track gives a negative offset.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, CultureInfo culture)
        {
            double trackWidth = (double)values[0];
            double itemWidth = (double)values[1];

            double left = (trackWidth - itemWidth) / 2.0;

            string dir = param.ToString();
            Thickness margin = new Thickness(0, 0, 0, 0);
            switch (dir)
            {
                case "Left":
                    margin.Left = left;
                    break;
                case "Top":
                    margin.Top = left;
                    break;
                default:
                    break;
            }
            return margin;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, CultureInfo culture)
        {
            return null;
        }

        #endregion IMultiValueConverter Members
    }
}
