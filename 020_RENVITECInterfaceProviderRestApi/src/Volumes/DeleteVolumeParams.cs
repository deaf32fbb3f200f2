/*
 * Request body that lists the volumes to delete, both as plain IDs and as VolumeInfoModel entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

[DataContract, Serializable]
public class DeleteVolumeParams
{
    [DataMember(Name = "volumeIds")]
    public List<string> VolumeIds { get; set; }

    [DataMember(Name = "volumes")]
    public List<VolumeInfoModel> Volumes { get; set; }
}
