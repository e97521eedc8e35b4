namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Where a handed-over file list comes from: a Kwik media list or a Recode launch-info file.
    /// </summary>
    public enum SourceType
    {
        FromRecode,
        FromKwik,
    }
}
