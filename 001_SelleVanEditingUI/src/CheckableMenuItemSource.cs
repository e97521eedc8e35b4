using System.Windows.Input;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// A menu item with a check mark.
    /// </summary>
    public class CheckableMenuItemSource : MenuItemSource
    {
        public CheckableMenuItemSource(string header, ICommand command, bool isCheckable, bool isChecked)
            : base(header, command)
        {
            IsCheckable = isCheckable;
            IsChecked = isChecked;
        }

        /// <summary>
        /// A checkable item that hands commandParameter to the command.
        /// </summary>
        public CheckableMenuItemSource(string header, ICommand command, bool isCheckable, bool isChecked, object commandParameter)
            : base(header, command, commandParameter)
        {
            IsCheckable = isCheckable;
            IsChecked = isChecked;
        }

        public bool IsCheckable { get; private set; }

        public bool IsChecked { get; set; }
    }
}
