using System.Windows.Controls;

namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// Shows a time span of the trim tab (start, end, duration).
    /// </summary>
    public class TimeSpanPicker : UserControl
    {
    }
}
