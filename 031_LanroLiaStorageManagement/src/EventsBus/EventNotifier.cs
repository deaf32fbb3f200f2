namespace LanroLia.Storage.Management.EventsBus
{
    /// <summary>
    /// The notifier of one event key on the bus: hands each message published under the key to the synchronous
    /// handlers, then awaits the asynchronous ones.
    /// </summary>
    public class EventNotifier : IEventNotifier<EventMessage>
    {
        public EventNotifier(ITemplatedEventBus<EventMessage> bus, string key)
        {
            Key = key;
            bus.Subscribe(key, (_, message, _) => new ValueTask(NotifyAsync(message)));
        }

        public string Key { get; }

        public event Action<EventMessage> OnEventReceived;

        public event Func<EventMessage, Task> OnEventReceivedAsync;

        private async Task NotifyAsync(EventMessage message)
        {
            OnEventReceived?.Invoke(message);
            var handlers = OnEventReceivedAsync;
            if (handlers == null)
                return;
            foreach (Func<EventMessage, Task> handler in handlers.GetInvocationList())
                await handler(message);
        }
    }

    /// <summary>
    /// Publishes the event data of this node under a key, wrapped in an EventMessage.
    /// </summary>
    public class EventMessenger
    {
        private readonly ITemplatedEventBus<EventMessage> _bus;

        public EventMessenger(ITemplatedEventBus<EventMessage> bus, string sourceId)
        {
            _bus = bus;
            SourceId = sourceId;
        }

        public string SourceId { get; }

        public IEventNotifier<EventMessage> CreateNotifier(string key) => new EventNotifier(_bus, key);

        public Task RaiseAsync(string key, object payload)
            => _bus.PublishAsync(key, new EventMessage(key, SourceId, payload)).AsTask();
    }
}
