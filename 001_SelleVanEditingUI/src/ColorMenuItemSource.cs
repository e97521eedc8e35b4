using System.Windows.Input;
using System.Windows.Media;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// A menu item that offers the colour labels; the chosen brush is the command's parameter and
    /// the current one is shown checked.
    /// </summary>
    public class ColorMenuItemSource : MenuItemSource
    {
        public ColorMenuItemSource(string header, ICommand command)
            : this(header, command, null)
        {
        }

        public ColorMenuItemSource(string header, ICommand command, Brush selectedBrush)
            : base(header, command)
        {
            SelectedBrush = selectedBrush;
        }

        /// <summary>
        /// The label the item has now; null for none.
        /// </summary>
        public Brush SelectedBrush { get; set; }
    }
}
