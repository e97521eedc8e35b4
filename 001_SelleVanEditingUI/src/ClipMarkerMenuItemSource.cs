using System.Windows.Input;
using System.Windows.Media;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// A menu item that offers the clip marker colours; the chosen brush is the command's parameter.
    /// </summary>
    public class ClipMarkerMenuItemSource : MenuItemSource
    {
        public ClipMarkerMenuItemSource(string header, ICommand command)
            : this(header, command, null)
        {
        }

        public ClipMarkerMenuItemSource(string header, ICommand command, Brush selectedBrush)
            : base(header, command)
        {
            SelectedBrush = selectedBrush;
        }

        public Brush SelectedBrush { get; set; }
    }
}
