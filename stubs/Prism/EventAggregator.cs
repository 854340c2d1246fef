// Stand-in for Prism's event aggregator (Prism.Core is not served here).
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> _events = new Dictionary<Type, object>();

        public TEvent GetEvent<TEvent>() where TEvent : new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEvent), out var ev))
                {
                    // Unlike Prism, which hands each new event the synchronization context
                    // captured by the aggregator, this stub gives the event none.
                    _events[typeof(TEvent)] = ev = new TEvent();
                }
                return (TEvent)ev;
            }
        }
    }
}
