namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Outcome of a threaded path scan.
    /// </summary>
    public enum FileScanResult
    {
        Success,
        Failure,
        UserAbort,
    }
}
