using System.Threading.Tasks;

namespace LanroLia.Storage.Management.EventsBus
{
    /// <summary>
    /// Entry point for events coming from outside the process; returns once the message is queued,
    /// before it is processed.
    /// </summary>
    public interface IEventReceiver
    {
        /// <summary>
        /// Enqueues an external event to be processed by the MessageQueueProcessor.
        /// via the local LanroLia API.
        /// </summary>
        public ValueTask PushExternalEvent(EventMessage eventMessage);
    }
}
