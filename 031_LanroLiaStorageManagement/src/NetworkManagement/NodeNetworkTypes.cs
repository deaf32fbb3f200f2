using LanroLia.Common.DTO.Appliance.Network;

namespace LanroLia.Storage.Management.NetworkManagement
{
    /// <summary>
    /// The network of a node: its adapters, under the node's id and host name.
    /// </summary>
    public class NodeNetwork
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public NodeNetworkStatus Status { get; set; }
        public IList<DtoNetworkAdapter> Adapters { get; set; } = new List<DtoNetworkAdapter>();
    }

    /// <summary>
    /// Adapter changes for one node; each setting names its adapter.
    /// </summary>
    public class NodeNetworkAdapterSettings
    {
        public string NodeId { get; set; }
        public DtoNetworkAdapterSettings[] AdapterSettings { get; set; } = new DtoNetworkAdapterSettings[0];
    }

    public class NodesNetworkAdapterSettings
    {
        public NodeNetworkAdapterSettings[] NodeNetworkAdapterSettings { get; set; } = new NodeNetworkAdapterSettings[0];
    }

    /// <summary>
    /// The network of this host, as its local network manager reports it.
    /// </summary>
    public class LocalNetworks
    {
        public string Name { get; set; } = string.Empty;
        public NodeNetworkStatus Status { get; set; }
        public IList<DtoNetworkAdapter> Adapters { get; set; } = new List<DtoNetworkAdapter>();
    }
}
