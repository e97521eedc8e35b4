using System;
using System.Collections.Generic;
using Ellemex.Framework.SmmBasics.Extensions;

namespace Ellemex.Framework.SmmBasics
{
    public abstract class Task : IDisposable
    {
        private EventHandler<TaskCompletedEventArgs> _TaskCompletedHandlerList;
        private EventHandler<TaskStateChangedEventArgs> _TaskStateChangedHandlerList;

        private TaskPriority priority;
        private Atom taskCompletedId = Atom.Undefined;
        private Atom taskChunkId = Atom.Undefined;
        private bool hasStarted;

        /// <summary>
        /// Occurs when the task is completed.
        /// </summary>
        public event EventHandler<TaskCompletedEventArgs> Completed { add { _TaskCompletedHandlerList += value; } remove { _TaskCompletedHandlerList -= value; } }
        /// <summary>
        /// Occurs when the task state is changed.
        /// </summary>
        public event EventHandler<TaskStateChangedEventArgs> StateChanged { add { _TaskStateChangedHandlerList += value; } remove { _TaskStateChangedHandlerList -= value; } }

        protected Task(TaskPriority priority)
        {
            this.priority = priority;
            ChunkTimes = new List<TimeSpan>();
        }

        /// <summary>
        /// Gets the Scheduler which owns this <see cref="Task"/>
        /// </summary>
        public TaskScheduler Owner { get; internal set; }
        /// <summary>
        /// Gets or sets the <see cref="TaskPriority"/>.
        /// </summary>
        public TaskPriority Priority { get { return priority; } set { if (priority != value) { if (Owner != null) Owner.ChangeTaskPriority(this, value); priority = value; } } }
        /// <summary>
        /// Gets a value indicating whether this task is aborted.
        /// </summary>
        public bool IsAborted { get; private set; }
        /// <summary>
        /// Gets a value indicating whether this task is completed.
        /// </summary>
        public bool IsCompleted { get; private set; }
        /// <summary>
        /// Gets a value indicating whether this task has been started.
        /// </summary>
        public bool HasStarted
        {
            get { return this.hasStarted; }
            internal set
            {
                this.hasStarted = value;
                // Every assignment of true reports Started again, even if the task had already
                // started. Assigning false reports nothing.
                if (this.hasStarted)
                    OnTaskStarted();
            }
        }
        /// <summary>
        /// Gets the chunk execution times.
        /// </summary>
        /// <value>The chunk times.</value>
        public IList<TimeSpan> ChunkTimes { get; private set; }
        /// <summary>
        /// Aborts this <see cref="Task"/>.
        /// </summary>
        public virtual void Abort()
        {
            IsAborted = true;
        }

        internal virtual bool InternalProcessChunk()
        {
            // An abort set before this call keeps ProcessChunk from running at all.
            if (IsAborted)
                return false;

            var result = ProcessChunk();
            // An abort raised while the chunk ran turns "more chunks" into false, so the scheduler
            // stops asking for more.
            if (result && IsAborted)
                result = false;
            return result;
        }
        /// <summary>
        /// Gets the id of this task.
        /// </summary>
        /// <value>The Id of the task.</value>
        public virtual TaskId TaskId { get { return TaskId.Unknown; } }
        /// <summary>
        /// A task event atom which is sent to the task registered listeners when the task is completed.
        /// </summary>
        public Atom TaskCompletedId { get { if (this.taskCompletedId == Atom.Undefined) this.taskCompletedId = Atom.CreateFromAtomName(this.GetType().Name + "_Completed"); return this.taskCompletedId; } }
        /// <summary>
        /// A task event atom which is sent to the task registered listeners when a chunk is completed and a <see cref="ChunkCompleteEventArgs"/> which contains the delay between chunks execution.
        /// </summary>
        public Atom TaskChunkId { get { if (this.taskChunkId == Atom.Undefined) this.taskChunkId = Atom.CreateFromAtomName(this.GetType().Name + "_Chunk"); return this.taskChunkId; } }
        /// <summary>
        /// Used to process a user chunk from the derived class.
        /// </summary>
        /// <returns>True if more chunks are to be executed.</returns>
        protected abstract bool ProcessChunk();
        internal void ReportTaskCompleted()
        {
            OnTaskCompleted();

            // The handler list is taken and cleared before it is invoked, so each Completed
            // subscriber runs at most once. Handlers added during the callback are kept for a
            // later report.
            var eh = _TaskCompletedHandlerList;
            _TaskCompletedHandlerList = null;
            if (eh != null)
                eh(this, new TaskCompletedEventArgs(this));

            // This is set only after OnTaskCompleted and the Completed handlers, so they still see
            // IsCompleted as false.
            this.IsCompleted = true;
            ReportTaskStateChanged(TaskSate.Completed);
        }

        internal void ReportTaskStateChanged(TaskSate state)
        {
            if (_TaskStateChangedHandlerList != null)
            {
                var args = new TaskStateChangedEventArgs(state);
                _TaskStateChangedHandlerList(this, args);
            }
        }
        /// <summary>
        /// Called after the task is completed.
        /// </summary>
        protected virtual void OnTaskCompleted(){}
        /// <summary>
        /// Called after the task is started.
        /// </summary>
        protected virtual void OnTaskStarted() { ReportTaskStateChanged(TaskSate.Started); }
        /// <summary>
        /// Releases all resources used by this <see cref="Task"/>.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the finalizer passes false, so reaching this means Dispose was never called.
            if (!disposing)
            {
                this.NotDisposedError();
                return;
            }

            Owner = null;
        }
        /// <summary>
        /// Finalizes this instance.
        /// </summary>
        ~Task()
        {
            this.Dispose(false);
        }
    }
}
