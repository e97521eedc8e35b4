using System;
using System.Collections.Generic;

namespace SelleVan.Common
{
    /// <summary>
    /// Base of the events handed out by the <see cref="EventAggregator"/>: keeps the subscriptions
    /// and calls them when the event is published.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> _subscriptions = new List<IEventSubscription>();

        /// <summary>
        /// The subscriptions of this event; lock it before reading or changing.
        /// </summary>
        protected ICollection<IEventSubscription> Subscriptions
        {
            get { return _subscriptions; }
        }

        /// <summary>
        /// Adds a subscription and returns the token that identifies it.
        /// </summary>
        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            if (eventSubscription == null)
            {
                throw new ArgumentNullException("eventSubscription");
            }

            eventSubscription.SubscriptionToken = new SubscriptionToken();
            lock (Subscriptions)
            {
                Subscriptions.Add(eventSubscription);
            }
            return eventSubscription.SubscriptionToken;
        }

        /// <summary>
        /// Calls every live subscription with the arguments; subscriptions whose target is gone are dropped.
        /// </summary>
        protected virtual void InternalPublish(params object[] arguments)
        {
            List<Action<object[]>> executionStrategies = PruneAndReturnStrategies();
            foreach (Action<object[]> executionStrategy in executionStrategies)
            {
                executionStrategy(arguments);
            }
        }

        /// <summary>
        /// Removes the subscription the token identifies.
        /// </summary>
        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (Subscriptions)
            {
                IEventSubscription subscription = null;
                foreach (IEventSubscription current in Subscriptions)
                {
                    if (current.SubscriptionToken == token)
                    {
                        subscription = current;
                        break;
                    }
                }
                if (subscription != null)
                {
                    Subscriptions.Remove(subscription);
                }
            }
        }

        /// <summary>
        /// Tells whether a subscription with this token is held.
        /// </summary>
        public virtual bool Contains(SubscriptionToken token)
        {
            lock (Subscriptions)
            {
                foreach (IEventSubscription current in Subscriptions)
                {
                    if (current.SubscriptionToken == token)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private List<Action<object[]>> PruneAndReturnStrategies()
        {
            List<Action<object[]>> returnList = new List<Action<object[]>>();
            lock (Subscriptions)
            {
                for (int i = _subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<object[]> listItem = _subscriptions[i].GetExecutionStrategy();
                    if (listItem == null)
                    {
                        _subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        returnList.Insert(0, listItem);
                    }
                }
            }
            return returnList;
        }
    }
}
