using System;
using System.Collections.Generic;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// Base of the job view models: wraps one job of the engine, keeps a copy of it while it is
    /// edited (so the edit can be cancelled) and tells whether it can start.
    /// </summary>
    public abstract class JobVMBase : ViewModelBase, IDisposable, IRunnableJobContainer
    {
        private RecodeJob _job;
        private RecodeJob _cachedJob;
        private bool _isActive;

        protected JobVMBase(RecodeJob job)
        {
            _job = job;
        }

        /// <summary>
        /// What the job does (set by the job view model of each kind).
        /// </summary>
        public RecodeJobType JobType { get; protected set; }

        /// <summary>
        /// The stack entry the job was started in.
        /// </summary>
        public IRunnableJobContainer JobContainer { get; set; }

        /// <summary>
        /// For merged jobs: the first job, which holds the others as embedded jobs.
        /// </summary>
        public JobVMBase ParentJob { get; set; }

        /// <summary>
        /// For the first of merged jobs: the jobs merged into it (null when not merging).
        /// </summary>
        public List<JobVMBase> EmbeddedJobs { get; set; }

        /// <summary>
        /// A merged job runs as its own stack entry; its jobs are the embedded ones.
        /// </summary>
        IList<JobVMBase> IRunnableJobContainer.Jobs
        {
            get { return (IList<JobVMBase>)EmbeddedJobs ?? new List<JobVMBase>(); }
        }

        public double GlobalVideoQuality { get; set; }

        /// <summary>
        /// True when the source was made only for this job and goes when the job is dropped.
        /// </summary>
        public bool DeleteSourceWhenNotNeeded { get; set; }

        /// <summary>
        /// This job and (with includeEmbedded) the jobs merged into it.
        /// </summary>
        public IEnumerable<JobVMBase> GetLinkedJobs(bool includeEmbedded)
        {
            List<JobVMBase> jobs = new List<JobVMBase> { this };
            if (includeEmbedded && EmbeddedJobs != null)
            {
                jobs.AddRange(EmbeddedJobs);
            }
            return jobs;
        }

        public RecodeJob Job
        {
            get { return _job; }
            protected set
            {
                _job = value;
                ReportPropertyChanged("Job");
            }
        }

        /// <summary>
        /// The state of the job (New when there is no job).
        /// </summary>
        public RecodeJobState State
        {
            get { return _job != null ? _job.State : RecodeJobState.New; }
            set
            {
                if (_job != null && _job.State != value)
                {
                    _job.State = value;
                    ReportPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// True while the job is the current one of the master view model.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                ReportPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// True while a copy of the job is kept for a cancel.
        /// </summary>
        public bool HasCache
        {
            get { return _cachedJob != null; }
        }

        /// <summary>
        /// Keeps a copy of the job's current values.
        /// </summary>
        public void SaveToCache()
        {
            if (_job != null)
            {
                _cachedJob = new RecodeJob();
                _cachedJob.CopyFrom(_job);
            }
        }

        public void ClearCache()
        {
            _cachedJob = null;
        }

        /// <summary>
        /// Puts the kept values back into the job.
        /// </summary>
        public virtual void RestoreFromCache(bool reportPropertiesChange)
        {
            if (_cachedJob != null && _job != null)
            {
                _job.CopyFrom(_cachedJob);
                if (reportPropertiesChange)
                {
                    ReportPropertyChanged(string.Empty);
                }
            }
        }

        /// <summary>
        /// Whether the job can start now.
        /// </summary>
        public virtual RecodeCanStart CanStart()
        {
            return _job != null ? RecodeCanStart.Yes : RecodeCanStart.Cancel;
        }

        /// <summary>
        /// The task that runs the job on the job stack; null when the job can't run.
        /// </summary>
        public virtual RecodeTask CreateTask()
        {
            return null;
        }

        /// <summary>
        /// Raised when the job list has applied a reset of the profiles to this job.
        /// </summary>
        public event EventHandler ProfileResetComplete;

        public void FireProfileResetCompleteEvent()
        {
            EventHandler handler = ProfileResetComplete;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called after the profile of the job changed.
        /// </summary>
        protected virtual void OnCurrentProfileHasChanged()
        {
        }

        /// <summary>
        /// True once the job view model was disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool releaseManagedResources)
        {
        }
    }
}
