namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// The device chosen for custom profiles and the recent profiles per device.
    /// </summary>
    public class DevicesAndProfilesOptions
    {
        public string SelectedDevice;
        public RecentProfiles RecentProfiles = new RecentProfiles();
    }
}
