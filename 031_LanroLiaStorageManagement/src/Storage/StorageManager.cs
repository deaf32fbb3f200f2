/*
 * Manages the storage of one node for a storage-array interface. It keeps a lock-guarded list of
 * storage nodes, and on every read it stamps the local nodes with the current licence and used
 * capacity. Pool, volume, disk and virtual-volume work is forwarded to engines that Initialize
 * creates, and the asynchronous calls are blocked on until they finish. Initialize must run before
 * anything that needs the host settings, licence or host storage. Reads fall back to empty lists
 * when an engine is missing, while changes go through Attached, which throws instead.
 */
using System.Net;
using Microsoft.Extensions.Configuration;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.Maper;
using LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration;
using LanroLia.Storage.Management.Types;
using NLog;

namespace LanroLia.Storage.Management.Storage
{
    /// <summary>
    /// The storage manager behind StorageArray. It keeps the storage nodes and their licence
    /// itself; the host's disks, pools and volumes come from the host storage, and virtual volumes
    /// from the storage service, once those engines are attached. Until then the reads report no
    /// storage and the changes fail with StorageEngineNotAttached.
    /// </summary>
    internal class StorageManager : IStorageArrayManager, IStorageNodeNameResolver
    {
        /// <summary>
        /// Attached uses this message for every change that is asked for before its engine is set.
        /// </summary>
        private const string StorageEngineNotAttached = "The storage engine of this node is not attached.";
        private static ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Locked on the list itself for every read and write, so concurrent AddStorageNode calls
        /// and StorageNodes reads never interleave on it.
        /// </summary>
        private readonly List<StorageNode> _storageNodes = new List<StorageNode>();
        /// <summary>
        /// SetHardwareImulationDisks replaces the whole list; the list is never changed in place
        /// here.
        /// </summary>
        private List<string> _hardwareImulationDisks = new List<string>();
        private IHostSettingsProvider _hostSettingsProvider;
        private LicenseService _licenseService;
        private IHostStorage _hostStorage;
        private IMiveRelStorage _miverelStorage;
        private IStoragePoolsAvailableConfigurator _poolsAvailableConfigurator;
        private IHardenedRepositoryStorageProfileConfigurator _hardenedRepositoryConfigurator;

        /// <summary>
        /// Null until Initialize has set the host settings provider.
        /// </summary>
        public string HostName => _hostSettingsProvider?.GetHostname();

        public void Initialize(IPersistStorage persistStorage, IHostSettingsProvider hostSettingsProvider,
            WriteEvent writeEventAction, ILicenseManagerProvider licenseManagerProvider,
            IConfigurationRoot configurationRoot)
        {
            // The provider has to be set first because HostName reads it, and CreateHostStorage is
            // given HostName as its node id. The pool layouts wrap the host storage, so they must
            // be built after it.
            _hostSettingsProvider = hostSettingsProvider;
            _licenseService = new LicenseService(licenseManagerProvider);
            _hostStorage = StorageManagement.CreateHostStorage(configurationRoot, HostName, persistStorage);
            _poolsAvailableConfigurator = new Pools.PoolLayouts(_hostStorage);
            _hardenedRepositoryConfigurator = StorageManagement.CreateHardenedRepositoryConfigurator(configurationRoot);
        }

        string IStorageNodeNameResolver.GetName() => HostName;

        public LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload)
        {
            return _licenseService.ActivateLicense(licenseUpload);
        }

        public LicenseRemoveResult DeleteLicense()
        {
            return _licenseService.RemoveLicense();
        }

        /// <summary>
        /// The local node's licence is read from the licence service on every call.
        /// </summary>
        public IReadOnlyCollection<StorageNode> StorageNodes
        {
            get
            {
                List<StorageNode> nodes;
                lock (_storageNodes)
                {
                    // ToList copies the references under the lock, so the loop below can run
                    // outside the lock without being disturbed by AddStorageNode. The node objects
                    // themselves are shared, so the licence set below also lands on the stored
                    // nodes.
                    nodes = _storageNodes.ToList();
                }

                foreach (StorageNode node in nodes.Where(IsLocal))
                {
                    node.License = _licenseService.GetNodeLicense();
                    // The used capacity replaces whatever the licence service reported. It is
                    // recomputed from the host storage volumes for each local node on every read.
                    node.License.UsedStorageCapacityBytes = GetStorageUsage().Used;
                }

                return nodes;
            }
        }

        public StorageNode LocalStorageNode()
        {
            // Reading through StorageNodes means the returned node carries a fresh licence. The
            // result is null when no stored node has a local address.
            return StorageNodes.FirstOrDefault(IsLocal);
        }

        /// <summary>
        /// A node at an address already known replaces the earlier one.
        /// </summary>
        public MiverelOperationResult<DtoStorageNode> AddStorageNode(DtoCreationStorageNode creationInfo)
        {
            // A blank Id gets a new GUID. A node with a local address gets this manager as its
            // name resolver, so its name follows HostName; any other node gets null.
            var node = new SwStorageNode(
                string.IsNullOrEmpty(creationInfo.Id) ? Guid.NewGuid().ToString() : creationInfo.Id,
                creationInfo.Ip, creationInfo.Port, creationInfo.Login, creationInfo.Password,
                creationInfo.SyncInterfaces?.Select(p => new SyncInterface(p.Type, p.Ip)),
                IsLocalAddress(creationInfo.Ip) ? this : null,
                creationInfo.Type)
            {
                // The name starts out as the address.
                Name = creationInfo.Ip,
                Username = creationInfo.Username
            };

            lock (_storageNodes)
            {
                _storageNodes.RemoveAll(p => p.Ip == node.Ip);
                _storageNodes.Add(node);
            }

            _logger.Info($"Storage node added: {node.Ip} ({node.Id})");
            // The result is always reported as a success, carrying the mapped node.
            return new MiverelOperationResult<DtoStorageNode>(true, StorageNodeMapper.ConvertToDto(node));
        }

        /// <summary>
        /// Used capacity is the size of the storage volumes on this node's pools.
        /// </summary>
        public StorageUsage GetStorageUsage()
        {
            // With volumes of 10737418240 and 5368709120 bytes, Used is 16106127360. Without host
            // storage, the empty list sums to 0.
            return new StorageUsage { Used = (_hostStorage?.Volumes ?? new List<StorageVolume>()).Sum(v => v.SizeBytes) };
        }

        public List<StorageVirtualVolume> GetVirtualVolumes()
        {
            // Without host storage, each call returns a new empty list rather than null.
            return _hostStorage?.VirtualVolumes ?? new List<StorageVirtualVolume>();
        }

        public DtoStorageVirtualDiskAvailabilityData GetVirtualDiskAvailabilityData()
        {
            List<StorageVirtualVolume> volumes = GetVirtualVolumes();
            // Each volume is counted under at most one availability. For example, 3 Simple volumes
            // and 1 HighlyAvailable volume give Simple 3 and HighAvailability 1, with the other
            // two counts at 0.
            return new DtoStorageVirtualDiskAvailabilityData
            {
                Simple = volumes.Count(v => v.Availability == AvailabilityType.Simple),
                NotAvailable = volumes.Count(v => v.Availability == AvailabilityType.NotAvailable),
                LimitedAvailability = volumes.Count(v => v.Availability == AvailabilityType.LimitedAvailability),
                HighAvailability = volumes.Count(v => v.Availability == AvailabilityType.HighlyAvailable)
            };
        }

        public void SetHardwareImulationDisks(List<string> disks)
        {
            // A null argument becomes an empty list, so GetHardwareImulationDisks never returns
            // null. A non-null list is stored as the caller's own instance.
            _hardwareImulationDisks = disks ?? new List<string>();
        }

        public List<string> GetHardwareImulationDisks()
        {
            return _hardwareImulationDisks;
        }

        public List<StoragePhysicalDisk> GetPhysicalDisk(string nodeId)
        {
            return HostStorage.PhysicalDisks.Cast<StoragePhysicalDisk>().ToList();
        }

        public DtoOperationResult RescanPhysicalDisks(string nodeId)
        {
            // GetAwaiter().GetResult() blocks the calling thread until the task ends. It rethrows
            // the task's own exception rather than an AggregateException, and the other forwarding
            // methods here behave the same way.
            return HostStorage.RescanPhysicalDisksAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// A disk's state is read again by rescanning the node's disks.
        /// </summary>
        public DtoOperationResult CheckDiskState(string nodeId, string disk, ICommandContext cmdContext)
        {
            return RescanPhysicalDisks(nodeId);
        }

        public List<ApplianceStoragePool> GetStoragePools()
        {
            return (_hostStorage?.Pools ?? new List<Host.HostStoragePool>()).Cast<ApplianceStoragePool>().ToList();
        }

        public List<StorageVolume> GetStorageVolumes()
        {
            return _hostStorage?.Volumes ?? new List<StorageVolume>();
        }

        public OperationResult<PoolIdentity, OperationStatusCode> CreatePool(CreationPoolParams creationPool, ICommandContext cmdContext)
        {
            return HostStorage.CreatePoolAsync(creationPool, cmdContext).GetAwaiter().GetResult();
        }

        public DtoOperationResult EditPool(EditingPoolParams editingPoolParams, ICommandContext cmdContext)
        {
            return HostStorage.EditPoolAsync(editingPoolParams, cmdContext).GetAwaiter().GetResult();
        }

        public DtoOperationResult RebuildPool(RebuildPoolParams rebuildPoolParams)
        {
            return HostStorage.RebuildPoolAsync(rebuildPoolParams).GetAwaiter().GetResult();
        }

        public OperationResult<PoolIdentity, OperationStatusCode> DeletePool(string nodeId, DeletePoolParams deletePoolParams, ICommandContext cmdContext)
        {
            PoolIdentity pool = HostStorage.DeletePoolAsync(deletePoolParams, cmdContext).GetAwaiter().GetResult();
            // The result is always built as a success carrying the identity the host storage
            // returned. A failure can only surface as an exception from the call above.
            return new OperationResult<PoolIdentity, OperationStatusCode>(true, pool, OperationStatusCode.Success, null);
        }

        public StoragePoolsAvailableConfigurations GetPoolsAvailableConfigurations(string nodeId)
        {
            // Throws InvalidOperationException with StorageEngineNotAttached when no configurator
            // is set.
            return Attached(_poolsAvailableConfigurator).GetPoolsAvailableConfigurations();
        }

        public WCDevice CreateVirtualVolume(string nodeId, CreateStorageParamsModel createParams)
        {
            return Attached(_miverelStorage).CreateVirtualVolume(nodeId, new VirtualVolume.HAVirtualDiskCreationParams(), _hostSettingsProvider);
        }

        public MiverelOperationResult DeleteVirtualVolume(string nodeId, VirtualVolumeDeleteParams deleteParams)
        {
            return HostStorage.DeleteVirtualVolumeAsync(nodeId, deleteParams, null).GetAwaiter().GetResult();
        }

        public bool ChangeDiskSize(string diskId, decimal newDiskSize)
        {
            // The decimal-to-long cast drops the fraction, so 1073741824.9 becomes 1073741824. A
            // value outside the long range throws OverflowException.
            return Attached(_miverelStorage).ChangeDiskSize(diskId, (long)newDiskSize);
        }

        public DtoOperationResult CreateStorageVolume(CreateStorageVolumeParams createStorageVolumeParams, ICommandContext cmdContext)
        {
            return HostStorage.CreateStorageVolumeAsync(createStorageVolumeParams, cmdContext).GetAwaiter().GetResult();
        }

        public DtoOperationResult EditStorageVolume(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext)
        {
            return HostStorage.EditStorageVolumeAsync(editStorageVolumeParams, cmdContext).GetAwaiter().GetResult();
        }

        public DtoOperationResult DeleteStorageVolume(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext)
        {
            return HostStorage.DeleteStorageVolumeAsync(deleteStorageVolumeParams, cmdContext).GetAwaiter().GetResult();
        }

        public DtoOperationResult ConfigureHardenedRepository(string mountPoint, string username)
        {
            // The mount point and user name are packed into a pool info as its MountPoint and
            // OwnerName.
            return Attached(_hardenedRepositoryConfigurator).ConfigureHardenedRepositoryStorageProfile(
                new StoragePoolInfo { MountPoint = mountPoint, OwnerName = username });
        }

        /// <summary>
        /// Every forwarding call that uses this property throws when the host storage is missing.
        /// </summary>
        private IHostStorage HostStorage => Attached(_hostStorage);

        private static T Attached<T>(T engine) where T : class
        {
            // The throw expression returns the engine untouched when it is set.
            return engine ?? throw new InvalidOperationException(StorageEngineNotAttached);
        }

        private bool IsLocal(StorageNode node) => IsLocalAddress(node.Ip);

        private bool IsLocalAddress(string ip)
        {
            return IPAddress.TryParse(ip, out IPAddress address) && IPAddress.IsLoopback(address)
                || ip == _hostSettingsProvider?.GetHostIpAddress();
        }
    }
}
