using System.Threading.Tasks;
using LanroLia.Storage.Management.EventsBus;

namespace LanroLia.Platform.Plugin.VSAManagement.EventLog
{
    /// <summary>
    /// Publishes the event-log entries of this node on the storage library's event bus under EventLogAddedEventKey.
    /// </summary>
    internal class EventLogChangedEventMessenger : IEventLogChangedEventMessenger
    {
        private readonly EventMessenger _messenger;

        public EventLogChangedEventMessenger(EventMessenger messenger)
        {
            _messenger = messenger;
            OnEventLogAdded = messenger.CreateNotifier(EventKeys.EventLogAddedEventKey);
        }

        public IEventNotifier<EventMessage> OnEventLogAdded { get; }

        public Task RaiseEventLogAddedAsync(EventLogAddedEventArgs args) => _messenger.RaiseAsync(EventKeys.EventLogAddedEventKey, args);
    }
}
