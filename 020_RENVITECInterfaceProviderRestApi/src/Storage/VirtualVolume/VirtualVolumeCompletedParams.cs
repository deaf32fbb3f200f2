/*
 * Reports how a volume creation went on one node: volume name and target, node id, a success flag
 * and a DeleteVolume flag. Both flags are plain bools, so omitted fields read as false.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// Request body completing a registered iSCSI HA creation task (DtoVirualVolumeCompletedParams).
/// </summary>
[DataContract, Serializable]
public class VirtualVolumeCompletedParams
{
    [DataMember(Name = "volumeName")]
    public string VolumeName { get; set; }

    [DataMember(Name = "volumeTarget")]
    public string VolumeTarget { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "isSuccess")]
    public bool IsSuccess { get; set; }

    [DataMember(Name = "deleteVolume")]
    public bool DeleteVolume { get; set; }
}
