namespace SelleVan.Common
{
    /// <summary>
    /// The kind of command the program was started with (AppSolution.cmdType): None for a normal start;
    /// MovieWizard_OK makes the movie wizard confirm itself as soon as it opens (an automated run).
    /// </summary>
    public enum CmdType
    {
        None = 0,
        MovieWizard_OK = 1,
    }
}
