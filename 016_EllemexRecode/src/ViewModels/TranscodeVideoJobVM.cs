/*
 * View model for a single video-file transcoding job. It keeps the media source's audio-only flag
 * in line with the encoder profile, and falls back to the list's overall quality when custom
 * quality is switched off.
 */
using System;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.ViewModels
{
    public sealed class TranscodeVideoJobVM : TranscodeFileJobVM
    {
        public TranscodeVideoJobVM(RecodeJob job) :
            base(RecodeJobType.VideoFileTranscodingJob, job)
        {
        }

        public override void UpdateEncoder(RecodeBaseProfile baseProfile)
        {
            base.UpdateEncoder(baseProfile);
            // Runs after the base update so that IsAudioOnlyProfile reflects the new profile.
            MediaSource.IsAudioOnly = IsAudioOnlyProfile;
        }

        public override Boolean HasCustomVideoQuality
        {
            get { return base.HasCustomVideoQuality; }
            set
            {
                base.HasCustomVideoQuality = value;
                // Only when custom quality is turned off, and only if the current main view is a
                // JobListVMBase, does the job adopt that list's overall video quality; otherwise
                // the quality is left as it was.
                if (value == false)
                {
                    var viewModel = Locator.Instance.MasterVM.CurrentViewModel as JobListVMBase;
                    if (viewModel != null)
                    {
                        CurrentVideoQuality = viewModel.OverallVideoQuality;
                    }
                }
            }
        }
    }
}
