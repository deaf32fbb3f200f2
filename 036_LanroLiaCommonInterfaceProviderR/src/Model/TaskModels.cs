using System;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace LanroLia.Common.InterfaceProvider.Rest.Model
{
    /// <summary>
    /// A platform task as the REST providers return it.
    /// </summary>
    [DataContract]
    public class TaskModel : ModelObject
    {
        public TaskModel(string uid) : base(uid)
        {
        }

        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "start_time")]
        public DateTime StartTime { get; set; }

        [DataMember(Name = "finish_time")]
        public DateTime? FinishTime { get; set; }

        /// <summary>
        /// Seconds.
        /// </summary>
        [DataMember(Name = "duration")]
        public double Duration { get; set; }

        [DataMember(Name = "is_cancellation_requested")]
        public bool IsCancellationRequested { get; set; }

        [DataMember(Name = "progress")]
        public object Progress { get; set; }

        [DataMember(Name = "result")]
        public object Result { get; set; }
    }

    /// <summary>
    /// The operation result a task ended with.
    /// </summary>
    [DataContract]
    public class TaskResultModel : ModelBase
    {
        [DataMember(Name = "status_code")]
        public int StatusCode { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "detailed_message")]
        public string DetailedMessage { get; set; }
    }

    /// <summary>
    /// How far a task has got.
    /// </summary>
    [DataContract]
    public class TaskProgressModel : ModelBase
    {
        [DataMember(Name = "percent")]
        public uint Percent { get; set; }

        [DataMember(Name = "current_operation")]
        public string CurrentOperation { get; set; }
    }

    /// <summary>
    /// One line of the task log: which task ended how.
    /// </summary>
    [DataContract]
    public class TaskLogModel : ModelBase
    {
        [DataMember(Name = "task_id")]
        public string TaskId { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "time")]
        public DateTime Time { get; set; }
    }
}
