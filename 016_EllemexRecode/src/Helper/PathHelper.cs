using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Shortens a path to fit a text box: characters are taken out of the middle and replaced by
    /// "...", keeping the start and the file name.
    /// </summary>
    public static class PathHelper
    {
        public static string GetCompactedPath(Control control, Typeface typeface, string path, FlowDirection flowDirection, double fontSize)
        {
            if (string.IsNullOrEmpty(path) || control == null)
            {
                return path;
            }
            double available = control.ActualWidth - control.Padding.Left - control.Padding.Right - control.BorderThickness.Left - control.BorderThickness.Right - 4;
            if (available <= 0 || Measure(path, typeface, flowDirection, fontSize) <= available)
            {
                return path;
            }
            int keepStart = path.Length / 2;
            int keepEnd = path.Length - keepStart;
            string compacted = path;
            while (keepStart > 0 && keepEnd > 0)
            {
                if (keepStart >= keepEnd)
                {
                    keepStart--;
                }
                else
                {
                    keepEnd--;
                }
                compacted = path.Substring(0, keepStart) + "..." + path.Substring(path.Length - keepEnd);
                if (Measure(compacted, typeface, flowDirection, fontSize) <= available)
                {
                    break;
                }
            }
            return compacted;
        }

        private static double Measure(string text, Typeface typeface, FlowDirection flowDirection, double fontSize)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, flowDirection, typeface, fontSize, Brushes.Black).Width;
        }
    }
}
