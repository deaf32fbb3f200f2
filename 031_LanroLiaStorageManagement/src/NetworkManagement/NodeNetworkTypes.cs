namespace LanroLia.Storage.Management.NetworkManagement
{
    /// <summary>
    /// The network of a node.
    /// </summary>
    public class NodeNetwork
    {
    }

    public class NodeNetworkAdapterSettings
    {
    }

    public class NodesNetworkAdapterSettings
    {
    }

    public class LocalNetworks
    {
    }
}
