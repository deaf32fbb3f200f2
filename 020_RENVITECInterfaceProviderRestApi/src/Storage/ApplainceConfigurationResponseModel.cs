/*
 * Reply to an appliance configuration request, carrying a success flag and a message.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoApplainceConfigurationResponse.
/// </summary>
[DataContract, Serializable]
public class ApplainceConfigurationResponseModel
{
    /// <summary>
    /// A bool, so a reply built without this value reads false.
    /// </summary>
    [DataMember(Name = "operationSuccess")]
    public bool OperationSuccess { get; set; }

    [DataMember(Name = "message")]
    public string Message { get; set; }
}
