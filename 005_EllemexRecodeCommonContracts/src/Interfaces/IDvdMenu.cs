namespace Ellemex.Recode.CommonContracts.Interfaces
{
    /// <summary>
    /// A menu of a DVD, held like a title.
    /// </summary>
    public interface IDvdMenu : IDvdTitle
    {
    }
}
