/*
 * Turns a bound numeric offset into a horizontal TranslateTransform; for example, 12 gives a shift
 * of 12 across and 0 down. A value that raises InvalidCastException yields null. Converting back
 * is not supported.
 */
namespace SelleVan.EditingUI.UICommon
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    public class BalloonTipOffsetToTransformConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return new TranslateTransform(System.Convert.ToDouble(value, culture), 0.0);
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
