using System.Windows;
using MITETOR.StringResources;

namespace MITETOR.WebCommunity.Core.View
{
    /// <summary>
    /// Shows a message to the user, over the given window when there is one.
    /// </summary>
    public static class UXMessageBox
    {
        public static MessageBoxResult Show(string message)
        {
            return MessageBox.Show(message, Strings.IDS_EXPORT_TITLE, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(Window owner, string message)
        {
            if (owner == null) return Show(message);
            return MessageBox.Show(owner, message, Strings.IDS_EXPORT_TITLE, MessageBoxButton.OK);
        }
    }
}
