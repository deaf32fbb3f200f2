/*
 * Data shapes for validating HA networks across nodes. A configuration lists nodes, and each node
 * lists its adapters with role, IP, mask and MTU. An adapter can be copied together with its node
 * id, and two such copies describe the source and target of a connection under test. A validation
 * result pairs a state and a message with that description. Three of the classes have no members.
 */
using LanroLia.Common.DTO.Appliance.Network;

namespace LanroLia.Storage.Management.NetworkManagement.HA.DTO
{
    public class DtoHaNetworksValidationConfig
    {
    }

    public class DtoNetworkValidationPreparingResult
    {
    }

    public class DtoTransaction
    {
    }

    /// <summary>
    /// The HA networks of the nodes to validate.
    /// </summary>
    public class DtoHaNetworksConfig
    {
        /// <summary>
        /// Defaults to an empty sequence so that enumerating it needs no null check unless a caller
        /// sets null.
        /// </summary>
        public IEnumerable<DtoHaNodeNetworkConfig> Nodes { get; set; } = Enumerable.Empty<DtoHaNodeNetworkConfig>();
    }

    public class DtoHaNodeNetworkConfig
    {
        public string NodeId { get; set; } = string.Empty;
        /// <summary>
        /// Also starts empty, so a node with no adapters enumerates as an empty list.
        /// </summary>
        public IEnumerable<DtoHaNetworkConfig> Networks { get; set; } = Enumerable.Empty<DtoHaNetworkConfig>();
    }

    /// <summary>
    /// An adapter of a node with its HA role.
    /// </summary>
    public class DtoHaNetworkConfig
    {
        public string AdapterName { get; set; } = string.Empty;
        public DtoNetworkAdapterRoleType Role { get; set; }
        public string Ip { get; set; } = string.Empty;
        public string Mask { get; set; } = string.Empty;
        public int Mtu { get; set; }
    }

    /// <summary>
    /// An adapter together with the node it belongs to.
    /// </summary>
    public class DtoNodeHaNetworkConfig : DtoHaNetworkConfig
    {
        public string NodeId { get; set; } = string.Empty;

        /// <summary>
        /// Copies every field of the given adapter and adds the node id. The adapter must not be
        /// null.
        /// </summary>
        public DtoNodeHaNetworkConfig(DtoHaNetworkConfig network, string nodeId)
        {
            AdapterName = network.AdapterName;
            Role = network.Role;
            Ip = network.Ip;
            Mask = network.Mask;
            Mtu = network.Mtu;
            NodeId = nodeId;
        }
    }

    public class DtoValidationAdaptersDescription
    {
        /// <summary>
        /// Both sides are get-only and set once in the constructor.
        /// </summary>
        public DtoNodeHaNetworkConfig SourceNetwork { get; }
        public DtoNodeHaNetworkConfig TargetNetwork { get; }

        public DtoValidationAdaptersDescription(DtoNodeHaNetworkConfig sourceNetwork, DtoNodeHaNetworkConfig targetNetwork)
        {
            SourceNetwork = sourceNetwork;
            TargetNetwork = targetNetwork;
        }
    }

    /// <summary>
    /// Outcome of validating a connection between two adapters.
    /// </summary>
    public class DtoNetworkValidationResult
    {
        public DtoNetworkValidationState Result { get; set; }
        public string Message { get; set; } = string.Empty;
        public DtoValidationAdaptersDescription AdaptersDescription { get; set; }

        /// <summary>
        /// Builds a result whose adapters description is made from the two given adapters. The
        /// state and message are taken as given.
        /// </summary>
        public static DtoNetworkValidationResult Misconfigured(DtoNetworkValidationState validationResult, string message,
            DtoNodeHaNetworkConfig sourceNetwork, DtoNodeHaNetworkConfig targetNetwork) =>
            new DtoNetworkValidationResult
            {
                Result = validationResult,
                Message = message,
                AdaptersDescription = new DtoValidationAdaptersDescription(sourceNetwork, targetNetwork)
            };
    }
}
