using System.Windows;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// e.IsFromWindowsExplorer(): the dragged data are files from the Windows Explorer (see DragDropHelper).
    /// </summary>
    public static class DragEventArgsExtensions
    {
        public static bool IsFromWindowsExplorer(this DragEventArgs e)
        {
            return e != null && DragDropHelper.IsFromWindowsExplorer(e);
        }
    }
}
