namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// The priority of a <see cref="Task"/>. A scheduler runs the chunks of a higher priority first.
    /// </summary>
    public enum TaskPriority
    {
        Low = 0,
        Normal = 1,
        High = 2
    }
}
