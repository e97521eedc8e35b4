using System;
using System.Windows; 
using System.Windows.Controls; 

namespace SelleVan.Common
{
    public interface IEventAggregator
    {
        /// <summary>
        /// The constraint limits requests to EventBase subclasses; the type argument alone picks
        /// the event.
        /// </summary>
        TEventType GetEvent<TEventType>() where TEventType : EventBase;
    }

    public interface IEventHelper
    {
        /// <summary>
        /// Attach a UI element to be monitored for UI events.
        /// </summary>
        /// <param name="element">The UI element to add.</param>
        void AttachUIEvent(FrameworkElement element);

        /// <summary>
        /// Detach a UI element from UI event monitoring.
        /// </summary>
        /// <param name="element">The UI element to detach.</param>
        void DetachUIEvent(FrameworkElement element);

    }

    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }
        /// <summary>
        /// Returns the delegate that receives the published arguments as one object array.
        /// </summary>
        Action<object[]> GetExecutionStrategy();
    }
}
