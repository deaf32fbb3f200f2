/*
 * Contents of the "ha_device" JSON object: the device id, its size as text, the local node and the
 * remote nodes.
 */
using System.Runtime.Serialization;

namespace Spdk.Client.Models;

[DataContract]
public class HaDeviceInfo
{
    [DataMember(Name = "id")] public int Id { get; set; }
    [DataMember(Name = "size")] public string Size { get; set; }
    [DataMember(Name = "local_node")] public HANode LocalNode { get; set; }
    [DataMember(Name = "remote_nodes")] public HANode[] RemoteNodes { get; set; }
}
