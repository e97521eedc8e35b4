namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Options kept per media type: the device and profile chosen last.
    /// </summary>
    public interface IStorableJobOptions
    {
        string LastSelectedDeviceName { get; set; }
        string PreselectedProfileGUID { get; set; }
    }
}
