/*
 * Groups one node's adapter settings under its ID, as an element of DtoHaNetworksConfig.Nodes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.HA
{
    [DataContract]
    public class DtoHaNodeNetworkConfig
    {
        /// <summary>
        /// Serialized as "id", not "nodeId".
        /// </summary>
        [DataMember(Name = "id")]
        public string NodeId { get; set; }
        [DataMember(Name = "networks")]
        public IEnumerable<DtoHaNetworkConfig> Networks { get; set; }
    }
}
