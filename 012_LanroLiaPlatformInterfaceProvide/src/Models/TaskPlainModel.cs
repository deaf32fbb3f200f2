/*
 * Flattens a REST API Task into one serializable model with no nested objects. The parameterless
 * constructor serves JSON deserialization, while the Task constructor copies each field and lifts
 * metadata, progress and result values to top-level properties. Missing parts get defaults: empty
 * strings, 0, null, or sentinel values.
 */
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Common.Attributes;
using LanroLia.Utils.JsonConverters;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Models
{
    [DataContract(Name = "TaskPlainModel")]
    [ElementKey]
    public class TaskPlainModel : ModelObject
    {
        /// <summary>
        /// Left empty so a JSON deserializer can create the instance and then fill the settable
        /// properties.
        /// </summary>
        [JsonConstructor]
        public TaskPlainModel()
        {}

        /// <summary>
        /// task itself must not be null, since task.Id is read before any check. Only Metadata,
        /// Progress and Result are allowed to be absent.
        /// </summary>
        public TaskPlainModel(RENVITEC.InterfaceProvider.Rest.Api.Models.Task.Task task) : base(task.Id)
        {
            DisplayName = task.DisplayName;
            StartTime = task.StartTime;
            FinishTime = task.FinishTime;
            Duration = task.Duration;
            Status = task.Status;
            IsCancellationRequested = task.IsCancellationRequested;
            // Each metadata value becomes an empty string when Metadata or the value itself is
            // null, so these properties are never null.
            CallerId = task.Metadata?.CallerId ?? string.Empty;;
            CallerName = task.Metadata?.CallerName ?? string.Empty;
            ActionType = task.Metadata?.ActionType ?? string.Empty;
            EntityId = task.Metadata?.EntityId ?? string.Empty;
            EntityType = task.Metadata?.EntityType ?? string.Empty;
            EntityName = task.Metadata?.EntityName ?? string.Empty;
            SourceType = task.Metadata?.SourceType ?? string.Empty;
            // Only a TaskProgress, or a subclass such as EstimatedTaskProgress, supplies the
            // percentage. Otherwise uint.MaxValue is cast, which gives -1 in the default unchecked
            // context. For example, PercentComplete 42 gives 42.
            PercentComplete = (int)((task.Progress as TaskProgress)?.PercentComplete ?? uint.MaxValue);
            // Falls back to Status when there is no TaskProgress or its CurrentOperation is null.
            CurrentOperation = (task.Progress as TaskProgress)?.CurrentOperation ?? task.Status;
            // Keeps the original progress object whatever its type, alongside the extracted values
            // above.
            Progress = task.Progress;
            // StatusCode is 0 and ResultValue is null when the task has no Result.
            StatusCode = task.Result?.StatusCode ?? 0;
            Message = task.Result?.Message ?? string.Empty;
            DetailedMessage = task.Result?.DetailedMessage ?? string.Empty;
            ParentTask = task.ParentTask;
            SubTasks = task.SubTasks;
            ResultValue = task.Result?.Value;
        }

        [DataMember(Name = "display_name", Order = 1), VisibleMember("IDS_TASK_DISPLAY_NAME")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Read-only and always equal to the base Id, so it is emitted as task_id but has no setter
        /// to receive it.
        /// </summary>
        [DataMember(Name = "task_id", Order = 2)]
        public string TaskId { get { return Id; } }

        [DataMember(Name = "entity_type", Order = 3), VisibleMember("IDS_TASK_ENTITY_TYPE")]
        public string EntityType { get; set; }

        [DataMember(Name = "entity_name", Order = 4), VisibleMember("IDS_TASK_ENTITY_NAME")]
        public string EntityName { get; set; }

        [DataMember(Name = "caller_name", Order = 5), VisibleMember("IDS_TASK_CALLER_NAME")]
        public string CallerName { get; set; }

        [DataMember(Name = "status", Order = 6), VisibleMember("IDS_TASK_STATUS")]
        public string Status { get; set; }

        [DataMember(Name = "start_time", Order = 7), JsonConverter(typeof(JsonDateTimeConverter)), VisibleMember("IDS_TASK_START_TIME")]
        public DateTime StartTime { get; set; }

        [DataMember(Name = "finish_time", Order = 8), JsonConverter(typeof(JsonDateTimeConverter)), VisibleMember("IDS_TASK_FINISH_TIME")]
        public DateTime? FinishTime { get; set; }

        /// <summary>
        /// Order 0 places action_type ahead of display_name (Order 1) among the ordered members.
        /// </summary>
        [DataMember(Name = "action_type", Order = 0)]
        public string ActionType { get; set; }

        [DataMember(Name = "duration")]
        public double Duration { get; set; }

        [DataMember(Name = "is_cancellation_requested")]
        public bool IsCancellationRequested { get; set; }

        [DataMember(Name = "caller_id")]
        public string CallerId { get; set; }

        [DataMember(Name = "entity_id")]
        public string EntityId { get; set; }

        [DataMember(Name = "percent_complete")]
        public int PercentComplete { get; set; }

        [DataMember(Name = "current_operation")]
        public string CurrentOperation { get; set; }

        [DataMember(Name = "progress")]
        public object Progress { get; set; }

        [DataMember(Name = "status_code")]
        public ulong StatusCode { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "detailed_message")]
        public string DetailedMessage { get; set; }

        [DataMember(Name = "parent_task")]
        public object ParentTask { get; set; }

        [DataMember(Name = "sub_tasks")]
        public object SubTasks { get; set; }

        [DataMember(Name = "result_value")]
        public object ResultValue { get; set; }

        [DataMember(Name = "source_type")]
        public string SourceType { get; set; }
    }
}
