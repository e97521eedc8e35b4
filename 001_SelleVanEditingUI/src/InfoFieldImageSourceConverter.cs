using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Globalization;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// confert the information field type to image source of the information field.
    /// </summary>
    public class InfoFieldImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// instance of bubble image
        /// </summary>
        private static ImageSource _bubble;

        /// <summary>
        /// instance of inforamtion image
        /// </summary>
        private static ImageSource _info;

        /// <summary>
        /// gets the instance of bubble image
        /// </summary>
        private static ImageSource Bubble
        {
            get
            {
                // Images are created lazily on first use and shared by all converter instances
                // until Dispose clears them.
                if (_bubble == null)
                {
                    _bubble = new BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Edit_Bubble_24x24.png"));
                }
                return _bubble;
            }
        }

        /// <summary>
        /// gets the instance of information image
        /// </summary>
        private static ImageSource Info
        {
            get
            {
                if (_info == null)
                {
                    _info = new BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Edit_Info_Small_16x16.png"));
                }
                return _info;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A boxed enum matches this check only when the bound value really is an
                // InfoFieldType; null or other types fall through.
                if (value is InfoFieldType)
                {
                    switch ((InfoFieldType)value)
                    {
                        case InfoFieldType.Tip:
                            return Info;
                        case InfoFieldType.Default:
                        case InfoFieldType.FixSize:
                        case InfoFieldType.AdaptiveText:
                            // Every non-tip field type shows the bubble icon; an enum value not
                            // listed here falls through to UnsetValue.
                            return Bubble;
                    }
                }
                // UnsetValue makes the binding use its fallback value instead of showing a wrong
                // icon.
                return DependencyProperty.UnsetValue;
            }
            catch
            { }
            // Reached only when building an image throws, so the binding then gets false rather
            // than an ImageSource.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Dispose the instance of it.
        /// </summary>
        public static void Dispose()
        {
            // The next Convert call recreates the images, so calling this does not break later
            // conversions.
            _bubble = null;
            _info = null;
        }
    }
}
