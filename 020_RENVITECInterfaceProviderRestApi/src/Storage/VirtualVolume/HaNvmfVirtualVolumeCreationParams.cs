/*
 * Request shape for creating an HA NVMF virtual volume. The volume name, target name and transport
 * are given once at the top level, followed by one NvmfHaPartnerConfig per node in the Nodes
 * array.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoHaNvmfVirtualVolumeCreationParams.
/// </summary>
[DataContract, Serializable]
public class HaNvmfVirtualVolumeCreationParams
{
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "targetName")]
    public string TargetName { get; set; }

    [DataMember(Name = "transportType")]
    public TransportType TransportType { get; set; }

    [DataMember(Name = "nodes")]
    public NvmfHaPartnerConfig[] Nodes { get; set; }
}
