/*
 * Subclasses the event subscription only to change how the action is invoked: the call is queued
 * to the thread pool.
 */
using System;
using System.Threading;

namespace SelleVan.Common
{
    /// <summary>
    /// A subscription whose action runs on a thread-pool thread.
    /// </summary>
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference)
        {
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // The publisher does not wait for the action. The payload travels as the work item's
            // state object and is cast back.
            ThreadPool.QueueUserWorkItem(o => action((TPayload)o), argument);
        }
    }
}
