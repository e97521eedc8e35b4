namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Outcome of walking the import paths.
    /// </summary>
    public enum PathScannerResult
    {
        Success,
        XPUdfAccessFailure,
    }
}
