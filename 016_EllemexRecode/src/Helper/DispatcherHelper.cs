using System;
using System.Windows.Threading;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Runs an action on the dispatcher's thread: at once when already there, else through the
    /// dispatcher.
    /// </summary>
    public static class DispatcherHelper
    {
        public static void InvokeAccessAction(Dispatcher dispatcher, Action action)
        {
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        public static void BeginInvokeAccessAction(Dispatcher dispatcher, Action action)
        {
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}
