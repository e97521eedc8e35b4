/*
 * Picks one of eight directional rotation cursors for a thumb from a boxed int angle in degrees,
 * plus an optional parameter angle parsed as an int. It uses the same wrapping and sectors as
 * ResizeThumbCursorConverter. Here, though, each sector has its own cursor, running clockwise from
 * the top. A non-int value gives null.
 */
using SelleVan.Common;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
    public class RotateThumbCursorConverter : IValueConverter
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
                    // Keeps the angle in 0–359 even for negative sums: 30 with a parameter of −90
                    // is −60, which wraps to 300.
                    angleValue = (angleValue % 360 + 360) % 360;
                    Cursor retCursor = null;
                    // The sector is floor((angle + 27.5) % 360 / 45). For example, 300 gives 327.5
                    // / 45 → 7, RotationLeftTop; 180 gives 207.5 / 45 → 4, RotationBottom; 0 gives
                    // 0, RotationTop. The shift puts the sector edges at 17.5°, 62.5° and so on.
                    switch (System.Convert.ToInt32(Math.Floor(((angleValue + 22.5 + 5)) % 360 / 45)))
                    {
                        case 0:
                            retCursor = CursorHelper.RotationTop;
                            break;
                        case 1:
                            retCursor = CursorHelper.RotationRightTop;
                            break;
                        case 2:
                            retCursor = CursorHelper.RotationRight;
                            break;
                        case 3:
                            retCursor = CursorHelper.RotationRightBottom;
                            break;
                        case 4:
                            retCursor = CursorHelper.RotationBottom;
                            break;
                        case 5:
                            retCursor = CursorHelper.RotationLeftBottom;
                            break;
                        case 6:
                            retCursor = CursorHelper.RotationLeft;
                            break;
                        case 7:
                            retCursor = CursorHelper.RotationLeftTop;
                            break;
                    }
                    return retCursor;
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
