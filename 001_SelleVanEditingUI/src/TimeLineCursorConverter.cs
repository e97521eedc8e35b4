/*
 * Maps the active timeline tool, passed as the first bound value, to the mouse cursor shown over
 * the timeline. Each defined ToolButtonValue except None selects its own cursor from CursorHelper.
 * None, undefined values and any exception leave the standard arrow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class TimeLineCursorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Arrow is the fallback that is returned for None, for unknown tools and when an
            // exception is caught.
            Cursor result = Cursors.Arrow;

            // Enum.IsDefined throws for a null value or a value of an unrelated type, and the cast
            // can also throw; the empty catch turns all of these into the arrow cursor.
            try
            {
                // The check keeps numeric values that have no named ToolButtonValue out of the
                // switch.
                if (Enum.IsDefined(typeof(ToolButtonValue), values[0]))
                {
                    switch ((ToolButtonValue)values[0])
                    {
                        case ToolButtonValue.None:
                            break;
                        case ToolButtonValue.Extend:
                            result = CursorHelper.SelectLeft;
                            break;
                        case ToolButtonValue.Reduce:
                            result = CursorHelper.SelectRight;
                            break;
                        case ToolButtonValue.Push:
                            result = CursorHelper.SelectLeftRight;
                            break;
                        case ToolButtonValue.Select:
                            result = CursorHelper.SelectRectangular;
                            break;
                        case ToolButtonValue.Split:
                            result = CursorHelper.Cut;
                            break;
                        case ToolButtonValue.Roll:
                            result = CursorHelper.Roll;
                            break;
                        case ToolButtonValue.Slip:
                            result = CursorHelper.Slip;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Only one-way binding is supported; converting a cursor back into a tool always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("TimeBarItemCanvasRightConverter only support OneWay Binding");
        }
    }
}
