using System.Windows;
using Ellemex.Framework.UXLibrary.Dialogs;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// The program's message boxes, shown over the main window (or the given owner).
    /// </summary>
    public static class RecodeMessageBox
    {
        public static void Show(string message, string caption, Window owner)
        {
            ShowBox(message, caption, MessageBoxButton.OK, MessageBoxResult.OK, owner);
        }

        /// <summary>
        /// Message and caption are string keys.
        /// </summary>
        public static void ShowLocalized(string messageKey, string captionKey, Window owner = null)
        {
            Show(StringLoader.Load(messageKey), StringLoader.Load(captionKey), owner);
        }

        public static bool ShowYesNo(string message, string caption, PredefinedButtonId defaultButton = PredefinedButtonId.ButtonYes)
        {
            MessageBoxResult defaultResult = defaultButton == PredefinedButtonId.ButtonNo ? MessageBoxResult.No : MessageBoxResult.Yes;
            return ShowBox(message, caption, MessageBoxButton.YesNo, defaultResult, null) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// A quiet warning is answered yes without showing; otherwise the answer is asked.
        /// </summary>
        public static bool ShowYesNo(string message, string caption, ref bool quiet, Window owner)
        {
            if (quiet)
            {
                return true;
            }
            return ShowBox(message, caption, MessageBoxButton.YesNo, MessageBoxResult.Yes, owner) == MessageBoxResult.Yes;
        }

        public static bool ShowOkCancel(string message, string caption, PredefinedButtonId defaultButton, Window owner)
        {
            MessageBoxResult defaultResult = defaultButton == PredefinedButtonId.Ok ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            return ShowBox(message, caption, MessageBoxButton.OKCancel, defaultResult, owner) == MessageBoxResult.OK;
        }

        /// <summary>
        /// A quiet warning is answered OK without showing.
        /// </summary>
        public static bool ShowOkCancelWithCheckbox(string message, string caption, ref bool quiet, PredefinedButtonId defaultButton, Window owner)
        {
            if (quiet)
            {
                return true;
            }
            return ShowOkCancel(message, caption, defaultButton, owner);
        }

        private static MessageBoxResult ShowBox(string message, string caption, MessageBoxButton buttons, MessageBoxResult defaultResult, Window owner)
        {
            if (owner == null && Application.Current != null)
            {
                owner = Application.Current.MainWindow;
            }
            if (owner != null && owner.IsVisible)
            {
                return MessageBox.Show(owner, message, caption, buttons, MessageBoxImage.None, defaultResult);
            }
            return MessageBox.Show(message, caption, buttons, MessageBoxImage.None, defaultResult);
        }
    }
}
