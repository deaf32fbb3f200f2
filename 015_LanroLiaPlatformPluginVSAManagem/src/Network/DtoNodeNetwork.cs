/*
 * Describes one node's network: its status, id, name and adapters; the adapter list starts empty,
 * so adding to it needs no null check.
 */
using System.Collections.Generic;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network
{
    public sealed class DtoNodeNetwork : DtoBase
    {
        public NodeNetworkStatusDto Status
        {
            get;
            set;
        }

        public string Id { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public IList<DtoNetworkAdapter> Adapters { get; set; } = new List<DtoNetworkAdapter>();
    }
}
