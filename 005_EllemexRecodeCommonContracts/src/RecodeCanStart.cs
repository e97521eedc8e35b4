namespace Ellemex.Recode.CommonContracts
{
    /// <summary>
    /// Whether a job can start: yes, not yet (settings missing), or the user cancelled.
    /// </summary>
    public enum RecodeCanStart
    {
        Yes,
        No,
        Cancel,
    }
}
