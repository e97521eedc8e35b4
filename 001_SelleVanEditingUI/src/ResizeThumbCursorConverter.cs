/*
 * Picks a two-way resize cursor for a thumb from a boxed int angle in degrees, plus an optional
 * angle given as the converter parameter. The angle is wrapped into 0–359 and split into eight 45°
 * sectors, shifted so that sector 0 covers −27.5° up to 17.5°. Opposite sectors share a cursor. A
 * non-int value gives null.
 */
using SelleVan.Common;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class ResizeThumbCursorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                try
                {
                    int angleValue = (int)value;
                    if (parameter != null && Int32.TryParse(parameter.ToString(), out var angleParameter))
                    {
                        angleValue += angleParameter;
                    }
                    // Negative angles wrap too: −30 becomes (−30 + 360) % 360 = 330.
                    angleValue = (angleValue % 360 + 360) % 360;
                    // The sector index is floor((angle + 27.5) % 360 / 45), always 0–7. For
                    // example, 90 gives 117.5 / 45 → 2, the west-east cursor; 340 gives 7.5 / 45 →
                    // 0, the north-south cursor.
                    switch (System.Convert.ToInt32(Math.Floor(((angleValue + 22.5 + 5) % 360) / 45)))
                    {
                        case 0:
                        case 4:
                            {
                                return CursorHelper.SizeNS;
                            }
                        case 1:
                        case 5:
                            {
                                return CursorHelper.SizeNESW;
                            }
                        case 2:
                        case 6:
                            {
                                return CursorHelper.SizeWE;
                            }
                        case 3:
                        case 7:
                            {
                                return CursorHelper.SizeNWSE;
                            }
                        default:
                            break;
                    }
                }
                catch { }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
