/*
 * Sets up the disc-copy job list for Blu-ray and AVCHD sources and reads the disc of a newly
 * imported job in a background BDImportTask. The task's completion is passed to the dispatcher.
 * Any final state other than Done removes the job from the job stack and returns to the home view.
 * An error message is shown only when the state is Failed.
 */
using System;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// Job list for copying a Blu-ray or AVCHD disc.
    /// </summary>
    public sealed class RipBDJobListVM : RipDiscJobListVM
    {
        public RipBDJobListVM()
            : base(MediaSourceType.BD_AVCHD, RecodeJobType.BDRippingJob, Helper.Locator.BDRippingMode)
        {
            Title = StringLoader.Load("idsCreateBDJobTitle");
        }

        public override void StartImport(string[] paths, int insertIndex)
        {
            // Imports are checked against the RecodeGetBD license limitation, and the caller's
            // insert position is kept.
            ImportMedia(paths, Ellemex.License.LicenseLimitationId.RecodeGetBD, MediaSourceType.BD_AVCHD, insertIndex);
        }

        /// <summary>
        /// Shows the job and reads the disc in the background; a failed read shows the error,
        /// drops the job and goes back home.
        /// </summary>
        public override void ImportViewModel(MediaContentJobVM jobViewModel)
        {
            base.ImportViewModel(jobViewModel);
            ShowView();
            // With no job, or with a job whose media source is already read, there is nothing to
            // import, so no task is started.
            if (jobViewModel == null || jobViewModel.MediaSource != null)
            {
                return;
            }
            BDImportTask importer = new BDImportTask(1.0, jobViewModel);
            importer.StateChanged += (sender, e) =>
            {
                // StateChanged can also fire for states before the end; only the finished task is
                // handled.
                if (!importer.Finished)
                {
                    return;
                }
                // The handler may run on the task's thread, so the message box, the job stack
                // change and the view switch are queued to the dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (importer.TaskState != TaskState.Done)
                    {
                        if (importer.TaskState == TaskState.Failed)
                        {
                            // When the task gives an error message, it is passed in place of the
                            // resource key; otherwise the generic BD import failure text is shown.
                            RecodeMessageBox.ShowLocalized(string.IsNullOrEmpty(importer.ErrorMessage) ? "idsDlgMessageBDImportFailed" : importer.ErrorMessage, "idsDlgCaptionError");
                        }
                        // For any state but Done, the job is removed so that a job without a media
                        // source does not stay in the list.
                        JobStack.DeleteStackItem(jobViewModel);
                        Locator.Instance.MasterVM.TrySelectView(Locator.HomeMode);
                    }
                }));
            };
            // The task starts only after the handler is attached, so its first state changes
            // cannot be missed.
            importer.Start();
        }
    }
}
