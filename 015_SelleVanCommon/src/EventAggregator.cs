/*
 * Keeps a single event object per event type in a lock-guarded dictionary. Every caller asking for
 * the same type gets the same instance, so subscribers and publishers meet on it.
 */
using System;
using System.Collections.Generic;

namespace SelleVan.Common
{
    /// <summary>
    /// Hands out one instance of each event type, created on first request.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase
        {
            lock (_events)
            {
                EventBase existingEvent;
                if (!_events.TryGetValue(typeof(TEventType), out existingEvent))
                {
                    // Needs a public parameterless constructor, or CreateInstance throws and
                    // nothing is stored for that type.
                    existingEvent = Activator.CreateInstance<TEventType>();
                    _events[typeof(TEventType)] = existingEvent;
                }
                return (TEventType)existingEvent;
            }
        }
    }
}
