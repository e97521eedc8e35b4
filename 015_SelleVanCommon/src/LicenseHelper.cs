using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using Ellemex.License;

namespace SelleVan.Common
{
    /// <summary>
    /// The editor's per-feature licence checks. Every value comes from the licence system
    /// (<see cref="Ellemex.License.License"/>); a value of zero or below means the feature is not
    /// licensed, and callers then refuse the feature or show the upgrade message.
    /// </summary>
    public static class LicenseHelper
    {
        private static IApplicationLicense _license;
        private static IEllemexApplication _application;
        private static bool _isAdvSessionStarted;

        /// <summary>
        /// The licence the application was handed by its policy; null releases it.
        /// </summary>
        public static void SetLicense(IApplicationLicense license)
        {
            _license = license;
        }

        public static void SetEllemexApplication(IEllemexApplication application)
        {
            _application = application;
        }

        /// <summary>
        /// Starts the licence checks of a new run: no advertisement session is open.
        /// </summary>
        public static void Init()
        {
            _isAdvSessionStarted = false;
        }

        public static void InitAdvSession()
        {
            _isAdvSessionStarted = true;
        }

        public static void ResetAdvertiseSession()
        {
            _isAdvSessionStarted = false;
        }

        /// <summary>
        /// The language the licensed application runs in.
        /// </summary>
        public static CultureInfo Language
        {
            get { return CultureInfo.CurrentUICulture; }
        }

        /// <summary>
        /// The value the licence grants for the feature; zero or below means not licensed.
        /// </summary>
        public static int GetLimitationValue(LicenseLimitationId limitationId, bool checkUiState = true, bool checkSession = false)
        {
            return License.GetLimitation(limitationId);
        }

        public static int GetLimitation(LicenseLimitationId limitationId, int subId)
        {
            return License.GetLimitation(limitationId);
        }

        public static int GetLimitation(LicenseLimitationId limitationId, bool checkUiState, bool checkSession)
        {
            return GetLimitationValue(limitationId, checkUiState, checkSession);
        }

        public static int GetLimitationGlobalValue(LicenseLimitationId limitationId, bool checkUiState)
        {
            return License.GetLimitation(limitationId);
        }

        /// <summary>
        /// A feature the licence does not grant shows the upgrade icon.
        /// </summary>
        public static bool IsShowUpgradeIcon(LicenseLimitationId limitationId)
        {
            return GetLimitationValue(limitationId, false) <= 0;
        }

        /// <summary>
        /// An application or content package is allowed only under a valid licence.
        /// </summary>
        public static bool IsApplicationAllowed(EllemexApplicationId applicationId)
        {
            return _license != null && License.IsValid;
        }

        public static void ShowLimitationMessage(LicenseLimitationId limitationId, IntPtr owner)
        {
            Trace.TraceWarning("Feature not licensed: " + limitationId);
            MessageBox.Show("This feature is not included in your licence.", "Licence", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowApplicationMessage(EllemexApplicationId applicationId, IntPtr owner)
        {
            Trace.TraceWarning("Application not licensed: " + applicationId);
            MessageBox.Show("This content is not included in your licence.", "Licence", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Sets isAllowed and, when the application is not allowed, shows the licence message.
        /// </summary>
        public static void CheckAndShowApplicationMessage(EllemexApplicationId applicationId, IntPtr owner, ref bool isAllowed)
        {
            isAllowed = IsApplicationAllowed(applicationId);
            if (!isAllowed)
            {
                ShowApplicationMessage(applicationId, owner);
            }
        }

        /// <summary>
        /// The licence system knows no web addresses here, so nothing is opened; the request is traced.
        /// </summary>
        public static void OpenWebLink(WebLinkId linkId)
        {
            Trace.TraceWarning("No web address for link " + linkId);
        }
    }
}
