namespace Ellemex.Recode.ViewModels
{
  using Ellemex.Framework.UXLibrary.Dialogs;
  using Ellemex.Recode.CommonContracts;
  using Ellemex.Recode.Converters;
  using Ellemex.Recode.Dialogs;
  using Ellemex.Recode.Encoding;
  using Ellemex.Recode.Helper;
  using Ellemex.Recode.Helper.JobProcessing;
  using Ellemex.Recode.Helper.Logs;
  using Ellemex.Recode.Resources;
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Input;
  using Ellemex.Framework.UXLibrary;
  using Ellemex.License;

  /// <summary>
  /// File transcode job list.
  /// </summary>
  public abstract class TranscodeFileJobListVM : JobListVMBase
  {
    #region Fields

    /// <summary>
    /// The synchronization object for the running import tasks.
    /// </summary>
    private static readonly object _runningImportTasksSyncObject = new object();

    /// <summary>
    /// Stores all currently running tasks/threads. These are the started ImportTasks.
    /// </summary>
    private List<FileImportTask> _currentlyRunningImportTasks;

    /// <summary>
    /// In this list the import tasks are stored when the import process finishes.
    /// <remarks>
    /// This property is needed only in order to avoid reinit of import state
    /// each time when _finishedTasksCounter olny increments. </remarks>
    /// </summary>
    private List<FileImportTask> _listOfTasks;

    /// <summary>
    /// The semaphore for limiting the number of asynchronous background tasks at the same
    /// time when importing files.
    /// </summary>
    private Semaphore _importSemaphore = new Semaphore(10, 10);

    /// <summary>
    /// The paths of the files whose import failed.
    /// </summary>
    private string _failedTasks;

    /// <summary>
    /// Counter of finished import tasks, used for import visualization
    /// </summary>
    private int _finishedTasksCounter;

    /// <summary>
    /// Gets the count of incoming tasks. (For example - recorded videos).
    /// </summary>
    private int _countOfTasks;

    /// <summary>
    /// Flag needed for resetting import progress and import state.
    /// </summary>
    private bool _newMediaImported;

    /// <summary>
    /// Flag whether this instance has already been disposed.
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// Save the values of each task progress in dictionary
    /// </summary>
    private Dictionary<string, double> _individualTaskProgressDictionary;

    /// <summary>
    /// Flag whether the files are merged into one job.
    /// </summary>
    private bool _isMergingFiles;

    /// <summary>
    /// Flag which defines whether files importing should be cancelled.
    /// </summary>
    private volatile bool _cancelImport;

    #region Synchronization objects

    /// <summary>
    /// The synchronization object for the volatile properties.
    /// </summary>
    private static readonly object _importProgressVisibleSyncObject = new object();
    #endregion Synchronization objects
    #endregion Fields

    #region Construction
    /// <summary>
    /// Initializes a new instance of the <see cref="TranscodeFileJobListVM"/> class.
    /// </summary>
    /// <param name="jobType">The job type.</param>
    /// <param name="mediaType">Type of the media.</param>
    /// <param name="viewModeName">Name of the view mode.</param>
    public TranscodeFileJobListVM(RecodeJobType jobType, MediaSourceType mediaType, string viewModeName)
      : base(mediaType, viewModeName)
    {
      JobType = jobType;
    }

    #endregion Construction

    #region Dependency properties

    /// <summary>
    /// The <see cref="JobTemplate"/> dependency property's name.
    /// </summary>
    public static readonly DependencyProperty JobTemplateProperty = DependencyProperty.Register(
      "JobTemplate",
      typeof(DataTemplate),
      typeof(TranscodeFileJobListVM));
    #endregion Dependency properties

    #region Public properties

    /// <summary>
    /// Gets the add files command.
    /// </summary>
    /// <value>The add files command.</value>
    public abstract ICommand AddFilesCommand { get; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is merging files.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is merging files; otherwise, <c>false</c>.
    /// </value>
    public bool IsMergingFiles
    {
      get
      {
        return _isMergingFiles;
      }

      set
      {
        if (_isMergingFiles != value)
        {
          _isMergingFiles = value;

          // Fit-to-target is switched off whenever merging is turned on.
          if (value && IsFitToTarget)
          {
            IsFitToTarget = false;
          }

          // Some aspects of the modes have to be suppressed during merged jobs.
          ReportPropertyChanged("IsMergingFiles");
          // The target group visibility and the estimated size both depend on the merge flag, so
          // they are raised again here.
          ReportPropertyChanged("IsTargetGroupVisible");
          ReportPropertyChanged("TotalEstimatedOutputSize");
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the Target Group is visible.
    /// </summary>
    /// <value>
    /// <c>true</c> if the Target Group is visible; otherwise, <c>false</c>.
    /// </value>
    public override bool IsTargetGroupVisible
    {
      get
      {
        return !IsMergingFiles && base.IsTargetGroupVisible;
      }
    }

    /// <summary>
    /// Gets the command to launch the Editor
    /// </summary>
    /// <value>The NV launch command.</value>
    public ICommand NVLaunchCommand
    {
      get
      {
        return new RelayCommand(o =>
        {
          // A parameter that is not a TargetMediaType defaults to Local.
          var targetMediaType = o is TargetMediaType ? (TargetMediaType)o : TargetMediaType.Local;
          EllemexVideoProjectBuilder.Launch(ActiveJobsList, targetMediaType);
        });
      }
    }

    /// <summary>
    /// Gets or sets the job template.
    /// </summary>
    /// <value>The job template.</value>
    public DataTemplate JobTemplate
    {
      get
      {
        return (DataTemplate)GetValue(JobTemplateProperty);
      }

      set
      {
        SetValue(JobTemplateProperty, value);
      }
    }

    /// <summary>
    /// Gets the active jobs list.
    /// </summary>
    /// <value>The active jobs list.</value>
    public ObservableCollection<JobVMBase> ActiveJobsList
    {
      get
      {
        return JobStack.ActiveJobs.Items;
      }
    }

    /// <summary>
    /// Gets the total size of all currently shown files in bytes.
    /// </summary>
    /// <value>Total size of all currently shown files in bytes.</value>
    /// <remarks>This only includes PttFileMediaSource files</remarks>
    public long TotalSize
    {
      get
      {
        // Only sources of type PttFileMediaSource add to the size; other jobs are skipped.
        var pttSources = ActiveJobsList.Where(a => a is MediaContentJobVM && (a as MediaContentJobVM).MediaSource is PttFileMediaSource).Select(a => (a as MediaContentJobVM).MediaSource as PttFileMediaSource);
        return pttSources.Sum(a => a.Size);
      }
    }

    /// <summary>
    /// Gets the total estimated output size.
    /// </summary>
    /// <value>The total estimated output size.</value>
    public override long TotalEstimatedOutputSize
    {
      get
      {
        var filteredJobs = ActiveJobsList.Where(a => a is MediaContentJobVM && (a as MediaContentJobVM).MediaSource != null).Select(a => (a as MediaContentJobVM).MediaSource);
        // For merged output, the first file's bytes-per-duration rate is applied to the total
        // duration. Example: first file 100 MB over 50 s gives 2 MB/s; 120 s in total estimates
        // 240 MB.
        if (IsMergingFiles)
        {
          var first = filteredJobs.FirstOrDefault();
          // A zero first duration would divide by zero, so the code falls back to the plain sum of
          // compressed sizes.
          if (first != null && first.Duration != 0L)
          {
            // This is integer division, so the rate is truncated before it is multiplied.
            var sizePerSecond = first.CompressedSize / first.Duration;
            return filteredJobs.Sum(a => a.Duration) * sizePerSecond;
          }
        }

        return filteredJobs.Sum(a => a.CompressedSize);
      }
    }

    /// <summary>
    /// Updates the cached total sizes.
    /// </summary>
    public void UpdateTotalSizes()
    {
      ReportPropertyChanged("TotalSize");
      ReportPropertyChanged("TotalEstimatedOutputSize");
      ReportPropertyChanged("TotalDescription");
      ReportPropertyChanged("IsAddingJobsAdvertised");
    }

    /// <summary>
    /// Initializes the view model.
    /// </summary>
    /// <param name="jobViewModel">The job view model.</param>
    /// <param name="isNewJob">Set whether it is a newly created job.</param>
    protected override void Initialize(MediaContentJobVM jobViewModel, bool isNewJob)
    {
      base.Initialize(jobViewModel, isNewJob);

      var job = ActiveJobsList.Select(a => a).FirstOrDefault();
      // An existing first job that has embedded jobs is treated as a merged job, so the merge flag
      // is restored when the list is reopened.
      IsMergingFiles = job != null && job.EmbeddedJobs != null;
      UpdateTotalSizes();
    }

    /// <summary>
    /// Gets the total description.
    /// </summary>
    /// <value>The total description.</value>
    public string TotalDescription
    {
      get
      {
        return string.Format(StringLoader.Load("idsTotalDescription"), ActiveJobsList.Count, new DurationToStringConverter().Convert(TotalDuration, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture), new FileSizeToStringConverter().Convert(TotalSize, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture));
      }
    }

    /// <summary>
    /// Gets the total duration.
    /// </summary>
    /// <value>The total duration.</value>
    public TimeSpan TotalDuration
    {
      get
      {
        var pttSources = ActiveJobsList.Where(a => a is MediaContentJobVM && (a as MediaContentJobVM).MediaSource != null).Select(a => (a as MediaContentJobVM).MediaSource as PttFileItem);
        // Durations are summed in milliseconds and turned into ticks. Example: 90000 ms gives 1
        // min 30 s.
        return new TimeSpan(TimeSpan.TicksPerMillisecond * pttSources.Sum(a => a.Duration));
      }
    }

    #endregion Public properties

    /// <summary>
    /// Gets the type of the job.
    /// </summary>
    /// <value>The type of the job.</value>
    public RecodeJobType JobType { get; private set; }

    #region Public methods

    /// <summary>
    /// Imports the items from the specified event args.
    /// </summary>
    /// <param name="e">The <see cref="PathScanFinishedArgs"/> instance containing the event data.</param>
    /// <param name="insertIndex">Index of the insert.</param>
    public override void ImportItems(PathScanFinishedArgs e, int insertIndex)
    {
      // Remove last media sequence video file size restriction if there was any.
      FileImportTask.ClearBlockedLimitations();

      ShowView();
      _newMediaImported = true;
      _cancelImport = false;

      if (this._listOfTasks == null)
      {
        this._listOfTasks = new List<FileImportTask>();
      }

      // A scan arriving while an import runs adds to the expected total instead of replacing it,
      // so the progress bar keeps counting.
      if (this.IsImporting)
      {
        this._countOfTasks += e.FoundPaths.Length;
      }
      else
      {
        // A new import round resets the completed-task list and the failure report.
        _countOfTasks = e.FoundPaths.Length;
        this._listOfTasks.Clear();
        _failedTasks = null;
      }

      // When there is already importing process, the second importing process should not reset the import progress bar.
      Task.Factory.StartNew(() =>
      {
        // Only the first round initializes progress; later rounds during a running import go
        // straight to StartImport.
        if (!this.IsImporting)
        {
          lock (_importProgressVisibleSyncObject)
          {
            this.IsImporting = true;
            this.ImportProgress = 0.0;

            this._finishedTasksCounter = 0;
            // The total shown is clamped to at least 1, and the current number shown is the next
            // file (finished + 1) but never more than the total.
            int count_for_text = (this._countOfTasks > 0) ? this._countOfTasks : 1;
            int counter_for_text = (this._finishedTasksCounter < this._countOfTasks) ? this._finishedTasksCounter + 1 : this._countOfTasks;

            this.ImportFilesText = string.Format(StringLoader.Load("idsImportingProgress"), counter_for_text, count_for_text);

            // Cleaning progress dictionary
            if (this._individualTaskProgressDictionary == null)
            {
              _individualTaskProgressDictionary = new Dictionary<string, double>();
            }
          }

          // Compenstating the asynchronous threads spawning delay.
          Thread.Sleep(1000);
        }

        StartImport(e, insertIndex);
      });
    }

    /// <summary>
    /// Starts import process
    /// </summary>
    /// <param name="e">event arguments containing founded paths</param>
    /// <param name="insertIndex">position where jobs will be inserted</param>
    private void StartImport(PathScanFinishedArgs e, int insertIndex)
    {
      //Commands, which change ViewModel properties must be executed on UI thread. Otherwise - exception
      DispatcherHelper.BeginInvokeAccessAction(Dispatcher, () =>
      {
        int filesCount = e.FoundPaths.Length;

        if (Locator.Options.ImportOptions.LimitAmountOfImportingMediaFiles && e.FoundPaths.Length > Locator.Options.ImportOptions.AmountOfImportingFiles)
        {
          bool limitImport = false;
          // Dispatcher.Invoke waits for the dialog, so the answer is known before any job is
          // added.
          Dispatcher.Invoke(new Action(() =>
          {
            string message = StringLoader.Load("idsLimitImportingFiles");
            string text = string.Format(message, e.FoundPaths.Length, Locator.Options.ImportOptions.AmountOfImportingFiles);
            limitImport = !RecodeMessageBox.ShowYesNo(text, StringLoader.Load("idsImportingMediaFiles"));
          }));

          if (limitImport)
          {
            // When the user declines the full import, only the first configured number of paths is
            // imported, and the expected task count is lowered to match.
            filesCount = _countOfTasks = Locator.Options.ImportOptions.AmountOfImportingFiles;

            int count_for_text = (this._countOfTasks > 0) ? this._countOfTasks : 1;
            int counter_for_text = (this._finishedTasksCounter < this._countOfTasks) ? this._finishedTasksCounter + 1 : this._countOfTasks;

            this.ImportFilesText = string.Format(StringLoader.Load("idsImportingProgress"), counter_for_text, count_for_text);
          }
        }

        int nCurrentFile = 0;
        foreach (string path in e.FoundPaths)
        {
          // This stops the loop after filesCount paths when the user chose the limited import.
          if (nCurrentFile >= filesCount)
          {
            break;
          }

          ++nCurrentFile;
          Locator.Instance.SimpleLogger.WriteLine("Importing a file: " + path);

          var newJob = JobStack.AddStackItem(JobType, e.MediaType, e.DeleteSourceWhenNotNeeded);

          if (newJob != null)
          {
            // Set state to ready.
            newJob.State = RecodeJobState.ImportingMediaFinished;

            // Set the input path into the recode job.
            newJob.Job.MediaSourcePath = path;

            // Update the jobs list
            JobStack.EditStackItem(newJob, insertIndex);

            // Read the file into the job (FileImportTask); its end clears IsImporting.
            ImportViewModel(newJob);

            // Insert positions move forward so that the files keep their scan order; -1 means
            // appending at the end.
            if (insertIndex != -1)
            {
              ++insertIndex;
            }
          }
        }
      });
    }

    public override void ImportContainer(IRunnableJobContainer jobContainer)
    {
      _overallVideoQuality = jobContainer.GlobalVideoQuality;
      ImportViewModels(jobContainer.Jobs.Select(o => o as MediaContentJobVM));
    }

    private void ImportViewModels(IEnumerable<MediaContentJobVM> jobViewModels)
    {
      _cancelImport = false;

      foreach (var vm in jobViewModels)
      {
        base.ImportViewModel(vm);
      }

      ReportPropertyChanged("IsAddingJobsAdvertised");

      ShowView();

      ThreadPool.QueueUserWorkItem(ThreadedImportOfMediaFiles, jobViewModels);
    }

    /// <summary>
    /// Imports the view model.
    /// </summary>
    /// <param name="jobViewModel">The job view model.</param>
    public override void ImportViewModel(MediaContentJobVM jobViewModel)
    {
      ImportViewModels(jobViewModel.GetLinkedJobs(true).Select(i => i as MediaContentJobVM));
    }

    /// <summary>
    /// Thread function for importing media files
    /// </summary>
    /// <param name="threadContext">The job view models to import.</param>
    private void ThreadedImportOfMediaFiles(object threadContext)
    {
      IEnumerable<MediaContentJobVM> jobViewModelsList = threadContext as IEnumerable<MediaContentJobVM>;

      if (jobViewModelsList == null || !jobViewModelsList.Any())
      {
        return;
      }

      // get only the jobs, that have no MediaSource defined that can be shown.
      // The others are already ready.
      var importRelevantJobViewModels = jobViewModelsList.Where(a => a.MediaSource == null).ToArray();

      if (importRelevantJobViewModels.Any())
      {
        try
        {
          // At most ten batches import at the same time; further threads block here until one
          // finishes and releases the semaphore in the finally block.
          _importSemaphore.WaitOne();

          // Cancel sets this flag before aborting tasks, so a batch that was waiting on the
          // semaphore exits without starting new tasks.
          if (_cancelImport)
          {
            return;
          }

          // Outside a path-scan import, each batch starts a fresh count and failure list; during
          // one, the totals set by ImportItems are kept.
          if (!this._newMediaImported)
          {
            if (this._listOfTasks == null)
            {

              this._listOfTasks = new List<FileImportTask>();
            }

            this._listOfTasks.Clear();
            _countOfTasks = importRelevantJobViewModels.Count();
            _failedTasks = null;
          }

          int count_for_text = (this._countOfTasks > 0) ? this._countOfTasks : importRelevantJobViewModels.Count();
          int counter_for_text = (this._finishedTasksCounter < this._countOfTasks) ? this._finishedTasksCounter + 1 : this._countOfTasks;

          this.ImportFilesText = string.Format(StringLoader.Load("idsImportingProgress"), counter_for_text, count_for_text);

          foreach (var jobViewModel in importRelevantJobViewModels)
          {
            var newItemTask = new FileImportTask(1.0, jobViewModel as TranscodeFileJobVM);
            lock (_runningImportTasksSyncObject)
            {
              if (_currentlyRunningImportTasks == null)
              {
                _currentlyRunningImportTasks = new List<FileImportTask>();
              }

              _currentlyRunningImportTasks.Add(newItemTask);
            }

            newItemTask.PropertyChanged += OnImporterPropertyChange;
            // StartBlocking runs each file in turn on this pool thread, so the semaphore slot is
            // held until the whole batch is done.
            newItemTask.StartBlocking();
          }
        }
        finally
        {
          _importSemaphore.Release();
        }
      }
    }

    /// <summary>
    /// Monitor property changes on import task.
    /// </summary>
    /// <param name="sender">The import task.</param>
    /// <param name="e">PropertyChangedEventArgs</param>
    private void OnImporterPropertyChange(object sender, PropertyChangedEventArgs e)
    {
      FileImportTask task = sender as FileImportTask;

      lock (_runningImportTasksSyncObject)
      {
        // A task missing from the running list was already finished or cancelled; it is
        // unsubscribed and its late notifications are ignored.
        if (!this._currentlyRunningImportTasks.Contains(task))
        {
          task.PropertyChanged -= OnImporterPropertyChange;
          return;
        }
      }

      if (task != null)
      {
        if (e.PropertyName == "TaskState")
        {
          switch (task.TaskState)
          {
            case TaskState.Done:
            case TaskState.Failed:
            case TaskState.Aborted:
              this.Dispatcher.BeginInvoke(new Action(() =>
              {
                // Done, Failed and Aborted all count as finished, so the "n of m" text advances
                // for failed files as well.
                this._finishedTasksCounter++;
                int count_for_text = (this._countOfTasks > 0) ? this._countOfTasks : 1;
                int counter_for_text = (this._finishedTasksCounter < this._countOfTasks) ? this._finishedTasksCounter + 1 : this._countOfTasks;

                this.ImportFilesText = string.Format(StringLoader.Load("idsImportingProgress"), counter_for_text, count_for_text);

                // The list never grows past the expected count, so the equality checks below stay
                // reachable even if extra end-state notifications arrive.
                if (this._listOfTasks != null && this._listOfTasks.Count < this._countOfTasks)
                {
                  this._listOfTasks.Add(task);
                }

                task.PropertyChanged -= OnImporterPropertyChange;

                // Stop the blocking to avoid memory leaks.
                lock (_runningImportTasksSyncObject)
                {
                  if (_currentlyRunningImportTasks.Contains(task))
                  {
                    _currentlyRunningImportTasks.Remove(task);
                  }
                }

                // Any end state other than Done removes the job from the list and records its
                // source path for the failure report.
                if (task.TaskState != TaskState.Done)
                {
                  JobStack.DeleteStackItem(task.JobViewModel, false, true);
                  this._failedTasks += "\n" + task.JobViewModel.Job.MediaSourcePath;
                  if (task.JobViewModel != null && string.IsNullOrEmpty(task.JobViewModel.Job.UniqueMediaID))
                  {
                    // The job is removed from the stack a second time only when it never got a
                    // unique media ID.
                    JobStack.DeleteStackItem(task.JobViewModel, false, true);
                  }
                }

                // The failure dialog appears once, after the last expected task has been recorded,
                // listing every failed path collected during this import round.
                if (this._listOfTasks != null && this._listOfTasks.Count == this._countOfTasks && !string.IsNullOrEmpty(this._failedTasks))
                {
                  string message = string.Format(StringLoader.Load("idsDlgFileImportFailedContent"), _failedTasks);
                  Ellemex.Framework.UXLibrary.MessageBox.Show(message, StringLoader.Load("idsDlgCaptionFilesNotImported"));
                }

                // Import state is reset only when every expected task has reported an end state;
                // with no list and zero expected tasks it resets at once.
                if ((this._listOfTasks != null && this._listOfTasks.Count == this._countOfTasks) ||
                  (this._listOfTasks == null && this._countOfTasks == 0))
                {
                  this.IsImporting = false;
                  this._finishedTasksCounter = 0;
                  this._newMediaImported = false;
                  this._individualTaskProgressDictionary = null;
                  this._listOfTasks = null;

                  // Remove last media sequence video file size restriction if there was any.
                  FileImportTask.ClearBlockedLimitations();
                }

                ReportPropertyChanged("TotalEstimatedOutputSize");
                ReportPropertyChanged("TotalDuration");
                ReportPropertyChanged("TotalDescription");
              }));
              break;
          }
        }
        else if (e.PropertyName == "TaskProgress")
        {
          this.Dispatcher.BeginInvoke(new Action(() =>
          {
            // Cleaning progress dictionary
            if (_individualTaskProgressDictionary == null)
            {
              _individualTaskProgressDictionary = new Dictionary<string, double>();
            }

            // Import progress calculation by individual progress of each file
            int count_for_text = (this._countOfTasks > 0) ? this._countOfTasks : 1;

            // Each entry holds one file's share of the whole. Example: with 4 expected files, a
            // file at 0.5 stores 0.125, and four finished files sum to 1.0.
            if (!_individualTaskProgressDictionary.ContainsKey(task.TaskID))
            {
              _individualTaskProgressDictionary.Add(task.TaskID, task.TaskProgress / count_for_text);
            }
            else
            {
              _individualTaskProgressDictionary[task.TaskID] = task.TaskProgress / count_for_text;
            }

            double overall_progress = 0.0;

            foreach (KeyValuePair<string, double> kv in _individualTaskProgressDictionary)
            {
              overall_progress = overall_progress + kv.Value;
            }

            // Some tasks could be already removed from list while overall_progress value is greater than 1
            if (overall_progress > 1.0)
            {
              overall_progress = 1.0;
            }

            // Set overall progress
            this.ImportProgress = overall_progress;
          }));
        }
      }
    }

    /// <summary>
    /// Cancels this instance.
    /// </summary>
    /// <returns>
    /// <c>true</c> if all changes were successfully canceled; otherwise <c>false</c>. In the latter case the changes are still valid and the menu cannot be closed.
    /// </returns>
    public override bool Cancel()
    {
      if (base.Cancel())
      {
        Uninitialize();

        // reset overlay state
        OverlayIsActive = false;

        // Canceling import progress, if any. It must be at last position because it can
        // change internal jobs.
        lock (_runningImportTasksSyncObject)
        {
          // The flag is set inside the lock, so batches that have not started see the cancel
          // before more tasks are added.
          this._cancelImport = true;
          if (_currentlyRunningImportTasks != null)
          {
            foreach (var importer in this._currentlyRunningImportTasks)
            {
              importer.Abort();
            }

            // Clearing the running list makes the event handler ignore late notifications from the
            // aborted tasks.
            _currentlyRunningImportTasks.Clear();
          }
        }

        this.ImportProgress = 0.0;
        this.IsImporting = false;
        this._finishedTasksCounter = 0;
        this._newMediaImported = false;
        this._individualTaskProgressDictionary = null;
        this._countOfTasks = 0;
        if (this._listOfTasks != null)
        {
          this._listOfTasks.Clear();
        }

        this._listOfTasks = null;
        _failedTasks = null;

        Locator.Instance.MasterVM.TrySelectView("MainViewMode.Home");

        return true;
      }

      return false;
    }

    /// <summary>
    /// Starts the job.
    /// </summary>
    /// <returns><c>true</c> if the job was set up/can be started successfully; otherwise <c>false</c>.</returns>
    public override bool StartJob()
    {
      if (!base.StartJob())
      {
        return false;
      }

      // Check if the application may be used.
      if (!RespectMultipleJobsLimitation(LicenseLimitationId.MaxNumOfTranscodeJobs))
      {
        return false;
      }

      foreach (MediaContentJobVM item in ActiveJobsList)
      {
        if (item.JobType.Equals(JobType))
        {
          // Check if all codecs are accepted by license
          if (!item.CodecsAcceptedByLicense(true))
          {
            return false;
          }

          switch (item.CanStart())
          {
            case RecodeCanStart.No:
              RecodeMessageBox.ShowLocalized("idsDlgMessageNotAllFieldsSet", "idsDlgCaptionError");
              return false;
            case RecodeCanStart.Cancel:
              return false;
          }
        }
      }

      // Merging needs at least two jobs; with fewer jobs the list is queued as a normal container.
      if (IsMergingFiles && ActiveJobsList.Count < 2)
      {
        IsMergingFiles = false;
      }

      // when a container has jobs we will replace it with a new one.
      var firstJob = ActiveJobsList.FirstOrDefault();
      // The container of an edited job is removed, and its index is kept so the new one can take
      // its place.
      var container = ActiveJobsList.Where(i => i.JobContainer != null).Select(i => i.JobContainer).FirstOrDefault();
      int index = -1;
      if (container != null)
      {
        index = JobStack.Items.IndexOf(container);
        JobStack.RemoveContainer(container, true);
      }

      // In merge mode the first job acts as the container, and the other jobs become its embedded
      // children instead of container members.
      var newContainer = IsMergingFiles ? (IRunnableJobContainer)firstJob : JobStack.CreateRunnableJobContainer();

      newContainer.GlobalVideoQuality = this.OverallVideoQuality;

      foreach (var item in ActiveJobsList)
      {
        Locator.Instance.SimpleLogger.WriteLine("Finish editing a job: " + EncodingJobsLog.GetJobInfo(item.Job));

        // Jobs become ready to process right away while the stack is running; otherwise they wait
        // for a start.
        item.State = JobStack.CurrentMode == JobStackMode.Running ? RecodeJobState.ReadyToProcess : RecodeJobState.ReadyToStart;
        // Embedded jobs are cleared on every job first, so a merge from an earlier edit does not
        // stay attached.
        item.EmbeddedJobs = null;
        item.JobContainer = newContainer;
        (item as MediaContentJobVM).SaveMediaSourceSelectionToJob();

        if (IsMergingFiles)
        {
          // Don't add the first job to a merged view model
          if (item == firstJob)
          {
            item.EmbeddedJobs = new List<JobVMBase>();
          }
          else
          {
            item.ParentJob = firstJob;
            firstJob.EmbeddedJobs.Add(item);
          }
        }
        else
        {
          newContainer.Jobs.Add(item);
        }
      }

      // try to insert the new container at the position of the old one
      if (index != -1)
      {
        JobStack.Items.Insert(index, newContainer);
      }
      else
      {
        JobStack.Items.Add(newContainer);
      }

      // make sure that the source is kept sorted, when only a subset of items is selected.
      if (!IsMergingFiles && ActiveJobsList.Count > 1)
      {
        var enumerator = ActiveJobsList.GetEnumerator();
        if (enumerator != null)
        {
          for (int i = 0; i < JobStack.Items.Count; ++i)
          {
            if (ActiveJobsList.Contains(JobStack.Items[i]) && enumerator.MoveNext())
            {
              JobStack.Items[i] = enumerator.Current;
            }
          }
        }
      }

      Uninitialize();
      Locator.Instance.MasterVM.TrySelectView("MainViewMode.Home");

      return true;
    }

    /// <summary>
    /// Performs additional object clean-up or/and releases unmanaged resources.
    /// </summary>
    /// <param name="releaseManagedResources">
    /// <c>true</c> in order to release both managed and unmanaged resources, i.e. being executed from the
    /// <see cref="IDisposable.Dispose()"/> implementation; <c>false</c> to release only unmanaged resources, i.e. being executed
    /// from the destructor.
    /// </param>
    protected override void Dispose(bool releaseManagedResources)
    {
      // The semaphore is disposed only once and only when managed resources are released; the base
      // dispose still runs on every call.
      if (!this._disposed)
      {
        if (releaseManagedResources)
        {
          _importSemaphore.Dispose();
        }
      }

      this._disposed = true;
      base.Dispose(releaseManagedResources);
    }

    /// <summary>
    /// Creates an instance of the appropriate edit profile dialog.
    /// </summary>
    /// <returns>The created <see cref="EditProfileDlg"/> instance.</returns>
    protected override EditProfileDlg CreateEditProfileDialog()
    {
      // The encoder is always created for video media, whatever this list's media type is; without
      // an encoder, null is returned and no dialog is created.
      var encoder = EncoderFactory.CreateEncoder(CurrentBaseProfileInfo, (int)MediaSourceType.VIDEO);
      if (encoder != null)
      {
        EncoderFactory.SetEncoderProperties(encoder, CurrentBaseProfileInfo, null, false);
        return new EditProfileDlg(CurrentBaseProfileInfo, CurrentDevice.RecodeDevice, encoder, MediaType, null, true);
      }

      return null;
    }

    #endregion Public methods
  }
}
