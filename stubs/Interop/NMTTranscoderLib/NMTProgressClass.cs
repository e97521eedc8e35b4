// Stand-in for the NMTTranscoder COM progress of a run: its state and, read through its options, its error code.
namespace NMTTranscoderLib
{
    public class NMTProgressClass : INMTranscoderProgress
    {
        /// <summary>The option holding the run's error code.</summary>
        public const string ErrorCodeOption = "NMT.Option.ErrorCode";

        private readonly NMTOptionsClass _options = new NMTOptionsClass();
        private NMT_PROGRESS_JOBSTATE _state = NMT_PROGRESS_JOBSTATE.NMT_Progress_Running;

        public NMTProgressClass()
        {
            _options.OfferValue(ErrorCodeOption, NMT_ErrorCode.NMT_Err_None);
        }

        /// <summary>Ends the run in the state with the error code.</summary>
        public void End(NMT_PROGRESS_JOBSTATE state, NMT_ErrorCode errorCode)
        {
            _state = state;
            _options.OfferValue(ErrorCodeOption, errorCode);
        }

        public double GetProgress() { return 0; }

        public NMT_PROGRESS_JOBSTATE GetJobState() { return _state; }

        public int GetChildProgressCount() { return 0; }

        public INMTranscoderProgress GetChildProgress(int index) { return null; }

        public INMTranscoderOptions GetProgressOptions() { return _options; }
    }
}
