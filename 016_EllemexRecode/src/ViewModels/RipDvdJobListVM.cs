/*
 * Runs the DVD disc-ripping job list. New jobs get defaults from the last-used ripping options. A
 * job that arrives without a media source gets a DVDImportTask, and the target-type list and
 * selection follow the current profile. Importer PropertyChanged events feed ImportProgress and
 * the overlay. Done, Failed and Aborted states are handled on the Dispatcher: the handler is
 * detached, _importer is cleared under _importerLockObject, and on Failed or Aborted the job is
 * removed and the Home view is selected. A profile change rebuilds AllTargets, reselects the last
 * target and refreshes the job's ripping, shrinking and main media sources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Ellemex.License;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.MediaSourceManager;
using Ellemex.Recode.Messages;
using Ellemex.Recode.Dialogs;
using Ellemex.Recode.MediaSourceManager.CacheHelper;
using Ellemex.Recode.Resources;
using Ellemex.Recode.Settings;
using Ellemex.Recode.SystemManager;
using Ellemex.Recode.Views;

namespace Ellemex.Recode.ViewModels
{
    public sealed class RipDvdJobListVM : RipDiscJobListVM
    {
        /// <summary>
        /// ResetTargetsAndModes replaces this list with a new one rather than editing it, so a
        /// caller that kept an earlier AllTargets reference does not see later lists.
        /// </summary>
        List<Target> _allTargets = new List<Target>();
        /// <summary>
        /// Set only in ImportViewModel for direct imports and cleared by the terminal-state
        /// handler; Cancel reads it to stop a running import.
        /// </summary>
        DVDImportTask _importer;
        /// <summary>
        /// Only the write that clears _importer takes this lock; Cancel calls Stop without it.
        /// </summary>
        object _importerLockObject = new object();
        /// <summary>
        /// Backing field for CurrentTarget; its setter compares against it by reference.
        /// </summary>
        Target _currentTarget;

        #region Initialize/Terminate

        /// <summary>
        /// Passes DVD as the media source type, disc ripping as the job type and the view mode name
        /// this list belongs to.
        /// </summary>
        public RipDvdJobListVM()
            : base(MediaSourceType.Dvd, RecodeJobType.DiscRippingJob, "MainViewMode.DiscRippingJobs")
        {
            // StringLoader.Load returns the key itself when there is no application or no matching
            // resource, so a missing entry shows the key as the title.
            Title = StringLoader.Load("idsCreateDiscJobTitle");
        }
        #endregion

        #region Overrides

        /// <summary>
        /// The setter checks the profile's output size type after the base setter has run, not the
        /// incoming value, before asking the job view to expand its advanced quality settings.
        /// </summary>
        public override OutputSizeTypes CurrentQuality
        {
            get
            {
                return base.CurrentQuality;
            }
            set
            {
                base.CurrentQuality = value;

                if (JobViewModel != null && CurrentBaseProfileInfo.OutputSizeTypeID.ID == OutputSizeTypes.CustomDisc)
                {
                    (JobViewModel as RipDvdJobVM).FireExpandAdvancedQualitySettingsEvent();
                }
            }
        }

        /// <summary>
        /// Only RipDvdJobVM instances get DVD-specific setup; any other job view model goes
        /// straight to the base Initialize.
        /// </summary>
        protected override void Initialize(MediaContentJobVM jobViewModel, bool isNewJob)
        {
            var dvdJob = jobViewModel as RipDvdJobVM;
            if (dvdJob != null)
            {
                if (isNewJob)
                {
                    // Default: 1 copy
                    jobViewModel.Job.Copies = 1;

                    // New jobs reuse the burn speed, recorder and target type last chosen for disc
                    // ripping.
                    jobViewModel.Job.RecorderSpeed = Locator.Options.DiscRipping.LastSelectedBurnSpeed;
                    jobViewModel.Job.RecoderID = Locator.Options.DiscRipping.LastSelectedRecorder;
                    jobViewModel.Job.BaseProfile.TargetTypeID.ID = Locator.Options.DiscRipping.LastSelectedTargetType;
                }
                else
                {
                    // This assignment goes through the CurrentTargetID setter, so it also rewrites
                    // LastSelectedTargetType and can queue the burn rights dialog.
                    CurrentTargetID = dvdJob.CurrentTargetID;
                }
            }

            // The base call runs after the job's defaults or target have been set.
            base.Initialize(jobViewModel, isNewJob);
        }
        #endregion

        #region Media Import

        /// <summary>
        /// Imports the paths as DVD sources at insertIndex, under the BurnDvdCdWithDrag license
        /// limitation.
        /// </summary>
        public override void StartImport(string[] paths, int insertIndex)
        {
            ImportMedia(paths, LicenseLimitationId.BurnDvdCdWithDrag, MediaSourceType.Dvd, insertIndex);
        }

        public override void ImportViewModel(MediaContentJobVM jobViewModel)
        {
            // Progress and status text are reset before the base import so the view does not show
            // values from an earlier import.
            ImportProgress = 0;
            ImportFilesText = StringLoader.Load("idsImportingTask");
            base.ImportViewModel(jobViewModel);

            JobViewModel = jobViewModel as RipDvdJobVM;

            ShowView();

            // A job without a media source means a direct import. The handler is attached before
            // Start, so it sees every state change reported after the task starts.
            if (jobViewModel != null
                && jobViewModel.MediaSource == null)
            {
                //this is the direct import mode, start import medaisource
                _importer = new DVDImportTask(1.0, JobViewModel as RipDvdJobVM);
                _importer.PropertyChanged += OnImporterPropertyChange;
                _importer.Start();
            }
        }

        /// <summary>
        /// Handles three importer properties: TaskState ends the import, IsAnalysisRunning toggles
        /// the overlay, TaskProgress updates ImportProgress. UI work for the first two is queued on
        /// the Dispatcher.
        /// </summary>
        void OnImporterPropertyChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DVDImportTask importer = sender as DVDImportTask;
            if (importer != null)
            {
                if (e.PropertyName == "TaskState")
                {
                    switch (importer.TaskState)
                    {
                        case TaskState.Done:
                        case TaskState.Failed:
                        case TaskState.Aborted:
                            // The cleanup is queued, while IsImporting below is cleared at once on
                            // the raising thread, before this block runs.
                            Dispatcher.BeginInvoke(new System.Action(delegate
                            {
                                OverlayIsActive = false;
                                OverlayType = String.Empty;
                                // Once _importer has been cleared, any later queued terminal
                                // notification skips this whole block.
                                if (_importer != null)
                                {
                                    _importer.PropertyChanged -= OnImporterPropertyChange;
                                    lock (_importerLockObject)
                                    {
                                        _importer = null;
                                    }
                                    // Done only turns the overlay off and keeps the job; Aborted
                                    // and Failed remove or report and then return to Home.
                                    if (importer.TaskState != TaskState.Done)
                                    {
                                        // An abort removes the job from the stack without any
                                        // message.
                                        if (importer.TaskState == TaskState.Aborted) // Deleted job by user
                                        {
                                            // This MediaSource will directly turn into PreparedMediaSource once the cache file is built, so no media source can be found from JobStack,
                                            // So directly remove the job viewmodel from JobStack, but dont dispose the resources because we own them
                                            JobStack.DeleteStackItem(importer.JobViewModel);
                                        }
                                        else
                                        {
                                            // A failure shows the importer's own error text if it
                                            // has one, otherwise the generic DVD import failure
                                            // message.
                                            if (!String.IsNullOrEmpty(importer.ErrorMessage))
                                            {
                                                RecodeMessageBox.ShowLocalized(importer.ErrorMessage, "idsDlgCaptionError");
                                            }
                                            else
                                            {
                                                RecodeMessageBox.ShowLocalized("idsDlgMessageDVDImportFailed", "idsDlgCaptionError");
                                            }

                                            // if we imported the Disc directly the media Source has been loaded onto the jobViewModel directly.
                                            // therefore we have to remove the jobViewModel if the import fails
                                            if (importer.JobViewModel != null
                                                && String.IsNullOrEmpty(importer.JobViewModel.Job.UniqueMediaID)) // no UniqueMediaID available when OTF import failed
                                            {
                                                // Only a job that never got a UniqueMediaID is
                                                // removed; a failed job that already has one stays
                                                // on the stack.
                                                JobStack.DeleteStackItem(importer.JobViewModel);
                                            }
                                        }

                                        // Hide the progress panel
                                        OverlayIsActive = false;

                                        // Go to Home
                                        Locator.Instance.MasterVM.TrySelectView("MainViewMode.Home");
                                    }
                                }
                            }));

                            // Cleared for all three terminal states, independent of whether the
                            // queued cleanup finds _importer set.
                            IsImporting = false;
                            break;
                    }
                }
                else if (e.PropertyName == "IsAnalysisRunning")
                {
                    // Runs on the UI thread because it changes overlay state bound to the view.
                    Dispatcher.BeginInvoke(new System.Action(delegate
                    {
                        if (importer.IsAnalysisRunning)
                        {
                            OverlayIsActive = true;

                            string filePath = importer.JobViewModel.Job.MediaSourcePath;
                            if (filePath.EndsWith("VIDEO_TS"))
                            {
                                // Drops the folder name and the separator before it, e.g.
                                // "D:\VIDEO_TS" has length 11, and 11 - 8 - 1 = 2 leaves "D:".
                                filePath = filePath.Remove(filePath.Length - "VIDEO_TS".Length - 1);
                            }
                            // Raising IsImporting makes bindings read its current value again.
                            ReportPropertyChanged("IsImporting");
                        }
                        else
                        {
                            OverlayIsActive = false;
                        }
                    }));
                }
                else if (e.PropertyName == "TaskProgress" && importer != null)
                {
                    // Progress is copied on the thread that raised the event, not through the
                    // Dispatcher.
                    ImportProgress = importer.TaskProgress;
                }
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Cancel runs after the base closing logic, and only while an import is in progress.
        /// </summary>
        public override void OnAppClosing()
        {
            base.OnAppClosing();

            if (IsImporting)
            {
                Cancel();
            }
        }

        /// <summary>
        /// This list never blocks closing; a running import is handled by OnAppClosing instead.
        /// </summary>
        public override bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// All of the cleanup depends on base.Cancel returning true, and the method returns that
        /// same result.
        /// </summary>
        public override bool Cancel()
        {
            var result = base.Cancel();

            if (result)
            {
                // Cancel the import process first
                if (_importer != null)
                {
                    // Stop only asks the task to end; _importer is cleared later, when the task
                    // reports Done, Failed or Aborted.
                    _importer.Stop();
                    // don't lock here - wait for finished state
                }

                // Now, do the finalization
                Uninitialize();

                // Hide the progress panel
                OverlayIsActive = false;

                // If the app is running in normal state, go back to the original state
                if (JobStack.CurrentMode != JobStackMode.Terminating)
                {
                    // Go to Home
                    Locator.Instance.MasterVM.TrySelectView("MainViewMode.Home");
                }
            }

            return result;
        }

        /// <summary>
        /// The multiple-jobs license check runs first, and base.StartJob is not called when it
        /// fails.
        /// </summary>
        public override bool StartJob()
        {
            return RespectMultipleJobsLimitation(LicenseLimitationId.BurnDvdCdWithDrag) && base.StartJob();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the list instance built by the most recent ResetTargetsAndModes.
        /// </summary>
        public ICollection<Target> AllTargets
        {
            get { return _allTargets; }
        }

        /// <summary>
        /// Assigning null clears the selection but leaves CurrentTargetID unchanged. Both change
        /// notifications are raised only when the reference actually changes.
        /// </summary>
        public Target CurrentTarget
        {
            get { return _currentTarget; }
            set
            {
                if (value != _currentTarget)
                {
                    _currentTarget = value;
                    // Comparing IDs first avoids re-entering the CurrentTargetID setter when the
                    // profile already holds this target type.
                    if (value != null && value.ID != CurrentTargetID)
                    {
                        using (new NestedUpdater(this))
                        {
                            CurrentTargetID = value.ID;
                        }
                    }

                    ReportPropertyChanged("CurrentTarget");
                    ReportPropertyChanged("CurrentTargetID");
                }
            }
        }

        /// <summary>
        /// The value lives on the base profile's TargetTypeID. The setter has no equality check, so
        /// every assignment rewrites the options, may queue the dialog and raises all
        /// notifications.
        /// </summary>
        public TargetType CurrentTargetID
        {
            get
            {
                return CurrentBaseProfileInfo.TargetTypeID.ID;
            }
            set
            {
                var job = JobViewModel as RipDvdJobVM;

                CurrentBaseProfileInfo.TargetTypeID.ID = value;
                Locator.Options.DiscRipping.LastSelectedTargetType = value;

                // The rights dialog is queued only when the jewel case inlay target is chosen for
                // an open job where burning is available but no recorder is.
                if (value == TargetType.MediaBurnerJewelcaseInlay)
                {
                    if (JobViewModel != null)
                    {
                        if (job.IsBurnToDiscAvailable && !job.IsRecorderAvailable)
                        {
                            // When burn is not available and the file is outside the safe path, then CAS policy shall be violated in certain situations. In such situation, show the message and force to use safe path.
                            Dispatcher.BeginInvoke(new Action(delegate
                            {
                                // BeginInvoke opens the modal dialog after the setter returns
                                // instead of blocking inside it.
                                new BurnRightsAccessDlg { Owner = Application.Current.MainWindow }.ShowDialog();
                            }));
                        }
                    }
                }
                ReportPropertyChanged("CurrentTargetID");
                ReportPropertyChanged("CurrentTargetPath");
                

                ReportPropertyChanged("CurrentTarget");
                // The block body is empty; only constructing and disposing the NestedUpdater
                // matters here.
                using (new NestedUpdater(this))
                {
                    //ensure ProfileChanged is raised for all slave viewModels
                    //this is desirable when the targetPath is changed, since not only the job title changes but also the recoder
                    //information, the workflow (e.g. CRC checking is turned on/off under certain situations), and the supported
                    //BurnSpeed etc.
                }
            }
        }

        /// <summary>
        /// False when there is no base profile; true only when its video format is an MPEG video
        /// stream.
        /// </summary>
        public bool OutputIsDVD
        {
            get
            {
                return CurrentBaseProfileInfo != null &&
                    CurrentBaseProfileInfo.VideoFormatID.ID == CommonContracts.Encoding.VideoEncoding.MpegVideoStream;
            }
        }

        /// <summary>
        /// Builds one Target per ID the master profile supports, then selects the last-used target
        /// if supported, else the first, else null. Example: supported {A, B} with last-used C
        /// selects A.
        /// </summary>
        void ResetTargetsAndModes()
        {
            var newTargetList = new List<Target>();
            foreach (var targetID in CurrentMasterProfileInfo.TargetTypeID.SupportedIDs)
            {
                newTargetList.Add(new Target(targetID));
            }
            _allTargets = newTargetList;

            // Target & Mode
            {
                var currentTargetID = Locator.Options.DiscRipping.LastSelectedTargetType;
                if (CurrentMasterProfileInfo.TargetTypeID.SupportedIDs.Contains(currentTargetID))
                {
                    // The search always succeeds here, because the list was just built from the
                    // same SupportedIDs that Contains checked.
                    foreach (Target target in _allTargets)
                    {
                        if (target.ID == currentTargetID)
                        {
                            CurrentTarget = target;
                            break;
                        }
                    }
                }
                else if (_allTargets.Count > 0)
                {
                    CurrentTarget = _allTargets[0];
                }
                else
                {
                    CurrentTarget = null;
                }
                // AllTargets is reported after CurrentTarget is set, so bindings get the new list
                // along with a selection already from it.
                ReportPropertyChanged("AllTargets");
            }
        }

        /// <summary>
        /// Targets are rebuilt first; the job's media sources are refreshed only while a job view
        /// model exists.
        /// </summary>
        protected override void OnProfileChanged()
        {
            base.OnProfileChanged();

            ResetTargetsAndModes();

            // In middle of import
            if (JobViewModel != null)
            {
                UpdateJobViewModels(true);

                // Special handling of shrinking - if user changed input stream change, need to
                // update the shrinking mediasource to reflect that
                RipDvdJobVM ripDvdJob = (RipDvdJobVM)JobViewModel;
                if (ripDvdJob.RippingMediaSource != null)
                {
                    ripDvdJob.RippingMediaSource.Update(true, false);
                }
                if (ripDvdJob.ShrinkingMediaSource != null)
                {
                    ripDvdJob.ShrinkingMediaSource.Update(true, false);
                }

                // Generic update
                if (ripDvdJob.MediaSource != null && ripDvdJob.IsAudioOnlyProfile == false)
                {
                    // If the profile change left no enabled video stream in a non-audio profile,
                    // the main movies are re-enabled so the job still has video.
                    bool isMovieEnabled = ripDvdJob.MediaSource.Descendants().Where((i) => i is IVideoStream && i.Enabled == true).Any();
                    if (isMovieEnabled == false)
                    {
                        // re-enable all movie streams
                        PttDvdMediaSource source = (PttDvdMediaSource)ripDvdJob.MediaSource;
                        source.MainMovies.Enabled = true;
                        source.Update(true, false);
                    }
                }
            }

            // OutputIsDVD depends on the base profile's video format, which a profile change may
            // alter.
            ReportPropertyChanged("OutputIsDVD");
        }

        /// <summary>
        /// Reads and writes the shared view preference directly and raises no change notification
        /// of its own.
        /// </summary>
        public bool DisablePreviewChecked
        {
            get
            {
                return Locator.Options.ViewPrefs.DisablePreviewChecked;
            }
            set
            {
                Locator.Options.ViewPrefs.DisablePreviewChecked = value;
            }
        }
        #endregion

        /// <summary>
        /// Only non-DVD output takes the job's video quality as the overall quality; for DVD output
        /// the call does nothing.
        /// </summary>
        public void OnQualityChanged(RipDvdJobVM jobVM)
        {
            if (jobVM != null && !OutputIsDVD)
            {
                this._overallVideoQuality = jobVM.CurrentVideoQuality;
                ReportPropertyChanged("OverallVideoQuality");
            }
        }
    }
}
