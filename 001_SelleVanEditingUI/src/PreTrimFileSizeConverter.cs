/*
 * Formats a byte count as a label with two decimals in the largest 1024-based unit whose value
 * reaches 1.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    public class PreTrimFileSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if( value == DependencyProperty.UnsetValue)
            {
                return null;
            }

            // The bound value must be a boxed long.
            long size = (long)value;
            // Each unit is rounded before the next is derived, e.g. 1610612736 bytes gives 1572864
            // KB, 1536 MB and 1.5 GB, shown as "1.50 GB".
            double KBSize = Math.Round(size / 1024.0, 2);
            double MBSize = Math.Round(KBSize / 1024.0, 2);
            double GBSize = Math.Round(MBSize / 1024.0, 2);

            string sizestring = "";
            // Zero bytes shows the localized unknown text.
            if (size == 0)
            {
                return Strings.GetString("PreTrim.Unknown");
            }

            if (GBSize >= 1)
            {
                sizestring = string.Format("{0:f2} GB", GBSize);
                return sizestring;
            }

            if (MBSize >= 1)
            {
                sizestring = string.Format("{0:f2} MB", MBSize);
                return sizestring;
            }

            if (KBSize >= 1)
            {
                sizestring = string.Format("{0:f2} KB", KBSize);
                return sizestring;
            }

            // Sizes under 1 KB after rounding, such as 500 bytes (0.49 KB), fall through to an
            // empty string.
            return sizestring;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("PreTrimFileSizeConverter only supports one way binding");
        }
    }
}
