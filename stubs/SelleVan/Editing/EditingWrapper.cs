// Stand-in for the editing engine's EditingWrapper: holds the native handle of the editor's main window that dialogs are owned by.

using System;

namespace SelleVan.Editing
{
    public static class EditingWrapper
    {
        /// <summary>
        /// Handle of the main window, as the host set it; IntPtr.Zero (no native owner) until then.
        /// </summary>
        public static IntPtr MainWindow { get; set; }
    }
}
