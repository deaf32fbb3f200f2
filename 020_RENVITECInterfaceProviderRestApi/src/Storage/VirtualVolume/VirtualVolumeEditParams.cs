/*
 * Identifies a volume by node, disk id and name, and gives its new size in bytes. The size is a
 * decimal, so byte counts beyond the long range still fit.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoVirtualVolumeEditParams.
/// </summary>
[DataContract, Serializable]
public class VirtualVolumeEditParams
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "diskId")]
    public string DiskId { get; set; }

    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "newSizeBytes")]
    public decimal NewSizeBytes { get; set; }
}
