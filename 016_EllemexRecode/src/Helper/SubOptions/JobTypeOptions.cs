namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// The device and profile chosen last for one media type.
    /// </summary>
    public class JobTypeOptions : IStorableJobOptions
    {
        public string LastSelectedDeviceName { get; set; }
        public string PreselectedProfileGUID { get; set; }
    }
}
