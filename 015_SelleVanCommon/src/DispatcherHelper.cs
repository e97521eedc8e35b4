using System;
using System.Threading;
using System.Windows.Threading;

namespace SelleVan.Common
{
    /// <summary>
    /// Starts dispatcher threads of their own for the playback graphs, and creates objects that
    /// belong to such a thread.
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// Starts a background STA thread running a dispatcher loop and returns its dispatcher.
        /// </summary>
        public static Dispatcher CreateDispatcher(string name)
        {
            Dispatcher dispatcher = null;
            using (ManualResetEvent started = new ManualResetEvent(false))
            {
                Thread thread = new Thread(() =>
                {
                    dispatcher = Dispatcher.CurrentDispatcher;
                    started.Set();
                    Dispatcher.Run();
                });
                thread.Name = name;
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                started.WaitOne();
            }
            return dispatcher;
        }

        /// <summary>
        /// Creates a T on the dispatcher's thread, so the object belongs to that thread.
        /// </summary>
        public static T CreateDispatcherObject<T>(Dispatcher dispatcher) where T : DispatcherObject
        {
            return (T)dispatcher.Invoke(new Func<T>(() => Activator.CreateInstance<T>()));
        }
    }
}
