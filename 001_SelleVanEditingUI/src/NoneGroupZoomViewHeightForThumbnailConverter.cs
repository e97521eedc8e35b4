/*
 * Computes an asset item's height from five bound values: the view mode, an allocated width, a
 * thumbnail scale, an allocated height and an integer at index 4. A fixed 60 applies when that
 * integer is 3 or more. Without a thumbnail scale, the height is the width value times the mode
 * scale. Otherwise it follows the allocated area's shape, and any exception yields 0.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class NoneGroupZoomViewHeightForThumbnailConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object value;
            try
            {
                var thumbnailMode = (AssetsViewMode)values[0];

                // Small thumbnail mode shrinks the list-mode result to three quarters, so 40
                // becomes 30; every other mode keeps it unchanged.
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

                // The unboxing cast throws unless the value is a boxed int, which lands in the
                // catch and yields 0.
                if (values[4] != DependencyProperty.UnsetValue && values[4] != null && (int)values[4] >= 3)
                {
                    value = 60;
                }
                else
                {
                    if (values[2] == DependencyProperty.UnsetValue || values[2] == null)//list mode
                    {
                        // System.Convert is qualified because the bare name Convert refers to this
                        // method.
                        value = System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture) * scale;
                    }
                    else
                    {
                        // This is the fallback height when any of the three sizing inputs is
                        // missing.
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
                            int thumbnailScale = (int)values[2];
                            // For example, scale 160 in a 1920 by 1080 area gives (int)(160 * 1080
                            // / 1920) = 90, which becomes 84 after the margin.
                            iScale = (int)(thumbnailScale * allocatedH / allocatedW);
                            iScale = iScale - 6;//grid margin
                            if (allocatedW > allocatedH)
                            {
                                value = iScale;
                            }
                            else
                            {
                                // When the area is not wider than tall, the height ignores its
                                // size: scale 160 gives 160 / 256 * 192 = 120, boxed as a double
                                // unlike the int results elsewhere.
                                value = thumbnailScale / 256.0 * 192.0;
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
