/*
 * Builds this host's adapter DTOs from the host network manager and keeps adapter roles in the
 * role provider. GetAdapters reads the management, iSCSI and replica adapter names once, then
 * ToDto maps each host adapter, derives its role by name and lets the optional adapter handler add
 * further properties. The single-adapter lookups and SetAdapterRole all rebuild the full list
 * first; settings changes convert DTO strings into IPAddress values before passing them to the
 * host network manager.
 */
using System.Net;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.NetworkManager.Network;
using LanroLia.Storage.Management.NetworkManagement.Interfaces;
using HostNetworkManager = LanroLia.NetworkManager.Network.INetworkManager;

namespace LanroLia.Storage.Management.NetworkManagement
{
    /// <summary>
    /// Adapters of this host as DTOs: read from the host network manager, the role taken from the
    /// role provider (matched by interface name), then completed by the adapter handler.
    /// </summary>
    public class NetworkAdapterProvider : INetworkAdapterProvider, IHostNetworkProvider
    {
        private readonly IObjectDataHandler<DtoNetworkAdapter> _adapterHandler;
        private readonly HostNetworkManager _networkManager;
        private readonly INetworkAdapterRoleProvider _roleProvider;

        public NetworkAdapterProvider(IObjectDataHandler<DtoNetworkAdapter> adapterHandler, HostNetworkManager networkManager,
            INetworkAdapterRoleProvider roleProvider)
        {
            _adapterHandler = adapterHandler;
            _networkManager = networkManager;
            _roleProvider = roleProvider;
        }

        public List<DtoNetworkAdapter> GetAdapters()
        {
            var management = _roleProvider.GetManagementAdapterName();
            // The name lists are materialised once, so the role checks in ToDto do not query the
            // role provider again for every adapter.
            var iscsi = _roleProvider.GetIscsiAdaptersNames().ToList();
            var replica = _roleProvider.GetReplicaAdaptersNames().ToList();
            return _networkManager.GetNetworkAdapters().Select(a => ToDto(a, management, iscsi, replica)).ToList();
        }

        public DtoNetworkAdapter GetAdapter(string adapterId)
        {
            // Each lookup maps every adapter again; the result is null when no adapter has that
            // id.
            return GetAdapters().FirstOrDefault(a => a.Id == adapterId);
        }

        public DtoNetworkAdapter GetManagementAdapter()
        {
            // Null when no adapter name matches the management adapter name.
            return GetAdapters().FirstOrDefault(a => a.Role == DtoNetworkAdapterRoleType.Management);
        }

        public void SetAdapterRole(string adapterId, DtoNetworkAdapterRoleType role)
        {
            var adapter = GetAdapter(adapterId) ?? throw new ArgumentException($"Network adapter '{adapterId}' was not found.");
            // Keeping the same role leaves the role provider untouched.
            if (adapter.Role == role)
                return;

            // The IP is null when the adapter has no IPv4 properties, and it is passed on as null.
            var ip = adapter.IPv4Properties?.IpAddress;
            // The old iSCSI or replica entry is removed before the new role is set; moving to
            // Unassigned stops after this removal.
            if (adapter.Role == DtoNetworkAdapterRoleType.ISCSI)
                _roleProvider.RemoveIscsiAdapter(ip, adapter.Name);
            else if (adapter.Role == DtoNetworkAdapterRoleType.Replica)
                _roleProvider.RemoveReplicaAdapter(ip, adapter.Name);

            if (role == DtoNetworkAdapterRoleType.Management)
                _roleProvider.SetManagementAdapter(ip, adapter.Name);
            else if (role == DtoNetworkAdapterRoleType.ISCSI)
                _roleProvider.SetIscsiAdapter(ip, adapter.Name);
            else if (role == DtoNetworkAdapterRoleType.Replica)
                _roleProvider.SetReplicaAdapter(ip, adapter.Name);
        }

        public void ChangeNetworkAdapterSettings(string adapterId, DtoNetworkAdapterSettings settings)
        {
            var ipv4 = settings.IPv4Settings;
            // Address strings are parsed before the update: empty ones become null, a malformed
            // one throws FormatException so no update is sent, and a null DNS list or IPv4 block
            // stays null.
            _networkManager.UpdateNetworkAdapterSettings(adapterId, new NetworkAdapterSettings
            {
                Name = settings.Name,
                IsEnabled = settings.IsEnabled,
                Autoconnect = settings.Autoconnect,
                Mtu = settings.Mtu,
                IPv4Settings = ipv4 == null ? null : new IPv4AdapterSettings
                {
                    IsDhcpEnabled = ipv4.IsDhcpEnabled,
                    IpAddress = ParseAddress(ipv4.IpAddress),
                    SubnetMask = ParseAddress(ipv4.SubnetMask),
                    Gateway = ParseAddress(ipv4.Gateway),
                    DnsServers = ipv4.DnsServers?.Select(IPAddress.Parse).ToArray()
                }
            });
        }

        public void RefreshData()
        {
            _networkManager.Refresh();
        }

        private static IPAddress ParseAddress(string address) => string.IsNullOrEmpty(address) ? null : IPAddress.Parse(address);

        private DtoNetworkAdapter ToDto(NetworkAdapterInfo adapter, string management, List<string> iscsi, List<string> replica)
        {
            // Only the first unicast address supplies the DTO's IP and mask; further addresses on
            // the adapter are not reported.
            var address = adapter.IPv4Properties?.UnicastAddresses?.FirstOrDefault();
            // Status and cable state are cast by numeric value between the host and DTO enums. A
            // name found in several role lists takes the first match in the order management,
            // iSCSI, replica, and otherwise gets Unassigned.
            var dto = new DtoNetworkAdapter
            {
                Id = adapter.Id,
                Name = adapter.Name,
                Description = adapter.Description,
                Status = (NetworkAdapterStatusDto)adapter.Status,
                CableState = (DtoCableStateStatus)adapter.CableState,
                Autoconnect = adapter.Autoconnect,
                Mtu = adapter.Mtu,
                Speed = adapter.Speed,
                MacAddress = adapter.PhysicalAddress.ToMacAddressString(),
                Port = adapter.AdvancedProperties?.Port.ToString(),
                DuplexMode = adapter.AdvancedProperties?.DuplexMode.ToString(),
                SupportedLinkModes = adapter.AdvancedProperties?.SupportedLinkModes,
                AdvertisedLinkModes = adapter.AdvancedProperties?.AdvertisedLinkModes,
                IPv4Properties = adapter.IPv4Properties == null ? null : new DtoNetworkAdapterIPv4Properties
                {
                    IsDhcpEnabled = adapter.IPv4Properties.IsDhcpEnabled,
                    IpAddress = address?.Address?.ToString(),
                    SubnetMask = address?.SubnetMask?.ToString(),
                    Gateway = adapter.IPv4Properties.GatewayAddresses?.FirstOrDefault()?.ToString(),
                    DnsServers = adapter.IPv4Properties.DnsAddresses?.Select(d => d.ToString()).ToArray()
                },
                Role = adapter.Name == management ? DtoNetworkAdapterRoleType.Management
                    : iscsi.Contains(adapter.Name) ? DtoNetworkAdapterRoleType.ISCSI
                    : replica.Contains(adapter.Name) ? DtoNetworkAdapterRoleType.Replica
                    : DtoNetworkAdapterRoleType.Unassigned
            };
            // The adapter handler is optional; when present it can replace or fill in the DTO
            // through the ref parameter.
            _adapterHandler?.HandleAdditionalProperties(ref dto);
            return dto;
        }
    }
}
