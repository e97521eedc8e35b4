/*
 * Job list view model for video-file transcoding jobs, which configures the shared file job list
 * base for video sources. Imports are counted against the per-file transcode license limit, and
 * export is always enabled.
 */
using System;
using System.Windows.Input;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;
using Ellemex.License;

namespace Ellemex.Recode.ViewModels
{
    public sealed class TranscodeVideoJobListVM : TranscodeFileJobListVM
    {
        private RelayCommand _addFilesCommand;

        public TranscodeVideoJobListVM() : 
            base(RecodeJobType.VideoFileTranscodingJob,
                MediaSourceType.Video,
                "MainViewMode.VideoTranscodingJobs") 
        {
            Title = StringLoader.Load("idsCreateFileJobTitle");
        }

        public override void StartImport(string[] paths, int insertIndex = -1)
        {
            // Imports are checked against the TranscodeAmountFile limitation, and insertIndex is
            // passed through to the base implementation.
            ImportMedia(paths, LicenseLimitationId.TranscodeAmountFile, MediaSourceType.Video, insertIndex);
        }

        public override Boolean IsExportToNVEnabled
        {
            get
            {
                return true;
            }
        }

        public override ICommand AddFilesCommand
        {
            // The command is created on first access and then reused; it can always execute and
            // adds the chosen videos through ImportHelper.
            get { return _addFilesCommand ?? (_addFilesCommand = new RelayCommand(param => ImportHelper.ImportVideo(AddingStrategy.Add), param => true) ); }
        }
    }
}
