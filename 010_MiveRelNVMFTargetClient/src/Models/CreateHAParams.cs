/*
 * Arguments for bdev_create_ha.sh. CreateHA passes them in the script's order and then looks up
 * the new device by HA_Name.
 */
using Spdk.Client.Models.Enums;

namespace Spdk.Client.Models;

public class CreateHAParams : CreateBDevParams
{
    public string HA_Name { get; set; }
    public string HeaderPath { get; set; }
    public int DeviceId { get; set; }
    public int LocalNodeId { get; set; }
    public string LocalStorage { get; set; }
    public string NQN { get; set; }
    public NodeTypeEnum Type { get; set; }
    public string LocalIp { get; set; }
    public string PartnerIp { get; set; }
    public int RemoteNodeId { get; set; }
}
