namespace Ellemex.Recode.Helper.JobProcessing
{
    /// <summary>
    /// Where a task is in its run; Done is Completed.
    /// </summary>
    public enum TaskState
    {
        Idle,
        Running,
        Paused,
        Completed,
        Failed,
        Aborted,
        Done = Completed,
    }
}
