using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Dialogs;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// Base of the job lists that copy a disc: one disc (job) at a time, imported from the scan.
    /// </summary>
    public abstract class RipDiscJobListVM : JobListVMBase
    {
        protected RipDiscJobListVM(MediaSourceType mediaType, RecodeJobType jobType, string viewModeName)
            : base(mediaType, viewModeName)
        {
            JobType = jobType;
        }

        public RecodeJobType JobType { get; private set; }

        /// <summary>
        /// Makes a job of the first found disc and imports it.
        /// </summary>
        public override void ImportItems(PathScanFinishedArgs e, int insertIndex)
        {
            string path = e.FoundPaths != null ? e.FoundPaths.FirstOrDefault() : null;
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            MediaContentJobVM jobVM = JobStack.AddStackItem(JobType, e.MediaType, e.DeleteSourceWhenNotNeeded);
            jobVM.Job.MediaSourcePath = path;
            jobVM.Job.Title = System.IO.Path.GetFileName(path.TrimEnd('\\', '/'));
            JobStack.EditStackItem(jobVM, insertIndex);
            ImportViewModel(jobVM);
        }

        /// <summary>
        /// Puts the imported disc jobs, ready to run, into a new entry of the job stack (as the
        /// file job lists do) and goes back home.
        /// </summary>
        public override bool StartJob()
        {
            if (!base.StartJob())
            {
                return false;
            }

            IRunnableJobContainer container = JobStack.CreateRunnableJobContainer();
            container.GlobalVideoQuality = OverallVideoQuality;
            foreach (MediaContentJobVM item in JobStack.ActiveJobs.Items.OfType<MediaContentJobVM>().Where(i => i.JobType == JobType && i.JobContainer == null).ToList())
            {
                item.State = JobStack.CurrentMode == JobStackMode.Running ? RecodeJobState.ReadyToProcess : RecodeJobState.ReadyToStart;
                item.JobContainer = container;
                item.SaveMediaSourceSelectionToJob();
                container.Jobs.Add(item);
            }
            if (container.Jobs.Count == 0)
            {
                return false;
            }
            JobStack.Items.Add(container);

            Uninitialize();
            Locator.Instance.MasterVM.TrySelectView(Locator.HomeMode);
            return true;
        }

        public override long TotalEstimatedOutputSize
        {
            get
            {
                return JobViewModel != null && JobViewModel.MediaSource != null ? JobViewModel.MediaSource.CompressedSize : 0L;
            }
        }

        protected override EditProfileDlg CreateEditProfileDialog()
        {
            var encoder = EncoderFactory.CreateEncoder(CurrentBaseProfileInfo, (int)MediaType);
            if (encoder == null)
            {
                return null;
            }
            EncoderFactory.SetEncoderProperties(encoder, CurrentBaseProfileInfo, null, false);
            return new EditProfileDlg(CurrentBaseProfileInfo, CurrentDevice.RecodeDevice, encoder, MediaType, null, true);
        }
    }
}
