/*
 * Task record as exposed by the REST API: timing, status and cancellation flag, plus nested
 * metadata, progress and result objects. TaskPlainModel reads these to build its flat form.
 */
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using LanroLia.Utils.JsonConverters;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Task
{
    public class Task : ModelObject
    {
        /// <summary>
        /// JsonProperty("id") binds the constructor parameter to the JSON id field, so
        /// deserialization can hand it to the base identity.
        /// </summary>
        public Task([JsonProperty("id")] string uid) : base(uid)
        {
        }

        [DataMember (Name ="display_name")]
        public string DisplayName { get; set; }

        [DataMember (Name ="start_time"),JsonConverter(typeof(JsonDateTimeConverter))]
        public DateTime StartTime { get; set; }

        [DataMember (Name = "finish_time"), JsonConverter(typeof(JsonDateTimeConverter))]
        public DateTime? FinishTime { get; set; }

        [DataMember (Name ="duration")]
        public double Duration { get; set; }

        [DataMember (Name ="status")]
        public string Status { get; set; }

        [DataMember (Name ="is_cancellation_requested")]
        public bool IsCancellationRequested { get; set; }

        [DataMember (Name ="meta_data")]
        public TaskMetadata Metadata { get; set; }

        /// <summary>
        /// Typed as object. TaskPlainModel extracts percentage and operation only when the value is
        /// a TaskProgress.
        /// </summary>
        [DataMember (Name ="progress")]
        public object Progress { get; set; }

        [DataMember (Name ="result")]
        public TaskResult Result { get; set; }

        [DataMember (Name ="parent_task")]
        public object ParentTask { get; set; }

        [DataMember (Name ="sub_tasks")]
        public object SubTasks { get; set; }

        /// <summary>
        /// No explicit name is given, so this is serialized under the member name Name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }
    }
}
