using System.Windows.Controls.Primitives;

namespace SelleVan.Common
{
    /// <summary>
    /// An on/off switch laid out horizontally (a toggle button).
    /// </summary>
    public class HorizontalToggleSwitch : ToggleButton
    {
    }
}
