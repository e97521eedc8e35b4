using System.Windows;

using SelleVan.NVResources;

namespace SelleVan
{
    /// <summary>
    /// Checks at start whether the computer runs on battery and then warns once, as the main
    /// window does on a later power status change.
    /// </summary>
    public class PowerManager
    {
        public PowerManager()
        {
        }

        /// <summary>
        /// Shows the battery warning when the AC line is offline. A status that can't be read
        /// shows nothing.
        /// </summary>
        public void CheckACPowerStatus()
        {
            NativeMethods.SystemPowerStatus powerStatus = new NativeMethods.SystemPowerStatus();
            if (NativeMethods.GetSystemPowerStatus(ref powerStatus) && powerStatus.ACLineStatus == (byte)NativeMethods.ACLineStatus.Offline)
            {
                MessageBox.Show(Application.Current.MainWindow, Strings.SystemOnBatteryWarning, Strings.EditingUIDialogSelleVan, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}
