using System;
using System.Globalization;
using System.Windows.Data;
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Shows a thumbnail frame as an image; no frame gives no image.
    /// </summary>
    public class ThumbnailSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FrameSource frame = value as FrameSource;
            return frame == null ? null : frame.FrameImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
