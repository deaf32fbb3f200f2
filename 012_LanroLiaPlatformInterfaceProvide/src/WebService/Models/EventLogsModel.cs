/*
 * Wraps one EventModel and exposes its fields as read-only properties, so the JSON for an event
 * log entry comes from the model each time it is serialized. The constructor is the only place
 * state is written: it keeps the model and copies its creation time into both date fields. Most
 * properties carry a DataMember name and order for the wire format and a VisibleMember key that
 * PropertyNameConverter looks up to label UI columns. EventId, EventObjectType, SeverityType, the
 * date range, HostName, EventSourceName and EventType have no VisibleMember key, so
 * ConvertPropertyName logs an error and returns "" for them.
 */
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using LanroLia.Common.DTO.Events;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;
using LanroLia.Utils.JsonConverters;
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models
{
    [DataContract(Name = "EventLogs")]
    [ElementKey]
    [JsonConverter(typeof(CustomPropertyConverter))]
    public class EventLogsModel : ModelObjectIdentity
    {
        #region Constructors

        /// <summary>
        /// A null eventModel throws NullReferenceException while evaluating eventModel.Id, before
        /// the constructor body runs.
        /// </summary>
        public EventLogsModel(EventModel eventModel)
            : base(eventModel.Id)
        {
            _eventModel = eventModel;
            // The chained assignment writes CreationTime into both DateStart and DateEnd, so for
            // an event created at 10:00 both date_start and date_end report 10:00, whatever the
            // model held before.
            _eventModel.DateStart = eventModel.DateEnd = _eventModel.CreationTime;
        }

        #endregion Constructors

        #region Public Properties

        [VisibleMember("IDS_EVENT_SEVERITY")]
        [DataMember(Name = "severity", Order = 0)]
        public string Severity
        {
            get { return _eventModel.Severity; }
        }

        [VisibleMember("IDS_EVENT_SOURCE")]
        [DataMember(Name = "source", Order = 1)]
        public string EventSource
        {
            get
            {
                // Null and empty both fall through to "", so source is never serialized as null.
                if (!string.IsNullOrEmpty(_eventModel.EventSource))
                    return _eventModel.EventSource;
                return "";
            }
        }

        [JsonConverter(typeof(JsonDateTimeConverter))]
        [VisibleMember("IDS_EVENT_DATETIME")]
        [DataMember(Name = "creation_time_utc", Order = 2)]
        public DateTime CreationTime
        {
            get
            {
                return _eventModel.CreationTime;
            }
        }

        [VisibleMember("IDS_EVENT_MESSAGE")]
        [DataMember(Name = "message", Order = 4)]
        public string Message
        {
            get { return _eventModel.Message; }
        }

        [VisibleMember("IDS_EVENT_RECORDID", IsVisible = false)]
        [DataMember(Name = "record_id", Order = 5)]
        public Int64 RecordId
        {
            get { return _eventModel.RecordId; }
        }

        [VisibleMember("IDS_EVENT_PROVIDERNAME")]
        [DataMember(Name = "provider_name", Order = 6)]
        public string Provider
        {
            // Yields null when the model has no Provider, rather than throwing.
            get { return _eventModel.Provider?.Name; }
        }

        [VisibleMember("IDS_EVENT_ENTITY_NAME")]
        [DataMember(Name = "entity_name", Order = 7)]
        public string EntityName
        {
            get { 
                if(!string.IsNullOrEmpty(_eventModel.EntityName))
                    return _eventModel.EntityName;
                return "not implemented";
            }
        }



        [DataMember(Name = "event_id", Order = 11)]
        public string EventId
        {
            get
            {
                return _eventModel.EventId;
            }
        }

        /// <summary>
        /// Has no DataMember attribute, so data-contract serialization leaves it out.
        /// </summary>
        public string EventCode
        {
            get
            {
                return _eventModel.EventCode;
            }
        }

        /// <summary>
        /// Null when the model has no Security; like EventCode it has no DataMember attribute.
        /// </summary>
        public string Security
        {
            get
            {
                return _eventModel.Security?.CallerName;
            }
        }

        [DataMember(Name = "type")]
        public string EventObjectType
        {
            get { return _eventModel.EventObjectType; }
        }

        [DataMember(Name = "severity_type")]
        public ELogEventSeverity SeverityType
        {
            get
            {
                return _eventModel.EventSeverity;
            }
        }


        [DataMember(Name = "date_start")]
        [JsonConverter(typeof(JsonDateTimeConverter))]
        public DateTime DateStart
        {
            get
            {
                return _eventModel.DateStart;
            }
        }

        [DataMember(Name = "date_end")]
        [JsonConverter(typeof(JsonDateTimeConverter))]
        public DateTime DateEnd
        {
            get
            {
                return _eventModel.DateEnd;
            }
        }

        [DataMember(Name = "host_name")]
        public string HostName
        {
            get
            {
                return _eventModel.HostName;
            }
        }

        [DataMember(Name = "event_source_name")]
        public string EventSourceName
        {
            get
            {
                return _eventModel.EventSourceName;
            }
        }

        [DataMember(Name="event_type")]
        public EventType EventType 
        {
            get
            {
                return _eventModel.EventType;
            }
        }
        #endregion Public Properties

        #region Private Fields

        /// <summary>
        /// Every getter reads this field at call time rather than a value captured in the
        /// constructor.
        /// </summary>
        private readonly EventModel _eventModel;

        #endregion Private Fields
    }
}
