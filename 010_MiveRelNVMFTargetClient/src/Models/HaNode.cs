/*
 * Describes the nodes of an HA device as read from JSON. Each node has a type, an NQN, a replica,
 * an active flag and the transport channels it can be reached on.
 */
using System.Runtime.Serialization;
using Spdk.Client.Models.Enums;


namespace Spdk.Client.Models;

[DataContract]
public class NodeChannel
{
    [DataMember(Name = "transport")] public TransportTypeEnum Transport { get; set; }

    [DataMember(Name = "address")] public string IpAddress { get; set; }
}

[DataContract]
public class HANode
{
    /// <summary>
    /// No DataMember, so this is not read from the JSON.
    /// </summary>
    public int Id { get; set; }
    [DataMember(Name = "type")] public NodeTypeEnum Type { get; set; }
    [DataMember(Name = "nqn")] public string NQN { get; set; }
    [DataMember(Name = "data_replica")] public string Replica { get; set; }
    [DataMember(Name = "active")] public bool Active { get; set; }
    [DataMember(Name = "channels")] public NodeChannel[] Channels { get; set; }
}
