using System;
using System.Windows.Threading;

namespace SelleVan.Common
{
    /// <summary>
    /// A subscription whose action runs on the dispatcher taken when subscribing (the UI thread).
    /// </summary>
    public class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, Dispatcher dispatcher)
            : base(actionReference, filterReference)
        {
            _dispatcher = dispatcher;
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            _dispatcher.BeginInvoke(action, argument);
        }
    }
}
