/*
 * Holds the HA network configuration of a set of nodes, serialized as "nodes" and empty rather
 * than null by default.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha
{
    [DataContract]
    public class DtoHaNetworksConfig
    {
        [DataMember(Name = "nodes")]
        public IEnumerable<DtoHaNodeNetworkConfig> Nodes { get; set; } = Enumerable.Empty<DtoHaNodeNetworkConfig>();
    }
}
