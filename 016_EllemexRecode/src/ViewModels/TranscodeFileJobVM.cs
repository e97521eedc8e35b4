using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// A job that converts a media file (audio files use it as it is, video files through
    /// TranscodeVideoJobVM).
    /// </summary>
    public class TranscodeFileJobVM : MediaContentJobVM
    {
        public TranscodeFileJobVM(RecodeJobType jobType, RecodeJob job)
            : base(job)
        {
            JobType = jobType;
            job.JobType = jobType;
            // Once the job list has applied a new device, profile or output setting to the job,
            // its encoder follows the profile.
            ProfileResetComplete += delegate
            {
                if (MediaSource != null)
                {
                    UpdateEncoder(CurrentBaseProfileInfo);
                }
            };
        }

        /// <summary>
        /// The preview and edit view.
        /// </summary>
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
        /// Called when another audio, video or subtitle stream was chosen: the target streams and
        /// sizes follow the choice.
        /// </summary>
        public void StreamSelectionChanged()
        {
            SaveMediaSourceSelectionToJob();
            RefreshTargetAudioAttributes();
            UpdateState();
        }

        public override RecodeTask CreateTask()
        {
            return new FileTranscodingTask(1.0, this);
        }
    }
}
