using System;
using System.Globalization;
using System.Windows.Data;
using MITETOR.StringResources;

namespace MITETOR.WebCommunity.Core.Converter
{
    /// <summary>
    /// Shows a transfer rate given in bytes per second; with the kbps unit as parameter, in kilobits
    /// per second.
    /// </summary>
    public class TransferRateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double bytesPerSecond = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            double rate = bytesPerSecond;
            if (parameter as string == Strings.IDS_TRANSFERRATETYPE_KBPS)
            {
                rate = bytesPerSecond * 8 / 1000;
            }
            return rate.ToString("0.#", culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
