namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Handles a drive arriving or being removed.
    /// </summary>
    public delegate void DeviceDetectorEventHandler(object sender, DeviceDetectorEventArgs e);
}
