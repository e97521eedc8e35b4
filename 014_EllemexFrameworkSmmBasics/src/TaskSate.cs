namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// The states a <see cref="Task"/> reports through its StateChanged event.
    /// </summary>
    public enum TaskSate
    {
        Started,
        Completed
    }
}
