/*
 * Reports the id of an asynchronously started operation, using the same value as both base
 * identity and task_id.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models
{
    public class AsyncOperationResult : ModelObject
    {
        public AsyncOperationResult(string uid) : base(uid)
        {
            TaskId = uid;
        }

        [DataMember(Name = "task_id")]
        public string TaskId { get; set; }
    }
}
