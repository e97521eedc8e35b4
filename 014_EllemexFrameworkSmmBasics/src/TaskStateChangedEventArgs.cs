using System;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Event arguments of <see cref="Task.StateChanged"/>.
    /// </summary>
    public class TaskStateChangedEventArgs : EventArgs
    {
        public TaskStateChangedEventArgs(TaskSate state)
        {
            State = state;
        }

        /// <summary>
        /// Gets the new state of the task.
        /// </summary>
        public TaskSate State { get; private set; }
    }
}
