/*
 * Groups adapter settings in which every member is nullable, so each can be left null rather than
 * given a value; IPv4Settings nests the address settings.
 */
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Enums;

namespace LanroLia.NetworkManager.DTO
{
    public sealed class DtoNetworkAdapterSettings : DtoBase
    {
        public bool? IsEnabled { get; set; }

        public bool? Autoconnect { get; set; }

        public string Name { get; set; }

        public int? Mtu { get; set; }

        public DtoNetworkAdapterRoleType? Role { get; set; }

        public DtoNetworkAdapterIPv4Settings IPv4Settings { get; set; }
    }
}
