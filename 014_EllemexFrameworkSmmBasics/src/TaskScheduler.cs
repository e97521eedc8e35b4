using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Runs the chunks of its tasks one at a time: always a chunk of the task with the highest
    /// priority, tasks of equal priority in turn.
    /// </summary>
    public class TaskScheduler
    {
        private readonly List<Task> tasks = new List<Task>();
        private readonly object syncRoot = new object();

        /// <summary>
        /// Gets the number of tasks that are not completed yet.
        /// </summary>
        public int Count
        {
            get { lock (syncRoot) { return tasks.Count; } }
        }

        /// <summary>
        /// Adds a task; the scheduler becomes its owner.
        /// </summary>
        public void AddTask(Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            lock (syncRoot)
            {
                if (task.Owner != null)
                {
                    throw new InvalidOperationException("The task is already owned by a scheduler.");
                }

                task.Owner = this;
                tasks.Add(task);
            }
        }

        /// <summary>
        /// Called by <see cref="Task.Priority"/> before the new priority is stored: the task goes
        /// behind the other tasks of its new priority.
        /// </summary>
        public void ChangeTaskPriority(Task task, TaskPriority newPriority)
        {
            lock (syncRoot)
            {
                if (task == null || !tasks.Remove(task))
                {
                    throw new ArgumentException("The task is not owned by this scheduler.", "task");
                }

                tasks.Add(task);
            }
        }

        /// <summary>
        /// Runs one chunk of the next task. A task is started before its first chunk and completed
        /// (and removed) when its chunk reports that no more chunks are to be executed.
        /// </summary>
        /// <returns>False if there was no task to run.</returns>
        public bool ProcessNextChunk()
        {
            Task next = null;
            lock (syncRoot)
            {
                foreach (Task task in tasks)
                {
                    if (next == null || task.Priority > next.Priority)
                    {
                        next = task;
                    }
                }

                if (next == null)
                {
                    return false;
                }

                // The task goes behind the tasks of equal priority, so they take turns.
                tasks.Remove(next);
                tasks.Add(next);
            }

            if (!next.HasStarted)
            {
                next.HasStarted = true;
            }

            Stopwatch watch = Stopwatch.StartNew();
            bool moreChunks = next.InternalProcessChunk();
            next.ChunkTimes.Add(watch.Elapsed);

            if (!moreChunks)
            {
                lock (syncRoot)
                {
                    tasks.Remove(next);
                }

                next.ReportTaskCompleted();
                next.Owner = null;
            }

            return true;
        }
    }
}
