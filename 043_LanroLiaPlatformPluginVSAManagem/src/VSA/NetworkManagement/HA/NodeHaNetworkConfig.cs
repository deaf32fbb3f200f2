/*
 * Copy of an HA network config tagged with the node id it belongs to. The constructor copies only
 * adapter name, IP, mask, role and MTU.
 */
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    public class NodeHaNetworkConfig : DtoHaNetworkConfig
    {
        public string NodeId;

        public NodeHaNetworkConfig(DtoHaNetworkConfig network, string nodeId)
        {
            NodeId = nodeId;
            AdapterName = network.AdapterName;
            Ip = network.Ip;
            Mask = network.Mask;
            Role = network.Role;
            Mtu = network.Mtu;
        }
    }
}
