using System;
using System.Windows.Threading;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Posting work to a dispatcher that may already be shutting down (the application closing while a
    /// frame or a detection result arrives).
    /// </summary>
    public static class DispatcherExtensions
    {
        /// <summary>
        /// Queues <paramref name="method"/> on the dispatcher; returns null, and runs nothing, when the
        /// dispatcher is gone or shutting down.
        /// </summary>
        public static DispatcherOperation TryBeginInvoke(this Dispatcher dispatcher, Delegate method, params object[] args)
        {
            if (dispatcher == null || method == null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            {
                return null;
            }
            return dispatcher.BeginInvoke(method, args);
        }
    }
}
