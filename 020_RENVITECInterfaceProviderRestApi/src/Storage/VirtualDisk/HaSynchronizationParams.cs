/*
 * Carries the node and disk identifiers for an HA synchronization request, each under the
 * camel-case JSON name its DataMember gives.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// REST form of DtoHaSynchronizationParams.
/// </summary>
[DataContract, Serializable]
public class HaSynchronizationParams
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "diskId")]
    public string DiskId { get; set; }
}
