/*
 * Builds pool-creation profile choices and pool-change options for the local storage node. For a
 * new pool, the requested disks are matched to the node's free, ready disks. They are then grouped
 * by bus, controller and media type and must form exactly one group. Each fixed profile type is
 * tried with a configurator built for that group, keeping only the layouts its rules allow. For an
 * existing pool, it lists the layouts the pool may switch to, plus its current one, and finds free
 * disks that match the pool's disks in size, bus, controller and media type.
 */
using NLog;
using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.DTO;
using LanroLia.Utils;
using LanroLia.Utils.Extensions;
using PhysicalDiskState = LanroLia.Storage.Management.DTO.PhysicalDiskState;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    internal class PoolConfigurationProvider : INodePoolConfigurationProvider, IPoolConfigurationProvider
    {
        /// <summary>
        /// Upper ratio a candidate disk may exceed the smallest pool disk by, which is 0.1%: a
        /// smallest disk of 1,000,000,000 bytes admits disks up to 1,001,000,000 bytes.
        /// </summary>
        private const double DiskSizeAccuracy = 1.001;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Profile types tried for every disk group, in list order; filled once in the constructor.
        /// </summary>
        private IEnumerable<PoolProfileType> _availableProfiles;
        private IStorageManager _storageManager;
        private IPoolProfilesConfiguratorFactory _poolProfilesConfiguratorFactory;
        private IPoolProfileAvailabilityFactory _poolProfileAvailabilityFactory;
        public string NodeId { get; }

        public PoolConfigurationProvider(
            IStorageManager storageManager,
            IPoolProfilesConfiguratorFactory poolProfilesConfiguratorFactory,
            IPoolProfileAvailabilityFactory poolProfileFactory)
        {
            _storageManager = storageManager;
            _poolProfilesConfiguratorFactory = poolProfilesConfiguratorFactory;
            _poolProfileAvailabilityFactory = poolProfileFactory;
            _availableProfiles = GetAvailableProfiles();
            // NodeId is the local appliance id, so GetProfilesInfoAsync always reads layouts and
            // disks of the local node.
            NodeId = _storageManager.LocalStorageAppliance.Id;
        }

        public async Task<AvailabilityProfilesInfo> GetProfilesInfoAsync(
            IEnumerable<DtoPhysicalDiskIdentity> disks, ICommandContext context)
        {
            _logger.Info($"Get pool creation profiles for disks: {StringUtil.JoinFilter(", ", disks, null)}");

            var availableProfiles = new List<PoolAvailableConfigurationAvailability>();
            // One node-wide layout list, later narrowed per profile by each profile's allowed pool
            // types.
            var poolsAvailableConfigurations = _storageManager.PoolManagementService.GetPoolsAvailableConfigurations(NodeId);

            // Throws ArgumentException when any requested name does not resolve to a free, ready
            // disk.
            var sourceDisks = await GetStoragePhysicalDisksAsync(NodeId, disks.ToList(), context);
            var sourceDisksGroups = GroupByDeviceTypes(sourceDisks).ToList();

            // Past this check exactly one group remains, so the loop below runs once; mixed disk
            // types, or no disks at all, throw here.
            ValidateDisksForPool(sourceDisksGroups);

            foreach (var group in sourceDisksGroups)
            {
                // The configurator is built from the group's disks, so the rules it returns depend
                // on those disks.
                var profilesConfigurator = _poolProfilesConfiguratorFactory.Create(group.Disks);
                var poolProfiles = CreatePoolProfilesForSameDevices(
                    profilesConfigurator, group, poolsAvailableConfigurations);
                availableProfiles.AddRange(poolProfiles);
            }

            return new AvailabilityProfilesInfo()
            {
                AvailableProfiles = availableProfiles
            };
        }

        public async Task<PoolAvailableConfiguration> GetPoolAvailableConfigurationsAsync(
            string nodeId, string poolId, ICommandContext context)
        {
            var poolsAvailableConfigurations = _storageManager.PoolManagementService.GetPoolsAvailableConfigurations(nodeId);
            // Pool matched by exact id; when none matches, the method logs a warning and returns
            // null.
            var pool = (await _storageManager.PoolManagementService.GetStoragePools(nodeId, context)).FirstOrDefault(p => p.Id == poolId);
            if(pool == null)
            {
                _logger.Warn($"Pool not dound. [Node: {nodeId}, Pool: {poolId}]");
                return null;
            }

            var availableConfigurationsForPool = SelectAvailableConfigurationsForPool(pool, poolsAvailableConfigurations);

            return await GetPoolAvailableConfigurationAsync(
                pool, nodeId, availableConfigurationsForPool, context);
        }

        private IEnumerable<AvailablePoolLayout> SelectAvailableConfigurationsForPool(
            ApplianceStoragePool pool, StoragePoolsAvailableConfigurations poolsAvailableConfigurations)
        {
            // Hardware-backed pools are looked up under the UNKNOWN layout type instead of their
            // own pool type.
            var currentPoolLayout = StorageTypeByPoolTypeGetter.StorageTypeByPool(pool.PoolType) == LanroLia.Storage.Management.DTO.StorageType.Hardware ? LanroLia.Storage.Management.DTO.PoolType.UNKNOWN : pool.PoolType;
            var currentPoolConfiguration = poolsAvailableConfigurations
                .AvailablePoolLayouts
                .FirstOrDefault(p => p.Type == currentPoolLayout);
            // Layouts named by the current layout's switch-to-flat and switch-to-stripe settings.
            var availableConfigurationsForPool = poolsAvailableConfigurations
                .AvailablePoolLayouts
                .Where(p => p.Type == currentPoolConfiguration?.GroupsSettings?.SwitchToFlat
                            || p.Type == currentPoolConfiguration?.GroupsSettings?.SwitchToStripe);

            // Without a matching current layout, only the switch targets are returned, still as a
            // lazy query.
            if (currentPoolConfiguration is null)
                return availableConfigurationsForPool;

            // The current layout is appended last, so it is offered next to its switch targets.
            var result = availableConfigurationsForPool.Append(currentPoolConfiguration).ToList();
            return result;
        }

        /// <summary>
        /// Fixed set; this order is the order of profiles in GetProfilesInfoAsync's result.
        /// </summary>
        private IEnumerable<PoolProfileType> GetAvailableProfiles()
        {
            return new List<PoolProfileType>()
            {
                PoolProfileType.BetterRedundancy,
                PoolProfileType.HighCapacity,
                PoolProfileType.Performance,
                PoolProfileType.Manual,
                PoolProfileType.HardwareRAID,
                PoolProfileType.CSAL,
                PoolProfileType.SingleDisk
            };
        }

        private async Task<PoolAvailableConfiguration> GetPoolAvailableConfigurationAsync(ApplianceStoragePool pool, string nodeId,
            IEnumerable<AvailablePoolLayout> poolsAvailableConfigurations, ICommandContext context)
        {
            // A null disk list counts as empty, which makes the method return null.
            var poolDisks = pool.Disks ?? new List<ApplianceStoragePoolDisk>();
            TargetDevicesInfo targetDevicesInfo = null;

            if (!poolDisks.IsNullOrEmpty())
            {
                // All disks are read, not only free ones, because the pool's own disks are located
                // here by id.
                var poolAvailableDisks = (await GetAllDisksAsync(nodeId, context))
                    .Where(physicalDisk => poolDisks.Any(p => p.DiskId == physicalDisk.Id));
                // Only the first group is used, so a pool on mixed disks is described by whichever
                // group comes first.
                targetDevicesInfo = GroupByDeviceTypes(poolAvailableDisks).FirstOrDefault();
            }

            // Reached with null when the pool has no disks or none of its disk ids were found.
            if (targetDevicesInfo == null) return null;

            // Replaces the pool's own disks with the free disks that could join it.
            var availableTargetDeviceInfo = await GetAvailableTargetDeviceInfoAsync(targetDevicesInfo, nodeId, context);

            return new PoolAvailableConfiguration
            {
                NodeId = NodeId,
                PoolId = pool.Id,
                AvailablePoolLayouts = poolsAvailableConfigurations,
                TargetDevicesInfo = availableTargetDeviceInfo
            };
        }

        private async Task<TargetDevicesInfo> GetAvailableTargetDeviceInfoAsync(TargetDevicesInfo poolTargetDevicesInfo, string nodeId, ICommandContext context)
        {
            // Bus protocol is compared with the first pool disk only; media type with the group's
            // media type.
            var availableDisks = (await GetAvailableDisksAsync(nodeId, context))
                .Where(p => IsDiskSizeValid(poolTargetDevicesInfo, p)
                            && p.BusProtocol == poolTargetDevicesInfo.Disks?.FirstOrDefault()?.BusProtocol
                            && IsOnSameController(poolTargetDevicesInfo, p)
                            && p.MediaType == poolTargetDevicesInfo.MediaType);
            // Null when no free disk qualifies, leaving TargetDevicesInfo null in the returned
            // configuration.
            return GroupByDeviceTypes(availableDisks).FirstOrDefault();
        }

        private bool IsDiskSizeValid(TargetDevicesInfo poolTargetDevicesInfo, StoragePhysicalDisk disk)
        {
            // A null disk list gives a minimum of 0, so only zero-size disks would pass.
            long minimalSize = poolTargetDevicesInfo.Disks?.Min(d => d.SizeBytes) ?? 0;
            // With a smallest pool disk of 2,000,000,000 bytes, disks from 2,000,000,000 to
            // 2,002,000,000 bytes pass.
            return disk.SizeBytes >= minimalSize && disk.SizeBytes <= DiskSizeAccuracy * minimalSize;
        }

        private bool IsOnSameController(TargetDevicesInfo poolTargetDevicesInfo, StoragePhysicalDisk disk)
        {
            // SATA and NVMe disks are grouped without regard to controller, so they count as
            // matching any controller.
            if (IsSata(disk) || IsNvme(disk))
            {
                return true;
            }

            // A missing id on either side counts as a match; otherwise ids are compared
            // case-insensitively.
            return string.IsNullOrEmpty(poolTargetDevicesInfo.ControllerId)
                || string.IsNullOrEmpty(disk.ControllerId)
                || disk.ControllerId.Equals(poolTargetDevicesInfo.ControllerId, StringComparison.InvariantCultureIgnoreCase);

        }

        private async Task<IReadOnlyCollection<StoragePhysicalDisk>> GetStoragePhysicalDisksAsync(
            string nodeId, IReadOnlyCollection<DtoPhysicalDiskIdentity> disks, ICommandContext context)
        {
            // Case-insensitive name match; requested identities with a null name match nothing.
            var availableDisks = (await GetAvailableDisksAsync(nodeId, context))
                .Where(disk => disks.Any(p => p.Name?.Equals(disk.Name,
                    StringComparison.InvariantCultureIgnoreCase) ?? false)).ToList();
            _logger.Debug($"Disks for profiles: {StringUtil.JoinFilter(", ", availableDisks.Select(p => p.Name))}");
            // Fewer matches than requested means some disk is absent, used or not ready.
            if (disks.Count != availableDisks.Count)
            {
                _logger.Warn($"Some disks for the pool are not found or are in use. [NodeId: '{nodeId}']");
                throw new ArgumentException(Error.ERR_MSG_INVALID_PROFILES_DISKS);
            }
            return availableDisks;
        }

        private async Task<IEnumerable<StoragePhysicalDisk>> GetAllDisksAsync(string nodeId, ICommandContext context)
        {
            return await _storageManager.DiskManagmentService.GetPhysicalDisksAsync(nodeId, context);
        }

        private async Task<IEnumerable<StoragePhysicalDisk>> GetAvailableDisksAsync(string nodeId, ICommandContext context)
        {
            var allDisks = await GetAllDisksAsync(nodeId, context);
            // A null list from the disk service becomes an empty sequence.
            return allDisks?.Where(x => !x.Used && x.State == PhysicalDiskState.Ready)
                   ?? Enumerable.Empty<StoragePhysicalDisk>();
        }

        private IEnumerable<TargetDevicesInfo> GroupByDeviceTypes(
            IEnumerable<StoragePhysicalDisk> devices)
        {
            // SATA and NVMe disks share one key per bus, and ControllerId receives the literal
            // "sata" or "nvme". Other buses split by controller, so SAS SSDs on controllers A and
            // B form two groups.
            var disksGroups = devices
                .GroupBy(p => (p.BusProtocol, IsSata(p) ? "sata" : (IsNvme(p) ? "nvme" : p.ControllerId), p.MediaType))
                .Select(p => new TargetDevicesInfo()
                {
                    Disks = p.ToList(),
                    MediaType = p.Key.MediaType,
                    SlotNumber = IsSata(p.First()) || IsNvme(p.First()) ? "" : GetControllerNumber(p.First().SlotNumber),
                    ControllerId = p.Key.Item2 ?? string.Empty
                });

            // The query is lazy, so each Count and each later enumeration regroups the disks.
            if (disksGroups.Count() > 1)
            {
                _logger.Warn($"Disks have some group [Group count: {disksGroups.Count()}]");
                // Groups that differ only by controller are cut to the first; differing media or
                // bus keeps every group, and ValidateDisksForPool then rejects them.
                var isSameMediaTypes = disksGroups.GroupBy(y => y.MediaType).Count() == 1;
                var isSameBusProtocol = disksGroups
                    .SelectMany(y => y.Disks).GroupBy(x => x.BusProtocol)
                    .Count() == 1;
                if (isSameMediaTypes && isSameBusProtocol)
                {
                    _logger.Error($"Disks skipped [" +
                        $"{string.Join(',', disksGroups.Skip(1).SelectMany(g => g.Disks).ToList())}]");
                    // Disks of the same bus and media spread over several controllers therefore
                    // pass validation with only the first controller's disks; the rest are only
                    // logged.
                    disksGroups = disksGroups.Take(1);
                }
            }

            return disksGroups;
        }

        private bool IsSata(StoragePhysicalDisk physicalDisk)
        {
            return physicalDisk.BusProtocol?.Equals("sata", StringComparison.InvariantCultureIgnoreCase) ?? false;
        }

        private bool IsNvme(StoragePhysicalDisk physicalDisk)
        {
            return physicalDisk.BusProtocol?.Equals("nvme", StringComparison.InvariantCultureIgnoreCase) ?? false;
        }

        private string GetControllerNumber(string slotNumber)
        {
            // Takes the part before the first colon, e.g. "2:5" gives "2"; no colon returns the
            // whole string.
            return string.IsNullOrEmpty(slotNumber) ? "" : slotNumber.Split(":").First();
        }

        private List<PoolAvailableConfigurationAvailability> CreatePoolProfilesForSameDevices(
            IPoolProfilesConfigurator profilesConfigurator,
            TargetDevicesInfo targetDevicesInfo,
            StoragePoolsAvailableConfigurations poolsAvailableConfigurations)
        {

            var poolProfiles = new List<PoolAvailableConfigurationAvailability>();
            // A profile is left out when its configurator returns no rules.
            foreach (var profileType in _availableProfiles)
            {
                var configuration =
                    GetPoolProfileBasedAvailableConfigurations(
                        profileType,
                        profilesConfigurator,
                        targetDevicesInfo,
                        poolsAvailableConfigurations.AvailablePoolLayouts);
                if (configuration != null)
                {
                    poolProfiles.Add(configuration);
                }
            }

            return poolProfiles;
        }

        private PoolAvailableConfigurationAvailability GetPoolProfileBasedAvailableConfigurations(
            PoolProfileType profileType,
            IPoolProfilesConfigurator profilesConfigurator,
            TargetDevicesInfo targetDevicesInfo,
            IEnumerable<AvailablePoolLayout> poolsAvailableConfigurations)
        {
            var rules = profilesConfigurator.GetConfigurationRulesForProfile(profileType);
            if (rules is null)
            {
                return null;
            }

            // Keeps only node layouts whose type is among the rules' allowed pool types.
            var filteredSuggestedConfigurations =
                FilterAvailablePoolLayout(
                    poolsAvailableConfigurations,
                    rules.SuggestedPoolLayout);

            return _poolProfileAvailabilityFactory.Create(
                profileType, targetDevicesInfo, rules, filteredSuggestedConfigurations,
                NodeId);
        }

        private IEnumerable<AvailablePoolLayout> FilterAvailablePoolLayout(
            IEnumerable<AvailablePoolLayout> sourceAvailablePoolLayout,
            SuggestedPoolLayout suggestedPoolLayout)
        {
            var filteredList = new List<AvailablePoolLayout>();

            foreach (var availablePoolLayout in sourceAvailablePoolLayout)
            {
                if (VerifyPoolLayout(availablePoolLayout, suggestedPoolLayout))
                {
                    filteredList.Add(availablePoolLayout);
                }
            }

            return filteredList;
        }

        private bool VerifyPoolLayout(AvailablePoolLayout availablePoolLayout, SuggestedPoolLayout suggestedPoolLayout)
        {
            // A null suggested layout filters out every layout, giving the profile an empty layout
            // list.
            if (suggestedPoolLayout is null)
            {
                return false;
            }

            return suggestedPoolLayout.AllowedPoolTypes
                .Any(allowedPools => availablePoolLayout.Type == allowedPools);
        }

        private void ValidateDisksForPool(IReadOnlyCollection<TargetDevicesInfo> disksGroups)
        {
            if (disksGroups.Count != 1)
            {
                _logger.Error("Disks for pool profile contain disks of different types");
                throw new ArgumentException(Error.ERR_MSG_PROFILE_DISKS_DIFFERENT_TYPES);
            }
        }
    }
}
