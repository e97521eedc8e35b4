// Stand-in for the Ellemex UI display monitor helper: undoes a display change made for full screen; this stand-in makes none, so there is nothing to undo.
namespace Ellemex.UI
{
    public static class DisplayMonitor
    {
        /// <summary>
        /// Whether the display must be switched to "extend" to show full screen on a second monitor:
        /// only when the desktop reaches beyond the primary screen.
        /// </summary>
        public static bool NeedExtendMonitor()
        {
            return System.Windows.SystemParameters.VirtualScreenWidth > System.Windows.SystemParameters.PrimaryScreenWidth
                || System.Windows.SystemParameters.VirtualScreenHeight > System.Windows.SystemParameters.PrimaryScreenHeight;
        }

        /// <summary>Switching the display topology is a system call this stand-in does not make.</summary>
        public static void ChageToExtendMonitor()
        {
        }

        /// <summary>
        /// The centre of the desktop part beside the primary screen; false when the desktop is the
        /// primary screen only.
        /// </summary>
        public static bool GetExtendMonitorCenter(System.Windows.Point current, ref System.Windows.Point center)
        {
            double left = System.Windows.SystemParameters.VirtualScreenLeft;
            double top = System.Windows.SystemParameters.VirtualScreenTop;
            double width = System.Windows.SystemParameters.VirtualScreenWidth;
            double height = System.Windows.SystemParameters.VirtualScreenHeight;
            double primaryWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
            if (width <= primaryWidth)
            {
                return false;
            }
            double otherLeft = left < 0 ? left : primaryWidth;
            double otherWidth = width - primaryWidth;
            center = new System.Windows.Point(otherLeft + otherWidth / 2.0, top + height / 2.0);
            return true;
        }

        /// <summary>Restores the user's display setting; no change was made, so it stays as it is.</summary>
        public static void RestoreToUserSetting()
        {
        }
    }
}
