/*
 * Builds the plugin's object graph when the platform starts up and hands it to the front
 * controller through a single Parts object. Initialize reads the configuration and the persistence
 * services, then creates the storage library and wires its partner access, the user management,
 * the network, the node management, the file shares and the event log in an order where each step
 * uses objects made before it. Its last step fills the Parts fields. The controller is created in
 * the private constructor, before Initialize has run, so its parts are unset until then.
 */
using System;
using System.IO;
using System.Linq;
using LanroLia.Common;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.Security;
using LanroLia.Common.Services;
using LanroLia.Platform.Plugin.VSA.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.Events;
using LanroLia.Platform.Plugin.VSAManagement.FileSharesManagement;
using LanroLia.Platform.Plugin.VSAManagement.SSH;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccountManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserControllers;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserEnvironmentManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration;
using LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin;
using LanroLia.Platform.Plugin.VSAManagement.VSA;
using LanroLia.Platform.Plugin.VSAManagement.VSA.Configuration;
using LanroLia.Platform.Plugin.VSAManagement.VSA.Database;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients.Factories;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NodesValidation;
using LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles;
using LanroLia.Platform.Plugin.VSAManagement.VSA.RemoteClients;
using LanroLia.Platform.Plugin.VSAManagement.VSA.ServiceManagement;
using LanroLia.PlatformPlugins.VSAManagement.Controllers;
using LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces;
using LanroLia.Storage.Management;
using LanroLia.Utils;
using RemoteNodeClient;
using SshManagement;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// Creates the plugin's parts once the platform is there, and holds the front controller that
    /// every command goes through. The controller exists from the start; its parts are set by
    /// Initialize.
    /// </summary>
    internal class VSAManagementLibrary : Singleton<VSAManagementLibrary>
    {
        /// <summary>
        /// Used in the application folder when the persist-storage settings name no plugin database
        /// file.
        /// </summary>
        private const string DefaultDataBaseFileName = "VSAManagementConsole_Plugin.db";

        /// <summary>
        /// Passed to the controller at construction and filled only at the end of Initialize.
        /// </summary>
        private readonly VSAFrontController.Parts _parts = new VSAFrontController.Parts();

        public IVSAFrontController Controller { get; }

        private VSAManagementLibrary()
        {
            Controller = new VSAFrontController(_parts);
        }

        public void Initialize(IPlatform platform, ComponentsModelMapper mapper)
        {
            var appConfig = platform.Parameters.AppConfig;
            var persistStorage = platform.Services.GetService<IPersistService>().Storage;
            var securityProvider = platform.GetSecurityProvider();
            // The instance is not kept; the provider is read below through
            // PartnerConnectionConfigProvider.Current.
            new PartnerConnectionConfigProvider(appConfig);

            // If the settings are missing, or give no file name, the file falls back to the
            // default name in the application folder.
            var dataBaseFile = DefaultVsaPersistStorageSettingsProvider.GetPersistStorageDefaultSettings(appConfig)?.PluginDataBaseFileName
                ?? Path.Combine(AppContext.BaseDirectory, DefaultDataBaseFileName);
            // The plugin's own store is opened with a connection string built from that path,
            // separate from the platform's persist storage.
            var pluginStorage = new VsaPersistStorageEF($"Filename = {dataBaseFile}");

            // The storage library asks this provider for the service user of the node-to-node calls;
            // it can answer once the user controller below is set.
            var partnerServiceUserProvider = new PartnerServiceUserProvider(PartnerConnectionConfigProvider.Current);
            var storage = StorageManagement.Create(appConfig,
                platform.Services.GetService<IPlatformApplianceManagementService>(), persistStorage);
            var partnerServiceContextProvider = new PartnerServiceContextProvider(partnerServiceUserProvider);
            var storageManager = storage.StorageManager;
            var localAppliance = storageManager.LocalStorageAppliance;

            // A shared cache of clients for the other nodes, used by the user controllers, events,
            // node validation and remote pool configuration.
            var partnerClientsCache = new PartnerClientsCache(new PartnerClientFactory(storageManager, securityProvider));
            var partnerNodeClientFactory = new PartnerNodeClientFactory(securityProvider);

            // Users, groups and roles
            var sshConfigurator = new SshConfigurator(new SshManagerFactory(appConfig["SshManagement:ConfigFolder"] ?? SshManagerFactory.DefaultSshConfigFolder).Create());
            // Made by the start with the platform's authorization provider, which the plugin's access rules reach first.
            var userManagement = UserManagementBuilder.GetInstance();
            // Built on the user management's access control provider; the action validators and
            // the user controller share this manager.
            var accessControlManager = new UserAccessControlManager(userManagement.AccessControlProvider);
            var userAccountController = new UserAccountController(userManagement.AccountsController,
                new UserChangeHandler(sshConfigurator), new UserAdditionalDataService(new UserAdditionalDataProvider(persistStorage)));
            // Both validators are aggregated into one, which checks user and access actions before
            // they run.
            var actionValidator = new AccessActionValidatorAggregator(
                new ExistsLastAdminActionValidator(accessControlManager),
                new BasedCylenoStorageActionValidator(localAppliance, storage.VolumeManagementService, accessControlManager));
            var localUserController = new UserController(userAccountController, accessControlManager, actionValidator,
                new PreconfiguredAccessRegistrator(userManagement.AccountPermissionsConfigurators, accessControlManager, new AppConfigDefaultGroupsProvider(appConfig)),
                sshConfigurator, mapper, localAppliance);
            // Must run before AttachPartners, so that the storage library's partner calls can
            // resolve their service user.
            partnerServiceUserProvider.Initialize(localUserController);
            storage.AttachPartners(partnerClientsCache, partnerServiceUserProvider, securityProvider);
            // Combines the local user controller with the partner clients so that user commands
            // can reach other nodes.
            var commonUserControllerFactory = new CommonUserControllerFactory(localUserController, storageManager, partnerClientsCache);

            // Network
            var networkManager = LanroLia.NetworkManager.Network.NetworkManager.Instance;
            var networkAdapterProvider = new NetworkAdapterProviderFactory(networkManager).Create();
            var vsaNetworkManager = new VSANetworkManager(networkManager, networkAdapterProvider);
            // The storage library receives this node's network manager, which the file shares and
            // HA validators below also use.
            storage.AttachLocalNetworkManager(vsaNetworkManager);
            var availableVersionManager = new AvailableVersionManager(persistStorage);
            // The time-sync path comes from GeneralOptions:TimeSyncFile or falls back to the
            // default path.
            var vsaManagement = new VSA.VSAManagement(storageManager, mapper, availableVersionManager, new WidgetManager(new InfrastructureService(storageManager)),
                appConfig["GeneralOptions:TimeSyncFile"] ?? VSA.VSAManagement.DefaultTimeSyncFile);
            // Registers every known appliance, but only local ones get a host; remote ones are
            // skipped by AddApplianceToStorageHost.
            foreach (var appliance in storageManager.StorageAppliances.Values)
                vsaManagement.AddApplianceToStorageHost(appliance);

            // File shares
            var fileSharesManager = new FileSharesManager(storageManager,
                new NodeFileShareManagerFactory(partnerNodeClientFactory, localUserController, vsaNetworkManager, pluginStorage, appConfig["FileServices:ScriptsPath"]));

            // Events
            Singleton<EventLog.EventLog>.Instance.Initialize(platform.Services.GetService<ILogEventsService>(),
                new RemoteEventsProvider(partnerClientsCache, storageManager), () => storageManager.LocalStorageAppliance,
                new EventLog.EventLogChangedEventMessenger(storage.EventMessenger));
            // The instance is not kept; it is built from the storage library's LUN-change notifier
            // and the local appliance.
            new EventLog.EventLogCreator(storage.LunChangedNotifier, localAppliance);

            // From here on, Initialize only stores the finished objects for the front controller
            // to use.
            _parts.StorageManager = storageManager;
            _parts.VolumeManagementService = storage.VolumeManagementService;
            _parts.VTLDevicesManagementService = storage.VTLDevicesManagementService;
            _parts.EventReceiver = storage.EventReceiver;
            _parts.SecurityProvider = securityProvider;
            _parts.Mapper = mapper;
            _parts.UserControllerFactory = commonUserControllerFactory;
            _parts.AccessControlManager = accessControlManager;
            // The environment controller gets the local appliance id so it can tell local users
            // from users on partner nodes.
            _parts.UserEnvironmentController = new MultiNodeUserEnvironmentController(partnerClientsCache, localUserController, sshConfigurator, localAppliance.Id);
            _parts.FileSharesManager = fileSharesManager;
            _parts.VSAManagement = vsaManagement;
            _parts.VCenterPluginManager = new VCenterPluginManager(storageManager, vsaManagement, platform.GetTaskManager(), appConfig);
            // The HA validators share the node management through MultiNodesNetworkManagement and
            // use a new transaction coordinator.
            _parts.HaNetworkValidatorsFactory = new HaNetworkValidatorsFactory(storageManager, vsaNetworkManager, securityProvider,
                new NetworkTransactionCoordinator(), new MultiNodesNetworkManagement(vsaManagement), networkAdapterProvider);
            _parts.ServiceManager = new ServiceManager(new ServiceManagerConfiguration(appConfig), vsaNetworkManager);
            _parts.ApplianceConfigurationManager = new ApplianceConfigurationManager(storageManager, fileSharesManager, mapper, pluginStorage,
                persistStorage, commonUserControllerFactory, partnerServiceContextProvider);
            // The task cache joins the local node's task controller with partner tasks and is
            // refreshed through the task and appliance change notifiers.
            _parts.TaskController = new CommonTasksCache(new TaskChangedNotifier(storage.EventMessenger), partnerServiceContextProvider,
                new NodeTaskController(platform.GetTaskManager(), localAppliance), storage.ApplianceChangedNotifier, storageManager);
            _parts.NodesValidator = new MultinodeNodesValidator(storageManager, partnerClientsCache, mapper);
            // One provider serves every request for this node, and its pool profiles depend on the
            // local appliance's license service.
            var localPoolConfigurationProvider = new PoolConfigurationProvider(storageManager,
                new PoolProfilesConfiguratorFactory(localAppliance.LicenseService), new PoolProfileAvailabilityFactory());
            // An empty id or the local id returns the shared local provider; any other id builds a
            // new remote provider on each call. The local id is read at call time, not captured
            // here.
            _parts.PoolConfigurationProviders = nodeId => string.IsNullOrEmpty(nodeId) || nodeId == storageManager.LocalStorageAppliance.Id
                ? localPoolConfigurationProvider
                : new RemotePoolConfigurationProvider(nodeId, partnerClientsCache, mapper);
        }
    }
}
