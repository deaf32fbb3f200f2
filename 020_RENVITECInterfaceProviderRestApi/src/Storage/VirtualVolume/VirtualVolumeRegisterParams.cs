/*
 * Carries a volume name, target and node id under the JSON names "name", "target" and "nodeId".
 * VirtualVolumeCompletedParams uses "volumeName" and "volumeTarget" for similar fields.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoVirtualVolumeRegisterParams.
/// </summary>
[DataContract, Serializable]
public class VirtualVolumeRegisterParams
{
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "target")]
    public string Target { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
