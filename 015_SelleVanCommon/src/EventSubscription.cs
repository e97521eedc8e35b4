/*
 * Wraps an action and a filter, each reached through an IDelegateReference, and turns them into a
 * delegate over object arrays that the event base runs on publish. Both types are checked once in
 * the constructor. Both targets are read afresh each time a strategy is requested.
 */
using System;

namespace SelleVan.Common
{
    /// <summary>
    /// A subscription that calls its action on the publishing thread when its filter lets the payload through.
    /// </summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference _actionReference;
        private readonly IDelegateReference _filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            if (actionReference == null)
            {
                throw new ArgumentNullException("actionReference");
            }
            // This check keeps the casts in Action and Filter from failing. A target that is
            // already null fails it too, since "is" gives false for null.
            if (!(actionReference.Target is Action<TPayload>))
            {
                throw new ArgumentException("Invalid delegate reference type.", "actionReference");
            }
            if (filterReference == null)
            {
                throw new ArgumentNullException("filterReference");
            }
            if (!(filterReference.Target is Predicate<TPayload>))
            {
                throw new ArgumentException("Invalid delegate reference type.", "filterReference");
            }

            _actionReference = actionReference;
            _filterReference = filterReference;
        }

        public Action<TPayload> Action
        {
            get { return (Action<TPayload>)_actionReference.Target; }
        }

        public Predicate<TPayload> Filter
        {
            get { return (Predicate<TPayload>)_filterReference.Target; }
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// Null when the action or the filter is no longer alive, which drops the subscription.
        /// </summary>
        public virtual Action<object[]> GetExecutionStrategy()
        {
            // Reading both into locals makes the returned delegate hold the delegates themselves
            // for as long as it lives.
            Action<TPayload> action = this.Action;
            Predicate<TPayload> filter = this.Filter;
            if (action != null && filter != null)
            {
                return arguments =>
                {
                    // A null, empty or null-first argument array gives the payload's default (0
                    // for int, null for a class), which still goes through the filter. Elements
                    // after the first are ignored.
                    TPayload argument = default(TPayload);
                    if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                    {
                        argument = (TPayload)arguments[0];
                    }
                    if (filter(argument))
                    {
                        InvokeAction(action, argument);
                    }
                };
            }
            return null;
        }

        /// <summary>
        /// This is virtual so a derived subscription can run the action another way. Here it runs
        /// inline, so its exceptions reach the publisher.
        /// </summary>
        public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            action(argument);
        }
    }
}
