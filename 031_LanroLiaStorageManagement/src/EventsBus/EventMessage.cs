using Newtonsoft.Json.Linq;

namespace LanroLia.Storage.Management.EventsBus
{
    public class EventMessage : EventArgs
    {
        public EventMessage(string eventKey, string sourceId, object payload)
        {
            EventKey = eventKey;
            SourceId = sourceId;
            Payload = payload;
        }

        public string EventKey { get; }

        public string SourceId { get; }

        public object Payload { get; }

        /// <summary>
        /// The payload as the given event data type (a JSON payload from outside is converted to it);
        /// null when it is of another type.
        /// </summary>
        public T MapPayload<T>() where T : class
            => Payload as T ?? (Payload as JToken)?.ToObject<T>();
    }
}
