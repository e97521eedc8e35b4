/*
 * Sets up licensing, analytics, user-data collection and the native AMC core when the WPF
 * application starts, and tears them down again on exit. OnStartup and OnExit share the
 * `_startupPassed` event and the `IsFailed` flag. OnExit waits for startup to signal the event
 * before its teardown, unless startup was marked failed. The license objects are fetched by name
 * from the application policy each time they are read, and they are null when the lookup fails.
 */
using System.Diagnostics;
using System.Windows;

using Ellemex.UI;
using Ellemex.Framework.UXLibrary.Controls;
using Ellemex.Framework.Wpf;
using System;
using SelleVan.Common;
using System.Threading;

using Ellemex.License;
using Ellemex.Framework.Policy;
using SelleVan.Utilities;
using Ellemex.Framework.Toolkit;
using System.Security;
using System.Runtime.ExceptionServices;
using System.Reflection;
using System.Windows.Interop;

namespace SelleVan
{
    public partial class App : EllemexApplication
    {
        /// <summary>
        /// Set by the AMC failure path in OnStartup and by OnStartupFailed. When true, OnExit skips
        /// waiting on `_startupPassed`.
        /// </summary>
        public bool IsFailed = false;

        /// <summary>
        /// Manual-reset event that starts unsignaled. OnStartup sets it once initialization has
        /// passed, and OnExit blocks on it before teardown.
        /// </summary>
        private readonly ManualResetEvent _startupPassed = new ManualResetEvent(false);

        public DateTime StartTime { get; private set; }

        #region Constructor
        /// <summary>
        /// The policy is built from EllemexAppId before the body runs. The start time is captured
        /// first, and then Init hooks the culture switch.
        /// </summary>
        private App()
            : base(new Ellemex11Policy(EllemexAppId))
        {
            StartTime = DateTime.Now;
            Init();
        }

        public static EllemexApplicationId EllemexAppId
        {
            get { return EllemexApplicationId.SelleVan; }
        }

        void Init()
        {
            // Subscribes to a static event. When main-window loading completes, the UI culture of
            // the thread that runs this handler becomes the licensed language.
            SelleVan.MainWindow.LoadingCompleted += delegate
            {
                Thread.CurrentThread.CurrentUICulture = LicenseHelper.Language;
            };
        }

        public static bool IsOSVistaOrHigher
        {
            get
            {
                // Major version 6 is where the Vista line starts, so later Windows releases that
                // report 6.x or higher also return true.
                return System.Environment.OSVersion.Version.Major >= 6;
            }
        }
        #endregion

        #region Properties

        public static App Current
        {
            // Null when the running Application is not an App.
            get { return Application.Current as App; }
        }

        public static string ApplicationName
        {
            get { return "Ellemex Video"; }
        }
        #endregion

        #region EllemexApplication

        public IEllemexApplication EllemexApplication
        {
            get { return GetLicenseObject<IEllemexApplication>("EllemexApplication"); }
        }

        public IApplicationLicense License
        {
            get { return GetLicenseObject<IApplicationLicense>("ApplicationLicense"); }
        }

        /// <summary>
        /// Casts the policy's named object with `as`. The result is null both when the lookup
        /// throws, which is logged, and when the object is not a T.
        /// </summary>
        private T GetLicenseObject<T>(string objectName) where T : class
        {
            T returnObject = null;
            try
            {
                returnObject = this.ApplicationPolicy.GetUnderlyingObject(objectName) as T;
            }
            catch (Exception)
            {
                Logger.Error("Failed to retrieve License object");
            }

            return returnObject;
        }
        #endregion

        /// <summary>
        /// Runs in this order: base startup, then SetLicense before LicenseHelper.Init, then the
        /// application object, analytics and user-data collection, and only after that the AMC core
        /// initialization.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            LicenseHelper.SetLicense(License);
            LicenseHelper.Init();
            LicenseHelper.SetEllemexApplication(EllemexApplication);
            GAnalyticsHelper.Instance.StartGATrack(ApplicationName, Assembly.GetExecutingAssembly().GetName().Version.ToString());
            UserDataHelper.Instance.StartCollection();
            /// Init AMC
            if (false == AMCMethods.AMCInit())
            {
                // Marks startup failed so that OnExit does not block on the event.
                IsFailed = true;
                Process.GetCurrentProcess().Kill();
                _startupPassed.Set();
                return ;
            }
            // The bridge over the core's table (010's ExpressProxy over its IExpressInterface).
            if (AMCMethods.ExpressFunc == null) unsafe { AMCMethods.ExpressFunc = new ExpressProxy((IExpressInterface*)AMCMethods.GetExpressInterface()); }

            // The global handlers are skipped under a debugger, so exceptions reach the debugger
            // unchanged.
            if (System.Diagnostics.Debugger.IsAttached == false)
            {
                // Add the event handler for handling non-UI thread exceptions to the event. 
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                // Add the event handler for handling UI thread exceptions to the event.
                this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(Application_DispatcherUnhandledException);
            }

            // set exe dir as dll loading dir
            NativeMethods.SetDllDirectory(String.Empty);

            // Signalled before the optional style merge, so OnExit's wait does not depend on it.
            _startupPassed.Set();

            if (AppSolution.Configuration.Editing.UseSystemDefaultStyle)
            {
                // A merged dictionary added last takes precedence in WPF resource lookup over
                // dictionaries merged earlier.
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("UseSystemDefaultStyle.xaml", UriKind.Relative) });
            }
        }

        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Every UI-thread exception is logged. Leaving Handled false lets it continue
            // unhandled when editing debug is on, and otherwise it is swallowed and the app keeps
            // running.
            NVTrace.ExceptionOutput(e.Exception);
            if (AppSolution.Configuration.Debug.IsEditingDebugEnable)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only logs the exception object. This event cannot stop the runtime from terminating
            // the process.
            NVTrace.ErrorOutput(Convert.ToString(e.ExceptionObject));
        }

        protected override void OnStartupFailed(FrameworkException ex)
        {
            // Marks startup failed before shutdown, so OnExit skips the startup wait.
            IsFailed = true;
            base.OnStartupFailed(ex);
            Shutdown();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            /// wait startup thread end.
            try
            {
                /// force to restore
                DisplayMonitor.RestoreToUserSetting();

                // Each teardown step runs in sequence. A FrameworkException or
                // NullReferenceException anywhere skips every remaining step, including saving
                // IsExitNormally and base.OnExit, and is only traced. Other exceptions propagate.
                if (IsFailed == false)
                {
                    _startupPassed.WaitOne();
                    Trace.TraceInformation("App.OnExit() calling baseclass' implementation\n ManagedThreadId:" + System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                UserDataHelper.Instance.StopCollection();

                GAnalyticsHelper.Instance.StopGATrack();

                ContentLicenseChecker.Instance.DeInit();


                /// release license
                LicenseHelper.SetLicense(null);
                AppData.CleanAll();

                /// call amc uninit
                AMCMethods.AMCUnInit();

                // Reaches the saved configuration only when every earlier teardown step completed.
                AppSolution.Configuration.Projects.IsExitNormally = true;
                AppSolution.Configuration.Save();

                NVTrace.TraceOutput("Exit normally");



                base.OnExit(e);
            }
            catch (FrameworkException fe)
            {
                Trace.TraceError("It might be a bug in EllemexApplication. Framework exception:" + fe);
            }
            catch (NullReferenceException nre)
            {
                Trace.TraceError("It might be a bug in EllemexApplication. NullReference exception:" + nre);
            }
            Trace.TraceInformation("App.OnExit() called baseclass' implementation");
        }

    }
}
