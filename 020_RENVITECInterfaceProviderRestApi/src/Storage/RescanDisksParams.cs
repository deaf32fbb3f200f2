using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// Request body naming the nodes whose disks are rescanned.
/// </summary>
[DataContract, Serializable]
public class RescanDisksParams
{
    [DataMember(Name = "nodesIds")]
    public List<string> NodesIds { get; set; }
}
