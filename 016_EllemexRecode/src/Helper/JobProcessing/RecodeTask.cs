using System;
using System.ComponentModel;

namespace Ellemex.Recode.Helper.JobProcessing
{
    /// <summary>
    /// One step of a job (import, transcode) with its state, progress and error; raises
    /// StateChanged and PropertyChanged ("TaskState", "TaskProgress") when they change.
    /// </summary>
    public abstract class RecodeTask : INotifyPropertyChanged
    {
        private TaskState _taskState = TaskState.Idle;
        private double _taskProgress;

        private static int _lastTaskId;

        protected RecodeTask(double progressRange)
        {
            ProgressRange = progressRange;
            TaskID = System.Threading.Interlocked.Increment(ref _lastTaskId).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>A number that tells the tasks of the program apart.</summary>
        public string TaskID { get; private set; }

        /// <summary>Raised after TaskState changed.</summary>
        public event EventHandler StateChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The share of the whole job's progress this task covers.</summary>
        public double ProgressRange { get; private set; }

        /// <summary>Progress of this task, 0 to 100.</summary>
        public double TaskProgress
        {
            get { return _taskProgress; }
            set
            {
                _taskProgress = value;
                OnPropertyChanged("TaskProgress");
            }
        }

        public string Description { get; set; }

        public string ErrorMessage { get; set; }

        public TaskState TaskState
        {
            get { return _taskState; }
            set
            {
                if (_taskState == value)
                {
                    return;
                }
                _taskState = value;
                OnPropertyChanged("TaskState");
                EventHandler handler = StateChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>True once the task completed, failed or was aborted.</summary>
        public bool Finished
        {
            get { return _taskState == TaskState.Completed || _taskState == TaskState.Failed || _taskState == TaskState.Aborted; }
        }

        public virtual bool CanPause
        {
            get { return false; }
        }

        protected void ReportPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public abstract void Start();
        public abstract void Stop();
        public abstract void Pause();
        public abstract void Resume();
    }
}
