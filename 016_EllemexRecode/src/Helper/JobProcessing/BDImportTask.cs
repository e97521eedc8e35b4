using System;
using System.Runtime.InteropServices;
using System.Threading;
using Ellemex.Recode.Encoding.PTT.MediaSource;
using Ellemex.Recode.Resources;
using Ellemex.Recode.ViewModels;
using Ellemex.Recode.Encoding;
using NMTTranscoderLib;
using NMTTranscoderLib.CoClasses;

namespace Ellemex.Recode.Helper.JobProcessing
{
    /// <summary>
    /// Reads a Blu-ray or AVCHD disc into its job: opens it with the transcoder's Blu-ray reader
    /// and hands the media source to the job view model. Fails when the transcoder can't be had.
    /// </summary>
    public class BDImportTask : RecodeTask
    {
        public BDImportTask(double progressRange, MediaContentJobVM jobViewModel)
            : base(progressRange)
        {
            JobViewModel = jobViewModel;
            Description = StringLoader.Load("idsImportingTask");
        }

        public MediaContentJobVM JobViewModel { get; private set; }

        public override void Start()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            TaskState = TaskState.Running;
            try
            {
                string path = JobViewModel.Job.MediaSourcePath;
                INMTranscoder transcoder = new NMTranscoderClass();
                TranscodeHelper.SetSource(transcoder, path);
                INMTVideoBD videoBD = new NMTVideoBDClass();
                PttBdMediaSource source = new PttBdMediaSource(transcoder, videoBD, path);
                JobViewModel.Job.UniqueMediaID = path;
                JobViewModel.MediaSource = source;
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

        public override void Stop()
        {
            if (!Finished)
            {
                TaskState = TaskState.Aborted;
            }
        }

        public override void Pause()
        {
        }

        public override void Resume()
        {
        }
    }
}
