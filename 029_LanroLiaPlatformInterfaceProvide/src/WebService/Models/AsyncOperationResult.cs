/*
 * Constructor passes the uid to the ModelObject base and also copies it into TaskId, serialized as
 * task_id.
 */
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models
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
