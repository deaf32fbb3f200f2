/*
 * Gives one target IP and an optional port. A missing "port" field leaves Port null instead of 0.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoTargetAddress.
/// </summary>
[DataContract, Serializable]
public class TargetAddress
{
    [DataMember(Name = "ip")]
    public string Ip { get; set; }

    [DataMember(Name = "port")]
    public int? Port { get; set; }
}
