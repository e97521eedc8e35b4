namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// A device in the options' custom profile page.
    /// </summary>
    public class MiniRecodeDevice
    {
        public string Name { get; set; }
        public string LocalizedName { get; set; }
        public bool UserCreatedDevice { get; set; }

        public override string ToString()
        {
            return LocalizedName ?? Name;
        }
    }
}
