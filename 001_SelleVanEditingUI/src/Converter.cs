/*
 * Value converters for WPF data bindings that turn model values into layout numbers, points,
 * margins, visibility, font settings, localized style names, gradient brushes and tooltip text.
 * Every class keeps no instance state, and each Convert reads its inputs from the values array by
 * fixed position, so a binding must list its sources in exactly that order. Most multi-value
 * converters wrap their casts in try/catch and return a neutral result
 * (DependencyProperty.UnsetValue, an origin point, null or an empty string), so a source that is
 * not yet set or has the wrong type ends in a fallback instead of an exception. Many geometry
 * converters share one shape: a factor times a size, plus or minus an offset. The font-style
 * converters build display text from localized words, and FontStyleToStringConverter parses those
 * same words back.
 */
using System;
using System.Windows.Data;
using SelleVan.Editing;
using System.Windows;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Packs two bound doubles into a Point, with values[0] as X and values[1] as Y.
    /// </summary>
    public class CenterPointConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // A source that is not a boxed double, or an array with fewer than two entries, throws
            // here, and the empty catch sends control to the origin point below.
            try
            {
                double width = (double)values[0];
                double height = (double)values[1];
                return new Point(width, height);
            }
            catch
            { }

            // Fallback for any failed cast or missing value, so the bound property always gets a
            // Point and never UnsetValue.
            return new Point(0, 0);
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on the center point
            return null;
        }
    }

    /// <summary>
    /// Computes the offset that centers an inner box, percent times the outer width wide, inside
    /// the outer width.
    /// </summary>
    public class InnerCanvasOffsetConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double width = (double)values[0];
                double percent = (double)values[1];
                // Equal to (width - width * percent) / 2; for width 400 and percent 0.5 the inner
                // box is 200 wide and sits 100 in from each side.
                return width * (1 - percent) / 2;
            }
            catch
            { }
            // UnsetValue makes WPF fall back to the binding's FallbackValue or the property
            // default while a source is missing or not a double.
            return DependencyProperty.UnsetValue;

        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on tilt shift parameters
            return null;
        }
    }

    /// <summary>
    /// Builds a margin equal to a tenth of the video size on each side.
    /// </summary>
    public class ResolutionToThicknessConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            Thickness outerThickness = new Thickness();
            // There is no try/catch here, so sources that are not boxed doubles throw out of
            // Convert.
            double videoWidth = (double)values[0];
            double videoHeight = (double)values[1];
            // For a 1920 by 1080 source this gives 192 on the left and right and 108 on the top
            // and bottom.
            outerThickness.Left = outerThickness.Right = videoWidth * 0.1;
            outerThickness.Top = outerThickness.Bottom = videoHeight * 0.1;
            return outerThickness;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("ResolutionToThicknessConverter does not support convert back.");
        }
    }

    /// <summary>
    /// Chooses Visible or Hidden for a named piece of the text-edit UI from the current EditStatus;
    /// the ConverterParameter string picks the rule.
    /// </summary>
    [ValueConversion(typeof(EditStatus), typeof(bool))]
    public class EditStatusToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            string paramString = (string)parameter;
            EditStatus editStatus = (EditStatus)value;
            // The parameter must be one of the two literal names; any other string, including
            // null, falls through to Hidden.
            switch (paramString)
            {
                case "TextEditContainer":
                    if (editStatus == EditStatus.Ready || editStatus == EditStatus.Open)
                        return Visibility.Visible; 
                    break;
                case "TextEditPanel":
                    if (editStatus == EditStatus.Open)
                        return Visibility.Visible;
                    break;
            }
            // Hidden keeps the element's layout space, so the surrounding layout does not shift
            // when the edit status changes.
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("EditStatusToVisibilityConverter only support one way binding.");
        }
    }

    /// <summary>
    /// Maps the Italic flag of a System.Drawing style onto a WPF FontStyle; all other flags are
    /// ignored.
    /// </summary>
    [ValueConversion(typeof(System.Drawing.FontStyle), typeof(System.Windows.FontStyle))]
    public class FontStyleDrawingToWindowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            System.Drawing.FontStyle style = (System.Drawing.FontStyle)value;
            // Tests only the Italic bit, so Bold | Italic still becomes Italic here; the bold part
            // is handled by FontStyleToFontWeightConverter.
            if ((style & System.Drawing.FontStyle.Italic) != 0)
            {
                return new System.Windows.FontStyleConverter().ConvertFromString("Italic");
            }
            // With no Italic bit this returns the default WPF FontStyle struct value.
            return new System.Windows.FontStyle();                     
        }

        // we are casting from drawing to wpf, converting back is not needed
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
             return new NotImplementedException("FontStyleDrawingToWindowConverter doesn't support convertback.");
        }
    }

    /// <summary>
    /// Maps the Bold flag of a System.Drawing style onto a WPF FontWeight, the counterpart of the
    /// italic converter above.
    /// </summary>
    [ValueConversion(typeof(System.Drawing.FontStyle), typeof(System.Windows.FontWeight))]
    public class FontStyleToFontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            System.Drawing.FontStyle style = (System.Drawing.FontStyle)value;
            // Only the Bold bit matters; Italic, Underline and Strikeout do not change the weight.
            if ((style & System.Drawing.FontStyle.Bold) != 0)
            {
                return new System.Windows.FontWeightConverter().ConvertFromString("Bold");
            }
            return new System.Windows.FontWeight();                       
        }

        // we are casting from drawing to wpf, converting back is not needed
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return new NotImplementedException("FontStyleToFontWeightConverter doesn't support convertback.");
        }
    }

    /// <summary>
    /// Turns a list of System.Drawing styles into a list of display strings, one per input entry
    /// and in the same order, for a style picker.
    /// </summary>
    [ValueConversion(typeof(System.Collections.Generic.IList<System.Drawing.FontStyle>), 
        typeof(System.Collections.Generic.IList<string>))]
    public class AvaliableFontStylesToListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            System.Collections.Generic.IList<System.Drawing.FontStyle> avaliableStyles
                = (System.Collections.Generic.IList<System.Drawing.FontStyle>)value;
            System.Collections.Generic.List<string> avaliableStylesAsString = new System.Collections.Generic.List<string>();
            // The input must be non-null; a null list throws at the foreach, since nothing here
            // catches it.
            foreach (var v in avaliableStyles)
            {
                // Regular has the value zero, so this matches only a style with no flags set at
                // all.
                if ((int)v == (int)System.Drawing.FontStyle.Regular)
                {
                    avaliableStylesAsString.Add(Strings.GetString("EditingUI.EditText.FontStyle.Regular"));
                }
                else // user defined style
                {
                    // Bold comes before Italic, and each word is followed by a space, so Bold |
                    // Italic gives "Bold Italic " with a trailing space; a style with only
                    // Underline or Strikeout gives an empty string.
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    if ((v & System.Drawing.FontStyle.Bold) ==  System.Drawing.FontStyle.Bold)
                    {
                        sb.Append(Strings.GetString("EditingUI.EditText.FontStyle.Bold"));
                        sb.Append(" ");
                    }
                    if ((v & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic)
                    {
                        sb.Append(Strings.GetString("EditingUI.EditText.FontStyle.Italic"));
                        sb.Append(" ");
                    }
                    avaliableStylesAsString.Add(sb.ToString());
                }
            }

            return avaliableStylesAsString;
        }

        // we are casting from drawing to wpf, converting back is not needed
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return new NotImplementedException("AvaliableFontStylesToListConverter doesn't support convertback.");
        }
    }

    /// <summary>
    /// Converts a single System.Drawing style to the same display text that
    /// AvaliableFontStylesToListConverter produces, and parses that text back, so a selected list
    /// item can bind two ways.
    /// </summary>
    [ValueConversion(typeof(System.Drawing.FontStyle),typeof(string))]
    public class FontStyleToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            System.Drawing.FontStyle style = (System.Drawing.FontStyle)value;
            // A zero value means no flags, so the localized Regular word is returned without
            // building anything.
            if ((int)style == (int)System.Drawing.FontStyle.Regular)
            {
                return Strings.GetString("EditingUI.EditText.FontStyle.Regular");
            }
            else // user defined style
            {
                // Same word order and trailing spaces as the list converter, which keeps the
                // selected string equal to one of the list items.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if ((style & System.Drawing.FontStyle.Bold) == System.Drawing.FontStyle.Bold)
                {
                    sb.Append(Strings.GetString("EditingUI.EditText.FontStyle.Bold"));
                    sb.Append(" ");
                }
                if ((style & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic)
                {
                    sb.Append(Strings.GetString("EditingUI.EditText.FontStyle.Italic"));
                    sb.Append(" ");
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Splits the display text on spaces and sets a flag for each word that matches the
        /// localized Bold or Italic word, ignoring case.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // parsing each word to see if it Regular / Bold / Italic    
            string[] strArray = ((string)value).Split(new char[]{' '});
            // Starting at Regular means an empty string, the Regular word itself, or text with no
            // recognised word all come back as Regular.
            System.Drawing.FontStyle drawFontStyle = System.Drawing.FontStyle.Regular;
            foreach (string v in strArray)
            {
                // The trailing space leaves an empty last token, which matches neither word and is
                // skipped; "Bold Italic " therefore returns Bold | Italic, while Underline or
                // Strikeout bits from the forward value are not restored.
                if (string.Compare(v, Strings.GetString("EditingUI.EditText.FontStyle.Bold"), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    drawFontStyle |= System.Drawing.FontStyle.Bold;
                }
                if (string.Compare(v, Strings.GetString("EditingUI.EditText.FontStyle.Italic"), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    drawFontStyle |= System.Drawing.FontStyle.Italic;
                }
            }

            // Returns the flags combined with OR, so repeated words such as "Bold Bold" still give
            // just Bold.
            return drawFontStyle;
        }
    }

    /// <summary>
    /// Maps the editing model's TextAlignment to the WPF TextAlignment used by text elements, with
    /// Center as the default.
    /// </summary>
    public class TextAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // An unset source is treated as centered instead of failing the enum cast below.
            if (value == DependencyProperty.UnsetValue)
                return System.Windows.TextAlignment.Center;

            // Any other non-enum value throws at this cast, since there is no try/catch.
            switch ((Editing.TextAlignment)value)
            {
                case SelleVan.Editing.TextAlignment.Left:
                    return System.Windows.TextAlignment.Left;
                case SelleVan.Editing.TextAlignment.Center:
                    return System.Windows.TextAlignment.Center;
                case SelleVan.Editing.TextAlignment.Right:
                    return System.Windows.TextAlignment.Right;
                // Enum values outside the three handled ones also fall back to Center.
                default:
                    return System.Windows.TextAlignment.Center;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on the alignment
            return new NotImplementedException("TextAlignmentConverter doesn't support convertback.");
        }
    }

    /// <summary>
    /// converter to show control only being matched mode,
    /// value[0] for enable state and value[1] for current mode. the parameter is the mode to be increased or decreased
    /// </summary>
    public class TiltShiftModeVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shows a control only when the feature is enabled and the current mode equals the mode
        /// number given as the converter parameter.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool enable = (bool)values[0];
                int currentMode = (int)values[1];
                // The parameter is parsed with the invariant culture, so markup such as
                // ConverterParameter=2 reads the same on every locale.
                int targetMode = int.Parse(param.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                // With enable true and current mode 2, parameter "2" gives Visible and "1" gives
                // Collapsed; Collapsed removes the control from layout, unlike Hidden.
                return enable && targetMode == currentMode ? Visibility.Visible : Visibility.Collapsed;
            }
            catch
            { }

            // A null parameter, a non-numeric string, or sources of the wrong type all end here.
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// converter to calculate the thickness if 2.0 factors, value[0] is the radius, value[1] is the factor, and the 
    /// value[2] for the mid size
    /// </summary>
    public class EllipseParamValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns 2 * values[0] * values[1] + values[2]; the mid size is added as it is and not
        /// scaled.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double width = (double)values[0];
                double factor = (double)values[1];
                double mid = (double)values[2];
                // For radius 100, factor 0.3 and mid 20 this gives 2 * 100 * 0.3 + 20 = 80.
                return 2 * width * factor + mid;
            }
            catch
            { }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on tilt shift parameters
            return null;
        }
    }

    /// <summary>
    /// converter to calculate the offset if ellipse, value[0] is the radius, value[1] is the factor, value[2] is the 
    /// mid size and the value[3] is the with of ellipse
    /// </summary>
    public class EllipseOffsetConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns values[0] * values[1] - values[0] * values[2] - values[3] / 2; unlike
        /// EllipseParamValueConverter, mid is multiplied by the first value here.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double width = (double)values[0];
                double factor = (double)values[1];
                double mid = (double)values[2];
                double size = (double)values[3];
                // For width 200, factor 0.5, mid 0.2 and size 10 this gives 100 - 40 - 5 = 55.
                return width * factor - width * mid - size / 2;
            }
            catch
            { }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on tilt shift parameters
            return null;
        }
    }

    /// <summary>
    /// converter to calculate the center offset if ellipse, value[0] is the radius, value[1] is the factor, 
    /// value[2] and the with of ellipse
    /// </summary>
    public class EllipseCenterOffsetConverter : IMultiValueConverter
    {
        /// <summary>
        /// Places an element of the given size so that its center falls at width * factor.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double width = (double)values[0];
                double factor = (double)values[1];
                double size = (double)values[2];
                // For width 200, factor 0.5 and size 10 the element starts at 100 - 5 = 95.
                return width * factor - size / 2;
            }
            catch
            { }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on tilt shift parameters
            return null;
        }
    }

    /// <summary>
    /// converter to calculate the one of four center offset if ellipse, value[0] is the radius, value[1] is the factor, 
    /// value[2] is the with of ellipse, value[3] is the offset step and the parameter is the multiple of 0.5 e.g. 0.5, 1.5, 2.5
    /// </summary>
    public class EllipseFourCenterOffsetConverter : IMultiValueConverter
    {
        /// <summary>
        /// Extends the center offset above by a parameter-scaled step, so several bound elements
        /// can share one formula with different parameters.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double width = (double)values[0];
                double factor = (double)values[1];
                double size = (double)values[2];
                double step = (double)values[3];
                // Parsed with the invariant culture; a negative string such as "-0.5" is also
                // accepted and moves the element the other way.
                double multiple = double.Parse(param.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                // For width 200, factor 0.5, size 10, step 0.1 and parameter "1.5" this gives 100
                // - 5 + 1.5 * 0.1 * 200 = 125.
                return width * factor - size / 2 + multiple * step * width;
            }
            catch
            { }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on tilt shift parameters
            return null;
        }
    }

    /// <summary>
    /// converter to calculate the line start point X if ellipse, value[0] is the factor, value[1] is the radius, 
    /// </summary>
    public class EllipseLineStartPointXConverter : IMultiValueConverter
    {
        /// <summary>
        /// Unlike the converters above, values[0] is the factor and values[1] the radius; a third
        /// value, mid, is also read, so three sources are needed.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double factor = (double)values[0];
                double radius = (double)values[1];
                double mid = (double)values[2];
                // Equal to factor * (radius - mid); for factor 0.5, radius 200 and mid 40 this
                // gives 80, mirroring the end point converter's 120 about radius * factor = 100.
                return radius * factor - mid * factor;
            }
            catch
            { }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on tilt shift parameters
            return null;
        }
    }

    public class EllipseLinePointYConverter : IMultiValueConverter
    {
        /// <summary>
        /// Scales the half height by the factor to give a Y coordinate, with the factor first in
        /// the values array.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double factor = (double)values[0];
                double halfHeight = (double)values[1];
                // For factor 0.4 and half height 150 the result is 60.
                return halfHeight * factor;
            }
            catch
            { }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on tilt shift parameters
            return null;
        }
    }

    /// <summary>
    /// converter to calculate the line end point X if ellipse, value[0] is the factor, value[1] is the radius, 
    /// </summary>
    public class EllipseLineEndPointXConverter : IMultiValueConverter
    {
        /// <summary>
        /// Counterpart of the start point converter with the same three inputs in the same order.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double factor = (double)values[0];
                double radius = (double)values[1];
                double mid = (double)values[2];
                // Equal to factor * (radius + mid); for factor 0.5, radius 200 and mid 40 this
                // gives 120.
                return radius * factor + mid * factor;
            }
            catch
            { }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on tilt shift parameters
            return null;
        }
    }

    /// <summary>
    /// converter to calculate the top or bottom line point X if line, value[0] is the factor, value[1] is the width. the parameter is the percentage
    /// </summary>
    public class LineLinePointConverter : IMultiValueConverter
    {
        /// <summary>
        /// Reads the factor and the width from the values and a fixed amount from the converter
        /// parameter.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double factor = (double)values[0];
                double width = (double)values[1];
                // The parameter is added before scaling by the factor and is not multiplied by the
                // width, so it acts as an absolute length.
                double percentage = double.Parse(param.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                // Equal to factor * (width + percentage); for factor 0.5, width 400 and parameter
                // "20" this gives 210.
                return width * factor + percentage * factor;
            }
            catch
            { }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on tilt shift parameters
            return null;
        }
    }

    /// <summary>
    /// converter to calculate the top or bottom line point X if line, value[0] is the maximum, value[1] is the factor, value[2] is the percentage. 
    /// the parameter is the sign; positive is 1 and negative is -1
    /// </summary>
    public class LineYPointConverter : IMultiValueConverter
    {
        /// <summary>
        /// Places a point at factor * max and then moves it up or down by percentage * max, with
        /// the direction taken from the parameter.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double max = (double)values[0];
                double factor = (double)values[1];
                double percentage = (double)values[2];
                double sign = double.Parse(param.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                // For max 300, factor 0.5 and percentage 0.1, parameter "1" gives 180 and "-1"
                // gives 120, so a pair of bindings draws two lines equally far from the center
                // line.
                return factor * max + sign * max * percentage;
            }
            catch
            { }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            // wo need 2 way binding on tilt shift parameters
            return null;
        }
    }

    /// <summary>
    /// Negates a double in both directions, so it is its own inverse and works in two-way bindings.
    /// </summary>
    public class NegativeValueConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            // An unset value passes through untouched so WPF can still apply its fallback; any
            // other non-double throws at the cast below.
            if (value == DependencyProperty.UnsetValue)
                return value;

            double val = (double)value;
            // For 12.5 this returns -12.5, and ConvertBack turns -12.5 back into 12.5.
            return val * -1;
        }

        public object ConvertBack(object value, System.Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return value;

            double val = (double)value;
            return val * -1;
        }

        #endregion
    }

    /// <summary>
    /// converter to calculate the LinearGradientBrush, value[0] is the start color, value[1] is the end color, value[2] is the angle.
    /// one direction has 8 angles and the angles are: 0, 45, 90, 135, 180, 225, 270, 315. angle could be larger than 360, we consider like resolve to 
    /// 360 modulo and we know all the four direction gradient
    /// </summary>
    public class GradientTemplateConverter : IMultiValueConverter
    {
        /// <summary>
        /// Degrees-to-radians factor used by every Math.Tan call in Convert.
        /// </summary>
        private static readonly double DegreeTORadian = System.Math.PI / 180;

        /// <summary>
        /// Builds a LinearGradientBrush whose start and end points lie on the edges of the unit
        /// box, so the color line runs at the given angle through the center (0.5, 0.5).
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                var startColorModel = (ColorValueViewModel)values[0];
                var endColorModel = (ColorValueViewModel)values[1];
                var startColor = startColorModel.SelectedColor;
                var endColor = endColorModel.SelectedColor;
                var angle = (double)values[2];
                // The C# remainder keeps the sign, so 405 becomes 45 but -30 stays -30 and falls
                // into the first branch with a negative tangent, tilting the line the other way.
                angle %= 360;
                // An angle of 180 or more draws the same line as angle - 180 in the opposite
                // direction, so subtracting 180 and swapping the colors covers the full circle
                // with four branches.
                if (angle >= 180)
                {
                    angle -= 180;
                    var temp = startColor;
                    startColor = endColor;
                    endColor = temp;
                }
                
                System.Windows.Point start = new System.Windows.Point();
                System.Windows.Point end = new System.Windows.Point();
                // From 0 to 45 degrees the line runs from the left edge to the right edge; 0 gives
                // (0, 0.5) to (1, 0.5) and 45 gives (0, 0) to (1, 1).
                if (angle <= 45)
                {
                    var tan = System.Math.Tan(angle * DegreeTORadian);
                    start.X = 0;
                    start.Y = (1 - tan) * 0.5;
                    end.X = 1;
                    end.Y = (1 + tan) * 0.5;
                }
                else if (angle <= 90)
                {
                    // From 45 to 90 degrees the line runs from the top edge to the bottom edge; at
                    // 90 the tangent is zero, giving (0.5, 0) to (0.5, 1).
                    var tan = System.Math.Tan((90 - angle) * DegreeTORadian);
                    start.X = (1 - tan) * 0.5;
                    start.Y = 0;
                    end.X = (1 + tan) * 0.5;
                    end.Y = 1;
                }
                else if (angle <= 135)
                {
                    // From 90 to 135 degrees the X coordinates reverse; at 135 the tangent is 1,
                    // giving (1, 0) to (0, 1), which the last branch matches at its boundary.
                    var tan = System.Math.Tan((angle - 90) * DegreeTORadian);
                    start.X = (1 + tan) * 0.5;
                    start.Y = 0;
                    end.X = (1 - tan) * 0.5;
                    end.Y = 1; 
                }
                else
                {
                    // From 135 to 180 degrees the line runs from the right edge to the left edge,
                    // and Y moves back toward 0.5 as the angle nears 180.
                    var tan = System.Math.Tan((180 - angle) * DegreeTORadian);
                    start.X = 1;
                    start.Y = (1 - tan) * 0.5;
                    end.X = 0;
                    end.Y = (1 + tan) * 0.5;
                }

                // The points use the brush's default relative mapping, so the gradient scales with
                // whatever element it paints.
                return new System.Windows.Media.LinearGradientBrush(startColor, endColor, start, end);
            }
            catch
            { }

            // Returns null when a value is not the expected view model or double, so the target
            // gets no brush.
            return null;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// converter to converter name, type and categories to a string as tooltip: type/name directory is the 
    /// name of the category
    /// </summary>
    public class ShadowPresetItemToolTipConverter : IMultiValueConverter
    {
        /// <summary>
        /// Looks up a tooltip for a preset name in two parallel lists, names and tooltips, which
        /// must share the same index for each entry.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                var name = (string)values[0];
                var names = (System.Collections.Generic.List<string>)values[1];
                var tooltips = (System.Collections.Generic.List<string>)values[2];
                // IndexOf returns the first match, so a duplicate name always gets the tooltip of
                // its first occurrence.
                var index = names.IndexOf(name);
                // A name that is not in the list gives index -1, and the exception from the
                // indexer is caught, giving an empty tooltip.
                return tooltips[index];
            }
            catch
            { }

            // An empty string also covers null lists and values of the wrong type.
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// converter to converter the angle to the tool tip
    /// </summary>
    public class GradientPresetItemToolTipConverter : IMultiValueConverter
    {
        /// <summary>
        /// Same parallel-list lookup as the shadow preset converter, keyed by an angle instead of a
        /// name.
        /// </summary>
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                var angle = (double)values[0];
                var angles = (System.Collections.Generic.List<double>)values[1];
                var tooltips = (System.Collections.Generic.List<string>)values[2];
                // List<double>.IndexOf compares for exact equality, so a computed angle such as
                // 44.999 will not find 45 and falls back to an empty tooltip.
                var index = angles.IndexOf(angle);
                return tooltips[index];
            }
            catch
            { }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// converter for the maximum option for tilt shift, value is the current mode
    /// </summary>
    public class MaximumVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Shows an option only in the tilt-shift modes that use it; the parameter names the option
        /// number.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The mode arrives as a double and is cast to int, which truncates, so 2.9 is
                // treated as mode 2.
                int mode = (int)(double)value;
                // A missing parameter or a non-number throws here and is caught, giving Hidden;
                // parsing uses the current culture.
                int para = int.Parse(parameter as string);
                // Mode 2 shows only option 2, mode 3 shows options 1 and 3, and every other mode
                // hides them all.
                switch (mode)
                {
                    case 2:
                        return para == 2 ? Visibility.Visible : Visibility.Hidden;
                    case 3:
                        return para == 1 || para == 3 ? Visibility.Visible : Visibility.Hidden;
                    default:
                        break;
                }
            }
            catch { }

            return Visibility.Hidden;
        }      
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the converter parameter as it is, the string given in markup, rather than a
            // value derived from the visibility.
            return parameter;            
        }
    }

    /// <summary>
    /// Maps the four PreviewSize values to positions 0 to 3 and back, so a stepped control such as
    /// a slider can pick the preview size.
    /// </summary>
    public class PreviewSizeSelectedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            var size = (Common.PreviewSize)value;
            switch(size)
            {
                case Common.PreviewSize.Size33:
                    return 0;
                case Common.PreviewSize.Size50:
                    return 1;
                case Common.PreviewSize.Size66:
                    return 2;
                case Common.PreviewSize.Size100:
                    return 3;
                // An unlisted enum value shows as position 0, the same as Size33.
                default: return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            // The bound value must be a boxed double; the fraction is truncated, so 2.7 selects
            // position 2, Size66.
            var index = (int)(double)value;
            switch(index)
            {
                case 0:
                    return Common.PreviewSize.Size33;
                case 1:
                    return Common.PreviewSize.Size50;
                case 2:
                    return Common.PreviewSize.Size66;
                case 3:
                    return Common.PreviewSize.Size100;
                default:
                    // Positions outside 0 to 3 come back as Size33, matching the forward default
                    // so the two directions agree.
                    return Common.PreviewSize.Size33;
            }
        }
    }
}
