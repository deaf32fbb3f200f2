/*
 * Groups network adapter settings by node: a wrapper holds one entry per node, each pairing a node
 * id with its adapter settings, and both arrays start empty rather than null.
 */
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network
{
    public sealed class DtoNodesNetworkAdapterSettings 
    {
        public DtoNodeNetworkAdapterSettings[] NodeNetworkAdapterSettings { get; set; } = new DtoNodeNetworkAdapterSettings[0];
    }

    public class DtoNodeNetworkAdapterSettings
    {
        public string NodeId { get; set; }

        public DtoNetworkAdapterSettings[] AdapterSettings { get; set; } = new DtoNetworkAdapterSettings[0];
    }
}
