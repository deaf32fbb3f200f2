/*
 * Outcome of a connectivity fix: Success or Failure written as a string, with a list of messages;
 * an unset Result reads as Success (0).
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoFixConnectivityInfo.
/// </summary>
[DataContract, Serializable]
public class FixConnectivityInfo
{
    [DataMember(Name = "result")]
    public FixConnectivityInfoResult Result { get; set; }

    [DataMember(Name = "messages")]
    public List<string> Messages { get; set; }
}
