using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Encoding.PTT.MediaSource;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// A job that copies a DVD (to a disc, a folder, an ISO image or a jewel-case inlay).
    /// </summary>
    public class RipDvdJobVM : MediaContentJobVM
    {
        public RipDvdJobVM(RecodeJob job)
            : base(job)
        {
            // A BD copy keeps its kind: the BD list starts only jobs of its own kind.
            JobType = job.JobType == RecodeJobType.BDRippingJob ? RecodeJobType.BDRippingJob : RecodeJobType.DiscRippingJob;
            job.JobType = JobType;
        }

        public event ExpandAdvancedQualitySettings ExpandAdvancedQualitySettingsEvent = delegate { };

        /// <summary>
        /// Where the copy goes; kept in the job's profile.
        /// </summary>
        public TargetType CurrentTargetID
        {
            get { return Job.BaseProfile.TargetTypeID.ID; }
            set
            {
                Job.BaseProfile.TargetTypeID.ID = value;
                ReportPropertyChanged("CurrentTargetID");
            }
        }

        /// <summary>
        /// The DVD as read for a plain copy (null when the source is not a DVD).
        /// </summary>
        public PttDvdMediaSource RippingMediaSource
        {
            get { return ShrinkingMediaSource == null ? MediaSource as PttDvdMediaSource : null; }
        }

        /// <summary>
        /// The DVD as read for a shrinking copy.
        /// </summary>
        public PttDvdShrinkingMediaSource ShrinkingMediaSource
        {
            get { return MediaSource as PttDvdShrinkingMediaSource; }
        }

        public bool IsBurnToDiscAvailable
        {
            get { return Job.IsBurnToDiscAvailable; }
        }

        public bool IsRecorderAvailable
        {
            get { return Job.IsRecorderAvailable; }
        }

        /// <summary>
        /// The preview and edit view; it returns to the view shown now.
        /// </summary>
        public override MasterPlaybackVM PlaybackVM
        {
            get
            {
                VideoPlaybackVM playback = Locator.Instance.VideoPlaybackVM;
                playback.ViewModeToReturnTo = Locator.Instance.MasterVM.ViewMode;
                return playback;
            }
        }

        protected override void PreviewOrEditVideo(bool edit)
        {
            PreviewOrEditVideo(Locator.VideoPlaybackMode, edit);
        }

        /// <summary>
        /// Asks the view to open the advanced quality settings.
        /// </summary>
        public void FireExpandAdvancedQualitySettingsEvent()
        {
            ExpandAdvancedQualitySettingsEvent(this, System.EventArgs.Empty);
        }

        public override RecodeTask CreateTask()
        {
            if (MediaSource is PttBdMediaSource)
            {
                return new BdRipTask(1.0, this);
            }
            return new DVDRipTask(1.0, this);
        }
    }
}
