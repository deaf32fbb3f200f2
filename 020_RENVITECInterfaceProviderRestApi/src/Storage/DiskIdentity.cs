using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// A disk named by its node and name (DtoDiskIdentity).
/// </summary>
[DataContract, Serializable]
public class DiskIdentity
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "diskName")]
    public string DiskName { get; set; }
}
