/*
 * Drives the home screen. On construction it sets the title, builds the quick-access task groups
 * the license state allows, and picks a culture-specific drop label image. ImportMedia starts a
 * ThreadedPathScanner whose finish event comes back to OnImportScanFinished. After a successful
 * scan that handler works on the Dispatcher: it applies analytics tracking and license checks,
 * then hands the result to the rip or transcode job list that matches the media type. On
 * activation the shared job stack's active jobs are cleared and, except the first time, the stack
 * is saved.
 */
using Ellemex.Recode.Base;
using Ellemex.Recode.Contracts;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.GoogleAnalytics;
using Ellemex.Recode.Helper.TaskGroupsForQuickAccess;
using Ellemex.Recode.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using System.Xml.Serialization;
using CommonContracts = Ellemex.Recode.CommonContracts;
using Logger = Ellemex.Framework.Toolkit.Logger;

namespace Ellemex.Recode.ViewModels
{
    public sealed class HomeVM : MainVMBase
    {

        #region Bindings

        /// <summary>
        /// Backing store for the groups, set by InitializeTaskGroupsForQuickAccess from the
        /// constructor.
        /// </summary>
        private IEnumerable<IHomeViewGroup> _taskGroupsForQuickAccess;
        internal IEnumerable<IHomeViewGroup> TaskGroupsForQuickAccess
        {
            get
            {
                return _taskGroupsForQuickAccess;
            }
            set
            {
                _taskGroupsForQuickAccess = value;
                // Raises the change for Groups rather than for this property, because Groups is
                // the public member views bind to and it reads this same field.
                ReportPropertyChanged("Groups");
            }
        }
        public IList<IHomeViewGroup> Groups
        {
            get
            {
                // Builds a new list on every read, so a caller that changes the returned list does
                // not change the stored sequence.
                return _taskGroupsForQuickAccess.ToList();
            }
        }

        /// <summary>
        /// Set only by DetermineDropLabel; UseDropLabelImage becomes true only after this image has
        /// been created.
        /// </summary>
        public BitmapImage DropLabelImage { get; private set; }
        public bool UseDropLabelImage { get; private set; }

        #endregion Bindings

        #region ctor
        public HomeVM()
        {
            Title = StringLoader.Load("idsHomeTitle");
            InitializeTaskGroupsForQuickAccess();
            // Field initializers run before this body, so dropLabels is already filled when
            // DetermineDropLabel reads it.
            DetermineDropLabel();
        }

        /// <summary>
        /// Initialize the task groups that are shown in the main page: Central_Pane
        /// * Check what kinds of limitations is enabled
        /// * set the available task to the current view
        /// </summary>
        void InitializeTaskGroupsForQuickAccess()
        {
            // A group is added unless its limitation state is Disabled, so any other state still
            // shows it. If both are disabled the home screen gets an empty list. Video disc tasks
            // always come before media conversion.
            IList<IHomeViewGroup> groups = new List<IHomeViewGroup>();
            CommonContracts.RecodeLimitationState state;
            state = LicenseHelper.CheckLimitationState(Ellemex.License.LicenseLimitationId.RecodeDvdVideoOutputType, true);
            if (state != CommonContracts.RecodeLimitationState.Disabled)
            {
                groups.Add(new RecodeVideoDiscsTaskGroup());
            }

            state = LicenseHelper.CheckLimitationState(Ellemex.License.LicenseLimitationId.RecodeMediaFormat, true);
            if (state != CommonContracts.RecodeLimitationState.Disabled)
            {
                groups.Add(new ConvertMediaFilesTaskGroup());
            }

            // Goes through the setter so bindings on Groups are notified.
            TaskGroupsForQuickAccess = groups;
        }

        #endregion ctor

        /// <summary>
        /// Returns once the scan has started; results arrive later in OnImportScanFinished. With
        /// the default Replace strategy, the current active jobs are cleared before the new items
        /// are imported.
        /// </summary>
        public void ImportMedia(CommonContracts.MediaSourceType sourceTypes, string[] sourcePaths, AddingStrategy addingStrategy = AddingStrategy.Replace, bool deleteSourceWhenNotNeeded = false)
        {
            ThreadedPathScanner scanner = new ThreadedPathScanner();
            // The handler is attached before Scan is called, so a finish raised during Scan is
            // still received.
            scanner.OnFinish += OnImportScanFinished;
            scanner.Scan(sourceTypes, sourcePaths, Dispatcher, addingStrategy, deleteSourceWhenNotNeeded);
        }

        /// <summary>
        /// Runs when a scanner started by ImportMedia finishes. A successful scan is handed to the
        /// Dispatcher. Any other result deletes the found paths, but only when the caller asked for
        /// that. In every case the handler then detaches from the scanner that raised it.
        /// </summary>
        private void OnImportScanFinished(object sender, PathScanFinishedArgs e)
        {
            if (e.ScanResult == FileScanResult.Success)
            {
                // BeginInvoke queues this work on the view model's Dispatcher without waiting, so
                // job lists, analytics and message boxes are updated there rather than on the
                // thread that raised the event.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Any strategy other than Add, such as the default Replace, empties the active
                    // jobs before importing; Add keeps them.
                    if (e.AddingStrategy != AddingStrategy.Add)
                    {
                        JobStack.ActiveJobs.Clear();
                    }

                    //For GA, the imported media type is from video disc (DVD, BD, AVCHD)
                    if (GAnalyticsHelper.Instance.CanCollectData && e.FoundPaths != null && e.FoundPaths.Length > 0)
                    {
                        // Analytics for BD and AVCHD only; DVD-Video events are sent in the switch
                        // below.
                        if (e.MediaType == CommonContracts.MediaSourceType.BD || e.MediaType == CommonContracts.MediaSourceType.AVCHD)
                        {
                            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Rip from video disc", "General", "Global Output Settings screen");

                            CommonContracts.MediaSourceType mediaType = e.MediaType;
                            //To check the BD/AVCHD type again
                            var indexFile = System.IO.Path.Combine(e.FoundPaths[0], @"BDMV\index.bdmv");
                            if (File.Exists(indexFile))
                            {
                                mediaType = Helper.MediaSource.MediaSourceTypeHelper.CheckIsAVCHDOrBD(e.FoundPaths[0]);
                            }
                            if (mediaType == CommonContracts.MediaSourceType.BD)
                            {
                                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Rip from BD", "Rip from video disc", "Global Output Settings screen");
                                // IsFromDiscStruct chooses between the structure label and the
                                // disc label.
                                GAnalyticsHelper.Instance.TrackEvent("Level 3",
                                GAnalyticsStateManager.Instance.IsFromDiscStruct ? "Rip from BD stucture" : "Rip from BD disc",
                                "Rip from BD", "Global Output Settings screen");
                            }
                            if (mediaType == CommonContracts.MediaSourceType.AVCHD)
                            {
                                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Rip from AVCHD", "Rip from video disc", "Global Output Settings screen");
                                GAnalyticsHelper.Instance.TrackEvent("Level 3",
                                GAnalyticsStateManager.Instance.IsFromDiscStruct ? "Rip from AVCHD structure" : "Rip from AVCHD disc",
                                "Rip from AVCHD", "Global Output Settings screen");
                            }
                        }
                    }

                    // Routes by scanned media type. Each disc or local case first calls
                    // ConsumeLicenseLimitation and, on false, logs and breaks. In the local cases
                    // that break sits inside a braced block but still leaves the switch, so both
                    // the bookkeeping and the import are skipped.
                    switch (e.MediaType)
                    {
                        case CommonContracts.MediaSourceType.Video_DVD:
                            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Rip from video disc", "General", "Global Output Settings screen");
                            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Rip from DVD-Video", "Rip from video disc", "Global Output Settings screen");
                            GAnalyticsHelper.Instance.TrackEvent("Level 3",
                                GAnalyticsStateManager.Instance.IsFromDiscStruct ? "Rip from DVD-Video stucture" : "Rip from DVD-Video disc",
                                "Rip from DVD-Video", "Global Output Settings screen");

                            if (!LicenseHelper.ConsumeLicenseLimitation(Ellemex.License.LicenseLimitationId.RecodeGetDVD))
                            {
                                Logger.Debug("Importing DVD is NOT allowed --> Cancel DVD Import");
                                break;
                            }
                            Locator.Instance.RipDvdJobListVM.ImportItems(e);
                            break;

                        case CommonContracts.MediaSourceType.BD:
                            if (!LicenseHelper.ConsumeLicenseLimitation(Ellemex.License.LicenseLimitationId.RecodeGetBD))
                            {
                                Logger.Debug("Importing BD is NOT allowed --> Cancel BD Import");
                                break;
                            }
                            Locator.Instance.RipBDJobListVM.ImportItems(e);
                            break;

                        case CommonContracts.MediaSourceType.AVCHD:
                            if (!LicenseHelper.ConsumeLicenseLimitation(Ellemex.License.LicenseLimitationId.RecodeGetAVCHD))
                            {
                                Logger.Debug("Importing AVCHD is NOT allowed --> Cancel BD Import");
                                break;
                            }
                            // AVCHD has its own license limitation but is imported into the same
                            // job list as BD.
                            Locator.Instance.RipBDJobListVM.ImportItems(e);
                            break;

                        case CommonContracts.MediaSourceType.LocalAudio:
                            {
                                if (!LicenseHelper.ConsumeLicenseLimitation(Ellemex.License.LicenseLimitationId.RecodeGetLocal))
                                {
                                    Logger.Debug("Importing local media files is NOT allowed --> Cancel Import");
                                    break;
                                }
                                // Each found path that is also in the drag-and-drop list is
                                // recorded in the audio file list. For example, if a.mp3 and b.mp3
                                // were dropped and only a.mp3 was found, only a.mp3 is recorded.
                                // The drag-and-drop list is then cleared, but only when there were
                                // found paths.
                                if (e.FoundPaths != null && e.FoundPaths.Length > 0)
                                {
                                    foreach (var fp in e.FoundPaths)
                                    {
                                        if (GAnalyticsStateManager.Instance.ListManagerForDragDropFile.ContainsFilePath(fp))
                                        {
                                            GAnalyticsStateManager.Instance.ListManagerForAudioFile.AddFilePath(fp);
                                        }
                                    }
                                    GAnalyticsStateManager.Instance.ListManagerForDragDropFile.ClearAll();
                                }

                                Locator.Instance.TranscodeAudioJobListVM.ImportItems(e);
                            }
                            break;

                        case CommonContracts.MediaSourceType.LocalVideo:
                            {
                                if (!LicenseHelper.ConsumeLicenseLimitation(Ellemex.License.LicenseLimitationId.RecodeGetLocal))
                                {
                                    Logger.Debug("Importing local media files is NOT allowed --> Cancel Import");
                                    break;
                                }
                                if (e.FoundPaths != null && e.FoundPaths.Length > 0)
                                {
                                    // Same bookkeeping as the audio case, except that matching
                                    // paths are recorded in the local file list.
                                    foreach (var fp in e.FoundPaths)
                                    {
                                        if (GAnalyticsStateManager.Instance.ListManagerForDragDropFile.ContainsFilePath(fp))
                                        {
                                            GAnalyticsStateManager.Instance.ListManagerForLocalFile.AddFilePath(fp);
                                        }
                                    }
                                    GAnalyticsStateManager.Instance.ListManagerForDragDropFile.ClearAll();
                                }
                                Locator.Instance.TranscodeVideoJobListVM.ImportItems(e);
                            }
                            break;

                        default:
                            // Any other media type shows the localized error that no media files
                            // or DVD were found.
                            RecodeMessageBox.ShowLocalized("idsDlgMessageNoMediaFilesOrDVDFound", "idsDlgCaptionError", null);
                            break;
                    }
                }));
            }
            else if (e.DeleteSourceWhenNotNeeded)
            {
                // Reached only for a failed scan when the caller passed deleteSourceWhenNotNeeded.
                // Every found path is deleted in order. The first exception stops the loop and is
                // swallowed, so later paths stay on disk; a null FoundPaths also throws inside the
                // try and is swallowed.
                try
                {
                    foreach (string filePath in e.FoundPaths)
                    {
                        File.Delete(filePath);
                    }
                }
                catch (Exception)
                {
                    // ignore any exception while deleting the file(s)
                }
            }

            // Detaching makes this per-import scanner drop its reference to this view model; a
            // sender that is not a ThreadedPathScanner is left as it is.
            ThreadedPathScanner scanner = sender as ThreadedPathScanner;
            if (scanner != null)
            {
                scanner.OnFinish -= OnImportScanFinished;
            }
        }

        /// <summary>
        /// Keys are lower-case two-letter ISO language names, mapped to image file names under
        /// Resources/Backgrounds; only English has an entry.
        /// </summary>
        private readonly Dictionary<string, string> dropLabels = new Dictionary<string, string>
        {
            { "en", "Recode Art Typo - english.png"}
        };

        /// <summary>
        /// Clears the active jobs on every activation. It then saves the job stack with false,
        /// except on the first activation, which _firstTimeActivation tracks.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            JobStack.ActiveJobs.Clear();
            if (JobStack != null && !_firstTimeActivation)
            {
                JobStack.Save(false);//skip the auto save when the app launches
            }
            _firstTimeActivation = false;
        }
        /// <summary>
        /// True until OnActivated has run once; it is cleared only after the check, so only the
        /// first activation skips the save.
        /// </summary>
        private bool _firstTimeActivation = true;

        /// <summary>
        /// Resets UseDropLabelImage first, so the flag ends true only when a mapped image was
        /// created. For example, UI culture en-US gives "en", which is in dropLabels, so the pack
        /// URI for the English image is built. de-DE gives "de", which has no entry, so the flag
        /// stays false. Any exception also leaves the flag false and DropLabelImage null, because
        /// the image is assigned before the flag.
        /// </summary>
        private void DetermineDropLabel()
        {
            UseDropLabelImage = false;

            try
            {
                var culture = App.Current.UICulture;

                string image = string.Empty;
                if (dropLabels.TryGetValue(culture.TwoLetterISOLanguageName.ToLower(), out image))
                {
                    DropLabelImage = new BitmapImage(new Uri(@"pack://application:,,,/RecodeCore;Component/Resources/Backgrounds/" + image));
                    UseDropLabelImage = true;
                }
            }
            catch
            {
                // image for the requested culture could not be loaded
            }
        }
    }
}
