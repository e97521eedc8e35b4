using System;
using System.Windows.Threading;

namespace SelleVan.Common
{
    /// <summary>
    /// Runs a delegate on a dispatcher's thread and returns its result: directly when already on
    /// that thread, otherwise through a blocking Invoke. A dispatcher that has shut down runs nothing
    /// and gives null.
    /// </summary>
    public static class DispatcherExtension
    {
        public static object TryInvoke(this Dispatcher dispatcher, Delegate method, params object[] args)
        {
            return TryInvoke(dispatcher, DispatcherPriority.Send, method, args);
        }

        public static object TryInvoke(this Dispatcher dispatcher, DispatcherPriority priority, Delegate method, params object[] args)
        {
            if (dispatcher == null || method == null)
            {
                return null;
            }
            if (dispatcher.CheckAccess())
            {
                return method.DynamicInvoke(args);
            }
            if (dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            {
                return null;
            }
            return dispatcher.Invoke(method, priority, args);
        }
    }
}
