namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// Where a job list is: not set up, importing a new job, loading an existing job, ready.
    /// </summary>
    public enum JobListState
    {
        Uninitialized,
        ImportingNewJob,
        LoadingExistingJob,
        Initialized,
    }
}
