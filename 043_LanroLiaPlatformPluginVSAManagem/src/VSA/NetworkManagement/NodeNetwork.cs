/*
 * Snapshot of a node's network: host name, overall status and adapter list.
 * VSANetworkManager.GetNodeNetwork builds it and derives Status from the adapters.
 */
using LanroLia.Common.DTO.Appliance.Network;
using System.Collections.Generic;
using LanroLia.Platform.Plugin.VSAManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
    public class NodeNetwork
    {
        public string Name { get; set; } = string.Empty;

        public NodeNetworkStatusDto Status { get; set; }

        public IList<DtoNetworkAdapter> Adapters { get; set; } = new List<DtoNetworkAdapter>();
    }
}
