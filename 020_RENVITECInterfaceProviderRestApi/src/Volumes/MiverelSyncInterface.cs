/*
 * Describes one sync interface endpoint of an appliance and whether it is down.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoMiverelInterface.
/// </summary>
[DataContract, Serializable]
public class MiverelSyncInterface
{
    [DataMember(Name = "type")]
    public SyncInterfaceType Type { get; set; }

    [DataMember(Name = "ip")]
    public string Ip { get; set; }

    /// <summary>
    /// A plain int; it is 0 when not set.
    /// </summary>
    [DataMember(Name = "port")]
    public int Port { get; set; }

    [DataMember(Name = "target")]
    public string Target { get; set; }

    [DataMember(Name = "applianceName")]
    public string ApplianceName { get; set; }

    /// <summary>
    /// False when the field is missing from incoming data, so an unreported interface reads as up.
    /// </summary>
    [DataMember(Name = "isDown")]
    public bool IsDown { get; set; }
}
