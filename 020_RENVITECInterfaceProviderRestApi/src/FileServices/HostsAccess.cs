/*
 * One host access rule: a mode and the hosts it names; the mode reads as None (0) when it is not
 * sent.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoHostsAccess.
/// </summary>
[DataContract, Serializable]
public class HostsAccess
{
    [DataMember(Name = "mode")]
    public HostsAccessMode Mode { get; set; }

    [DataMember(Name = "hosts")]
    public IEnumerable<string> Hosts { get; set; }
}
