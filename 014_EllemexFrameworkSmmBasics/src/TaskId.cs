namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Identifies the kind of a <see cref="Task"/>; tasks that do not name one report Unknown.
    /// </summary>
    public enum TaskId
    {
        Unknown = 0
    }
}
