// Stand-in for Prism's event aggregator (Prism.Core is not served here): the interface the view models use.
namespace Prism.Events
{
    public interface IEventAggregator
    {
        /// <summary>
        /// The one instance of the event type for this aggregator.
        /// </summary>
        TEvent GetEvent<TEvent>() where TEvent : new();
    }
}
