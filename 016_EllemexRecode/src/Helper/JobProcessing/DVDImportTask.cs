/*
 * Imports the DVD of a RipDvdJobVM on a background thread. Run builds a transcoder on the job's
 * source path and wraps it, together with a DVD reader, in a PttDvdShrinkingMediaSource. It stores
 * the source and the path as the job's media ID before reporting Done. IsAnalysisRunning is true
 * for the duration of that work, so the view can show it.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Ellemex.Recode.Encoding.PTT.MediaSource;
using Ellemex.Recode.Resources;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.ViewModels;
using Ellemex.Recode.Encoding;
using NMTTranscoderLib;
using NMTTranscoderLib.CoClasses;

namespace Ellemex.Recode.Helper.JobProcessing
{
    /// <summary>
    /// Reads a DVD into its job: opens the disc with the transcoder's DVD reader and hands the
    /// resulting media source to the job view model. Fails when the transcoder can't be had.
    /// </summary>
    public class DVDImportTask : RecodeTask
    {
        private bool _isAnalysisRunning;

        public DVDImportTask(double progressRange, RipDvdJobVM jobViewModel)
            : base(progressRange)
        {
            JobViewModel = jobViewModel;
            Description = StringLoader.Load("idsImportingTask");
        }

        public RipDvdJobVM JobViewModel { get; private set; }

        /// <summary>
        /// True while the disc is analysed.
        /// </summary>
        public bool IsAnalysisRunning
        {
            get { return _isAnalysisRunning; }
            // Sends a change notification on every set, even when the value stays the same.
            private set
            {
                _isAnalysisRunning = value;
                OnPropertyChanged("IsAnalysisRunning");
            }
        }

        public override void Start()
        {
            // A background thread doesn't keep the process alive, and Start returns at once.
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            TaskState = TaskState.Running;
            IsAnalysisRunning = true;
            try
            {
                string path = JobViewModel.Job.MediaSourcePath;
                INMTranscoder transcoder = new NMTranscoderClass();
                TranscodeHelper.SetSource(transcoder, path);
                NMTVideoDvd videoDvd = new NMTVideoDvdClass();
                PttDvdShrinkingMediaSource source = new PttDvdShrinkingMediaSource(videoDvd, transcoder, path);
                // The job gets its media ID and source before the state becomes Done, so anything
                // reacting to Done finds them already set.
                JobViewModel.Job.UniqueMediaID = path;
                JobViewModel.MediaSource = source;
                TaskProgress = 100;
                // The analysis flag is cleared before the final state on both the success path and
                // the COMException path.
                IsAnalysisRunning = false;
                TaskState = TaskState.Done;
            }
            catch (COMException ex)
            {
                ErrorMessage = ex.Message;
                IsAnalysisRunning = false;
                TaskState = TaskState.Failed;
            }
        }

        public override void Stop()
        {
            // Only an unfinished task becomes Aborted; a finished one keeps its state.
            if (!Finished)
            {
                TaskState = TaskState.Aborted;
            }
        }

        /// <summary>
        /// Pause and Resume have no effect on the import.
        /// </summary>
        public override void Pause()
        {
        }

        public override void Resume()
        {
        }
    }
}
