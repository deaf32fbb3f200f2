/*
 * One storage node to validate, sent as a list inside ValidateVMFSStorageNodeParams.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoStorageNodeValidationInfo.
/// </summary>
[DataContract, Serializable]
public class StorageNodeValidationInfo
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "haType")]
    public EditStorageNodeType HaType { get; set; }

    /// <summary>
    /// Any sequence is accepted here; the value is null when the field is omitted.
    /// </summary>
    [DataMember(Name = "haCommunicationChannels")]
    public IEnumerable<HaCommunicationChannel> HaCommunicationChannels { get; set; }
}
