using System.Collections.Generic;
using LanroLia.Common.DTO.Events;

namespace LanroLia.Common.EventLog
{
    public interface IEventReader
    {
        EventInfo GetEvent(string eventId);

        IEnumerable<EventInfo> GetEvents();
    }

    public interface IEventWriter
    {
        void WriteEvent(EventInfo logEvent);
    }

    /// <summary>
    /// Selects events to read.
    /// </summary>
    public class EventQuery
    {
    }

    /// <summary>
    /// The source an event comes from.
    /// </summary>
    public class EventSourceIdentity
    {
        public EventSourceIdentity(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }
    }

    /// <summary>
    /// An event of the event log.
    /// </summary>
    public class EventInfo
    {
        public EventInfo(EventSourceIdentity sourceIdentity)
        {
            SourceIdentity = sourceIdentity;
        }

        /// <summary>
        /// A stored event; a null DTO gives an event with no source.
        /// </summary>
        public EventInfo(DtoEvent dtoEvent)
            : this(dtoEvent?.SourceIdentity == null ? null : new EventSourceIdentity(dtoEvent.SourceIdentity.Uid, dtoEvent.SourceIdentity.Name))
        {
            _dtoEvent = dtoEvent;
        }

        private readonly DtoEvent _dtoEvent;

        public EventSourceIdentity SourceIdentity { get; }

        public string RecordId => _dtoEvent?.Uid;

        public ulong? Code => _dtoEvent?.EventCode;

        public DtoEvent GetDto() => _dtoEvent;
    }

    /// <summary>
    /// Where the platform reads and writes events.
    /// </summary>
    public class EventProvider
    {
        public EventProvider(IEventReader reader, IEventWriter writer)
        {
            Reader = reader;
            Writer = writer;
        }

        public IEventReader Reader { get; }

        public IEventWriter Writer { get; }
    }
}
