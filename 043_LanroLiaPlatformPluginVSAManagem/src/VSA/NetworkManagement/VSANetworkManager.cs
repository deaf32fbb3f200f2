/*
 * Manages the local node's network: builds a snapshot whose status comes from adapter states,
 * applies adapter settings and roles through INetworkAdapterProvider, and changes the host name.
 * UpdateNetworkAdapterSettings first validates, then changes settings, then sets the role. It then
 * writes an event log entry and returns the adapter re-read from the provider, reporting progress
 * to the command context along the way. Changing the host name refreshes adapter data and then
 * raises HostnameChanged. The snapshot is also offered to a second interface as a converted copy.
 */
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Common.DTO.Events;
using LanroLia.NetworkManager.Network;
using LanroLia.NetworkManager.Network.Types;
using LanroLia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using DtoNetworkAdapterStatusDto = LanroLia.Common.DTO.Appliance.Network.NetworkAdapterStatusDto;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using LanroLia.Storage.Management.NetworkManagement.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
    internal class VSANetworkManager : IVSANetworkManager, INetworkEvents, ILocalNetworkManager
    {
        private ILogger _logger = LogManager.GetCurrentClassLogger();

        private INetworkAdapterProvider _networkAdapterProvider;
        private INetworkManager _networkManager;

        public event Action<LanroLia.Storage.Management.NetworkManagement.Interfaces.HostnameChangedArgs>? HostnameChanged;

        public VSANetworkManager(INetworkManager networkManager, INetworkAdapterProvider networkAdapterProvider)
        {
            _networkManager = networkManager;
            _networkAdapterProvider = networkAdapterProvider;
        }

        public NodeNetwork GetNodeNetwork()
        {
            // Adapters are fetched once and the status is computed from that same list, so the
            // snapshot's status and adapters match each other.
            var network = new NodeNetwork
            {
                Name = _networkManager.HostName,
                Adapters = _networkAdapterProvider.GetAdapters(),
                Status = NodeNetworkStatusDto.Ok
            };

            // Critical takes precedence: an adapter in Unknown state gives Critical, otherwise any adapter that
            // is Down gives Warning, and otherwise the status stays Ok.
            if (network.Adapters.Any(i => i.Status == DtoNetworkAdapterStatusDto.Unknown))
            {
                network.Status = NodeNetworkStatusDto.Critical;
            }
            else if (network.Adapters.Any(i => i.Status == DtoNetworkAdapterStatusDto.Down))
            {
                network.Status = NodeNetworkStatusDto.Warning;
            }

            return network;
        }

        public string Hostname => _networkManager.HostName;

        /// <summary>
        /// Explicit implementation for the storage-library interface, returning a LocalNetworks
        /// copy of the same snapshot.
        /// </summary>
        LanroLia.Storage.Management.NetworkManagement.LocalNetworks ILocalNetworkManager.GetNodeNetwork()
        {
            var network = GetNodeNetwork();
            // The status is converted by a numeric enum cast, so NodeNetworkStatusDto and
            // NodeNetworkStatus need matching underlying values for Ok, Warning and Critical to
            // map correctly.
            return new LanroLia.Storage.Management.NetworkManagement.LocalNetworks
            {
                Name = network.Name, Status = (LanroLia.Storage.Management.NetworkManagement.NodeNetworkStatus)network.Status, Adapters = network.Adapters
            };
        }

        /// <summary>
        /// Same as UpdateNetworkAdapterSettings, under the name another interface uses.
        /// </summary>
        public DtoNetworkAdapter ChangeNetworkAdapterSettings(string adapterId, DtoNetworkAdapterSettings settings, ICommandContext context) =>
            UpdateNetworkAdapterSettings(adapterId, settings, context);

        /// <summary>
        /// Sets the role directly on the provider, without the management-role check that
        /// UpdateNetworkAdapterSettings runs.
        /// </summary>
        public void ChangeAdapterRole(string adapterId, DtoNetworkAdapterRoleType role) => _networkAdapterProvider.SetAdapterRole(adapterId, role);

        public DtoNetworkAdapter? GetManagementAdapter()
        {
            return _networkAdapterProvider.GetManagementAdapter();
        }

        public DtoNetworkAdapter UpdateNetworkAdapterSettings(
            string adapterId,
            DtoNetworkAdapterSettings settings,
            ICommandContext context)
        {
            _logger.Info("Starting updating network adapter '" + adapterId + "'");
            _logger.Debug("Network adapter config model: " + SensitiveDataHelper.ToJsonNew(settings));

            // Progress rises 10, 40, 60, 80, 90 through the steps; 80 is reported inside the
            // private ChangeAdapterRole.
            context.Report("Start editing a network adapter", 10);

            // Validate new settings
            ValidateUpdateSettings(adapterId, settings);

            // Validation runs before anything is changed. An unknown adapter, a refused management
            // role change or a duplicate IPv4 address therefore throws with the adapter untouched.
            context.Report("Changing network adapter", 40);

            // Change network adapter
            _logger.Info("Changing network adapter '" + adapterId + "'");
            // Settings and role are separate provider calls, so if the role call throws, the new
            // settings are already applied.
            _networkAdapterProvider.ChangeNetworkAdapterSettings(adapterId, settings);

            context.Report("Network adapter settings changed", 60);

            // Change adapter role if needed
            ChangeAdapterRole(adapterId, settings, context);

            // Update log metadata
            var metadata = CommandMetadata.CloneMetadata(context.Metadata);
            // Cloning leaves context.Metadata untouched. If adding entity_name does not succeed,
            // the existing value is changed instead, so entity_name ends up as adapterId either
            // way.
            if (!metadata.TryAddData("entity_name", adapterId))
            {
                metadata.TryChangeData("entity_name", adapterId);
            }

            // Write to EventLog
            Singleton<EventLog.EventLog>.Instance.WriteEntry(
                EEventCode.ChangeNetworkAdapter,
                metadata,
                ELogEventSeverity.Information,
                string.Format(Info.NETWORK_ADAPTER_CHANGED, adapterId));

            // The returned DTO is read back from the provider after the change, so it shows the
            // applied state rather than the requested settings.
            context.Report("Network adapter changed", 90);

            // Return a new network adapter info DTO
            return _networkAdapterProvider.GetAdapter(adapterId);
        }

        public void SetHostName(string hostName)
        {
            _networkManager.HostName = hostName;
            // Adapter data is refreshed before the event is raised, so handlers that query
            // adapters see data read after the rename.
            _networkAdapterProvider.RefreshData();
            RaiseHostnameChangedEvent(hostName);
        }

        public async Task<IEnumerable<RdmaSupportInfo>> GetRdmaSupportAsync()
        {
            // A new bash executor and SPDK provider are created on every call; nothing is kept
            // between calls.
            var commandExecutor = new global::CommandExecutor.Bash.BashCommandExecutorAdapter();
            var rdmaSupportProvider = new SpdkRdmaSupportInfoProvider(commandExecutor);

            return await rdmaSupportProvider.GetRdmaSupportAsync();
        }

        private void RaiseHostnameChangedEvent(string newHostname)
        {
            _logger.Info("Raise HostnameChanged event [Hostname: '" + newHostname + "']");
            // The null-conditional call makes raising the event a no-op when no handler is
            // subscribed.
            HostnameChanged?.Invoke(new LanroLia.Storage.Management.NetworkManagement.Interfaces.HostnameChangedArgs
            {
                Hostname = newHostname
            });
        }

        private void ChangeAdapterRole(string adapterId, DtoNetworkAdapterSettings settings, ICommandContext context)
        {
            // Reported even when no role is given, so progress reaches 80 either way.
            context.Report("Configuring the network adapter role", 80);
            // A null Role means the current role is kept.
            if (settings.Role != null)
            {
                _networkAdapterProvider.SetAdapterRole(adapterId, settings.Role.Value);
            }
        }

        private bool IsManagementServiceNetworkAdapter(DtoNetworkAdapter networkAdapter)
        {
            return networkAdapter.Role == DtoNetworkAdapterRoleType.Management;
        }

        private void ValidateUpdateSettings(string adapterId, DtoNetworkAdapterSettings settings)
        {
            var adapters = _networkAdapterProvider.GetAdapters();
            // Adapter IDs are compared with exact, case-sensitive string equality.
            var currentAdapter = adapters.FirstOrDefault(p => p.Id.Equals(adapterId));
            if (currentAdapter is null)
            {
                throw new ArgumentException("Invalid adapter ID argument. Adapter with ID '" + adapterId + "' was not found.");
            }

            ValidateRoleChanging(currentAdapter, settings);

            // With no new IPv4 address there is nothing to compare, so the duplicate check below
            // is skipped.
            if (string.IsNullOrEmpty(settings.IPv4Settings?.IpAddress))
            {
                // No validation for IPv4 is needed
                return;
            }

            if (adapters?
                .Where(p => !p.Id.Equals(adapterId))
                ?.Any(p => string.Equals(p.IPv4Properties?.IpAddress, settings.IPv4Settings?.IpAddress)) ?? false)
            {
                _logger.Error("There is already an adapter with IP address " + settings.IPv4Settings?.IpAddress);
                throw new InvalidOperationException(
                    string.Format(LocalizationResources.Error.ERR_MSG_THERE_IS_ALREADY_ADAPTER_WITH_IP_ADDRESS, settings.IPv4Settings?.IpAddress));
            }
        }

        private void ValidateRoleChanging(DtoNetworkAdapter currentAdapter, DtoNetworkAdapterSettings settings)
        {
            if (IsManagementServiceNetworkAdapter(currentAdapter))
            {
                // A null Role also fails this check, since null is not equal to Management, so
                // settings for the management adapter must name that role explicitly.
                if (settings.Role != DtoNetworkAdapterRoleType.Management)
                {
                    throw new InvalidOperationException($"The management network adapter role cannot be edited. [Id: {currentAdapter.Id}, Ip: {currentAdapter.IPv4Properties?.IpAddress}, MAC: {currentAdapter.MacAddress}, Name: {currentAdapter.Name}]");
                }
                // Reached only when the management adapter keeps its role, and the other settings
                // are then allowed to change.
                _logger.Warn($"Management network adapter '{currentAdapter.Id}' can be change. [AdapterName: {currentAdapter.Name}]");
            }
        }
    }
}
