using System.Windows.Controls;

namespace SelleVan.Common
{
    /// <summary>
    /// Text box that shows a time code (mark in, mark out, duration) in the trim dialogs.
    /// </summary>
    public class TimeShowEdit : TextBox
    {
    }
}
