using System.Linq;
using System.Windows;
using Ellemex.Framework.Picker;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Lets the user pick a folder in the Picker's folder browser.
    /// </summary>
    public static class RecodePickerDialog
    {
        /// <summary>
        /// The chosen folder, or null when the user cancelled.
        /// </summary>
        public static string SelectFolder(string startFolder)
        {
            BrowserWindow dlg = new BrowserWindow(startFolder);
            dlg.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            return dlg.ShowDialog() == true ? dlg.SelectedPath : null;
        }
    }
}
