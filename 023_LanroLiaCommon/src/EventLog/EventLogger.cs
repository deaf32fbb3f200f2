using LanroLia.Common.Command;
using LanroLia.Common.DTO.Events;

namespace LanroLia.Common.EventLog
{
    /// <summary>
    /// A named value written with an event.
    /// </summary>
    public class NamedParameter
    {
        public NamedParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }

    /// <summary>
    /// The named values written with an event.
    /// </summary>
    public class NamedParameters : List<NamedParameter>
    {
    }

    /// <summary>
    /// Writes the events of one source to the event store and reads them back.
    /// </summary>
    public class EventLogger
    {
        private readonly EventSourceIdentity _sourceIdentity;
        private readonly EventsStore _eventsStore;

        public EventLogger(EventSourceIdentity sourceIdentity, EventsStore eventsStore)
        {
            _sourceIdentity = sourceIdentity;
            _eventsStore = eventsStore;
        }

        /// <summary>
        /// Raised after an event is written.
        /// </summary>
        public event Action<WriteEventArgs> OnWriteEvent;

        /// <summary>
        /// Writes an event: the named parameters and the arguments as "param0", "param1", ...
        /// (the parameters the event message is built from).
        /// </summary>
        public void WriteEntry(ulong eventCode, ELogEventSeverity severity, ICommandMetadata metadata,
            NamedParameters namedParameters = null, params object[] localizeArgs)
        {
            var dtoEvent = new DtoEvent
            {
                Uid = Guid.NewGuid().ToString(),
                DateUtc = DateTime.UtcNow,
                EventCode = eventCode,
                Severity = severity,
                SourceIdentity = new DtoEventSourceIdentity(_sourceIdentity.Id, _sourceIdentity.Name)
            };
            if (namedParameters != null)
                dtoEvent.Parameters.AddRange(namedParameters.Select(p => new DtoEventParameter(p.Name, p.Value)));
            if (localizeArgs != null)
                dtoEvent.Parameters.AddRange(localizeArgs.Select((a, i) => new DtoEventParameter("param" + i, a?.ToString())));

            var eventInfo = new EventInfo(dtoEvent);
            _eventsStore.WriteEvent(eventInfo);
            OnWriteEvent?.Invoke(new WriteEventArgs(eventInfo));
        }

        /// <summary>
        /// One page of the stored events, ordered by date.
        /// </summary>
        public DtoCollectionPage<DtoEvent> GetEvents(bool sortByAsc, int pageSize, int pageNumber)
        {
            return _eventsStore.GetEvents(sortByAsc, pageSize, pageNumber);
        }
    }
}
