using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Helper.JobProcessing
{
    /// <summary>
    /// The queue of the program: the jobs being edited in a job list (ActiveJobs) and the started
    /// entries (Items), which it runs one job after the other through each job's task.
    /// </summary>
    public class RecodeJobStack
    {
        private RecodeTask _runningTask;
        private JobVMBase _runningJob;

        public RecodeJobStack()
            : this(Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ellemex"), "Recode"), "RecodeProfiles.xml"))
        {
        }

        public RecodeJobStack(string profilesFilePath)
        {
            ActiveJobs = new EditableJobs();
            Items = new ObservableCollection<IRunnableJobContainer>();
            Items.CollectionChanged += OnItemsChanged;
            try
            {
                JobManager = new RecodeJobManager(profilesFilePath);
                IsInitOk = true;
            }
            catch (Exception ex)
            {
                Locator.Instance.SimpleLogger.WriteException(ex);
                IsInitOk = false;
            }
        }

        /// <summary>
        /// The tray notifier of a running queue; none is shown.
        /// </summary>
        public static IDisposable SysTrayNotifier { get; set; }

        public bool IsInitOk { get; private set; }
        public RecodeJobManager JobManager { get; private set; }
        public EditableJobs ActiveJobs { get; private set; }
        public ObservableCollection<IRunnableJobContainer> Items { get; private set; }
        public JobStackMode CurrentMode { get; private set; }

        /// <summary>
        /// Creates the view model of a new job of the kind and media type and makes it the job
        /// being prepared.
        /// </summary>
        public MediaContentJobVM AddStackItem(RecodeJobType jobType, MediaSourceType mediaType, bool deleteSourceWhenNotNeeded)
        {
            RecodeJob job = new RecodeJob { JobType = jobType, MediaType = mediaType };
            job.State = RecodeJobState.Preparing;
            MediaContentJobVM jobVM;
            switch (jobType)
            {
                case RecodeJobType.VideoFileTranscodingJob:
                    jobVM = new TranscodeVideoJobVM(job);
                    break;
                case RecodeJobType.DiscRippingJob:
                case RecodeJobType.BDRippingJob:
                    jobVM = new RipDvdJobVM(job);
                    break;
                default:
                    jobVM = new TranscodeFileJobVM(jobType, job);
                    break;
            }
            jobVM.DeleteSourceWhenNotNeeded = deleteSourceWhenNotNeeded;
            return jobVM;
        }

        /// <summary>
        /// Puts the job into the list of jobs being edited (-1: at the end).
        /// </summary>
        public void EditStackItem(JobVMBase jobVM, int insertIndex)
        {
            if (!ActiveJobs.Contains(jobVM))
            {
                ActiveJobs.Add(jobVM, insertIndex);
            }
        }

        /// <summary>
        /// Removes the job from the edited jobs and from its stack entry (dropping an entry that
        /// becomes empty), stopping it when it runs.
        /// </summary>
        public void DeleteStackItem(JobVMBase jobVM, bool askUser = false, bool dispose = true)
        {
            if (jobVM == null)
            {
                return;
            }
            if (jobVM == _runningJob && _runningTask != null)
            {
                _runningTask.Stop();
            }
            ActiveJobs.Remove(jobVM);
            foreach (IRunnableJobContainer container in Items.ToList())
            {
                if (container.Jobs.Remove(jobVM) && container.Jobs.Count == 0 && container != jobVM)
                {
                    Items.Remove(container);
                }
            }
            Items.Remove(jobVM);
            if (dispose)
            {
                jobVM.Dispose();
            }
        }

        public void RemoveContainer(IRunnableJobContainer container, bool keepJobs)
        {
            Items.Remove(container);
            if (!keepJobs && container is IDisposable)
            {
                ((IDisposable)container).Dispose();
            }
        }

        public IRunnableJobContainer CreateRunnableJobContainer()
        {
            return new RunnableJobContainer();
        }

        /// <summary>
        /// True when a job being edited or on the stack uses the profile.
        /// </summary>
        public bool IsProfileInUse(RecodeBaseProfile profile)
        {
            if (profile == null)
            {
                return false;
            }
            return AllJobs().Any(j => j.Job != null && j.Job.BaseProfile != null && j.Job.BaseProfile.GUID == profile.GUID);
        }

        /// <summary>
        /// Called when the main window has loaded: ready to run.
        /// </summary>
        public void Load()
        {
            CurrentMode = JobStackMode.Idle;
            RunNext();
        }

        /// <summary>
        /// Saves the custom profiles.
        /// </summary>
        public void Save(bool showErrors)
        {
            try
            {
                if (JobManager != null)
                {
                    JobManager.SaveProfiles();
                }
            }
            catch (Exception ex)
            {
                Locator.Instance.SimpleLogger.WriteException(ex);
            }
        }

        /// <summary>
        /// Ends the queue: the running job is stopped and no other starts.
        /// </summary>
        public void DoFinalize()
        {
            CurrentMode = JobStackMode.Terminating;
            if (_runningTask != null)
            {
                _runningTask.Stop();
            }
            Save(false);
        }

        private System.Collections.Generic.IEnumerable<JobVMBase> AllJobs()
        {
            return ActiveJobs.Items.Concat(Items.SelectMany(c => c.Jobs)).Concat(Items.OfType<JobVMBase>()).Distinct();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                RunNext();
            }
        }

        /// <summary>
        /// Starts the task of the first job waiting on the stack, when no job runs.
        /// </summary>
        private void RunNext()
        {
            if (_runningTask != null || CurrentMode == JobStackMode.Terminating)
            {
                return;
            }
            JobVMBase next = Items.SelectMany(c => c is JobVMBase ? ((JobVMBase)c).GetLinkedJobs(false) : c.Jobs)
                .FirstOrDefault(j => j.State == RecodeJobState.ReadyToStart || j.State == RecodeJobState.ReadyToProcess);
            if (next == null)
            {
                CurrentMode = JobStackMode.Idle;
                return;
            }

            CurrentMode = JobStackMode.Running;
            RecodeTask task = next.CreateTask();
            if (task == null)
            {
                next.State = RecodeJobState.Failed;
                RunNext();
                return;
            }
            _runningJob = next;
            _runningTask = task;
            next.State = RecodeJobState.InProgress;
            task.StateChanged += OnTaskStateChanged;
            try
            {
                task.Start();
            }
            catch (Exception ex)
            {
                Locator.Instance.SimpleLogger.WriteException(ex);
                task.ErrorMessage = ex.Message;
                task.TaskState = TaskState.Failed;
            }
        }

        private void OnTaskStateChanged(object sender, EventArgs e)
        {
            RecodeTask task = (RecodeTask)sender;
            if (!task.Finished || task != _runningTask)
            {
                return;
            }
            task.StateChanged -= OnTaskStateChanged;
            JobVMBase job = _runningJob;
            _runningTask = null;
            _runningJob = null;
            job.State = task.TaskState == TaskState.Completed ? RecodeJobState.Done
                : task.TaskState == TaskState.Aborted ? RecodeJobState.Stopped
                : RecodeJobState.Failed;
            if (System.Windows.Application.Current != null)
            {
                // A failed run's reason is shown, as a failed import's is; then the next job runs.
                if (job.State == RecodeJobState.Failed && !string.IsNullOrEmpty(task.ErrorMessage))
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => RecodeMessageBox.Show(task.ErrorMessage, StringLoader.Load("idsDlgCaptionError"), null)));
                }
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(RunNext));
            }
            else
            {
                RunNext();
            }
        }
    }
}
