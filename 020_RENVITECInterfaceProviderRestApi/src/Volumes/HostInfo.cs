/*
 * Host identity for the REST layer, which DatastoreCreateValidationModel carries.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoHostInfo.
/// </summary>
[DataContract, Serializable]
public class HostInfo
{
    [DataMember(Name = "ip")]
    public string Ip { get; set; }

    [DataMember(Name = "fqdn")]
    public string Fqdn { get; set; }

    /// <summary>
    /// The property name is lower-case, but the wire name is altIp either way.
    /// </summary>
    [DataMember(Name = "altIp")]
    public string[] altIp { get; set; }
}
