/*
 * Forwards progress state and value to the TaskbarItemInfo of the application's current main
 * window, creating that info on first access. Without an application or a main window, the setters
 * do nothing and the getters return None or 0.
 */
using System.Windows;
using System.Windows.Shell;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// The progress shown on the main window's taskbar button.
    /// </summary>
    public class Taskbar
    {
        /// <summary>
        /// Evaluated afresh on every access, so the main window of that moment is used.
        /// </summary>
        private TaskbarItemInfo Info
        {
            get
            {
                Window window = Application.Current != null ? Application.Current.MainWindow : null;
                if (window == null)
                {
                    return null;
                }
                if (window.TaskbarItemInfo == null)
                {
                    // Because the info is attached here, even reading ProgressState or Progress
                    // adds one to the window.
                    window.TaskbarItemInfo = new TaskbarItemInfo();
                }
                return window.TaskbarItemInfo;
            }
        }

        public TaskbarItemProgressState ProgressState
        {
            get { return Info != null ? Info.ProgressState : TaskbarItemProgressState.None; }
            set
            {
                if (Info != null)
                {
                    Info.ProgressState = value;
                }
            }
        }

        /// <summary>
        /// Progress from 0 to 1.
        /// </summary>
        public double Progress
        {
            get { return Info != null ? Info.ProgressValue : 0.0; }
            set
            {
                if (Info != null)
                {
                    Info.ProgressValue = value;
                }
            }
        }
    }
}
