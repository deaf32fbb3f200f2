/*
 * Carries one node's network data: its identifier, name, status and the network adapters attached
 * to it.
 */
using System.Collections.Generic;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO;

public sealed class DtoNodeNetwork : DtoBase
{
    public string Id { get; set; } = null!;

    public string Name { get; set; } = null!;

    public NodeNetworkStatusDto Status { get; set; }

    public IList<DtoNetworkAdapter> Adapters { get; set; } = null!;
}
