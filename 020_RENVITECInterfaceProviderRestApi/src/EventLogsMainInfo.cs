/*
 * Wraps one EventModel as a read-only row for event log tables, keyed by the model's Id. Every
 * getter reads the held model when called, so a later change to the model shows up in the next
 * serialization. DataMember names and orders fix the JSON field names and column order, and
 * VisibleMember ties each column to its localization key. A null model throws in the constructor,
 * because its Id is read before the field is set.
 */
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using LanroLia.Utils.JsonConverters;
using System;
using System.Runtime.Serialization;

using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models
{
    /// <summary>
    /// The fixed contract name makes NamesManager.GetClassNameKey return "EventLogsMainInfo" for
    /// this type, whatever the class is called.
    /// </summary>
    [DataContract(Name = "EventLogsMainInfo")]
    [ElementKey]
    [JsonConverter(typeof(CustomPropertyConverter))]
    public class EventLogsMainInfo : ModelObjectIdentity
    {
        #region Constructors

        /// <summary>
        /// Reduced event view: source, entity name and type are fixed values, not read from the
        /// model.
        /// </summary>
        public EventLogsMainInfo(EventModel eventModel)
            : base(eventModel.Id)
        {
            // Only the reference is kept, so the row and its caller share one model.
            _eventModel = eventModel;
        }

        #endregion Constructors

        #region Public Properties

        [VisibleMember("IDS_EVENT_SEVERITY")]
        [DataMember(Name = "severity", Order = 0)]
        public string Severity
        {
            get { return _eventModel.Severity; }
        }

        /// <summary>
        /// No member here takes Order 2, so the columns go from source at 1 straight to
        /// creation_time_utc at 3.
        /// </summary>
        [VisibleMember("IDS_EVENT_SOURCE")]
        [DataMember(Name = "source", Order = 1)]
        public string EventSource
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Order starts at 3 here, unlike the full model, so column order differs between the two
        /// views.
        /// </summary>
        [JsonConverter(typeof(JsonDateTimeConverter))]
        [VisibleMember("IDS_EVENT_DATETIME")]
        [DataMember(Name = "creation_time_utc", Order = 3)]
        public DateTime CreationTime
        {
            get
            {
                return _eventModel.CreationTime;
            }
        }

        /// <summary>
        /// This column is flagged not visible, but it still has a DataMember, so record_id is still
        /// written to the JSON.
        /// </summary>
        [VisibleMember("IDS_EVENT_RECORDID", IsVisible = false)]
        [DataMember(Name = "record_id", Order = 4)]
        public Int64 RecordId
        {
            get { return _eventModel.RecordId; }
        }

        [VisibleMember("IDS_EVENT_MESSAGE")]
        [DataMember(Name = "message", Order = 5)]
        public string Message
        {
            get { return _eventModel.Message; }
        }

        [VisibleMember("IDS_EVENT_PROVIDERNAME")]
        [DataMember(Name = "provider_name", Order = 6)]
        public string Provider
        {
            // With no provider the value is null rather than an exception.
            get { return _eventModel.Provider?.Name; }
        }

        [VisibleMember("IDS_EVENT_ENTITY_NAME")]
        [DataMember(Name = "entity_name", Order = 7)]
        public string EntityName
        {
            // Always the placeholder, whatever the event holds.
            get { return "not implemented"; }
        }

        /// <summary>
        /// Has no VisibleMember, so PropertyNameConverter.ConvertPropertyName logs an error for it
        /// and returns an empty key.
        /// </summary>
        [DataMember(Name = "type")]
        public string EventObjectType
        {
            get { return ""; }
        }
        #endregion Public Properties

        #region Private Fields

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private readonly EventModel _eventModel;

        #endregion Private Fields
    }
}
