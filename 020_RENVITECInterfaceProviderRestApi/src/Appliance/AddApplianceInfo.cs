/*
 * Reports the outcome of an add: the IPs that were added and messages for failures, so a partly
 * successful add fits in one answer.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoAddApplianceInfo.
/// </summary>
[DataContract, Serializable]
public class AddApplianceInfo
{
    [DataMember(Name = "addedApplianceIps")]
    public List<string> AddedApplianceIps { get; set; }

    [DataMember(Name = "failedMessages")]
    public List<string> FailedMessages { get; set; }
}
