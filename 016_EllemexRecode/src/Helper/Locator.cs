/*
 * Creates the program's shared objects once and hands them out. The Locator itself is built when
 * the class is first used, and its constructor only sets up the logger. Options, the job stack,
 * the master view model and the view models for each mode are created on first read. Later reads
 * return the same object. GetViewModel turns a view-mode string into its view model and creates it
 * if needed. RefreshJobListViewModels reaches only the job lists that already exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.Helper.SimpleTextLogger;
using Ellemex.Recode.Helper.SubOptions;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Creates and holds the program's single objects: the options, the job stack, the logger, the
    /// master view model and one view model per view mode.
    /// </summary>
    public sealed class Locator
    {
        /// <summary>
        /// These mode strings are also the only ViewMode values LaunchInfoManager accepts from a
        /// launch-info file. Renaming one here changes which files it accepts.
        /// </summary>
        public const string HomeMode = "MainViewMode.Home";
        public const string VideoTranscodingMode = "MainViewMode.VideoTranscodingJobs";
        public const string AudioTranscodingMode = "MainViewMode.AudioTranscodingJobs";
        public const string DiscRippingMode = "MainViewMode.DiscRippingJobs";
        public const string BDRippingMode = "MainViewMode.BDRippingJobs";
        public const string VideoPlaybackMode = "MainViewMode.VideoPlayback";

        /// <summary>
        /// A static initializer runs the private constructor exactly once, so there is only one
        /// logger.
        /// </summary>
        private static readonly Locator instance = new Locator();

        /// <summary>
        /// Options is static, unlike the other fields. If it is set to null, the next read creates
        /// a fresh default RecodeOptions.
        /// </summary>
        private static RecodeOptions _options;

        private MasterVM _masterVM;
        private RecodeJobStack _jobStack;
        private HomeVM _homeVM;
        private TranscodeVideoJobListVM _transcodeVideoJobListVM;
        private TranscodeAudioJobListVM _transcodeAudioJobListVM;
        private RipDvdJobListVM _ripDvdJobListVM;
        private RipBDJobListVM _ripBDJobListVM;
        private VideoPlaybackVM _videoPlaybackVM;

        private Locator()
        {
            // The log file sits in the user's temp folder, for example "<temp>\EllemexRecode.log".
            SimpleLogger = new TextFileLogger(Path.Combine(Path.GetTempPath(), "EllemexRecode.log"));
        }

        public static Locator Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The options of the program; created on first use, loaded by MasterVM.
        /// </summary>
        public static RecodeOptions Options
        {
            // The first read stores a new RecodeOptions, and every later read returns that same
            // object until the setter replaces it.
            get { return _options ?? (_options = new RecodeOptions()); }
            set { _options = value; }
        }

        public TextFileLogger SimpleLogger { get; private set; }

        /// <summary>
        /// True when the program was started with the automation switch.
        /// </summary>
        public bool IsAutomatedRun
        {
            get
            {
                string[] args = Environment.GetCommandLineArgs();
                // Reads the arguments again on every call and compares each whole argument,
                // ignoring case. The first element, the program path, is checked as well.
                // AutomaticTestingToolLog calls this once for each line it appends.
                return Array.Exists(args, a => string.Equals(a, CommonContracts.CommandLineParameter.AutomationParameter, StringComparison.OrdinalIgnoreCase));
            }
        }

        public RecodeJobStack JobStack
        {
            // Like the view-model getters below, this creates the object on first read. A view
            // model's constructor only runs when something first asks for it.
            get { return _jobStack ?? (_jobStack = new RecodeJobStack()); }
        }

        public MasterVM MasterVM
        {
            get { return _masterVM ?? (_masterVM = new MasterVM()); }
        }

        public HomeVM HomeVM
        {
            get { return _homeVM ?? (_homeVM = new HomeVM()); }
        }

        public TranscodeVideoJobListVM TranscodeVideoJobListVM
        {
            get { return _transcodeVideoJobListVM ?? (_transcodeVideoJobListVM = new TranscodeVideoJobListVM()); }
        }

        public TranscodeAudioJobListVM TranscodeAudioJobListVM
        {
            get { return _transcodeAudioJobListVM ?? (_transcodeAudioJobListVM = new TranscodeAudioJobListVM()); }
        }

        public RipDvdJobListVM RipDvdJobListVM
        {
            get { return _ripDvdJobListVM ?? (_ripDvdJobListVM = new RipDvdJobListVM()); }
        }

        public RipBDJobListVM RipBDJobListVM
        {
            get { return _ripBDJobListVM ?? (_ripBDJobListVM = new RipBDJobListVM()); }
        }

        public VideoPlaybackVM VideoPlaybackVM
        {
            get { return _videoPlaybackVM ?? (_videoPlaybackVM = new VideoPlaybackVM()); }
        }

        /// <summary>
        /// The view model of a view mode; null for an unknown mode.
        /// </summary>
        public MainVMBase GetViewModel(string viewMode)
        {
            // Matching is exact and case-sensitive. For example, "MainViewMode.Undefined" returns
            // null. A known mode creates its view model if it does not exist yet.
            switch (viewMode)
            {
                case HomeMode:
                    return HomeVM;
                case VideoTranscodingMode:
                    return TranscodeVideoJobListVM;
                case AudioTranscodingMode:
                    return TranscodeAudioJobListVM;
                case DiscRippingMode:
                    return RipDvdJobListVM;
                case BDRippingMode:
                    return RipBDJobListVM;
                case VideoPlaybackMode:
                    return VideoPlaybackVM;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Lets the job lists that exist update their jobs to the current settings.
        /// </summary>
        public void RefreshJobListViewModels()
        {
            // Reads the backing fields rather than the properties, so job lists that were never
            // opened are not created here. Fields still null are skipped. Home and playback are
            // not included.
            foreach (JobListVMBase jobList in new JobListVMBase[] { _transcodeVideoJobListVM, _transcodeAudioJobListVM, _ripDvdJobListVM, _ripBDJobListVM })
            {
                if (jobList != null)
                {
                    jobList.UpdateJobViewModels(false);
                }
            }
        }
    }
}
