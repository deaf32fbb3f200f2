/*
 * Pairs a validation state with an optional message, built through two static factories.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.HA;

[DataContract]
public class DtoNetworkValidationResult
{
	[DataMember(Name = "result")]
    public DtoNetworkValidationState Result { get; set; }

    [DataMember(Name = "message")]
    public string Message { get; set; }
    
    /// <summary>
    /// Sets no message, so Message stays null.
    /// </summary>
    public static DtoNetworkValidationResult Valid()
    {
        return new DtoNetworkValidationResult() { Result = DtoNetworkValidationState.Valid };
    }

    /// <summary>
    /// Copies any state it is given, including Valid, without checking it.
    /// </summary>
    public static DtoNetworkValidationResult Misconfigured(DtoNetworkValidationState validationResult, string message)
    {
        return new DtoNetworkValidationResult() { Result = validationResult, Message = message };
    }
}
