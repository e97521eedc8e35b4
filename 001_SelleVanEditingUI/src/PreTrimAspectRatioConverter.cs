/*
 * Turns an AspectRatio and a frame Size from a multi-binding into a ratio label such as "16:9".
 * Named ratios map to fixed strings; aspect_default reduces the size by the greatest common
 * divisor from PreTrimConstant.CalMaxDivisor, and any other value reads Unknown.
 */
using SelleVan.Common;
using SelleVan.NVResources;
using System;
using System.Windows;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class PreTrimAspectRatioConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If either bound value is not yet resolved, null is returned and the target stays
            // empty.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            AspectRatio aspectRatio = (AspectRatio)values[0];
            Size size = (Size)values[1];

            if (aspectRatio == AspectRatio.aspect_221_100)
            {
                return string.Format("221:100");
            }
            else if (aspectRatio == AspectRatio.aspect_16_9)
            {
                return string.Format("16:9");
            }
            else if (aspectRatio == AspectRatio.aspect_9_16)
            {
                return string.Format("9:16");
            }
            else if (aspectRatio == AspectRatio.aspect_4_3)
            {
                return string.Format("4:3");
            }
            else if (aspectRatio == AspectRatio.aspect_2_1)
            {
                return string.Format("2:1");
            }
            else if (aspectRatio == AspectRatio.aspect_default)
            {
                // Example: 1920x1080 gives divisor 120, so the label is "16:9"; the dimensions are
                // cast to int for the divisor.
                int divisor = PreTrimConstant.CalMaxDivisor((int)size.Width, (int)size.Height);
                // A 0x0 size gives divisor 0, so the division is skipped and "0:0" is returned.
                if (divisor != 0)
                {
                    size.Width = size.Width / divisor;
                    size.Height = size.Height / divisor;
                }
                return string.Format("{0}:{1}", size.Width, size.Height);
            }
            else
            {
                return string.Format("Unknown");
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("PreTrimAspectRatioConverter only supports one way binding");
        }
    }
}
