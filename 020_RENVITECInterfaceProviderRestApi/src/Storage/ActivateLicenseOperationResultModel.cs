/*
 * Result of a license activation: a success flag, a detailed result and a message.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoActivateLicenseOperationResult.
/// </summary>
[DataContract, Serializable]
public class ActivateLicenseOperationResultModel : ModelObject
{
    /// <summary>
    /// The short answer; DetailedResult and Message give more.
    /// </summary>
    [DataMember(Name = "success")]
    public bool Success { get; set; }

    /// <summary>
    /// Further result data as a DetailedResult value.
    /// </summary>
    [DataMember(Name = "detailedResult")]
    public DetailedResult DetailedResult { get; set; }

    [DataMember(Name = "message")]
    public string Message { get; set; }
}
