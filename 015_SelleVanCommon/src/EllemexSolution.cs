/*
 * Reads installation facts about this application and its sibling applications from the
 * installation explorer and exposes them as read-only properties of a lazily created singleton.
 * The private constructor reads the version, the media hub folder and the picture-in-picture
 * wizard folder once. ApplicationName is fetched from a separate adapter on first demand, and the
 * sibling path lookup asks a fresh explorer on each call. Explorer errors are traced, not thrown,
 * so callers get null or empty values instead of exceptions.
 */
using System;
using System.Windows;
using Ellemex.License;
using SolutionExplorerCLI;

namespace SelleVan.Common
{
    public class EllemexSolution
    {
        private static readonly object _lock = new object();
        /// <summary>
        /// Set on the first read of Instance. It stays null if the constructor throws anything
        /// other than the two exceptions it catches, so the next read tries again.
        /// </summary>
        private static EllemexSolution _ellemexSolution;
        private bool _isMediaHubInstalled;
        private string _mediaHubPath;
        private string _nvVersion;
        private string _companyAddress;
        private string _copyRight;
        private string _tradeMark;
        private string _applicationName;
        /// <summary>
        /// Starts empty so the property returns an empty string, not null, when the explorer fails
        /// before the path is built.
        /// </summary>
        private string _basicPiPPackageInstallationPath = string.Empty;

        private EllemexSolution()
        {
            try
            {
                // The explorer is created with the same id whose entry then supplies the version.
                SolutionExplorer se = SEFactory.CreateSolutionExplorerInstance(173);
                GetMediaHubPath(se);

                ApplicationInstallationInfo appInfo = se[173];
                _nvVersion = appInfo.AppVersion;

                _basicPiPPackageInstallationPath = se[120].InstallationPath;
                // Keeps the text up to the last backslash and then appends the wizard folder. For
                // example, an installation path of C:\Apps\Pkg becomes C:\Apps and then
                // C:\Apps\PiPWizard\.
                _basicPiPPackageInstallationPath = _basicPiPPackageInstallationPath.Remove(_basicPiPPackageInstallationPath.LastIndexOf('\\'));
                _basicPiPPackageInstallationPath += "\\PiPWizard\\";
            }
            catch (SEGenericException ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
            catch (TypeInitializationException)
            {
                // Raised when the explorer's assembly cannot be loaded. The user sees the message,
                // and the singleton is still created with default values.
                MessageBox.Show("Cannot find SolutionExplorer.dll.\r\n\r\nPlease reinstall the application.", "Ellemex Video", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public static EllemexSolution Instance
        {
            get
            {
                // Double-checked: the outer test skips the lock once the instance exists. The
                // inner test stops two threads that both passed the outer test from building two
                // instances.
                if (_ellemexSolution == null)
                {
                    lock (_lock)
                    {
                        if (_ellemexSolution == null)
                            _ellemexSolution = new EllemexSolution();
                    }
                }
                return _ellemexSolution;
            }
        }

        public string BasicPiPPackageInstallationPath
        {
            get
            {
                return _basicPiPPackageInstallationPath;
            }
        }

        public bool IsMediaHubInstalled
        {
            get
            {
                return _isMediaHubInstalled;
            }
        }

        public string MediaHubPath
        {
            get
            {
                return _mediaHubPath;
            }
        }

        public string NVVersion
        {
            get
            {
                return _nvVersion;
            }
        }

        public string ApplicationName
        {
            get
            {
                // Retried on every read while the name is null or empty, so a failing adapter is
                // asked again each time.
                if (string.IsNullOrEmpty(_applicationName))
                    GetApplicationString();

                return _applicationName;
            }
        }

        public string CompanyAddress
        {
            get
            {
                return _companyAddress;
            }
        }

        public string Copyright
        {
            get
            {
                return _copyRight;
            }
        }

        public string TradeMark
        {
            get
            {
                return _tradeMark;
            }
        }

        /// <summary>
        /// Not known to the installation explorer here; empty.
        /// </summary>
        public string BasicBackgroundImageInstallationPath
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The installation folder of another application of the suite; empty when it is not installed
        /// or the installation explorer cannot tell.
        /// </summary>
        public string GetEllemexApplicationPath(EllemexApplicationId applicationId)
        {
            try
            {
                // Creates a new explorer on each call. An application that is not installed and an
                // explorer error both yield an empty string.
                SolutionExplorer se = SEFactory.CreateSolutionExplorerInstance(173);
                if (se.IsInstalledApp((int)applicationId))
                {
                    return se[(int)applicationId].InstallationPath;
                }
            }
            catch (SEGenericException ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Opens the download page of a content package.
        /// </summary>
        public static void DownloadContent(WebLinkId linkId)
        {
            LicenseHelper.OpenWebLink(linkId);
        }

        private void GetMediaHubPath(SolutionExplorer solutionExplorer)
        {
            // Reset first so that a failed lookup reports the hub as not installed, with a null
            // path.
            _isMediaHubInstalled = false;
            _mediaHubPath = null;
            int appId = 87;
            try
            {
                if (solutionExplorer.IsInstalledApp(appId))
                {
                    _isMediaHubInstalled = true;
                    _mediaHubPath = solutionExplorer[appId].InstallationPath;
                }
            }
            catch (SEGenericException ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
        }

        private void GetApplicationString()
        {
            try
            {
                CEllemexApplicationAdapter adapter = new CEllemexApplicationAdapter();
                _applicationName = adapter.GetApplicationName();
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
        }
    }
}
