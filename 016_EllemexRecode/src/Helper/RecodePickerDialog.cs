using System.Windows.Forms;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Lets the user pick a folder.
    /// </summary>
    public static class RecodePickerDialog
    {
        /// <summary>
        /// The chosen folder, or null when the user cancelled.
        /// </summary>
        public static string SelectFolder(string startFolder)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.SelectedPath = startFolder ?? string.Empty;
                return dlg.ShowDialog() == DialogResult.OK ? dlg.SelectedPath : null;
            }
        }
    }
}
