/*
 * Holds one flag per warning or notice; bool fields start false, so nothing is quieted until a
 * flag is set to true.
 */
namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// Which warnings are not shown any more (true: quiet).
    /// </summary>
    public class WarningsOptions
    {
        public bool QuietDeleteJob;
        public bool QuietStopJob;
        public bool QuietRemoveJobInQueue;
        public bool QuietRemoveJobInProgress;
        public bool QuietDiscardJob;
        public bool QuietClearJobList;
        public bool QuietApplyProfileChange;
        public bool QuietRemoveExtraStreams;
        public bool QuietIncompatibleSettings;
        /// <summary>
        /// Same sense as the Quiet flags: true hides the product advertisement.
        /// </summary>
        public bool DoNotShowProductAdvertisement;
    }
}
