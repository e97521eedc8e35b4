namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// Whether and how far the number of files imported at once is limited.
    /// </summary>
    public class ImportOptions
    {
        public bool LimitAmountOfImportingMediaFiles = true;
        public int AmountOfImportingFiles = 100;
    }
}
