using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// Outcome of validating the nodes of an HA configuration (DtoValidateNodesResult).
/// </summary>
[DataContract, Serializable]
public class ValidateNodesResult
{
    [DataMember(Name = "state")]
    public string State { get; set; }

    [DataMember(Name = "message")]
    public string Message { get; set; }
}
