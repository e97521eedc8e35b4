/*
 * Wraps an analytics tracker manager in a singleton created at type initialization and forwards to
 * it session start and stop, events, page views and one custom value. Each public method first
 * checks CanCollectData and returns silently when collection is not allowed. The tracking methods
 * also catch and trace any exception, so tracking errors never reach callers. StartGATrack builds
 * the session's startup info from the fixed settings in EllemexVideoTrack and the per-user client
 * id.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using NeGA;

namespace SelleVan.Common
{
    public class GAnalyticsHelper
    {
        public const string CustomDataScreen = "User data";
        /// <summary>
        /// Decided on first read and cached for the rest of the process. It is true only when the
        /// data-sharing license limitation is above zero and usage statistics are enabled in the
        /// registry, so later registry changes are not seen until restart.
        /// </summary>
        public bool CanCollectData
        {
            get
            {
                if (!canCollectData.HasValue)
                    canCollectData = LicenseHelper.GetLimitation(Ellemex.License.LicenseLimitationId.DataSharing, 2) > 0 && RegistryHelper.IsEnableUsageStatistics;

                return canCollectData.GetValueOrDefault() && canCollectData.HasValue;
            }
        }

        public static GAnalyticsHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Built during type initialization, which also creates the tracker manager through the
        /// private constructor.
        /// </summary>
        private static GAnalyticsHelper instance = new GAnalyticsHelper();
        private TrackerManager trackerManager;
        public const int CustomDataPosition = 1;

        private GAnalyticsHelper()
        {
            trackerManager = new TrackerManager();
        }

        /// <summary>
        /// Null means not yet evaluated; CanCollectData fills it.
        /// </summary>
        private bool? canCollectData = null;

        public void StartGATrack(string appName, string appVersion)
        {
            try
            {
                if (!CanCollectData)
                    return;

                // The primary screen size is sent as text such as 1920x1080, formatted with the
                // current culture.
                Rectangle rect = Screen.PrimaryScreen.Bounds;

                // GetClientId may create and save a new client id at this point.
                StartupInfo info = new StartupInfo
                {
                    TrackingId = EllemexVideoTrack.TrackingId,
                    ClientId = EllemexVideoTrack.GetClientId(),
                    Domain = EllemexVideoTrack.Domain,
                    AppName = appName,
                    AppVersion = appVersion,
                    OneSessionCount = EllemexVideoTrack.GetSessionCount(),
                    Solution = string.Format(CultureInfo.CurrentCulture, "{0}x{1}", rect.Width, rect.Height)
                };

                trackerManager.StartAnalyticsTrack(info);
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
            }
        }

        public void StopGATrack()
        {
            try
            {
                if (!CanCollectData)
                    return;

                trackerManager.StopAnalyticsTrack();
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
            }
        }

        public void TrackEvent(string category, string action, string label)
        {
            // The label doubles as the screen name.
            TrackEvent(category, action, label, label);
        }

        public void TrackEvent(string category, string action, string label, string screen)
        {
            try
            {
                if (!CanCollectData)
                    return;

                // Events without a category are dropped without tracing.
                if (string.IsNullOrEmpty(category))
                    return;

                TrackEvent trackEvent = new TrackEvent
                {
                    Category = category,
                    Label = label,
                    Action = action,
                    Screen = screen
                };

                trackerManager.TrackItem(trackEvent);
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
            }
        }

        /// <summary>
        /// An event that carries a count or amount (the event value) with it.
        /// </summary>
        public void TrackEvent(string category, string action, string label, string screen, long value)
        {
            // Same checks as the four-argument overload; the only difference is that Value is set
            // on the tracked item.
            try
            {
                if (!CanCollectData)
                    return;

                if (string.IsNullOrEmpty(category))
                    return;

                TrackEvent trackEvent = new TrackEvent
                {
                    Category = category,
                    Label = label,
                    Action = action,
                    Screen = screen,
                    Value = value
                };

                trackerManager.TrackItem(trackEvent);
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
            }
        }

        public void TrackPageView(string screen, string path)
        {
            try
            {
                if (!CanCollectData)
                    return;

                // Page views need a screen name; the path may be null or empty.
                if (string.IsNullOrEmpty(screen))
                    return;

                TrackPageView view = new TrackPageView
                {
                    Screen = screen,
                    PageUrl = path
                };

                trackerManager.TrackItem(view);
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
            }
        }

        public void TrackCustomData(string value)
        {
            try
            {
                if (!CanCollectData)
                    return;

                // Custom data always goes to position 1 under the "User data" screen.
                TrackCustomData track = new TrackCustomData
                {
                    Position = CustomDataPosition,
                    Screen = CustomDataScreen,
                    Value = value
                };

                trackerManager.TrackItem(track);
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
            }
        }
    }
}
