/*
 * Carries one estimate of resync time, in seconds as a long, under estimatedTimeSec.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    public class ResyncStatus
    {
        [DataMember(Name = "estimatedTimeSec")]
        public long EstimatedTimeSec { get; set; }
    }
}
