/*
 * Request body for changing a volume's size on a node. NewSizeBytes is a plain long, so an omitted
 * value becomes 0.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

[DataContract, Serializable]
public class EditVolumeParams
{
    #region Autoproperties

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }

    [DataMember(Name = "newSizeBytes")]
    public long NewSizeBytes { get; set; }

    #endregion

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
