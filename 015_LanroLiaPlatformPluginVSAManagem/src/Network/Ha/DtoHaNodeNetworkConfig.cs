/*
 * Pairs a node id with that node's HA adapter configurations; both default to empty values and
 * serialize as "id" and "networks".
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha
{
    [DataContract]
    public class DtoHaNodeNetworkConfig
    {
        [DataMember(Name = "id")]
        public string NodeId { get; set; } = string.Empty;

        [DataMember(Name = "networks")]
        public IEnumerable<DtoHaNetworkConfig> Networks { get; set; } = Enumerable.Empty<DtoHaNetworkConfig>();
    }
}
