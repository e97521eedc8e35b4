/*
 * Chooses one of four wheel images from a frame index, so the picture steps through them as the
 * index advances.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Globalization;

namespace SelleVan.EditingUI
{
    public class WheelThumbImageSourceConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The value must be a boxed long: a boxed int or any other type makes the unbox throw, and
        /// the catch turns that into null, as happens for a null value. A new BitmapImage is built
        /// on every call.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (null != value)
            {
                try
                {
                    long iFrameIndex = (long)value;

                    // The C# remainder keeps the sign of the dividend, so negative indices give -1
                    // to -3 and map to the same image as their positive counterparts: -5 % 4 is -1
                    // and selects Wheel4, just like index 3.
                    switch (iFrameIndex % 4)
                    {
                        case 0:
                            return new BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Edit_Preview_Wheel1.png"));
                        case 1:
                        case -3:
                            return new BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Edit_Preview_Wheel2.png"));
                        case 2:
                        case -2:
                            return new BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Edit_Preview_Wheel3.png"));
                        case 3:
                        case -1:
                            return new BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Edit_Preview_Wheel4.png"));
                    }
                }
                catch { }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
