/*
 * Routes node-management calls to the storage library, a resource monitor, a widget manager, a
 * version manager or a per-appliance host. Hosts sit in a concurrent map keyed by appliance id,
 * and only appliances that report themselves as local get one. GetHost fills that map on first
 * use, so a command for a remote node ends in an InvalidOperationException rather than reaching a
 * host. The local host changes this machine's clock and power by running timedatectl and systemctl
 * through a bash adapter, and it fails on any nonzero exit code. Time-zone changes always go to
 * the local appliance's host; power changes go to the host chosen by id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSA.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Version;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.Events;
using LanroLia.Platform.Plugin.VSAManagement.Performance;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Utils.Linux;
using LanroLia.Platform.Plugin.VSAManagement.VSA.Interfaces;
using DtoStorageNode = LanroLia.Storage.Management.DTO.DtoStorageNode;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA
{
    /// <summary>
    /// The hosts of the storage nodes: this machine's clock and power through timedatectl (its NTP servers in
    /// the time-sync settings file) and systemctl, node data from the storage library, resource statistics,
    /// widgets and versions.
    /// </summary>
    internal class VSAManagement : IVSAManagement
    {
        /// <summary>
        /// Used by the library when the configuration has no GeneralOptions:TimeSyncFile entry;
        /// each local host writes its NTP server list to this path.
        /// </summary>
        public const string DefaultTimeSyncFile = "/etc/systemd/timesyncd.conf";

        private readonly LanroLia.Storage.Management.IStorageManager _storageManager;
        private readonly ComponentsModelMapper _mapper;
        private readonly AvailableVersionManager _availableVersionManager;
        private readonly WidgetManager _widgetManager;
        /// <summary>
        /// Keyed by appliance id and holds only local appliances, because AddApplianceToStorageHost
        /// skips the rest. The concurrent map lets hosts be added from GetHost and removed at the
        /// same time.
        /// </summary>
        private readonly ConcurrentDictionary<string, IStorageHost> _hosts = new();
        private readonly IVSAResourceMonitor _resourceMonitor = new VSAResourceMonitor();
        private readonly string _timeSyncFile;

        /// <summary>
        /// The time-sync file path is passed on to every LocalStorageHost this instance creates.
        /// </summary>
        public VSAManagement(LanroLia.Storage.Management.IStorageManager storageManager, ComponentsModelMapper mapper,
            AvailableVersionManager availableVersionManager, WidgetManager widgetManager, string timeSyncFile)
        {
            _storageManager = storageManager;
            _mapper = mapper;
            _availableVersionManager = availableVersionManager;
            _widgetManager = widgetManager;
            _timeSyncFile = timeSyncFile;
        }

        public void AddApplianceToStorageHost(IStorageAppliance appliance)
        {
            // Calling this again for the same local id replaces its host with a new one; a
            // non-local appliance leaves the map unchanged.
            if (appliance.IsLocal)
                _hosts[appliance.Id] = new LocalStorageHost(appliance, _timeSyncFile);
        }

        public void RemoveApplianceFromStorageHost(IStorageAppliance appliance) => _hosts.TryRemove(appliance.Id, out _);

        private IStorageHost GetHost(string hostId)
        {
            // A null or empty id means the local appliance; any other id is looked up in the
            // storage manager's appliance collection.
            var appliance = string.IsNullOrEmpty(hostId) ? _storageManager.LocalStorageAppliance : _storageManager.StorageAppliances[hostId];
            // Fills the map on first use, but only a local appliance gets an entry, so the
            // TryGetValue below fails for a remote node and the exception is thrown.
            if (!_hosts.ContainsKey(appliance.Id))
                AddApplianceToStorageHost(appliance);
            return _hosts.TryGetValue(appliance.Id, out var host)
                ? host
                : throw new InvalidOperationException($"The host of node '{appliance.HostName}' is managed only by that node.");
        }

        /// <summary>
        /// Passes a null id, so the change is always applied to the local appliance's host.
        /// </summary>
        public void ChangeTimeZoneSettings(DtoTimeZoneSettings dtoTimeZoneSettings, ICommandContext context)
            => GetHost(null).ChangeTimeZoneSettings(dtoTimeZoneSettings, context);

        public void ChangePowerState(string hostId, DtoPowerStateSettings powerSettings, ICommandContext context)
            => GetHost(hostId).ChangePowerState(powerSettings, context);

        /// <summary>
        /// The metrics of a node carry its host name.
        /// </summary>
        public DtoNodePerformance GetResourceStatistic(string nodeId, string resourceGroup, DtoPerformanceDataQuery query)
            => _resourceMonitor.Query(_storageManager.StorageAppliances.TryGetValue(nodeId ?? string.Empty, out var appliance)
                ? appliance.HostName
                : throw new ArgumentException(LocalizationResources.Error.ERR_MSG_NODE_NOT_FOUND), resourceGroup, query);

        /// <summary>
        /// When FilterByContainerId is set, only the widgets of that container are mapped;
        /// otherwise all widgets are. ToList evaluates the DTOs before the method returns, and
        /// IncludeData decides whether each DTO carries its data.
        /// </summary>
        public IEnumerable<DtoWidget> GetWidgets(DtoWidgetQuery query)
            => (query.FilterByContainerId ? (IEnumerable<Widget>)_widgetManager.GetWidgetContainer(query.ContainerId) : _widgetManager.GetWidgets())
                .Select(p => p.GetDto(query.IncludeData)).ToList();

        public async Task<DtoStorageNode[]> GetStorageNodes(string nodeId, bool includeNetworkAdapters, bool includeSshInfo, bool includeHardwareInfo,
            ICommandContext context)
        {
            // An empty or null id selects every appliance; any other id selects the single
            // appliance stored under it.
            var appliances = string.IsNullOrEmpty(nodeId)
                ? _storageManager.StorageAppliances.Values
                : new[] { _storageManager.StorageAppliances[nodeId] };
            // The appliance DTOs are built concurrently; Task.WhenAll returns them in the same
            // order as the appliances were enumerated.
            return await Task.WhenAll(appliances.Select(p => p.GetDtoStorageNodeAsync(includeNetworkAdapters, includeSshInfo, includeHardwareInfo, context)));
        }

        /// <summary>
        /// Awaits the storage library's network list and maps each entry to a DtoNodeNetwork,
        /// returning a materialized list.
        /// </summary>
        public async Task<IEnumerable<DtoNodeNetwork>> GetStorageNetwork(string hostId)
            => (await _storageManager.NetworkManagementService.GetStorageNetworkAsync(hostId)).Select(p => _mapper.Map<DtoNodeNetwork>(p)).ToList();

        /// <summary>
        /// Only hands the data to the version manager, which decides whether the version counts as
        /// new and raises an event.
        /// </summary>
        public void NotificationVersion(DtoVersionData data, ICommandMetadata metadata) => _availableVersionManager.CreateEventIfNewVersion(data, metadata);

        /// <summary>
        /// This machine: time zone and NTP switch through timedatectl, the NTP servers in the time-sync settings
        /// file, power through systemctl.
        /// </summary>
        private class LocalStorageHost : IStorageHost, IHostInfoProvider
        {
            private readonly IStorageAppliance _appliance;
            private readonly string _timeSyncFile;

            public LocalStorageHost(IStorageAppliance appliance, string timeSyncFile)
            {
                _appliance = appliance;
                _timeSyncFile = timeSyncFile;
            }

            public IHostInfoProvider HostInfo => this;

            public bool IsLocal => true;

            public string GetHostId() => _appliance.Id;

            public string GetHostName() => _appliance.HostName;

            /// <summary>
            /// Any nonzero exit code becomes an InvalidOperationException that carries the command,
            /// the code and the error text; on success the output is discarded.
            /// </summary>
            private static void Run(string command)
            {
                BashToShellAdapter.ExecuteBashCommand(command, out int exitCode, out string error);
                if (exitCode != 0)
                    throw new InvalidOperationException($"'{command}' failed ({exitCode}): {error}");
            }

            public void ChangeTimeZoneSettings(DtoTimeZoneSettings dtoTimeZoneSettings, ICommandContext context)
            {
                // Checked before any command runs, so a null settings object or a blank zone
                // changes nothing.
                if (string.IsNullOrWhiteSpace(dtoTimeZoneSettings?.TimeZoneId))
                    throw new ArgumentException("The time zone is not set.");
                // Single quotes are stripped from the zone id so it stays inside the quoting of
                // the shell argument.
                Run($"timedatectl set-timezone '{dtoTimeZoneSettings.TimeZoneId.Replace("'", string.Empty)}'");
                var ntp = dtoTimeZoneSettings.DateTimeSynchronizationMode == DtoTimeSynchronizationMode.NTP;
                // The file is rewritten only in NTP mode with at least one server; the servers are
                // joined with spaces, so "ntp1" and "ntp2" give the line "NTP=ntp1 ntp2".
                // Otherwise the existing file is left as it is.
                if (ntp && dtoTimeZoneSettings.NtpServers?.Any() == true)
                    File.WriteAllText(_timeSyncFile, $"[Time]\nNTP={string.Join(" ", dtoTimeZoneSettings.NtpServers)}\n");
                // Runs after the file is written, so the server list is already in place when
                // synchronization is switched on; any mode other than NTP turns it off.
                Run($"timedatectl set-ntp {(ntp ? "true" : "false")}");
            }

            /// <summary>
            /// Only Reset reboots; every other power action shuts the machine down.
            /// </summary>
            public void ChangePowerState(DtoPowerStateSettings powerSettings, ICommandContext context)
                => Run(powerSettings.PowerAction == DtoPowerAction.Reset ? "systemctl reboot" : "systemctl poweroff");
        }
    }
}
