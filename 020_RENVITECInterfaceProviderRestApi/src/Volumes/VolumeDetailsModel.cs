/*
 * A volume with its node, id, name and folder names; VolumesInfoModel returns a list of these.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoVolumeDetails.
/// </summary>
[DataContract, Serializable]
public class VolumeDetailsModel
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }

    [DataMember(Name = "volumeName")]
    public string VolumeName { get; set; }

    /// <summary>
    /// Null when not set.
    /// </summary>
    [DataMember(Name = "folders")]
    public string[] Folders { get; set; }
}
