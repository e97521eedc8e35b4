/*
 * Multi-binding converter that centres a project area of size values[2]×values[3] inside a panel
 * of size values[0]×values[1], returned as a left and top margin.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SelleVan
{
    public class DropZoneImageMarginConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                for (int p = 0; p < values.Length; p++)
                {
                    // Any unresolved binding value gives a zero margin.
                    if (values[p] == DependencyProperty.UnsetValue)
                    {
                        return new Thickness(0,0,0,0);
                    }
                }
                double panelWidth = System.Convert.ToDouble(values[0]);
                double panelHeight = System.Convert.ToDouble(values[1]);
                double projWidth = System.Convert.ToDouble(values[2]);
                double projHeight = System.Convert.ToDouble(values[3]);
                // A project larger than the panel on either axis is pinned to the top-left corner.
                if (panelWidth < projWidth || panelHeight < projHeight)
                {
                    return new Thickness(0, 0, 0, 0);
                }

                // For a panel of 801×600 and a project of 640×480, 161/2 = 80.5 truncates to 80
                // and 120/2 gives 60, so the result is Thickness(80,60,0,0).
                return new Thickness((int)((panelWidth - projWidth) / 2), (int)((panelHeight - projHeight) / 2), 0, 0);
            }
            catch
            {
                // Fewer than four values, or values that cannot be converted to double, also fall
                // back to a zero margin.
                return new Thickness(0, 0, 0, 0);
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
