/*
 * Sets up the file-conversion job list for audio files. Imports are checked against the
 * TranscodeAmountFile license limitation, and the add-files command runs the audio import with
 * AddingStrategy.Add.
 */
using System.Windows.Input;
using Ellemex.License;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// Job list for audio file conversion jobs.
    /// </summary>
    public sealed class TranscodeAudioJobListVM : TranscodeFileJobListVM
    {
        private RelayCommand _addFilesCommand;

        public TranscodeAudioJobListVM()
            : base(RecodeJobType.AudioFileTranscodingJob, MediaSourceType.Audio, Locator.AudioTranscodingMode)
        {
            Title = StringLoader.Load("idsCreateAudioJobTitle");
        }

        /// <summary>
        /// -1 is the default insertIndex, used when the caller gives no position, and it is passed
        /// on unchanged.
        /// </summary>
        public override void StartImport(string[] paths, int insertIndex = -1)
        {
            ImportMedia(paths, LicenseLimitationId.TranscodeAmountFile, MediaSourceType.Audio, insertIndex);
        }

        public override ICommand AddFilesCommand
        {
            // The command is created on first read and cached, so every read returns the same
            // command; its parameter is ignored.
            get { return _addFilesCommand ?? (_addFilesCommand = new RelayCommand(param => ImportHelper.ImportAudio(AddingStrategy.Add))); }
        }
    }
}
