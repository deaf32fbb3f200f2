/*
 * Gives a full HA channel endpoint: channel type, transport, IP, port, adapter name, mask, MTU and
 * owning node id. Both enums travel as names, for example "Sync" and "TCP".
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoPartnerHaChannelConfig.
/// </summary>
[DataContract, Serializable]
public class PartnerHaChannelConfig
{
    [DataMember(Name = "type")]
    public HaChannelType Type { get; set; }

    [DataMember(Name = "transportType")]
    public TransportType TransportType { get; set; }

    [DataMember(Name = "ip")]
    public string Ip { get; set; }

    /// <summary>
    /// Port is not nullable, so an omitted "port" deserializes as 0, unlike TargetAddress.Port.
    /// </summary>
    [DataMember(Name = "port")]
    public int Port { get; set; }

    [DataMember(Name = "adapterName")]
    public string AdapterName { get; set; }

    [DataMember(Name = "mask")]
    public string Mask { get; set; }

    [DataMember(Name = "mtu")]
    public int Mtu { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
