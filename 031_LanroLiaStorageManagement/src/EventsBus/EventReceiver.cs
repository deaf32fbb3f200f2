using System.Threading.Channels;
using NLog;

namespace LanroLia.Storage.Management.EventsBus
{
    /// <summary>
    /// Queues the events that come from outside the process (partner nodes, through the local API) and publishes
    /// them on the bus one after another.
    /// </summary>
    public class EventReceiver : IEventReceiver
    {
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly Channel<EventMessage> _queue = Channel.CreateUnbounded<EventMessage>();
        private readonly ITemplatedEventBus<EventMessage> _bus;

        public EventReceiver(ITemplatedEventBus<EventMessage> bus)
        {
            _bus = bus;
            Task.Run(ProcessQueueAsync);
        }

        public ValueTask PushExternalEvent(EventMessage eventMessage) => _queue.Writer.WriteAsync(eventMessage);

        private async Task ProcessQueueAsync()
        {
            await foreach (var message in _queue.Reader.ReadAllAsync())
            {
                try
                {
                    await _bus.PublishAsync(message.EventKey, message);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, $"External event handling failed. [EventKey: {message.EventKey}, SourceId: {message.SourceId}]");
                }
            }
        }
    }
}
