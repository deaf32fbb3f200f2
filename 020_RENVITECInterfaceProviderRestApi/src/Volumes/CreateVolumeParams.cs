/*
 * Request body for creating a volume on a node from one or more pools listed by ID. It carries a
 * name, a size in bytes and a VolumeType.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

[DataContract, Serializable]
public class CreateVolumeParams
{
    [DataMember(Name = "poolIds")]
    public List<string> PoolIds { get; set; }

    [DataMember(Name = "name")]
    public string VolumeName { get; set; }

    [DataMember(Name = "sizeBytes")]
    public long VolumeSizeBytes { get; set; }

    [DataMember(Name = "type")]
    public VolumeType VolumeType { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
