namespace Ellemex.Recode.Helper.JobProcessing
{
    /// <summary>
    /// Whether the job stack waits, runs its jobs, or is ending.
    /// </summary>
    public enum JobStackMode
    {
        Idle,
        Running,
        Terminating,
    }
}
