using System.Windows;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The editor's message box: shows MessageBoxDlg modally over the main window and returns the
    /// button the user chose.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(object content, string caption, MessageBoxButtons buttons, MessageBoxImage icon)
        {
            return new MessageBoxDlg(content, caption, buttons, icon).ShowInternal();
        }

        /// <summary>
        /// Two buttons with the given texts: the first answers Yes, the second No.
        /// </summary>
        public static MessageBoxResult Show(object content, string caption, string firstButtonContent, string secondButtonContent, MessageBoxImage icon, int neverShowAgain)
        {
            return new MessageBoxDlg(content, caption, firstButtonContent, secondButtonContent, icon, neverShowAgain).ShowInternal();
        }

        public static MessageBoxResult Show(object content, string caption, MessageBoxButtons buttons, MessageBoxImage icon, MBNeverShowAgainType neverShowAgainType, bool addIgnore)
        {
            return new MessageBoxDlg(content, caption, buttons, icon, neverShowAgainType, addIgnore).ShowInternal();
        }

        /// <summary>
        /// Buttons and icon given as their numbers, as the program hands them over.
        /// </summary>
        public static MessageBoxResult Show(object content, string caption, int buttons, int icon, MBNeverShowAgainType neverShowAgainType, bool addIgnore)
        {
            return Show(content, caption, (MessageBoxButtons)buttons, (MessageBoxImage)icon, neverShowAgainType, addIgnore);
        }
    }
}
