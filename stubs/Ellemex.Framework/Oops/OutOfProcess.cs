// Stand-in for the out-of-process extraction host (Oops): the host is not part of this build, so there is no process to notify.
using System.Diagnostics;

namespace Ellemex.Framework.Oops
{
    public class OutOfProcess
    {
        private static readonly OutOfProcess defaultInstance = new OutOfProcess();

        /// <summary>
        /// The host of this process.
        /// </summary>
        public static OutOfProcess Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Tells the out-of-process extractors that the licence changed; returns false because no
        /// extractor process is running.
        /// </summary>
        public bool LicenseHasChanged()
        {
            Trace.TraceInformation("The out-of-process extraction host is not available; no extractor is notified.");
            return false;
        }
    }
}
