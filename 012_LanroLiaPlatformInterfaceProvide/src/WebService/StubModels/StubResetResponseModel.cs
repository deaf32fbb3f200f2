/*
 * Reset operation response carrying a success flag and a message, serialized as operationSuccess
 * and message.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.StubModels;

[DataContract]
public class StubResetResponseModel
{
    [DataMember(Name = "operationSuccess")]
    public bool OperationSuccess { get; set; }

    [DataMember(Name = "message")]
    public string Message { get; set; }
}
