namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// The pages of the options dialog.
    /// </summary>
    public enum OptionsPage
    {
        General,
        Output,
        DevicesAndProfiles,
        Performance,
        Warnings,
    }
}
