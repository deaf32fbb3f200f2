using System;
using System.Runtime.Serialization;
using LanroLia.Common;
using LanroLia.Common.Data.Model;
using LanroLia.Common.DTO.Events;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Utils.JsonConverters;
using Newtonsoft.Json;
using System.Linq;

using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models
{
    /// <summary>
    /// Class EventProvider.
    /// </summary>
    [DataContract(Name = "EventProvider")]
    public class EventProvider 
    {
        public EventProvider(string id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Gets or sets the name of the provider.
        /// </summary>
        /// <value>The name of the provider.</value>
        [DataMember(Name = "name"), VisibleMember("IDS_EVENT_PROVIDERNAME")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the provider ID.
        /// </summary>
        /// <value>The provider ID.</value>
        [DataMember(Name = "id"), VisibleMember("IDS_EVENT_PROVIDERID")]
        public string Id { get; set; }
    }

    /// <summary>
    /// Class EventSecurity.
    /// EventInfo Security module
    /// </summary>
    [DataContract(Name = "EventSecurity")]
    public class EventSecurity
    {
        public EventSecurity(string callerId, string callerName)
        {
            CallerId = callerId;
            CallerName = callerName;
        }

        /// <summary>
        /// Gets or sets the user identifier this alert relates to.
        /// </summary>
        /// <value>The caller identifier.</value>
        [DataMember(Name = "caller_id"), VisibleMember("IDS_EVENT_CALLERID")]
        public string CallerId { get; set; }

        /// <summary>
        /// Gets or sets the name of the user this alert relates to.
        /// </summary>
        /// <value>The name of the caller.</value>
        [DataMember(Name = "caller_name"), VisibleMember("IDS_EVENT_CALLERNAME")]
        public string CallerName { get; set; }
    }

    /// <summary>
    /// Serialized through CustomPropertyConverter, so only DataMember properties are written.
    /// Public fields such as DateStart, DateEnd and HostName are left out, and Security has no
    /// DataMember.
    /// </summary>
    [DataContract(Name = "Event")]
    [JsonConverter(typeof(CustomPropertyConverter))]
    public class EventModel : ModelObjectIdentity
    {
        /// <summary>
        /// A null DTO or event leaves only the id set; every other member keeps its default.
        /// </summary>
        public EventModel(DtoEventInfo dtoEventInfo) 
            :this(dtoEventInfo?.Uid)
        {
            if (dtoEventInfo == null || dtoEventInfo.Event == null)
            {
                return;
            }
            // A non-numeric uid quietly gives record id 0.
            long.TryParse(dtoEventInfo.Uid, out long longval);
            RecordId = longval;
            EventSeverity = dtoEventInfo.Event.Severity;
            EventCode = dtoEventInfo.Event.EventCode.ToString();
            // Stored as local time although the member name says UTC; the converter writes it back
            // as UTC.
            CreationTime = dtoEventInfo.Event.DateUtc.ToLocalTime();
            // Joins the values of parameters whose names start with "param", separated by spaces;
            // for example "a" and "b" give "a b". With no such parameters DefaultIfEmpty makes the
            // message null, and a null parameter list also gives null.
            Message = dtoEventInfo.Event.Parameters?.Where(p => p.Name.StartsWith("param"))
                .Select(p => p.Value).DefaultIfEmpty().Aggregate((prev, curr) => $"{prev} {curr}");
            Security = new EventSecurity(dtoEventInfo.ResolveStatus?.CallerUid, dtoEventInfo.ResolveStatus?.CallerName);
            // The provider name comes from the "entity_type_info" parameter and may be null.
            Provider = new EventProvider(dtoEventInfo.Event.SourceIdentity?.Uid,
                dtoEventInfo.Event.Parameters?.FirstOrDefault(p => p.Name.Equals("entity_type_info"))?.Value);
            EventObjectType = dtoEventInfo.Event.Parameters?.FirstOrDefault(p => p.Name.Equals("type_info"))?.Value;
            EntityName = dtoEventInfo.Event.Parameters?.FirstOrDefault(p => p.Name.Equals("entity_name"))?.Value;
            EventSource = dtoEventInfo.Event.Parameters?.FirstOrDefault(p => p.Name.Equals("SourceType"))?.Value;
            NodeId = dtoEventInfo.Event.Parameters?.FirstOrDefault(p => p.Name.Equals("node_id"))?.Value;
            NodeName = dtoEventInfo.Event.Parameters?.FirstOrDefault(p => p.Name.Equals("node_name"))?.Value;
        }


        [JsonConstructor]
        public EventModel([JsonProperty("id")] string uid) : base(uid) { }

        /// <summary>
        /// Gets or sets the alert timestamp.
        /// </summary>
        /// <value>The date start.</value>
        [DataMember(Name = "date_start"), JsonConverter(typeof(JsonDateTimeConverter))]
        public DateTime DateStart;

        /// <summary>
        /// Gets or sets the alert end timestamp.
        /// </summary>
        /// <value>The date end.</value>
        [DataMember(Name = "date_end"), JsonConverter(typeof(JsonDateTimeConverter))]
        public DateTime DateEnd;

        /// <summary>
        /// Gets or sets the alert host-name.
        /// </summary>
        /// <value>The name of the host.</value>
        [DataMember(Name = "host_name")]
        public string HostName;

        /// <summary>
        /// Record identifier (long).
        /// </summary>
        [DataMember(Name = "record_id", Order = 0), VisibleMember("IDS_EVENT_RECORDID")]
        public long RecordId { get; set; }

        /// <summary>
        /// Event code readable representation.
        /// </summary>
        [DataMember(Name = "event_code", Order = 1), VisibleMember("IDS_EVENT_EVENTCODE")]
        public string EventCode { get; set; }

        /// <summary>
        /// Alert severity.
        /// </summary>
        /// <value>The severity string representation.</value>
        [DataMember(Name = "severity", Order = 2), VisibleMember("IDS_EVENT_SEVERITY")]
        public string Severity => EventSeverity.ToString();

        /// <summary>
        /// Gets or sets the creation time.
        /// </summary>
        [DataMember(Name = "creation_time_utc", Order = 3), JsonConverter(typeof(JsonDateTimeConverter)), VisibleMember("IDS_EVENT_DATETIME")]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        [DataMember(Name = "message", Order = 4), VisibleMember("IDS_EVENT_MESSAGE")]
        public string Message { get; set; }

        /// <summary>
        /// Event identifier.
        /// </summary>
        [DataMember(Name = "event_id", Order = 5)]
        public string EventId { get; set; }

        /// <summary>
        /// Name of an entity.
        /// </summary>
        [DataMember(Name = "entity_name")]
        public string EntityName { get; set; }

        /// <summary>
        /// Gets the source type.
        /// </summary>
        [DataMember(Name = "source")]
        public string EventSource { get; set; }

        /// <summary>
        /// Gets or sets the alert provider.
        /// </summary>
        /// <value>The provider.</value>
        [DataMember(Name = "provider")]
        public EventProvider Provider { get; set; }

        public EventSecurity Security { get; set; }

        [DataMember(Name = "event_source_name")]
        public string EventSourceName { get; set; }

        [DataMember(Name = "type")]
        public string EventObjectType { get; set; }

        [DataMember(Name = "severity_type")]
        public ELogEventSeverity EventSeverity { get; set; }

        [DataMember(Name = "event_type")]
        public EventType EventType { get; set; }

        [DataMember(Name = "node_id")]
        public string NodeId { get; set; }

        [DataMember(Name = "node_name")]
        public string NodeName { get; set; }
    }
}
