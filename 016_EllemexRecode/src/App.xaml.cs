using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Interop;
using Ellemex.Framework.Policy;
using Ellemex.Framework.Toolkit;
using Ellemex.Framework.Wpf;
using Ellemex.License;
using Ellemex.Recode.Dialogs;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.GoogleAnalytics;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.Helper.SimpleTextLogger;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;
using Ellemex.Recode.Utilities;

using EllemexLicense = Ellemex.License.License;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.Security;
using System.Windows.Threading;

namespace Ellemex.Recode
{
    /// <summary>
    ///   Interaction logic for App.xaml
    /// </summary>
    [CLSCompliant(false)]
    public partial class App : EllemexApplication
    {
        public const string LAUNCH_INFO_XML = ".launchinfo.xml";
        public const string KWIK_TO_RECODE_PROJECT = "Kwik2RecodeProject";
        public const string ApplicationName = "Ellemex Recode";

        private IntPtr _mainWindowHandle;
        private Mutex _mutex;
        private bool _instanceIsAlreadyRunning;
        private bool _startupFailed;
        private string[] _commandLineArgs;
        
        public DateTime StartTime { get; private set; }
        private readonly string _RecodeInstanceMutex = "EllemexRecodeInstanceMutex";

        // This field is necessary to make sure that MainWindow does not present
        // an inconsistent GUI because init routines of this app need to wait 
        // for a call to Current.Shutdown() which is executed in an asynchronous 
        // context. 
        private readonly ManualResetEvent _startupPassed = new ManualResetEvent(false);

        #region Constructor and initialization methods
        private App()
          : base(new Ellemex11Policy(EllemexAppId))
        {
            //------------------------------------------
            // This mutex construct prevents adding the other callings of App to the job list
            // other than the first one.
            bool mutexIsUnused = false;
            // The mutex name carries the user name, so the single-instance check applies per user,
            // not per machine.
            var mutexName = _RecodeInstanceMutex + "." + Environment.UserName + ".N17";
            // Passing true requests initial ownership; the first instance keeps holding the mutex
            // for as long as _mutex is referenced, and later launches see mutexIsUnused as false.
            _mutex = new Mutex(true, mutexName, out mutexIsUnused);
            if (!mutexIsUnused)
                _instanceIsAlreadyRunning = true;
            
            // The timer needs to be started before anything is initialized.
            StartTime = DateTime.Now;

            // Init is called from the constructor, so the LoadingCompleted handler is attached
            // before StartupUri creates the main window.
            Init();
            //------------------------------------------ 
        }
        
        public static EllemexApplicationId EllemexAppId
        {
            get
            {
                return EllemexApplicationId.Recode;
            }
        }

        /// <summary>
        /// Method for initializing the app (e.g. tracing).
        /// </summary>
        private void Init()
        {
            JobLoggingIsEnabled = false;

            // The handle can only be read once the main window exists, so it is captured when
            // loading completes rather than here.
            Ellemex.Recode.MainWindow.LoadingCompleted += (sender, e) =>
            {
                var windowInteropHelper = new WindowInteropHelper(Application.Current.MainWindow);
                if (windowInteropHelper != null)
                {
                    MainWindowHandle = windowInteropHelper.Handle;
                }
            };
        }
        #endregion Constructor and initialization methods

        #region Methods and properties

        /// <summary>
        /// Flashes the taskbar icon of the main window if in the taskbar.
        /// Otherwise returns the taskbar icon if it's minimized into a tray.
        /// </summary>
        public static void FlashWindow()
        {
            IntPtr handle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            NativeMethods.FlashWindow(handle);
        }

        /// <summary>
        /// Gets a value indicating whether the OS version is Vista or higher.
        /// </summary>
        public static bool IsOSVistaOrHigher
        {
            get { return Environment.OSVersion.Version.Major >= 6; }
        }

        public static new App Current
        {
            get { return Application.Current as App; }
        }

        public IntPtr MainWindowHandle
        {
            get { return _mainWindowHandle; }
            set { _mainWindowHandle = value; }
        }

        public IEllemexApplication EllemexApplication
        {
            get { return GetLicenseObject<IEllemexApplication>("EllemexApplication"); }
        }

        public IApplicationLicense License
        {
            get { return GetLicenseObject<IApplicationLicense>("ApplicationLicense"); }
        }

        /// <summary>
        /// Returns null instead of throwing when the policy cannot supply the object or it is not
        /// of type T; callers must check for null.
        /// </summary>
        private T GetLicenseObject<T>(string objectName) where T : class
        {
            T rc = null;
            try
            {
                rc = ApplicationPolicy.GetUnderlyingObject(objectName) as T;
            }
            catch (Exception)
            {
                Logger.Error("Failed to retrieve License object");
            }
            return rc;
        }
        #endregion Methods and properties

        #region Overrides
        /// <summary>Raises the System.Windows.Application.Startup event.</summary>
        /// <param name="e">A System.Windows.StartupEventArgs that contains the event data.</param>

        protected override void OnStartup(StartupEventArgs e)
        {
            // Set before base.OnStartup so that every later step sees the arguments with quote
            // characters already stripped.
            CommandLineArgs = e.Args;
            base.OnStartup(e);

            // If there's already running instance, switch to it and exit
            if (_instanceIsAlreadyRunning)
            {
                var path = string.Empty;

                // Only two argument shapes are forwarded to the running instance: a single path
                // ending in .launchinfo.xml, or "/importmedialist" followed by a path. Any other
                // arguments are dropped, and only the already-running dialog is shown.
                if (CommandLineArgs != null)
                {
                    if (CommandLineArgs.Length == 1
                        && CommandLineArgs[0].EndsWith(LAUNCH_INFO_XML, StringComparison.CurrentCultureIgnoreCase))
                    {
                        path = CommandLineArgs[0];
                    }
                    else if (CommandLineArgs.Length == 2
                        && CommandLineArgs[0].Equals("/importmedialist", StringComparison.CurrentCultureIgnoreCase))
                    {
                        path = CommandLineArgs[1];
                    }
                }

                // The first argument tells the running instance whether a path is being handed
                // over; an empty path means just bring it to the front.
                bool processFound = NativeMethods.SwitchToAlreadyRunningInstance(!string.IsNullOrEmpty(path), path);

                // If no running process is found even though the mutex was taken, startup
                // continues as a normal instance.
                if (processFound)
                {
                    if (string.IsNullOrEmpty(path))
                    {
                        // Show "Already running" dialog
                        var dlg = new AlreadyRunningDlg();
                        dlg.ShowDialog();
                    }
                    // Dispose 'RecodeJobStack.SysTrayNotifier' to avoid strange behavior 
                    // if it's still alive after send "switch to already running instance" message to the first instance.
                    if (RecodeJobStack.SysTrayNotifier != null)
                    {
                        RecodeJobStack.SysTrayNotifier.Dispose();
                    }
                    // Shutdown is asynchronous, so _startupPassed is set right after it to release
                    // OnExit, which waits on that event.
                    Current.Shutdown();
                    _startupPassed.Set();
                    return;
                }
            }

            // With a debugger attached, the handlers are skipped so the debugger breaks on the
            // exception itself.
            if (!Debugger.IsAttached)
            {
                // This is a secret handler for unexpected exception.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                DispatcherUnhandledException += Application_DispatcherUnhandledException;
            }
            // Removes the current directory from the default DLL search order for this application.
            NativeMethods.SetDllDirectory(string.Empty);

            // Determine the view mode to start with
            var viewMode = "MainViewMode.Home";

            // Only a single launch-info XML argument can change the opening view; the XML's view
            // mode replaces the Home default.
            if (CommandLineArgs != null
                && CommandLineArgs.Length == 1
                && CommandLineArgs[0].EndsWith(LAUNCH_INFO_XML, StringComparison.CurrentCultureIgnoreCase))
            {
                viewMode = LaunchInfoManager.Instance.GetViewModeFromXml(
                    CommandLineArgs[0], viewMode);
                // The files are imported into the selected job list once the main window shows it.
                string launchInfoPath = CommandLineArgs[0];
                Ellemex.Recode.MainWindow.LoadingCompleted += (sender, args) => LaunchInfoManager.Instance.LoadLaunchInfoXml(launchInfoPath);
            }

            Locator.Instance.MasterVM.TrySelectView(viewMode);

            GAnalyticsHelper.Instance.StartGATrack(ApplicationName, Assembly.GetExecutingAssembly().GetName().Version.ToString());
            GAnalyticsHelper.Instance.SendCustomDataProductType();

            // Must stay after the view selection and analytics start; OnExit blocks on this event
            // until startup has passed.
            _startupPassed.Set();
            RecodeProfileUpdate.Instance.UpdateAvailable += OnProfileUpdateAvailable;
        }

        private void OnProfileUpdateAvailable()
        {
            RecodeMessageBox.Show(StringLoader.Load("idsNewProfilesFoundMessage"),
                                  StringLoader.Load("idsNewProfilesFoundCaption"),
                                  null);
        }

        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Locator.Instance.SimpleLogger.WriteException(e.Exception);
            // Leaving Handled false logs the exception but still lets it end the application.
            e.Handled = false;
        }

        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Locator.Instance.SimpleLogger.WriteException(e.ExceptionObject as Exception);
        }

        protected override void OnStartupFailed(FrameworkException ex)
        {
            // Set first so OnExit skips waiting on _startupPassed, which is never signalled on
            // this path.
            _startupFailed = true;

            base.OnStartupFailed(ex);

            Locator.Instance.SimpleLogger.WriteLine("Startup failed", true);
            Locator.Instance.SimpleLogger.WriteException(ex);
            
            Current.Shutdown();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // A second instance and a failed startup never wait here, because their shutdown
                // may come before or without the event being set.
                if (!_instanceIsAlreadyRunning && !_startupFailed)
                {
                    // Make sure this method doesn't execute before the startup has passed
                    _startupPassed.WaitOne();

                    Trace.TraceInformation("App.OnExit() calling baseclass' implementation\n ManagedThreadId:" +
                        Thread.CurrentThread.ManagedThreadId);
                }
                GAnalyticsHelper.Instance.StopGATrack();
                base.OnExit(e); //NOTE: Don't move this statement elsewhere unless you test it very thoroughly!!!
            }
            catch (FrameworkException fex)
            {
                Trace.TraceError("It might be a bug in EllemexApplication. Framework exception:" + fex);
            }
            catch (NullReferenceException nex)
            {
                Trace.TraceError("It might be a bug in EllemexApplication. NullReference exception:" + nex);
            }

            // Runs even when base.OnExit throws one of the two caught exception types.
            RecodeProfileUpdate.Instance.Dispose();

            SmmHelper.DestroyInstance();

            Trace.TraceInformation("App.OnExit() called baseclass' implementation");
        }
        #endregion Overrides

        #region Helper methods

        public string[] CommandLineArgs
        {
            get { return _commandLineArgs; }
            private set
            {
                // Throws if value is null; the setter is only given StartupEventArgs.Args.
                _commandLineArgs = new string[value.Length];

                for (int i = 0; i < value.Length; i++)
                {
                    _commandLineArgs[i] = RemoveCrappyChars(value[i], "\"");
                }
            }
        }

        #endregion
        #region Debugging
        public bool JobLoggingIsEnabled { get; set; }

        /// <summary>
        /// Drops every character of str that appears in chars, e.g. "\"C:\\a.xml\"" with "\""
        /// becomes "C:\\a.xml".
        /// </summary>
        private string RemoveCrappyChars(string str, string chars)
        {
            var sb = new System.Text.StringBuilder();

            for (var i = 0; i < str.Length; i++)
            {
                if (!chars.Contains(str[i]))
                {
                    sb.Append(str[i]);
                }
            }

            return sb.ToString();
        }
        #endregion
    }
}
