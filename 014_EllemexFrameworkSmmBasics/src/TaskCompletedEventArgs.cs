using System;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Event arguments of <see cref="Task.Completed"/>.
    /// </summary>
    public class TaskCompletedEventArgs : EventArgs
    {
        public TaskCompletedEventArgs(Task task)
        {
            Task = task;
        }

        /// <summary>
        /// Gets the completed task.
        /// </summary>
        public Task Task { get; private set; }
    }
}
