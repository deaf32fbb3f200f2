/*
 * Wraps the per-node network settings under a single "nodes" list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.HA
{
    [DataContract]
    public class DtoHaNetworksConfig
    {
        [DataMember(Name = "nodes")]
        public IEnumerable<DtoHaNodeNetworkConfig> Nodes { get; set; }
    }
}
