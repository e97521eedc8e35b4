/*
 * Runs a job list screen for one media type. It imports media through a background path scanner
 * and holds one shared set of encoding settings: device, profile, target folder, quality,
 * fit-to-target size, split size and hardware acceleration. It pushes those settings onto every
 * active job view model in JobStack. ImportViewModel moves State through ImportingNewJob or
 * LoadingExistingJob while Initialize runs, and that State decides whether the CurrentProfile
 * setter overwrites profile settings and whether the CurrentTargetPath setter touches jobs.
 * Settings reach jobs in bulk only through CustomUpdateJobViewModels, which does nothing until
 * State is Initialized and a profile is selected, while derived classes supply the import, the
 * edit-profile dialog and the size estimate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Dialogs;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Encoding.PTT.Helpers;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.Helper.Serializer;
using Ellemex.Recode.Helper.SubOptions;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;
using Ellemex.License;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo for CurrentTargetPath only. Implements INestedUpdate through
    /// UpdateReferenceCounter, whose return to zero re-applies the shared profile settings to all
    /// active jobs.
    /// </summary>
    public abstract class JobListVMBase : MainVMBase, INestedUpdate, IDataErrorInfo
    {
        /// <summary>
        /// Quality given to jobs that have no quality of their own. A value of 0 means none has
        /// been chosen yet, so Initialize adopts the profile's VideoQuality; Uninitialize sets it
        /// back to 0.
        /// </summary>
        protected double _overallVideoQuality;
        private double _importProgress;
        private string _importFilesText;
        /// <summary>
        /// Insert position stored by ImportMedia and read later by the scan callback. -1 is what
        /// the overloads without an index pass.
        /// </summary>
        private int _importInsertIndex = -1;
        #region Data - INestedUpdate implementation
        private int _updateReferenceCounter = 0;

        public int UpdateReferenceCounter
        {
            get
            {
                return _updateReferenceCounter;
            }

            set
            {
                // Negative values are dropped, so the counter never goes below 0.
                if (value < 0)
                    return;

                _updateReferenceCounter = value;

                // Reaching 0 runs OnProfileReset, which re-applies the shared settings to every
                // active job with forced updates and raises each job's profile-reset-complete
                // event.
                if (_updateReferenceCounter == 0)
                {
                    OnProfileReset();
                }
            }
        }
        #endregion

        /// <summary>
        /// The current JobManager instance.
        /// </summary>
        protected RecodeJobManager JobManager;


        /// <summary>
        /// The currently selected device.
        /// </summary>
        protected DevicePresenter Device;

        /// <summary>
        /// The previously selected device (used for the deselection of the device).
        /// </summary>
        private DevicePresenter _oldDevice;

        /// <summary>
        /// A cached job used to revert all changes made in the job overlay.
        /// </summary>
        private RecodeJob _cachedJob;

        protected MediaContentJobVM _jobViewModel;
        private string _viewModeName;
        private ProfilePresenter _currentProfile;
        protected RecodeBaseProfile _currentBaseProfileInfo = new RecodeBaseProfile();
        private RecodeBaseProfile _currentMasterProfileInfo;

        /// <summary>
        /// Import phase of the list. It controls whether profile settings are copied, whether
        /// target paths are pushed to jobs, and whether bulk job updates run at all.
        /// </summary>
        private JobListState _state;

        protected bool _isImporting;

        private string _currentTargetPath;
        
        private ICollectionView _outputQualityModes;
        /// <summary>
        /// One-shot flag. The next rebuild of OutputFitToTargetSizes reads it, resets it to false,
        /// and then picks a fit size from the profile name.
        /// </summary>
        private bool isChangeBySelectProfile;
        private ICollectionView _outputFitToTargetSizes;
        private List<object> _listOutputFitToTargetSizes;
        private ICollectionView _outputSplitSizes;
        /// <summary>
        /// Custom split size (NumValue) saved when splitting is switched off while the size is Min,
        /// so switching it on again restores the number.
        /// </summary>
        private int _previousSplitSizeValue;

        /// <summary>
        /// Static, so the expanded state of the hardware-acceleration mode list is shared by every
        /// job list instance.
        /// </summary>
        private static bool _isHWAModesListExpanded;
        
        

        #region IDataErrorInfo

        public string Error
        {
            // No object-level error; validation is reported per property through the indexer.
            get { return string.Empty; }
        }

        /// <summary>
        /// Handles the checking of validity of a property in this viewmodel.
        /// In this case, the only property being checked is the "CurrentTargetPath"
        /// </summary>
        public virtual string this[string propertyName]
        {
            get
            {
                // When this property is checked, perform a check to 
                // see that a valid path is indeed present.

                if ("CurrentTargetPath" == propertyName)
                {
                    // A non-empty return marks the binding invalid. "err" is returned for an empty
                    // path or one that fails DefaultPaths.PreCheckPathValid; every other property
                    // name always validates.
                    if (string.IsNullOrEmpty(this.CurrentTargetPath) ||
                        !DefaultPaths.PreCheckPathValid(this.CurrentTargetPath))
                    {
                        return "err";
                    }
                }

                return string.Empty;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="JobListVMBase"/> class.
        /// </summary>
        /// <param name="mediaType">The media type to use for the job.</param>
        /// <param name="viewModeName"></param>
        public JobListVMBase(MediaSourceType mediaType, string viewModeName)
        {
            MediaType = mediaType;
            // The job manager comes from the shared JobStack and is also handed to the device
            // selector, which builds the device list for this media type.
            JobManager = JobStack.JobManager;

            _viewModeName = viewModeName;

            AllDevices = RecodeDeviceSelector.CreateDeviceListForMediaType(MediaType, JobManager);
            
            ReportPropertyChanged("AllDevices");
        }
        #endregion

        public abstract void ImportItems(PathScanFinishedArgs e, int insertIndex);

        /// <summary>
        /// Initialize the job list. This processes the data of a previously imported job.
        /// </summary>
        /// <param name="jobViewModel">Contains all the information required to populate the UI.</param>
        /// <param name="isNewJob"></param>
        protected virtual void Initialize(MediaContentJobVM jobViewModel, bool isNewJob)
        {
            // CurrentBaseProfileInfo has no setter, so the job's settings are copied into the
            // existing instance with its GUID kept; ResetProfiles later looks the profile up by
            // that GUID.
            CurrentBaseProfileInfo.CopyFrom(jobViewModel.CurrentBaseProfileInfo, retainGuid: true);
            CurrentMasterProfileInfo = RecodeJobManager.GetMasterProfile(jobViewModel.CurrentBaseProfileInfo);

            // A quality already held in _overallVideoQuality wins over the profile's value.
            // Otherwise the profile's value becomes the overall one: starting at 0 with a profile
            // VideoQuality of 75, the slider shows 75.
            if (_overallVideoQuality != 0)
                CurrentBaseProfileInfo.VideoQuality = _overallVideoQuality;
            else
            {
                _overallVideoQuality = CurrentBaseProfileInfo.VideoQuality;
                ReportPropertyChanged("OverallVideoQuality");
            }

            // A new job takes the default device for its media type and the options' output
            // folder. A loaded job keeps its own device and the folder part of its saved target,
            // e.g. "D:\out\clip.mp4" gives "D:\out\".
            if (isNewJob)
            {
                CurrentDevice = AllDevices.Where(i => i.RecodeDevice.GUID == RecodeDeviceSelector.GetDefaultDevice(JobManager, jobViewModel.Job.MediaType).GUID).FirstOrDefault();
                CurrentTargetPath = DefaultPaths.AddTrailingSlash(Locator.Options.Pathes.OutputPath);
            }
            else
            {
                CurrentDevice = AllDevices.Where(i => i.RecodeDevice.GUID == jobViewModel.CurrentDevice.GUID).FirstOrDefault();
                CurrentTargetPath = DefaultPaths.AddTrailingSlash(Path.GetDirectoryName(jobViewModel.CurrentTargetPath));
                // The loaded job's profile is marked available so that ResetProfiles does not add
                // an "Unavailable" placeholder entry for it.
                if (CurrentBaseProfileInfo.IsAvailable == false)
                {
                    CurrentBaseProfileInfo.IsAvailable = true;
                }
            }
            UpdateHWAProperties();
            // ResetProfiles picks a CurrentProfile. When called from ImportViewModel, State here
            // is ImportingNewJob or LoadingExistingJob, so the CurrentProfile setter copies
            // profile settings only for a new job and leaves a loaded job's settings intact.
            ResetProfiles();

            // Every size type other than FitToTargetSize is turned into Quality, so the quality
            // slider is the starting mode.
            if ((CurrentBaseProfileInfo.OutputSizeTypeID.ID) != OutputSizeTypes.FitToTargetSize)
            {
                CurrentBaseProfileInfo.OutputSizeTypeID.ID = OutputSizeTypes.Quality;
            }

            // When called from ImportViewModel, State is not yet Initialized, so this returns
            // without touching jobs; ImportViewModel updates the imported job itself right after.
            UpdateJobViewModels(false);
        }

        /// <summary>
        /// Perform Uninitializiation to return to the PickFiles view.
        /// </summary>
        protected virtual void Uninitialize()
        {
            // Going back to Uninitialized makes the next ImportViewModel call run Initialize
            // again.
            State = JobListState.Uninitialized;
            
            Device = null;

            OverlayIsActive = false;

            _currentProfile = null;

            // Zero lets the next Initialize adopt the quality of the next job's profile.
            _overallVideoQuality = 0.0;
        }

        /// <summary>
        /// Call the threaded path scanner to import media files.
        /// </summary>
        /// <param name="sourcePaths">The paths to be imported by the threaded path scanner.</param>
        /// <param name="limitationToCheck">The limitation id to check if the corresponding functionality is available.</param>
        /// <param name="mediaTypesToSearch"></param>
        /// <param name="insertIndex">The position of the job in jobstack (if the job is posisted at this index).</param>
        protected void ImportMedia(string[] sourcePaths, LicenseLimitationId limitationToCheck, MediaSourceType mediaTypesToSearch, int insertIndex = -1)
        {
            // Nothing is scanned when the license limitation cannot be consumed.
            if (LicenseHelper.ConsumeLicenseLimitation(limitationToCheck))
            {
                // Stored in a field because the scan result arrives later through
                // OnImportScanFinished, which has no other way to get the index.
                _importInsertIndex = insertIndex;

                ThreadedPathScanner scanner = new ThreadedPathScanner();
                scanner.OnFinish += OnImportScanFinished;
                // The scanner reports back through its OnFinish event, subscribed just above; the
                // result is handled in OnImportScanFinished.
                scanner.Scan(mediaTypesToSearch, sourcePaths, Dispatcher, AddingStrategy.Replace, false);
            }
        }

        /// <summary>
        /// On finish the path scan, create the job view models and set this job list view to Initialized state.
        /// </summary>
        /// <param name="sender">Contains a reference to the source of the event.</param>
        /// <param name="e">Stores the arguments for the PathScanFinishedEventArgs.</param>
        private void OnImportScanFinished(object sender, PathScanFinishedArgs e)
        {
            ThreadedPathScanner scanner = sender as ThreadedPathScanner;
            if (scanner != null)
                scanner.OnFinish -= OnImportScanFinished;

            // An empty scan imports nothing. Otherwise ImportItems is queued on this view model's
            // Dispatcher with the index stored by ImportMedia at the time the queued action runs.
            if (e.FoundPaths.Length > 0)
                Dispatcher.BeginInvoke(new Action(() =>
                                                  {
                                                      ImportItems(e, _importInsertIndex);
                                                  }));
        }

        public void ImportItems(PathScanFinishedArgs e)
        {
            // Same -1 default that ImportMedia uses when no index is given.
            ImportItems(e, -1);
        }
        
        public abstract void StartImport(string[] paths, int insertIndex);
        public void StartImport(string[] paths)
        {
            StartImport(paths, -1);
        }

        public virtual void ImportContainer(IRunnableJobContainer jobContainer)
        {
            // Only the first job of the container is imported.
            ImportViewModel((MediaContentJobVM)jobContainer.Jobs.FirstOrDefault());
        }

        public virtual void ImportViewModel(MediaContentJobVM jobViewModel)
        {
            if (jobViewModel.MediaSource == null)
            {
                // In this case, it's not an export crash recovery, so show the 'Imprting files ...' UI
                IsImporting = true;
            }
            // A job without a UniqueMediaID counts as new; one with an ID is treated as a saved
            // job being reloaded.
            var isNewJob = String.IsNullOrEmpty(jobViewModel.Job.UniqueMediaID);
            
            // Initialize runs once until Uninitialize. The intermediate State lets the
            // CurrentProfile and CurrentTargetPath setters tell a new job from a saved job while
            // Initialize runs.
            if (State != JobListState.Initialized)
            {
                State = isNewJob ? JobListState.ImportingNewJob : JobListState.LoadingExistingJob;
                Initialize(jobViewModel, isNewJob);
                State = JobListState.Initialized;
            }

            // Forced update: inside a NestedUpdater on the job, sets its device, target folder,
            // profile and overall quality.
            UpdateJobViewModel(jobViewModel, true);

            UpdateJobViewModelQuality(jobViewModel, _overallVideoQuality);

            ReportPropertyChanged("CurrentQuality");
            ReportPropertyChanged("IsFitToTarget");
            ReportPropertyChanged("IsTargetGroupVisible");
            // Raised after the job is set up so the bound quality, fit-to-target and target-group
            // controls re-read the values Initialize chose.
            ReportPropertyChanged("OverallVideoQuality");
        }

        /// <summary>
        /// Goes through all the JobViewModels (for each MediaSource) and updates them so that they match the new settings.
        /// </summary>
        /// <param name="forceStateUpdate">When true, PropertyChanged events will be suppressed from within the SetJobViewModelProperties method.
        /// In this case, only one final PropertyChanged event will be thrown at the end of all the operations.</param>
        public void UpdateJobViewModels(bool forceStateUpdate)
        {
            // With forceStateUpdate false, each job only gets SetJobViewModelProperties; true also
            // applies the overall quality inside a NestedUpdater.
            CustomUpdateJobViewModels(item => UpdateJobViewModel(item, forceStateUpdate));
        }

        /// <summary>
        /// Goes through all the JobViewModels (for each MediaSource) and applies the method passed as parameter.
        /// </summary>
        /// <param name="method">Method to apply.</param>
        protected void CustomUpdateJobViewModels(Action<MediaContentJobVM> method)
        {
            // Guard for every bulk update: before initialization, or with no profile selected, no
            // job is touched. CurrentProfile is also null whenever no device is selected.
            if (State != JobListState.Initialized || CurrentProfile == null)
                return;

            // Only jobs in ActiveJobs are updated; the action runs once per job in list order.
            foreach (MediaContentJobVM item in JobStack.ActiveJobs.Items)
                method(item);
        }

        /// <summary>
        /// Update the model for the Preview UserControl
        /// </summary>
        protected virtual void SetJobViewModelProperties(MediaContentJobVM jobViewModel)
        {
            // Dereferences CurrentDevice, so a device must be selected before a job is updated.
            jobViewModel.CurrentDevice = CurrentDevice.RecodeDevice;
            // Keeps each job's file name and swaps in the shared folder: "C:\old\movie.mp4" with
            // CurrentTargetPath "D:\out\" becomes "D:\out\movie.mp4".
            jobViewModel.CurrentTargetPath = Path.Combine(CurrentTargetPath, Path.GetFileName(jobViewModel.CurrentTargetPath));
            jobViewModel.CurrentBaseProfileInfo = CurrentBaseProfileInfo;
            // Jobs with their own video quality keep their own quality-mode flags.
            if (!jobViewModel.HasCustomVideoQuality)
            {
                jobViewModel.IsManualSetQuality = IsManualSetQuality;
                jobViewModel.IsFitToTarget = IsFitToTarget;
            }
        }

        /// <summary>
        /// Update a job view model.
        /// </summary>
        /// <param name="jobViewModel">The job view model to update.</param>
        /// <param name="forceStateUpdate"></param>
        protected void UpdateJobViewModel(MediaContentJobVM jobViewModel, bool forceStateUpdate)
        {
            if(forceStateUpdate)
            {
                // The NestedUpdater is on the job view model, not on this list, and wraps both the
                // settings and the quality update.
                using (new NestedUpdater(jobViewModel))
                {
                    SetJobViewModelProperties(jobViewModel);

                    UpdateJobViewModelQuality(jobViewModel, this._overallVideoQuality);
                }
            }
            else
            {
                SetJobViewModelProperties(jobViewModel);
            }
        }

        public JobListState State
        {
            get { return _state; }
            set
            {
                // PropertyChanged is raised only on an actual change.
                if (_state != value)
                {
                    _state = value;
                    ReportPropertyChanged("State");
                }
            }
        }

        public double ImportProgress
        {
            get { return _importProgress; }
            set
            {
                // Input is a fraction; the bound value is a percentage. Setting 0.42 stores 42,
                // while the taskbar receives 0.42.
                _importProgress = value * 100;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IsImporting)
                    {
                        // The taskbar is switched to Normal only if it shows no progress, so an
                        // existing progress state is left as it is.
                        if (Singleton<Taskbar>.Instance.ProgressState == TaskbarItemProgressState.None)
                        {
                            Singleton<Taskbar>.Instance.ProgressState = TaskbarItemProgressState.Normal;
                        }
                        Singleton<Taskbar>.Instance.Progress = value;
                        // A fraction of 1 or more ends the taskbar progress display.
                        if (value >= 1)
                        {
                            Singleton<Taskbar>.Instance.ProgressState = TaskbarItemProgressState.None;
                        }
                    }
                }));
                ReportPropertyChanged("ImportProgress");
            }
        }

        public string ImportFilesText
        {
            get { return _importFilesText; }
            set { _importFilesText = value; ReportPropertyChanged("ImportFilesText"); }
        }

        public virtual bool IsExportToNVEnabled
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsAddingJobsAdvertised
        {
            get
            {
                // Advertised when more than one job is listed and the ProtectedMulticore
                // limitation is not Available.
                return JobStack.Items.Count > 1 && LicenseHelper.CheckLimitationState(LicenseLimitationId.ProtectedMulticore, true) != RecodeLimitationState.Available;
            }
        }

        public virtual bool IsImporting
        {
            get { return _isImporting; }
            set
            {
                if (_isImporting != value)
                {
                    // Leaving the importing state always clears the taskbar progress, even when
                    // ImportProgress never reached 1.
                    if (!value)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                            Singleton<Taskbar>.Instance.ProgressState = TaskbarItemProgressState.None));
                    }

                    _isImporting = value;
                    ReportPropertyChanged("IsImporting");
                    // The start button depends on IsImporting, so its state is refreshed with it.
                    ReportPropertyChanged("IsStartJobsButtonEnabled");
                }
            }
        }

        public bool IsStartJobsButtonEnabled
        {
            get
            {
                // True only with at least one active job, no import running, a device with a GUID,
                // and a current profile that is available and allowed by the license.
                return JobStack.ActiveJobs.Items.Any() && !IsImporting && CurrentDevice != null
                    && !string.IsNullOrEmpty(CurrentDevice.GUID)
                    && CurrentProfile != null && CurrentProfile.ProfileInfo.IsAvailable && CurrentProfile.AllowedByLicense;
            }
        }

        public RecodeBaseProfile CurrentBaseProfileInfo
        {
            get { return _currentBaseProfileInfo; }
        }

        public virtual string CurrentTargetPath
        {
            get
            {
                // Lazily falls back to the options' output folder, so the getter returns that
                // folder whenever the field is empty or null.
                if (string.IsNullOrEmpty(_currentTargetPath))
                {
                    _currentTargetPath = DefaultPaths.AddTrailingSlash(Locator.Options.Pathes.OutputPath);
                }

                return _currentTargetPath;
            }
            set
            {
                // An empty or null value is stored as is, and the getter then substitutes the
                // default folder.
                _currentTargetPath = value;
                if (!string.IsNullOrEmpty(_currentTargetPath))
                {
                    // Add a backslash on the output path if it doesn't have it
                    _currentTargetPath = DefaultPaths.AddTrailingSlash(_currentTargetPath);

                    // Check if the parent of the target path exists, otherwise use the default output path
                    if (!DefaultPaths.PreCheckPathValid(_currentTargetPath))
                    {
                        _currentTargetPath = DefaultPaths.AddTrailingSlash(Locator.Options.Pathes.OutputPath);
                        RecodeMessageBox.ShowLocalized("idsDlgMessageTargetPatIsInvalid", "idsDlgCaptionError");
                    }
                    else
                    {
                        //If the path is correct, the target path will be kept.
                        //Normally in this case the user enters in the combobox the path manually so the output folder shoud change.
                        Locator.Options.Pathes.OutputPath = _currentTargetPath;
                    }
                }
                ReportPropertyChanged("CurrentTargetPath");

                // During LoadingExistingJob, jobs keep their saved target paths.
                if (State != JobListState.LoadingExistingJob)
                {
                    // Assigns only the folder, whereas SetJobViewModelProperties appends each
                    // job's file name to it.
                    CustomUpdateJobViewModels(item => item.CurrentTargetPath = _currentTargetPath);
                }
            }
        }

        public bool ConfirmSelection(MediaContentJobVM item)
        {
            // Delegates to the job view model's own check; CloseOverlay uses the result to decide
            // whether the overlay may close.
            return item.IsSelectionOK();
        }

        /// <summary>
        /// The virtual method ConfirmSelection is inteded to 
        /// add additional checks before starting the encoding job(s). Please 
        /// call ConfirmSelection in every case
        /// </summary>
        public virtual bool StartJob()
        {
            // For this behavior we need at least one input file
            if (!JobStack.ActiveJobs.Items.Any()) return false;

            //If no profile, no device, no profile GUID, no target path then pop up an error message.
            if (CurrentDevice == null || string.IsNullOrEmpty(CurrentDevice.GUID)
                                       || CurrentProfile == null || !CurrentProfile.ProfileInfo.IsAvailable || string.IsNullOrEmpty(CurrentTargetPath))
            {
                // A missing device, device GUID, profile or target path, or an unavailable
                // profile, shows one error and blocks the start.
                RecodeMessageBox.ShowLocalized("idsDlgMessageNotAllFieldsSet", "idsDlgCaptionError");
                return false;
            }

            // True when no conflicting setting combination is found or the user chooses to
            // continue.
            return WarnAboutIncompatibleSettings();
        }

        /// <summary>
        /// Checks the jobs for settings that might cause the encoding to fail.
        /// Popups warning alert(s) for the settings found.
        /// </summary>
        /// <returns>False if any of the incompatibility messages were not acknowledged;
        /// otherwise, true.
        /// </returns>
        protected bool WarnAboutIncompatibleSettings()
        {
            // With the quiet option set, every check below is skipped.
            if (Locator.Options.Warnings.QuietIncompatibleSettings)
                return true;

            bool isBeingRotated = false;
            bool hasChapters = false;
            bool hasSubtitles = false;

            bool isMergeVCD = false;
            // Merging counts only for the file job list with more than one active job.
            if (this is TranscodeFileJobListVM)
            {
                var fileJobList = this as TranscodeFileJobListVM;
                if (fileJobList.IsMergingFiles && JobStack.ActiveJobs.Items.Count > 1)
                {
                    isMergeVCD = true;
                }
            }

            // Flags accumulate across all jobs and items. Subtitles in one job and a rotation in
            // another still trigger the warning.
            foreach (MediaContentJobVM jobViewModel in JobStack.ActiveJobs.Items)
            {
                // find all supported items including the root source
                foreach (IItem sourceItem in jobViewModel.MediaSource.Descendants())
                {
                    if (sourceItem is IMediaItem)
                    {
                        IMediaItem mediaItem = ((IMediaItem)sourceItem);
                        // Any rotation that is not a whole turn counts: 90 and -90 are flagged,
                        // while 0, 360 and 720 are not.
                        if (mediaItem.Rotate % 360 != 0)
                        {
                            isBeingRotated = true;
                        }
                    }

                    // If files source is PttItem (VOB/DVD/BDROM), TS is not processed here yet (handled at PttManager)
                    if (sourceItem is PttItem)
                    {
                        // check for chapters
                        if (((PttItem)sourceItem).GetChapters().Any())
                        {
                            // get the chapters
                            ChaptersHelper.Chapter[] chapters = ((PttItem)sourceItem).GetChapters().ToArray();
                            // Chapters count when there are several, or when the single chapter
                            // starts after 0. One chapter at 0 is just the whole title.
                            if (chapters != null)
                                if (chapters.Length > 1 || (chapters.Length == 1 && (chapters.First().Start > 0)))
                                    hasChapters = true;
                        }
                    }

                    // Only enabled subtitle streams count.
                    if (sourceItem is ISubtitleStream)
                    {
                        if (sourceItem.Enabled)
                        {
                            hasSubtitles = true;
                        }
                    }

                    // Checked after every item, so the first time both a chapter-or-subtitle flag
                    // and a rotation-or-merge flag are set, the question is asked once and the
                    // method returns.
                    if (hasChapters || hasSubtitles)
                    {
                        if (isBeingRotated || isMergeVCD)
                        {
                            // The quiet option field is passed by ref, so the dialog can assign it
                            // and the check at the top then skips later calls.
                            var proceed = RecodeMessageBox.ShowYesNo(StringLoader.Load("idsNoChaptersOrSubtitlesMessage"), StringLoader.Load("idsNoChaptersOrSubtitlesCaption"), ref Locator.Options.Warnings.QuietIncompatibleSettings, null);
                            if (proceed)
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        protected bool RespectMultipleJobsLimitation(LicenseLimitationId limitation)
        {
            // With more than one job and ProtectedMulticore not allowed, the multicore limitation
            // is consumed instead of the given one.
            if ((JobStack.Items.Count > 1) && !LicenseHelper.CheckLimitation(LicenseLimitationId.ProtectedMulticore, true))
                return LicenseHelper.ConsumeLicenseLimitation(LicenseLimitationId.ProtectedMulticore);

            return LicenseHelper.ConsumeLicenseLimitation(limitation);
        }
        
        /// <summary>
        /// Handles confirming or reverting changes in the job properties dialog.
        /// </summary>
        /// <param name="value">True if the changes have to be confirmed, false if the changes have to be reverted.</param>
        private void CloseOverlay(bool value)
        {
            if (value)
            {
                // Confirming closes the overlay only if the job's selection is OK; otherwise it
                // stays open.
                if (ConfirmSelection(JobViewModel))
                    OverlayIsActive = false;
            }
            else
            {
                // Reverting restores the job from the copy in _cachedJob, reloads the media source
                // from the job, and refreshes every bound property.
                JobViewModel.Job.CopyFrom(_cachedJob);
                MediaSourceItemSerializer.Read(JobViewModel.MediaSource, JobViewModel.Job);
                JobViewModel.ReportAllPropertiesChanged();

                OverlayIsActive = false;
            }

            // The cached copy is dropped in both branches, so a later revert cannot reuse it.
            _cachedJob = null;
        }

        /// <summary>
        /// Selects this JobListVM in the MasterVM
        /// </summary>
        public void ShowView()
        {
            Locator.Instance.MasterVM.TrySelectView(_viewModeName);
        }

        public ProfilePresenter CurrentProfile
        {
            get
            {
                // The profile is owned by the device; without a device there is no profile.
                return CurrentDevice == null ? null : CurrentDevice.CurrentProfile;
            }
            set
            {
                if (value != null)
                {
                    // Each new profile is checked for selectability with this view model's
                    // Dispatcher before it is applied.
                    value.CheckIfProfileIsSelectable(Dispatcher);
                }

                using (new NestedUpdater(this))
                {
                    // Profile settings are copied only after initialization or while a new job is
                    // imported. A saved job being loaded keeps its own settings, and a profile in
                    // custom mode is not copied over.
                    if (State == JobListState.Initialized || State == JobListState.ImportingNewJob)
                    {
                        if (value != null && value.ProfileInfo != null && !value.CustomMode)
                        {
                            // Copied without keeping the GUID, so CurrentBaseProfileInfo takes the
                            // selected profile's GUID, which ResetProfiles later uses to find it
                            // again.
                            CurrentBaseProfileInfo.CopyFrom(value.Select(), false);
                            // The Default hardware mode is resolved to the encoder's global
                            // default, so the rest of the code never sees Default.
                            if (CurrentBaseProfileInfo.HardwareAcceleration == HardwareAccelerationMode.Default)
                                CurrentBaseProfileInfo.HardwareAcceleration = EncoderGlobalSettings.DefaultHwaMode;
                            CurrentMasterProfileInfo = RecodeJobManager.GetMasterProfile(CurrentBaseProfileInfo);
                            ReportPropertyChanged("CurrentBaseProfileInfo");
                            UpdateHWAProperties();
                        }
                    }

                    // The outgoing profile leaves custom mode, so a later switch back to it starts
                    // from its stored settings.
                    if (_currentProfile != null)
                        _currentProfile.CustomMode = false;

                    _currentProfile = value;
                    if (CurrentDevice != null)
                    {
                        // The device holds the selection; the getter reads it back from there.
                        CurrentDevice.CurrentProfile = _currentProfile;
                        CurrentDevice.IsSelected = true;
                    }

                    ReportPropertyChanged("IsStartJobsButtonEnabled");
                    ReportPropertyChanged("ProfileInformationAvailable");
                    (EditProfileCommand as RelayCommand).RaiseCanExecuteChanged();

                 

                    // Only an available profile on a selected device is remembered, both on the
                    // device and as the preselection for this media type, and only then do the
                    // dependent views refresh.
                    if (_currentProfile != null && _currentProfile.ProfileInfo.IsAvailable && CurrentDevice != null)
                    {
                        // Save the encoding profile for this media decive
                        // remember the last used profile for available devices so that the correct profile
                        // will be selected for this device if the user comes back to this dialog
                        CurrentDevice.RecodeDevice.UserSelectedProfileGUID = _currentProfile.ProfileInfo.GUID;
                        RecodeDeviceSelector.SetPreselectedProfileGUID(MediaType, _currentProfile.ProfileInfo.GUID);
                        OnProfileChanged();
                    }
                }
            }
        }

        public bool IsSplitFileAvailable
        {
            get
            {
                // Splitting is offered only for the NMMOV container with MpegPart2 or
                // EllemexDigital video.
                return CurrentBaseProfileInfo.ContainerID.ID == ContainerFormats.NMMOV
                       && (CurrentBaseProfileInfo.VideoFormatID.ID == VideoEncoding.MpegPart2
                           || CurrentBaseProfileInfo.VideoFormatID.ID == VideoEncoding.EllemexDigital);
            }
        }

        public bool ProfileInformationAvailable
        {
            get
            {
                // CurrentBaseProfileInfo is set at construction, so in practice this follows
                // CurrentDevice.
                return CurrentDevice != null && CurrentBaseProfileInfo != null;
            }
        }

        protected virtual void OnProfileChanged()
        {
            ReportPropertyChanged("CurrentProfile");
            ReportPropertyChanged("CurrentQuality");

            // The cached views are cleared so their getters rebuild them from the new master
            // profile when the UI re-reads them.
            RefreshDependantProperty(ref _outputQualityModes, "OutputQualityModes");
            RefreshDependantProperty(ref _outputFitToTargetSizes, "OutputFitToTargetSizes");
            RefreshDependantProperty(ref _outputSplitSizes, "OutputSplitSizes");
            ReportPropertyChanged("IsManualSetQuality");
            ReportPropertyChanged("IsFitToTarget");
            ReportPropertyChanged("IsAudioOnlyProfile");
            ReportPropertyChanged("IsTargetGroupVisible");
            ReportPropertyChanged("IsSplitFileAvailable");
            ReportPropertyChanged("OverallVideoQuality");
        }

        /// <summary>
        /// Clear a ICollectionView instance and raise an PropertyChanged event for it.
        /// </summary>
        /// <param name="view">The instance to refresh.</param>
        /// <param name="propertyName">The name of the property that is being refreshed.</param>
        private void RefreshDependantProperty(ref ICollectionView view, string propertyName)
        {
            // Setting the cache to null makes the lazy getter build a fresh view on the next read,
            // which the PropertyChanged event triggers.
            view = null;
            ReportPropertyChanged(propertyName);
        }

        public virtual RecodeBaseProfile CurrentMasterProfileInfo
        {
            get { return _currentMasterProfileInfo; }
            protected set
            {
                _currentMasterProfileInfo = value;
                ReportPropertyChanged("CurrentMasterProfileInfo");
                ReportPropertyChanged("OutputQualityModes");
            }
        }

        public ICollectionView OutputQualityModes
        {
            get
            {
                // Without a master profile there are no modes to offer.
                if (CurrentMasterProfileInfo == null)
                    return null;

                if (_outputQualityModes == null)
                {
                    // Built once from the master profile's size types. CurrentQuality is then
                    // moved to a value the view contains.
                    _outputQualityModes = ViewFactory.EncoderIndependantView(CurrentMasterProfileInfo.OutputSizeTypeID,
                                                                             ViewFactory.ViewSortingMode.DontCare);
                    CurrentQuality = ViewFactory.UpdateCurrentSelection(_outputQualityModes, CurrentQuality);
                }

                return _outputQualityModes;
            }
        }

        public virtual OutputSizeTypes CurrentQuality
        {
            get { return CurrentBaseProfileInfo.OutputSizeTypeID.ID; }
            set
            {
                // Switching the size type also copies the master profile's bitrate mode, so the
                // bitrate mode follows the chosen size type.
                if (value != CurrentBaseProfileInfo.OutputSizeTypeID.ID)
                {
                    CurrentBaseProfileInfo.OutputSizeTypeID.ID = value;
                    CurrentBaseProfileInfo.VideoBitRateModeID.ID = CurrentMasterProfileInfo.VideoBitRateModeID.ID;

                    ReportPropertyChanged("CurrentQuality");
                    using (new NestedUpdater(this))
                    {

                    }
                }

                // These flags are raised even when the value did not change, so bound radio
                // buttons re-sync after a click on the already active option.
                ReportPropertyChanged("IsManualSetQuality");
                ReportPropertyChanged("IsFitToTarget");
                ReportPropertyChanged("IsTargetGroupVisible");
            }
        }

        public bool IsManualSetQuality
        {
            get { return CurrentBaseProfileInfo.OutputSizeTypeID.ID == OutputSizeTypes.Quality; }
        }

        public bool IsFitToTarget
        {
            get { return CurrentBaseProfileInfo.OutputSizeTypeID.ID == OutputSizeTypes.FitToTargetSize; }
            set
            {
                // Clearing fit-to-target falls back to Quality; no other size type is chosen here.
                CurrentBaseProfileInfo.OutputSizeTypeID.ID = value ? OutputSizeTypes.FitToTargetSize : OutputSizeTypes.Quality;

                using (new NestedUpdater(this))
                {
                }

                ReportPropertyChanged("IsManualSetQuality");
                ReportPropertyChanged("IsFitToTarget");
            }
        }

        public virtual bool IsTargetGroupVisible
        {
            // Audio-only profiles hide the video target controls.
            get { return !IsAudioOnlyProfile; }
        }

        public bool IsAudioOnlyProfile
        {
            get
            {
                return CurrentBaseProfileInfo != null && CurrentBaseProfileInfo.VideoFormatID.ID == VideoEncoding.NoVideo;
            }
        }

        public bool IsChangeBySelectProfile
        {
            get { return isChangeBySelectProfile; }
            set { isChangeBySelectProfile = value; }
        }

        public List<object> OutputFitToTargetSizes
        {
            get
            {
                // Null with no master profile or for audio-only profiles, even when a list was
                // built before.
                if (CurrentMasterProfileInfo == null || IsAudioOnlyProfile)
                    return null;

                if (_outputFitToTargetSizes == null)
                {
                    _outputFitToTargetSizes = ViewFactory.EncoderIndependantView(CurrentMasterProfileInfo.OutputFitToTargetSizeID,
                               ViewFactory.ViewSortingMode.Descending);

                    OutputFitToTargetSize currentValueAttribute = CurrentBaseProfileInfo.OutputFitToTargetSizeID.ID;

                    // ProfileMin marks a user-typed number, so it is kept instead of being snapped
                    // to a listed size.
                    if (currentValueAttribute != OutputFitToTargetSize.ProfileMin)
                    {
                        CurrentBaseProfileInfo.OutputFitToTargetSizeID.ID = ViewFactory.UpdateCurrentSelection(_outputFitToTargetSizes, currentValueAttribute);
                    }

                    // A plain list is returned instead of the view so that a "None" entry can come
                    // first.
                    _listOutputFitToTargetSizes = new List<object>();
                    if (_outputFitToTargetSizes.CurrentItem != null)
                    {
                        // "None" is represented by the Min value with a localized caption.
                        ProfileAttributeItem<OutputFitToTargetSize> none = ProfileAttributeItem<OutputFitToTargetSize>.Create(OutputFitToTargetSize.Min);
                        none.Caption = StringLoader.Load("idsNone");
                        _listOutputFitToTargetSizes.Add(none);

                        // Copies every item of the view into the list. Afterwards the view's
                        // current position is past the last item.
                        _outputFitToTargetSizes.MoveCurrentToFirst();
                        // The loop ends when MoveCurrentToNext returns false or no item is
                        // current. An empty view leaves the list empty, with no "None" entry
                        // either.
                        for (bool resultMove = true; resultMove && _outputFitToTargetSizes.CurrentItem != null; resultMove = _outputFitToTargetSizes.MoveCurrentToNext())
                        {
                            _listOutputFitToTargetSizes.Add(_outputFitToTargetSizes.CurrentItem);
                        }

                        if (CurrentBaseProfileInfo != null
                          && CurrentBaseProfileInfo.OutputFitToTargetSizeID != null
                          && CurrentBaseProfileInfo.OutputFitToTargetSizeID.ID != OutputFitToTargetSize.ProfileMin)
                        {
                            // After a profile selection, only a profile named "DVD" starts in
                            // fit-to-target mode with the T14_7MB size; any other profile starts
                            // at "None" with Quality.
                            if (IsChangeBySelectProfile)
                            {
                                IsChangeBySelectProfile = false;
                                if (CurrentBaseProfileInfo.ProfileName == "DVD")
                                {
                                    CurrentBaseProfileInfo.OutputFitToTargetSizeID.ID = OutputFitToTargetSize.T14_7MB;
                                    CurrentBaseProfileInfo.OutputSizeTypeID.ID = OutputSizeTypes.FitToTargetSize;
                                }
                                else
                                {
                                    CurrentBaseProfileInfo.OutputFitToTargetSizeID.ID = OutputFitToTargetSize.Min;
                                    CurrentBaseProfileInfo.OutputSizeTypeID.ID = OutputSizeTypes.Quality;
                                }
                                ReportPropertyChanged("IsFitToTarget");
                            }
                            else
                            {
                                // Outside a profile selection, a size left over while not in
                                // fit-to-target mode is reset to "None".
                                if (CurrentBaseProfileInfo.OutputSizeTypeID.ID != OutputSizeTypes.FitToTargetSize)
                                {
                                    CurrentBaseProfileInfo.OutputFitToTargetSizeID.ID = OutputFitToTargetSize.Min;
                                    CurrentBaseProfileInfo.OutputSizeTypeID.ID = OutputSizeTypes.Quality;
                                    ReportPropertyChanged("IsFitToTarget");
                                }
                            }

                        }
                    }
                }

                // Runs on every read, not only on rebuild, so the text box follows the current
                // attribute.
                string defaultText = GetOutputFitToTargetSizeText();

                // While "None" is selected, its caption is remembered so that typing that caption
                // later maps back to "None".
                if (CurrentBaseProfileInfo.OutputFitToTargetSizeID.ID == OutputFitToTargetSize.Min)
                {
                    _noneOutputFitToTargetSizeText = defaultText;
                }

                // Goes through the setter, which starts the debounce timer with the current text.
                OutputFitToTargetSizeText = defaultText;
                return _listOutputFitToTargetSizes;
            }
        }

        private string GetOutputFitToTargetSizeText()
        {
            if (CurrentBaseProfileInfo == null)
                return string.Empty;


            ProfileEnumAttribute<OutputFitToTargetSize> outputFitToTargetSizeId =
                        CurrentBaseProfileInfo.OutputFitToTargetSizeID;

            // A listed size shows its localized description.
            if (outputFitToTargetSizeId.ID != OutputFitToTargetSize.ProfileMin)
            {
                return outputFitToTargetSizeId.ID.GetLocalizedDescription();
            }

            // A user-typed size (ProfileMin) shows its number.
            return outputFitToTargetSizeId.NumValue.ToString();
        }

        private string _noneOutputFitToTargetSizeText = String.Empty;

        private System.Timers.Timer _timerUpdateOutputFitToTargetSize;

        private string _outputFitToTargetSizeValue;

        public string OutputFitToTargetSizeText
        {
            get
            {
                return GetOutputFitToTargetSizeText();
            }

            set
            {
                // The timer and its handler are created on first use only.
                if (_timerUpdateOutputFitToTargetSize == null)
                {
                    // 200 ms debounce: each set restarts the interval, so typing "4", "47", "470"
                    // within 200 ms of each other parses only "470".
                    _timerUpdateOutputFitToTargetSize = new System.Timers.Timer(200);
                    _timerUpdateOutputFitToTargetSize.Elapsed +=
                        (source, e) =>
                        {
                            // Disabled at once so each restart of the timer produces one parse.
                            _timerUpdateOutputFitToTargetSize.Enabled = false;
                            // Runs on a thread-pool thread, as System.Timers.Timer does without a
                            // synchronizing object. It parses the last typed text into the
                            // fit-to-target attribute.
                            ViewFactory.SetAttributeItem(_outputFitToTargetSizes, _outputFitToTargetSizeValue,
                                        CurrentBaseProfileInfo.OutputFitToTargetSizeID);

                            // && binds tighter than ||. The value falls back to "none" when the
                            // text matches the stored none caption, or when it parsed to
                            // ProfileMin with the NumValue of None.
                            if (string.Compare(_outputFitToTargetSizeValue, _noneOutputFitToTargetSizeText,
                                    StringComparison.CurrentCultureIgnoreCase) == 0 ||
                                (CurrentBaseProfileInfo.OutputFitToTargetSizeID.ID == OutputFitToTargetSize.ProfileMin) &&
                                (CurrentBaseProfileInfo.OutputFitToTargetSizeID.NumValue == (int)OutputFitToTargetSize.None))
                            {
                                // Falling back to "None" also forces Quality mode, because
                                // fit-to-target has no size then.
                                _outputFitToTargetSizeValue = _noneOutputFitToTargetSizeText;
                                CurrentBaseProfileInfo.OutputFitToTargetSizeID.ID = OutputFitToTargetSize.Min;
                                if (CurrentBaseProfileInfo.OutputSizeTypeID.ID != OutputSizeTypes.Quality)
                                {
                                    CurrentBaseProfileInfo.OutputSizeTypeID.ID = OutputSizeTypes.Quality;
                                    ReportPropertyChanged("IsFitToTarget");
                                }
                            }

                            // The NestedUpdater is created on the application's UI thread through
                            // a blocking Invoke.
                            Application.Current.Dispatcher.Invoke((Action)((() =>
                            {
                                using (new NestedUpdater(this))
                                {

                                }
                            })));
                            
                            ReportPropertyChanged("OutputFitToTargetSizeText");
                        };

                    // Raised once when the timer is first created.
                    ReportPropertyChanged("OutputFitToTargetSizeText");
                }

                if (CurrentBaseProfileInfo != null)
                {
                    // Nothing is stored or timed until the profile info exists.
                    _outputFitToTargetSizeValue = value;
                    // Disabling and re-enabling restarts the 200 ms interval on every keystroke.
                    _timerUpdateOutputFitToTargetSize.Enabled = false;
                    ReportPropertyChanged("OutputFitToTargetSizeText");
                    _timerUpdateOutputFitToTargetSize.Enabled = true;
                }
            }
        }

        public ICollectionView OutputSplitSizes
        {
            get
            {
                if (CurrentMasterProfileInfo == null)
                    return null;

                if (_outputSplitSizes == null)
                {
                    // Built once per master profile, sorted descending, then the split text is
                    // refreshed and IsSplitFile is re-read.
                    _outputSplitSizes = ViewFactory.EncoderIndependantView(CurrentMasterProfileInfo.OutputSplitSizeID, ViewFactory.ViewSortingMode.Descending);
                    OutputSplitSizeText = GetOutputSplitSizeText();
                    ReportPropertyChanged("IsSplitFile");
                }

                return _outputSplitSizes;
            }
        }

        /// <summary>
        /// Checks if the selected split size is valid(e.g. for DVD+RW the split size can't be set to none).
        /// </summary>
        public void CheckOutputSplitSizeIsRight()
        {
            // A custom split size (Min) of 0 is not accepted; the size saved when splitting was
            // last turned off is restored.
            if (CurrentBaseProfileInfo != null
                   && CurrentBaseProfileInfo.OutputSplitSizeID != null
                   && CurrentBaseProfileInfo.OutputSplitSizeID.ID == OutputSplitSize.Min
                   && CurrentBaseProfileInfo.OutputSplitSizeID.NumValue == 0)
            {
                // Example: after turning splitting off at DVDDL, an entry of 0 restores DVDDL. If
                // the saved size was Min, its saved number is restored too.
                CurrentBaseProfileInfo.OutputSplitSizeID.ID = _previousSplitSize;

                if (_previousSplitSize == OutputSplitSize.Min)
                {
                    CurrentBaseProfileInfo.OutputSplitSizeID.NumValue = _previousSplitSizeValue;
                }
                ReportPropertyChanged("OutputSplitSizeText");
            }
        }

        public bool IsSplitFile
        {
            get { return CurrentBaseProfileInfo != null && CurrentBaseProfileInfo.OutputSplitSizeID.ID != OutputSplitSize.DoNotSplit; }
            set
            {
                // Only a real change acts, so re-setting the same value keeps the saved size.
                if (value != IsSplitFile)
                {
                    if (value)
                    {
                        // Re-enabling restores the size saved on disable, or DVDDL if splitting
                        // was never turned off.
                        CurrentBaseProfileInfo.OutputSplitSizeID.ID = _previousSplitSize;

                        if (_previousSplitSize == OutputSplitSize.Min)
                        {
                            CurrentBaseProfileInfo.OutputSplitSizeID.NumValue = _previousSplitSizeValue;
                        }
                    }
                    else
                    {
                        // The current size (and its number for Min) is saved before the switch to
                        // DoNotSplit.
                        _previousSplitSize = CurrentBaseProfileInfo.OutputSplitSizeID.ID;

                        if (_previousSplitSize == OutputSplitSize.Min)
                        {
                            _previousSplitSizeValue = CurrentBaseProfileInfo.OutputSplitSizeID.NumValue;
                        }
                        CurrentBaseProfileInfo.OutputSplitSizeID.ID = OutputSplitSize.DoNotSplit;
                    }

                    // Only the ID is copied to the jobs; a custom number set here is not copied by
                    // this line.
                    CustomUpdateJobViewModels(item => item.CurrentBaseProfileInfo.OutputSplitSizeID.ID = CurrentBaseProfileInfo.OutputSplitSizeID.ID);
                    ReportPropertyChanged("IsSplitFile");
                    ReportPropertyChanged("OutputSplitSizeText");
                }
            }
        }


        private string GetOutputSplitSizeText()
        {
            if (CurrentBaseProfileInfo == null)
                return string.Empty;


            ProfileEnumAttribute<OutputSplitSize> outputSplitSizeId
                = CurrentBaseProfileInfo.OutputSplitSizeID;

            // A custom size shows its number.
            if (outputSplitSizeId.ID == OutputSplitSize.Min)
            {
                return outputSplitSizeId.NumValue.ToString();
            }
            // With splitting off, the text shows the size that turning splitting on would restore.
            if (outputSplitSizeId.ID == OutputSplitSize.DoNotSplit)
            {
                return _previousSplitSize.GetLocalizedDescription();
            }


            return outputSplitSizeId.ID.GetLocalizedDescription();
        }

        /// <summary>
        /// Starting value restored when splitting is first switched on.
        /// </summary>
        private OutputSplitSize _previousSplitSize = OutputSplitSize.DVDDL;

        public string OutputSplitSizeText
        {
            get
            {
                return GetOutputSplitSizeText();
            }

            set
            {
                if (CurrentBaseProfileInfo != null)
                {
                    // Equal text is not re-parsed, so reselecting the shown size leaves the
                    // attribute and the jobs alone.
                    if (value != OutputSplitSizeText)
                    {
                        // Reading OutputSplitSizes here builds the view if needed before the text
                        // is parsed into the attribute.
                        ViewFactory.SetAttributeItem(OutputSplitSizes, value, CurrentBaseProfileInfo.OutputSplitSizeID);
                        // The whole attribute, ID and number, is copied to each job, unlike the
                        // IsSplitFile setter, which copies the ID only.
                        CustomUpdateJobViewModels(item => item.CurrentBaseProfileInfo.OutputSplitSizeID.CopyFrom(CurrentBaseProfileInfo.OutputSplitSizeID));
                    }
                }

                ReportPropertyChanged("OutputSplitSizeText");
            }
        }

        public virtual void OnProfileReset()
        {
            // Forced update, so every job also gets the overall quality.
            UpdateJobViewModels(true);

            ReportPropertyChanged("OverallVideoQuality");

            // Every active job is notified after all of them have been updated.
            foreach (JobVMBase item in JobStack.ActiveJobs.Items)
                item.FireProfileResetCompleteEvent();
        }

        public virtual void RefreshJobViewModel()
        {
            // The selected device is remembered by GUID so that it can be found again in a rebuilt
            // device list.
            string selectedDeviceGUID = string.Empty;
            if (AllDevices != null)
            {
                DevicePresenter presenter = AllDevices.Where(i => i.IsSelected).FirstOrDefault();
                if (presenter != null)
                    selectedDeviceGUID = presenter.GUID;
            }

            // The list is rebuilt only when missing; an existing list is kept.
            if (AllDevices == null)
                AllDevices = RecodeDeviceSelector.CreateDeviceListForMediaType(MediaType, JobManager);

            if (!string.IsNullOrEmpty(selectedDeviceGUID))
                CurrentDevice = AllDevices.Where(i => i.GUID == selectedDeviceGUID).FirstOrDefault();

            // With nothing selected, the previously selected device is used if it is still in the
            // list.
            if (CurrentDevice == null && AllDevices.Contains(_oldDevice))
                CurrentDevice = _oldDevice;

            // false: if none of the remembered profiles is found, no profile is picked instead of
            // the first one.
            ResetProfiles(false);
        }

        /// <summary>
        /// Type of the loaded source media item.
        /// </summary>
        public MediaSourceType MediaType
        {
            get; private set;
        }

        /// <summary>
        /// A collection of all devices.
        /// </summary>
        public virtual ObservableCollection<DevicePresenter> AllDevices
        {
            get; protected set;
        }

        private void UpdateHWAProperties()
        {
            // Codecs without hardware support get None. A mode the encoder does not support falls
            // back to the global default.
            if (!HWAIsSupportedByCodec)
                HWAMode = HardwareAccelerationMode.None;
            else if (HWAMode != HardwareAccelerationMode.None && !EncoderGlobalSettings.SupportedHWA.Contains(HWAMode))
                HWAMode = EncoderGlobalSettings.DefaultHwaMode;

            ReportPropertyChanged("HWAMode");
            ReportPropertyChanged("HardwareAcceleration");
            ReportPropertyChanged("HWAIsSupportedByCodec");
            ReportPropertyChanged("HWAIsAvailable");
            ReportPropertyChanged("HardwareAccelerationTitle");
        }

        public ICommand ExpandHWAModesCommand
        {
            get
            {
                // A new command object is created on each read of this property.
                return new RelayCommand(param => IsHWAModesListExpanded = !IsHWAModesListExpanded);
            }
        }

        public bool IsHWAModesListExpanded
        {
            get
            {
                return _isHWAModesListExpanded;
            }
            set
            {
                if (_isHWAModesListExpanded != value)
                {
                    _isHWAModesListExpanded = value;
                    ReportPropertyChanged("IsHWAModesListExpanded");
                    ReportPropertyChanged("HardwareAccelerationTitle");
                }
            }
        }

        public string HardwareAccelerationTitle
        {
            get
            {
                // For the one mode that depends on TranscodeHelper's interlace flag, no interlace
                // support turns an Interlace setting into AdaptiveHQ.
                bool interlacedSupported = HWAMode != HardwareAccelerationMode.ATI || TranscodeHelper.IsInterlacedForATI;
                if (!interlacedSupported && CurrentBaseProfileInfo.DeinterlaceID.ID == Deinterlacing.Interlace)
                {
                    CurrentBaseProfileInfo.DeinterlaceID.ID = Deinterlacing.AdaptiveHQ;
                }

                // Reading this title pushes the settings to all jobs, so the deinterlace change
                // above reaches them.
                UpdateJobViewModels(true);

                if (HWAMode == HardwareAccelerationMode.None)
                // simple hwa UI is used
                {
                    return StringLoader.Load("idsHardwareAccelerationSimple");
                }
                else
                // enhanced hwa UI is used
                {
                    // The generic title shows only while the list of several modes is open;
                    // otherwise the active mode is named.
                    if (EncoderGlobalSettings.MultipleHWAModes && IsHWAModesListExpanded)
                        return StringLoader.Load("idsHardwareAcceleration");

                    return string.Format(StringLoader.Load("idsHardwareAccelerationNamed"),
                                     HWAMode.GetLocalizedDescription());
                }
            }
        }

        /// <summary>
        /// Sets and gets the current hardware accelation mode.
        /// </summary>
        public HardwareAccelerationMode HWAMode
        {
            get { return CurrentBaseProfileInfo.HardwareAcceleration; }
            set
            {
                if (this.HWAMode != value)
                {
                    CurrentBaseProfileInfo.HardwareAcceleration = value;

                    // A new mode is pushed to all jobs at once with forced updates.
                    UpdateJobViewModels(true);

                    ReportPropertyChanged("HWAMode");
                    ReportPropertyChanged("HardwareAccelerationTitle");
                }
            }
        }

        public bool HardwareAcceleration
        {
            get
            {
                return CurrentBaseProfileInfo.HardwareAcceleration != HardwareAccelerationMode.None;
            }
            set
            {
                if (value != this.HardwareAcceleration)
                {
                    // Switching on uses the global default mode; switching off sets None.
                    HWAMode = (value) ? EncoderGlobalSettings.DefaultHwaMode : HardwareAccelerationMode.None;
                    ReportPropertyChanged("HardwareAcceleration");
                }
            }
        }

        public bool HWAIsSupportedByCodec
        {
            get
            {
                // Supported for the MPEGPS container, or for NMMOV with MpegPart2 video.
                return CurrentBaseProfileInfo.ContainerID.ID == ContainerFormats.MPEGPS || (CurrentBaseProfileInfo.ContainerID.ID == ContainerFormats.NMMOV && CurrentBaseProfileInfo.VideoFormatID.ID == VideoEncoding.MpegPart2); 
            }
        }

        public bool HWAIsAvailable
        {
            get
            {
                // Needs a default hardware mode other than None and video that is neither
                // MpegPart1 nor absent.
                return EncoderGlobalSettings.DefaultHwaMode != HardwareAccelerationMode.None && CurrentBaseProfileInfo.VideoFormatID.ID != VideoEncoding.MpegPart1 && CurrentBaseProfileInfo.VideoFormatID.ID != VideoEncoding.NoVideo;
            }
        }

        /// <summary>
        /// ViewModel for the main UI.
        /// </summary>
        public MediaContentJobVM JobViewModel
        {
            get { return _jobViewModel; }
            set
            {
                if (_jobViewModel != value)
                {
                    _jobViewModel = value;
                    ReportPropertyChanged("JobViewModel");
                }
            }
        }

        public virtual DevicePresenter CurrentDevice
        {
            get { return Device; }
            set
            {
                // Only a real change acts, so reselecting the same device leaves _oldDevice alone.
                if (Device != value)
                {
                    using (new NestedUpdater(this))
                    {
                        // The outgoing device is kept so that RefreshJobViewModel can fall back to
                        // it.
                        _oldDevice = this.Device;
                        if (_oldDevice != null)
                            _oldDevice.IsSelected = false;

                        Device = value;
                        if (Device != null)
                            Device.IsSelected = true;
                        ReportPropertyChanged("CurrentDevice");

                        if (value != null)
                        {
                            // The chosen device's name is stored in this media type's stored
                            // options, if there are any, as the last selected device.
                            IStorableJobOptions optionsInstance = RecodeDeviceSelector.GetOptionsInstance(MediaType);
                            if (optionsInstance != null)
                                optionsInstance.LastSelectedDeviceName = value.Name;
                        }
                    }
                }
            }
        }

        public virtual string PreselectedProfileGUID
        {
            get { return RecodeDeviceSelector.GetPreselectedProfileGUID(MediaType); }
        }

        public void ResetProfiles(bool takeanyprofile = true)
        {
            // An empty GUID when no device is selected deselects every device below.
            string currentDeviceGUID = CurrentDevice != null ? CurrentDevice.GUID : string.Empty;

            foreach (DevicePresenter item in AllDevices)
            {
                if (item.GUID != currentDeviceGUID)
                    item.IsSelected = false;

                // Each device's profile list is rebuilt before the current profile is looked up in
                // it.
                item.ResetProfiles();
            }

            if (CurrentDevice != null && CurrentDevice.RecodeDevice.BaseProfiles != null)
            {
                string targetProfileGUID = CurrentBaseProfileInfo.GUID;

                // A named profile that is not available gets a copy named "Unavailable" with the
                // same GUID, so the lookup below can still select it.
                if (!CurrentBaseProfileInfo.IsAvailable && !string.IsNullOrEmpty(CurrentBaseProfileInfo.ProfileName))
                {
                    RecodeBaseProfile unavailableProfile = new RecodeBaseProfile();
                    unavailableProfile.CopyFrom(CurrentBaseProfileInfo, retainGuid: true);
                    unavailableProfile.ProfileName = StringLoader.Load("Unavailable");
                    CurrentDevice.Profiles.Add(new ProfilePresenter(unavailableProfile, CurrentMasterProfileInfo));
                }

                if (CurrentDevice.Profiles.Count > 0)
                {
                    // Lookup order: the current settings' GUID, then this media type's
                    // preselection, then the device's preselection, then the first profile if
                    // takeanyprofile, else none.
                    ProfilePresenter preselected = RecodeDeviceSelector.GetProfilePresenterByGUID(CurrentDevice.Profiles, targetProfileGUID);
                    if (preselected == null)
                        preselected = RecodeDeviceSelector.GetProfilePresenterByGUID(CurrentDevice.Profiles, PreselectedProfileGUID);
                    if (preselected == null)
                        preselected = RecodeDeviceSelector.GetProfilePresenterByGUID(CurrentDevice.Profiles, CurrentDevice.RecodeDevice.PreselectedProfileGUID);
                    // Example: if none of the three GUIDs matches, takeanyprofile true selects
                    // Profiles[0] and false leaves no profile.
                    CurrentProfile = (preselected != null) ? preselected : (takeanyprofile) ? CurrentDevice.Profiles[0] : null;
                }
                else
                {
                    CurrentProfile = null;
                }
            }
            else
                CurrentProfile = null;

            ReportPropertyChanged("AllDevices");
        }

        public virtual void BrowseForTargetPath()
        {
            string folder = RecodePickerDialog.SelectFolder(CurrentTargetPath);
            // An empty result, as from a cancelled picker, keeps the current folder.
            if (!string.IsNullOrEmpty(folder))
            {
                CurrentTargetPath = DefaultPaths.AddTrailingSlash(folder);
            }
        }

        #region ApplicationCommands

        /// <summary>
        /// Stops all encoding or decoding and restores the job list to its previous state..
        /// </summary>
        public override bool Cancel()
        {
            if (base.Cancel())
            {
                // The job list is restored from its cache only when the base cancel succeeded.
                JobStack.ActiveJobs.RestoreFromCache(true);
                return true;
            }

            return false;
        }
        #endregion ApplicationCommands

        public override void OnAppClosing()
        {
            base.OnAppClosing();
        }
        
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // Drops the overlay's cached copy so a later revert cannot use it.
            _cachedJob = null;
        }

        #region Commands

        private RelayCommand _closeOverlayCommand;
        /// <summary>
        /// Returns a command that closes the Job Properties overlay.
        /// On closing, if the value is true, the changes are confirmed.
        /// On closing, if the value is false, the changes are reverted.
        /// </summary>
        public ICommand CloseOverlayCommand
        {
            get
            {
                // Created on first use and reused. The command parameter must be a bool: true
                // confirms, false reverts.
                return _closeOverlayCommand ??
                (_closeOverlayCommand = new RelayCommand(param =>
                    CloseOverlay((bool)param)));
            }
        }

        private RelayCommand _startJobCommand;
        /// <summary>
        /// Returns a command used to start a job.
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                return _startJobCommand ??
                (_startJobCommand = new RelayCommand(param =>
                    StartJob()));
            }
        }

        private RelayCommand _cancelJobCommand;
        /// <summary>
        /// Returns a command used to cancel a job.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return _cancelJobCommand ??
                (_cancelJobCommand = new RelayCommand(param =>
                    Cancel()));
            }
        }

        private RelayCommand _editProfileCommand;
        /// <summary>
        /// Returns a command used to display the Edit Profile dialog.
        /// </summary>
        public ICommand EditProfileCommand
        {
            get
            {
                if (_editProfileCommand == null)
                {
                    _editProfileCommand = new RelayCommand
                    (
                        param =>
                        {
                            // The license limitation is consumed before the profile and dialog
                            // checks.
                            if (!LicenseHelper.ConsumeLicenseLimitation(LicenseLimitationId.EditableProfiles))
                                return;

                            if (CurrentProfile == null || !CurrentProfile.AllowedByLicense)
                                return;

                            EditProfileDlg dlg = CreateEditProfileDialog();
                            if(dlg==null)
                                return;
                            dlg.ShowDialog();

                            // A profile created in the dialog is selected by switching to its
                            // device and taking the first profile with the same name.
                            if (dlg.DeviceForCreatedProfile != null && dlg.CreatedProfile != null)
                            {
                                CurrentDevice = AllDevices.Where(i => i.GUID == dlg.DeviceForCreatedProfile.GUID).FirstOrDefault();

                                foreach (ProfilePresenter profile in CurrentDevice.Profiles)
                                {
                                    if (profile.ProfileInfo.ProfileName == dlg.CreatedProfile.ProfileName)
                                    {
                                        CurrentProfile = profile;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Without a new profile, the current profile enters custom mode
                                // when the edited settings differ from its stored ones; custom
                                // mode stops the CurrentProfile setter from copying over them.
                                CurrentProfile.CustomMode = !CurrentBaseProfileInfo.IsEqualTo(CurrentProfile.ProfileInfo);

                                using (new NestedUpdater(this))
                                {
                                    OnProfileChanged();
                                }
                            }

                            // Raised in both branches so the UI shows the edited settings, and
                            // hardware-acceleration values are re-checked against the new codec.
                            ReportPropertyChanged("CurrentBaseProfileInfo");
                            UpdateHWAProperties();
                        },
                        param => CurrentProfile != null && CurrentProfile.AllowedByLicense
                    );
                }

                return _editProfileCommand;
            }
        }

        protected abstract EditProfileDlg CreateEditProfileDialog();

        private RelayCommand _browsePathCommand;
        public ICommand BrowsePathCommand
        {
            get
            {
                if (_browsePathCommand == null)
                {
                    _browsePathCommand = new RelayCommand(param => BrowseForTargetPath());
                }

                return _browsePathCommand;
            }
        }

        #endregion Commands

        #region EditProfile

        public RecodeLimitationState IsEditProfilesLicensed
        {
            get { return LicenseHelper.CheckLimitationState(LicenseLimitationId.EditableProfiles, true); }
        }

        public bool IsEditProfilesAdvertised
        {
            // Advertised only when the limitation state is Disabled.
            get { return LicenseHelper.CheckLimitationState(LicenseLimitationId.EditableProfiles, true) == RecodeLimitationState.Disabled; }
        }
        
        #endregion EditProfile

        #region OverallQuality
        public double OverallVideoQuality
        {
            get { return _overallVideoQuality; }
            set
            {
                // To be able to use OverallVideoQuality, the setting must be Manual
                CurrentQuality = OutputSizeTypes.Quality;

                // The value is stored after the size type is switched to Quality, and then applied
                // to every active job whatever the State is.
                _overallVideoQuality = value;

                foreach (MediaContentJobVM item in JobStack.ActiveJobs.Items)
                    UpdateJobViewModelQuality(item, value);

                ReportPropertyChanged("OverallVideoQuality");
            }
        }

        protected void UpdateJobViewModelQuality(MediaContentJobVM item, double value)
        {
            // Jobs with their own quality are left untouched.
            if (!item.HasCustomVideoQuality)
            {
                item.CurrentVideoQuality = value;
                item.IsManualSetQuality = true;
                // Every encoder's bitrate is recalculated from the job's profile, but only when
                // the job has a default encoder.
                if (item.Encoder != null  &&  item.Encoder.Default != null)
                {
                    foreach (IEncoder encoder in item.Encoder.Encoders)
                        EncoderFactory.SetVideoBitrate(encoder, item.CurrentBaseProfileInfo);
                }

                item.ReportPropertyChanged("VideoBitRate");

                // The estimated size is refreshed only for jobs with a media source.
                if (item.MediaSource != null)
                    item.MediaSource.UpdateEstimatedSize();
            }
        }
        #endregion OverallQuality

        /// <summary>
        /// Each derived list computes the total from its own jobs.
        /// </summary>
        public abstract long TotalEstimatedOutputSize
        {
            get;
        }
    }
}
