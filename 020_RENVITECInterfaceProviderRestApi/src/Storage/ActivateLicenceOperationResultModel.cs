/*
 * Licence activation result returned to clients, with a success flag, a detailed result object and
 * a message, under camelCase contract names.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    public class ActivateLicenceOperationResultModel : ModelObject
    {
        [DataMember(Name = "success")]
        public bool Success { get; set; }
        [DataMember(Name = "detailedResult")]
        public DetailedResult DetailedResult { get; set; }
        [DataMember(Name = "message")]
        public string Message{ get; set; }
    }
}
