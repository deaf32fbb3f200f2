/*
 * Lists the ids of volumes on one node that are compatible.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoCompatibleVolumes.
/// </summary>
[DataContract, Serializable]
public class CompatibleVolumes
{
    /// <summary>
    /// Node that holds every volume listed in VolumesId.
    /// </summary>
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    /// <summary>
    /// Volume ids as strings; the list is not created here, so it is null unless set.
    /// </summary>
    [DataMember(Name = "volumesId")]
    public List<string> VolumesId { get; set; }
}
