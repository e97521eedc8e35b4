/*
 * Computes an asset item's width from the same five bound values as the height converter. It gives
 * a fixed 120 when the integer at index 4 is 3 or more. When no thumbnail scale is bound, it gives
 * the width value times the mode scale. Otherwise it uses the thumbnail scale, narrowed for areas
 * taller than wide, and any exception returns 0.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class ZoomViewWidthForThumbnailConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object value;
            try
            {
                var thumbnailMode = (AssetsViewMode)values[0];

                // Small thumbnail mode uses 0.75, matching the height converter.
                double scale = 1;
                if (thumbnailMode == AssetsViewMode.ThumbnailMode)
                {
                    scale = 1;
                }
                else if (thumbnailMode == AssetsViewMode.SmallThumbnailMode)
                {
                    scale = 0.75;
                }
                else
                {
                    scale = 1;
                }

                if (values[4] != DependencyProperty.UnsetValue && values[4] != null && (int)values[4] >= 3)
                {
                    value = 120;
                }
                else
                {
                    if (values[2] == DependencyProperty.UnsetValue || values[2] == null)
                    {
                        // System.Convert is qualified because the bare name Convert refers to this
                        // method; the value must be convertible to double or the catch returns 0.
                        value = System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture) * scale;
                    }
                    else
                    {
                        // This is the fallback width when any sizing input is missing.
                        int iScale = 120;
                        if (values[1] == DependencyProperty.UnsetValue || values[1] == null ||
                            values[2] == DependencyProperty.UnsetValue || values[2] == null ||
                            values[3] == DependencyProperty.UnsetValue || values[3] == null)
                        {
                            value = iScale;
                        }
                        else
                        {
                            double allocatedW = (double)values[1];
                            double allocatedH = (double)values[3];
                            iScale = (int)values[2];
                            if (allocatedW < allocatedH)
                            {
                                // For example, scale 160 in an area 1080 wide and 1920 tall gives
                                // 160 / 256 * 192 = 120, then 120 / 1920 * 1080 = 67.5.
                                value = iScale / 256.0 * 192.0 / allocatedH * allocatedW;
                            }
                            else
                            {
                                // Wide or square areas use the thumbnail scale itself, boxed as an
                                // int.
                                value = iScale;
                            }
                        }
                    }
                }
            }
            catch
            {
                value = 0;
            }

            return value;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
