namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// A profile used with a device.
    /// </summary>
    public class RecentProfile
    {
        public string Device;
        public string Profile;
    }
}
