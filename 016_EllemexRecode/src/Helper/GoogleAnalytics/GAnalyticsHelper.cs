/*
 * One shared instance gates every tracking call on a single licence check made on first use, and
 * records what it tracks as trace lines.
 */
using System.Diagnostics;
using Ellemex.License;

namespace Ellemex.Recode.Helper.GoogleAnalytics
{
    /// <summary>
    /// Usage analytics of Recode. Data is collected only when the licence allows data sharing;
    /// otherwise every tracking call returns at once.
    /// </summary>
    public class GAnalyticsHelper
    {
        private static readonly GAnalyticsHelper instance = new GAnalyticsHelper();
        /// <summary>
        /// Null until CanCollectData is first read; from then on the cached answer holds for the
        /// rest of the run, so a licence change during the run is not seen.
        /// </summary>
        private bool? _canCollectData;

        private GAnalyticsHelper()
        {
        }

        public static GAnalyticsHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Read once from the licence's data sharing limitation.
        /// </summary>
        public bool CanCollectData
        {
            get
            {
                if (!_canCollectData.HasValue)
                {
                    // False goes in the same place where EncoderLicenseHandling passes
                    // showUpgradeDialog, so this check asks for no upgrade dialog.
                    _canCollectData = LicenseHelper.CheckLimitation(LicenseLimitationId.DataSharing, false);
                }
                return _canCollectData.Value;
            }
        }

        public void StartGATrack(string appName, string appVersion)
        {
            if (!CanCollectData)
                return;
            Trace.TraceInformation("Analytics session of {0} {1}", appName, appVersion);
        }

        public void StopGATrack()
        {
            if (!CanCollectData)
                return;
            Trace.TraceInformation("Analytics session ended");
        }

        public void SendCustomDataProductType()
        {
            if (!CanCollectData)
                return;
            Trace.TraceInformation("Analytics product type: {0}", App.ApplicationName);
        }

        public void TrackEvent(string category, string action, string label, string screen)
        {
            if (!CanCollectData)
                return;
            // The event is written only as a trace line of category, action, label and screen;
            // nothing else is done with it here.
            Trace.TraceInformation("Analytics event {0}/{1}/{2} on {3}", category, action, label, screen);
        }
    }
}
