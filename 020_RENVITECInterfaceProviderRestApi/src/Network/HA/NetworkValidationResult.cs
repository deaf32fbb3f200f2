/*
 * Holds one network check outcome as a state value plus free text.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoNetworkValidationResult.
/// </summary>
[DataContract, Serializable]
public class NetworkValidationResult : LanroLia.Common.Data.Model.ModelBase
{
    /// <summary>
    /// Valid is 0; any other value names a specific problem.
    /// </summary>
    [DataMember(Name = "result")]
    public NetworkValidationState Result { get; set; }

    /// <summary>
    /// Text that goes with Result.
    /// </summary>
    [DataMember(Name = "message")]
    public string Message { get; set; }
}
