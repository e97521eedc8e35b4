using System;
using System.Runtime.InteropServices;
using System.Threading;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Resources;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.ViewModels;
using NMTTranscoderLib;

namespace Ellemex.Recode.Helper.JobProcessing
{
    /// <summary>
    /// Reads a media file into its job: asks the transcoder for the file's media source and hands
    /// it to the job view model. Fails when the transcoder or the file's metadata can't be had.
    /// </summary>
    public class FileImportTask : RecodeTask
    {
        private static int _blockedLimitations;

        public FileImportTask(double progressRange, TranscodeFileJobVM jobViewModel)
            : base(progressRange)
        {
            JobViewModel = jobViewModel;
            Description = StringLoader.Load("idsImportingTask");
        }

        public TranscodeFileJobVM JobViewModel { get; private set; }

        /// <summary>
        /// Forgets the file size limits a previous import of a sequence set.
        /// </summary>
        public static void ClearBlockedLimitations()
        {
            Interlocked.Exchange(ref _blockedLimitations, 0);
        }

        /// <summary>
        /// Runs the import on the calling thread.
        /// </summary>
        public void StartBlocking()
        {
            TaskState = TaskState.Running;
            string path = JobViewModel != null ? JobViewModel.Job.MediaSourcePath : null;
            try
            {
                INMTranscoder transcoder = new NMTranscoderClass();
                TranscodeHelper.SetSource(transcoder, path);
                PttFileMediaSource source = PttFileMediaSource.Create(transcoder, path);
                if (source == null)
                {
                    ErrorMessage = "idsDlgMessageImportFailed";
                    TaskState = TaskState.Failed;
                    return;
                }
                JobViewModel.Job.UniqueMediaID = path;
                JobViewModel.MediaSource = source;
                // The job's encoder for its profile and this source, which Start needs.
                JobViewModel.Dispatcher.Invoke(new Action(() => JobViewModel.UpdateEncoder(JobViewModel.CurrentBaseProfileInfo)));
                TaskProgress = 100;
                TaskState = TaskState.Done;
            }
            catch (Exception ex)
            {
                // The engine's errors, and a disc or file it can't open (the sources throw then),
                // fail the import, which the job list reports.
                ErrorMessage = ex.Message;
                TaskState = TaskState.Failed;
            }
        }

        public override void Start()
        {
            new Thread(StartBlocking) { IsBackground = true }.Start();
        }

        public override void Stop()
        {
            if (!Finished)
            {
                TaskState = TaskState.Aborted;
            }
        }

        public void Abort()
        {
            Stop();
        }

        public override void Pause()
        {
        }

        public override void Resume()
        {
        }
    }
}
