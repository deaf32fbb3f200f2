using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;

/// <summary>
/// REST form of DtoUserNodeIdentity.
/// </summary>
[DataContract, Serializable]
public class UserNodeIdentity : UserIdentity
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
