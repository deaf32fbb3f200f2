/*
 * Pairs a validation outcome with the transaction and node ids that it inherits from Transaction.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoNetworkValidationPreparingResult.
/// </summary>
[DataContract, Serializable]
public class NetworkValidationPreparingResult : Transaction
{
    /// <summary>
    /// Holds the state and message of the check.
    /// </summary>
    [DataMember(Name = "validationResult")]
    public NetworkValidationResult ValidationResult { get; set; }
}
