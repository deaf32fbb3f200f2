/*
 * Outcome of a task: a numeric status code, short and detailed messages, and an untyped value.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Task
{
    public class TaskResult : ModelObject
    {
        [DataMember(Name = "status_code")]
        public ulong StatusCode { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "detailed_message")]
        public string DetailedMessage { get; set; }

        /// <summary>
        /// No explicit name is given, so this is serialized as Value. TaskPlainModel exposes it as
        /// result_value.
        /// </summary>
        [DataMember]
        public object Value { get; set; }
    }
}
