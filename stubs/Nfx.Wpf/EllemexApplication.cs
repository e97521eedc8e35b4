// Stand-in for the Ellemex framework's WPF application base: keeps the application policy it was started with and reports a failed start.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using Ellemex.Framework.Policy;

namespace Ellemex.Framework.Wpf
{
    public class EllemexApplication : Application
    {
        private readonly ApplicationPolicy _applicationPolicy;

        public EllemexApplication(ApplicationPolicy policy)
        {
            _applicationPolicy = policy;
        }

        /// <summary>The policy given to the constructor.</summary>
        public ApplicationPolicy ApplicationPolicy
        {
            get { return _applicationPolicy; }
        }

        /// <summary>The culture the application's user interface runs in (the UI thread's UI culture).</summary>
        public CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
        }

        /// <summary>Called when the framework cannot start the application; traces the reason.</summary>
        protected virtual void OnStartupFailed(FrameworkException ex)
        {
            Trace.TraceError("Startup failed: " + ex);
        }
    }
}
