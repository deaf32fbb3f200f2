/*
 * Flattens a task from the REST API models into a plain record of settable properties for a task
 * list. The mapping constructor copies and defaults values from the task, and the parameterless
 * constructor lets JSON deserialization build an empty instance and fill it through the setters.
 * EntityType, Message and ResultValue are never set by the mapping constructor and stay null
 * unless a caller assigns them.
 */
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;
using LanroLia.Utils.JsonConverters;
using System;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models
{
    [DataContract(Name = "TaskPlainMainInfo")]
    [ElementKey]
    public class TaskPlainMainInfo : ModelObject
    {
        #region Constructors

        /// <summary>
        /// A null task throws NullReferenceException at task.Id.
        /// </summary>
        public TaskPlainMainInfo(RENVITEC.InterfaceProvider.Rest.Api.Models.Task.Task task)
            : base(task.Id)
        {
            DisplayName = task.DisplayName;
            StartTime = task.StartTime;
            FinishTime = task.FinishTime;
            // When Progress is null or not a TaskProgress, uint.MaxValue is used, and in the
            // default unchecked context casting it to int gives -1; a real value such as 42 passes
            // through as 42.
            PercentComplete = (int)((task.Progress as TaskProgress)?.PercentComplete ?? uint.MaxValue);
            // A task with no Result reports status code 0.
            StatusCode = task.Result?.StatusCode ?? 0;
            Status = task.Status;
            // Missing metadata yields empty strings, not null, for entity, caller and action type.
            EntityName = task.Metadata?.EntityName ?? string.Empty;
            CallerName = task.Metadata?.CallerName ?? string.Empty;
            ActionType = task.Metadata?.ActionType ?? string.Empty;
        }

        [JsonConstructor]
        public TaskPlainMainInfo() { }
        #endregion Constructors

        #region Public Properties

        [VisibleMember("IDS_TASK_DISPLAY_NAME")]
        [DataMember(Name = "display_name", Order = 1)]
        public string DisplayName { set; get; }

        /// <summary>
        /// Read-only mirror of the base Id, so it has no setter for deserialization to fill.
        /// </summary>
        [DataMember(Name = "task_id", Order = 2)]
        public string TaskId { get { return Id; } }

        [VisibleMember("IDS_TASK_ENTITY_TYPE")]
        [DataMember(Name = "entity_type", Order = 3)]
        public string EntityType { get; set; }

        [VisibleMember("IDS_TASK_ENTITY_NAME")]
        [DataMember(Name = "entity_name", Order = 4)]
        public string EntityName { get; set; }

        [VisibleMember("IDS_TASK_CALLER_NAME")]
        [DataMember(Name = "caller_name", Order = 5)]
        public string CallerName { get; set; }

        [VisibleMember("IDS_TASK_STATUS")]
        [DataMember(Name = "status", Order = 5)]
        public string Status { get; set; }

        [JsonConverter(typeof(JsonDateTimeConverter))]
        [VisibleMember("IDS_TASK_START_TIME")]
        [DataMember(Name = "start_time", Order = 6)]
        public DateTime StartTime { get; set; }

        [JsonConverter(typeof(JsonDateTimeConverter))]
        [VisibleMember("IDS_TASK_FINISH_TIME")]
        [DataMember(Name = "finish_time", Order = 7)]
        public DateTime? FinishTime { get; set; }

        [DataMember(Name = "action_type")]
        public string ActionType { get; set; }

        [DataMember(Name = "percent_complete")]
        public int PercentComplete { set; get; }

        [DataMember(Name = "status_code")]
        public ulong StatusCode { set; get; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "result_value")]
        public object ResultValue { set; get; }

        #endregion Public Properties
    }
}
