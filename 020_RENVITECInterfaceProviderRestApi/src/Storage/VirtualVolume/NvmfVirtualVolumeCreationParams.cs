/*
 * Request shape for an NVMF virtual volume: name, target name, volume id and transport, plus one
 * VirtualVolumeNode with the node and its target addresses. The transport is sent under the JSON
 * field "transport", not "transportType" as in the HA types.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoNvmfVirtualVolumeCreationParams.
/// </summary>
[DataContract, Serializable]
public class NvmfVirtualVolumeCreationParams
{
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "targetName")]
    public string TargetName { get; set; }

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }

    [DataMember(Name = "transport")]
    public TransportType Transport { get; set; }

    [DataMember(Name = "nodeConfig")]
    public VirtualVolumeNode NodeConfig { get; set; }
}
