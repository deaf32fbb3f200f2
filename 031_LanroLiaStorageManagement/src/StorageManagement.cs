/*
 * Builds the storage engine of one node and hands back its public parts. Create resolves the node
 * id, creates the host storage and the licence service, and wraps them in the local appliance. It
 * registers the local node with the storage service and then fills in the appliance's
 * sub-services. Some members can only be set once the objects they depend on exist: the lock
 * service needs the appliance storage manager, so the appliance is completed after that manager is
 * built. The returned StorageParts later gets partner clients and the network manager attached
 * from the host program.
 */
using Microsoft.Extensions.Configuration;
using LanroLia.Common.Command;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DataProviders;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.EventsBus;
using LanroLia.Storage.Management.EventsBus.EventAdapters;
using LanroLia.Storage.Management.HostComponent;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.NetworkManagement;
using LanroLia.Storage.Management.Pools;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration;
using LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration.HostComponent;
using LanroLia.Storage.Management.Storage.Host;
using LanroLia.Storage.Management.Storage.Services.Disks;
using LanroLia.Storage.Management.Storage.Services.Pools;
using LanroLia.Storage.Management.Storage.Services.VirtualVolumes;
using LanroLia.Storage.Management.Storage.Services.Volumes;

namespace LanroLia.Storage.Management
{
    /// <summary>
    /// The entry of the storage library: builds the engine of this node (host component, host storage, local
    /// appliance) and the services over it. Settings: Storage:NodeId (default: the machine uuid file),
    /// Storage:VolumesMountPath (where volumes are mounted), LicenseManager:Port, HardenedRepositorySSH.
    /// </summary>
    public static class StorageManagement
    {
        /// <summary>
        /// Read only when Storage:NodeId is missing from the configuration.
        /// </summary>
        private const string MachineUuidFilename = "/etc/miverel/machine.uuid";
        private const string DefaultVolumesMountPath = "/mnt/lanrolia";
        private const int DefaultLicenseManagerPort = 8200;
        private const string DefaultPartnerCertificatesPath = "/etc/miverel/partners";

        public static StorageParts Create(IConfigurationRoot appConfig, IHostSettingsProvider hostSettings, IPersistStorage persistStorage)
        {
            // The configured id wins; otherwise the first line of the uuid file is used, trimmed.
            // A missing file throws FileNotFoundException, and an empty file makes First throw
            // InvalidOperationException.
            string nodeId = appConfig["Storage:NodeId"] ?? File.ReadLines(MachineUuidFilename).First().Trim();
            var hostStorage = CreateHostStorage(appConfig, nodeId, persistStorage);
            // When LicenseManager:Port is not set, the licence manager is reached on port 8200.
            var licenseService = new LicenseService(new LicenseManagerFactory(appConfig.GetValue("LicenseManager:Port", DefaultLicenseManagerPort)).Create());
            var localAppliance = new LocalStorageAppliance(nodeId, hostStorage, hostStorage.HostComponent, hostSettings, licenseService, CreateHardenedRepositoryConfigurator(appConfig));
            var miverelStorage = new MiveRel.MiveRelStorage(new MiveRel.MiverelClientFactoryProvider());
            miverelStorage.AddStorageNode(new DtoCreationStorageNode
            {
                Id = nodeId, Ip = appConfig["MiveRel:Ip"] ?? "127.0.0.1", Port = appConfig.GetValue("MiveRel:Port", 0),
                Login = appConfig["MiveRel:Login"], Password = appConfig["MiveRel:Password"]
            }, null, null);
            // These services are set after construction because they take the storage service, or
            // the appliance itself in the case of the NVMe-oF storage.
            localAppliance.Iscsi = new Storage.ISCSI.ISCSIManagment(miverelStorage);
            localAppliance.Vtl = new MiveRel.MiverelVTLDevicesManagementService(miverelStorage);
            localAppliance.NvmfStorage = new SPDK.SpdkHostStorage(localAppliance, appConfig, licenseService, new Firewall.FirewallService(), new SPDK.UsedDiskListCache());
            var eventBus = new TemplatedEventBus<EventMessage>();
            // The messenger publishes on the bus with this node's id as the source.
            var eventMessenger = new EventMessenger(eventBus, nodeId);
            var applianceChangedMessenger = new ApplianceChangedEventMessenger(eventMessenger);
            // Partner certificates are read from the configured directory, or from the default
            // partners path when none is set.
            var storageManager = new ApplianceStorageManager(localAppliance, new PoolLayouts(hostStorage), persistStorage,
                new Storage.Remote.PartnerNodes(persistStorage, nodeId, appConfig["PlatformAuthenticatorConfig:CertificatesDirectoryPath"] ?? DefaultPartnerCertificatesPath,
                    applianceChangedMessenger));
            // The lock service needs the manager, so it can only be assigned here. Appliances
            // receives the manager's live dictionary, so partners added later become visible to
            // the local appliance.
            localAppliance.Locks = new DistributedLock.DistributedLockService(nodeId, storageManager);
            localAppliance.DiskRecords = new DiskPersistProvider(persistStorage);
            localAppliance.Appliances = storageManager.StorageAppliances;
            // Partners is the same object the manager holds, so attaching to it affects the
            // manager too.
            return new StorageParts
            {
                StorageManager = storageManager,
                VolumeManagementService = new VolumeManagementService(storageManager),
                VTLDevicesManagementService = new Storage.Services.VTL.VTLDevicesManagementService(storageManager),
                EventBus = eventBus,
                EventMessenger = eventMessenger,
                EventReceiver = new EventReceiver(eventBus),
                ApplianceChangedNotifier = applianceChangedMessenger,
                LunChangedNotifier = new LunChangedEventMessenger(eventMessenger),
                LocalAppliance = localAppliance,
                Partners = storageManager.Partners
            };
        }

        internal static HostStorage CreateHostStorage(IConfigurationRoot appConfig, string nodeId, IPersistStorage persistStorage)
        {
            // The host component and the host storage are given the same mount path, the default
            // one when none is configured.
            string mountPath = appConfig["Storage:VolumesMountPath"] ?? DefaultVolumesMountPath;
            return new HostStorage(new LocalHostComponent(mountPath), nodeId, mountPath, new PoolPersistProvider(persistStorage));
        }

        internal static IHardenedRepositoryStorageProfileConfigurator CreateHardenedRepositoryConfigurator(IConfigurationRoot appConfig)
        {
            // Each call builds a new configurator with its own host component.
            return new HardenedRepositoryStorageProfileConfigurator(new HardenedRepositoryHostComponentAdapter(new HardenedRepositoryHostComponent()), appConfig);
        }
    }

    /// <summary>
    /// The parts of the storage library that the VSA plugin works with.
    /// </summary>
    public class StorageParts
    {
        public IStorageManager StorageManager { get; set; }

        public IVolumeManagementService VolumeManagementService { get; set; }

        public Storage.Services.VTL.IVTLDevicesManagementService VTLDevicesManagementService { get; set; }

        /// <summary>
        /// The event bus of this node; the messenger publishes on it with this node as the source.
        /// </summary>
        public ITemplatedEventBus<EventMessage> EventBus { get; set; }

        public EventMessenger EventMessenger { get; set; }

        /// <summary>
        /// Takes the events of the partner nodes onto the bus.
        /// </summary>
        public IEventReceiver EventReceiver { get; set; }

        public IApplianceChangedNotifier ApplianceChangedNotifier { get; set; }

        public ILunChangedNotifier LunChangedNotifier { get; set; }

        internal LocalStorageAppliance LocalAppliance { get; set; }

        internal Storage.Remote.PartnerNodes Partners { get; set; }

        /// <summary>
        /// Partner nodes are reached with the partner clients of the host program, as its node-to-node service user.
        /// </summary>
        public void AttachPartners(RemoteClients.IPartnerClientsCache clients, Storage.Remote.IPartnerServiceUserProvider serviceUser,
            LanroLia.Common.Security.ISecurityProvider securityProvider)
        {
            // The partner address comes from the current partner connection config, falling back
            // to the local appliance's IP. This needs an instance built by Create, which sets
            // Partners and LocalAppliance.
            Partners.Attach(clients, serviceUser, securityProvider, RemoteNodeClient.PartnerConnectionConfigProvider.Current.Address ?? LocalAppliance.Ip);
        }

        /// <summary>
        /// The local appliance's node network is served by the network manager of the host program.
        /// </summary>
        public void AttachLocalNetworkManager(NetworkManagement.Interfaces.ILocalNetworkManager localNetworkManager)
        {
            // Replaces any network management the appliance had before.
            LocalAppliance.Network = new LocalApplianceNetworkManagement(LocalAppliance.Id, localNetworkManager);
        }
    }

    /// <summary>
    /// The appliances this node knows (the local one first) and the services over them.
    /// </summary>
    internal class ApplianceStorageManager : IStorageManager
    {
        /// <summary>
        /// Shared with PartnerNodes, so it may be written from more than one thread; a concurrent
        /// dictionary keeps that consistent.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, IStorageAppliance> _appliances = new();

        public ApplianceStorageManager(IStorageAppliance localAppliance, IStoragePoolsAvailableConfigurator poolsAvailableConfigurator, IPersistStorage persistStorage,
            Storage.Remote.PartnerNodes partners)
        {
            Partners = partners;
            // The partners get this same dictionary instance, so the appliances they add show up
            // in StorageAppliances.
            partners.Appliances = _appliances;
            LocalStorageAppliance = localAppliance;
            // The local appliance is stored under its Id before the services are built, since each
            // service takes this manager.
            _appliances[localAppliance.Id] = localAppliance;
            PoolManagementService = new PoolManagementService(this, poolsAvailableConfigurator);
            NetworkManagementService = new NetworkManagementService(this);
            VirtualVolumeManagementService = new Storage.Services.VirtualVolumes.VirtualVolumeManagementService(this, new CacheLunManager(persistStorage, this));
            DiskManagmentService = new DiskManagmentService(this, persistStorage);
        }

        /// <summary>
        /// A read-only view of the live dictionary, not a snapshot.
        /// </summary>
        public IReadOnlyDictionary<string, IStorageAppliance> StorageAppliances => _appliances;
        public IStorageAppliance LocalStorageAppliance { get; }
        public IPoolManagementService PoolManagementService { get; }
        public IVirtualVolumeManagementService VirtualVolumeManagementService { get; }
        public INetworkManagementService NetworkManagementService { get; }
        public IDiskManagmentService DiskManagmentService { get; }
        internal Storage.Remote.PartnerNodes Partners { get; }

        /// <summary>
        /// Joining is handed to the partner nodes, and the returned task is theirs.
        /// </summary>
        public Task<List<string>> AddStorageApplianceAsync(DtoApplianceCredentials credentials, ICommandContext context) => Partners.JoinAsync(credentials);

        /// <summary>
        /// Accept runs synchronously inside this call, so its exception is thrown by the call
        /// itself rather than stored in the task.
        /// </summary>
        public Task<DtoAddAppliance> AcceptStorageApplianceAsync(string nodeId, DtoAddAppliance appliance, ICommandContext context) =>
            Task.FromResult(Partners.Accept(nodeId, appliance));
    }
}
