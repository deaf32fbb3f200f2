/*
 * Answers a wide set of storage, network, user, task, log and widget service calls from stored
 * data items, which it reads and writes through StubDataService under path-like keys such as
 * "tasks" or "storage\<nodeId>\physicaldisks". It does not contact any node. Operations that would
 * start work record a Task through AddTask and return its id wrapped in an AsyncOperationResult.
 * GetTask and GetTasks then advance each unfinished task by 10 percent per read and write it back,
 * so repeated polling drives recorded tasks to completion. The constructor must run first: it
 * stores the session context that task generation needs and initializes the file-based provider.
 */
using NLog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.StubDataServices;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.UI;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Services;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Performance;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Updater;
using LanroLia.Platform.InterfaceProvider.Widgets.Models;
using Common.SignInManagement.Params;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Spdk;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.Platform;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using RENVITEC.InterfaceProvider.Rest.Api.Models.DistributedLock;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common.VersionInformation;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DTO;
using ApplianceSettingsProvider.Contracts.VersionInformations;
using System.Dynamic;
using UserManagement.DTO;
using VSAManagmentRestProvider;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.StaticPartition;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Events;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Performance;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Network;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using Volumes = RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement
{
    /// <summary>
    /// A single instance backs every listed interface, so state kept in its fields (system
    /// services, the license toggle, the log service object) is shared by all of them. Tasks and
    /// users are kept through StubDataService instead, so they are not tied to this instance.
    /// </summary>
    class StubVSAManagmentAdapter : IEventCreatorServiceProvider,
                                    IUserAccessControlService,
                                    ILogUpdateServiceProvider,
                                    ITaskServiceProvider,
                                    IEventMonitorService,
                                    IPhysicalDisksProvider,
                                    IStoragePoolsProvider,
                                    IVirtualVolumesProvider,
                                    IResourceMonitorService,
                                    ISystemServicesProvider,
                                    IStorageNodesServiceProvider,
                                    IVSAHostManagementServiceProvider,
                                    IZeroDayWizardProvider,
                                    IStorageVolumesProvider,
                                    IWidgetsServiceProvider,
                                    ISpdkService,
                                    INodeNetworkServiceProvider,
                                    IHaNetworkService,
                                    IZeroDayWizardService,
                                    IAccountService,
                                    ILogsServiceProvider
    {
        internal enum StubEEventCode : ulong
        {
            PluginStarted = 0x0000000000000001ul
        }

        /// <summary>
        /// Set once by the constructor and passed to StubDataGenerator for every task created by
        /// AddTask and AddFailedTask.
        /// </summary>
        private SessionContext _sessionContext;
        private Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Held per instance and returned directly by GetSystemServices. ChangeServiceState edits
        /// these objects in place, so a status change is seen by later calls on the same adapter
        /// but not by a new adapter instance.
        /// </summary>
        private List<SystemService> StubSystemServices = new List<SystemService>()
        {
            new SystemService()
            {
                Id = "miverel-san-and-nas",
                Status = SystemServiceStatus.Running,
                Description = "MiveRel SAN and NAS"
            },
            new SystemService()
            {
                Id = "miverel-health-service",
                Status = SystemServiceStatus.Running,
                Description = "MiveRel Health Service"
            }
        };

        /// <summary>
        /// Log zipping and log settings calls are delegated to this object, and their responses are
        /// converted with CommandHelper.
        /// </summary>
        private StubLogService _logServiceStub = new StubLogService();

        /// <summary>
        /// Requires a session context because every task this adapter records is generated with it.
        /// </summary>
        public StubVSAManagmentAdapter(SessionContext sessionContext)
        {
            _sessionContext = sessionContext;

            _logger.Info("Stub mode...");


            // A failure here is caught, so construction still succeeds, and later calls still read
            // through StubDataService whatever state initialization left behind.
            try
            {
                StubDataProviderFileBased.Initialize();
            }
            catch (Exception ex)
            {
                // Only the message is logged at error level, and the stack trace only at debug
                // level, so the trace appears only when debug logging is enabled.
                _logger.Error("Stub failed with message " + ex.Message);
                _logger.Debug("Stack Trace: " + ex.StackTrace);
            }


        }

        #region Events log

        /// <summary>
        /// The query is ignored, so every item stored under "eventslog" is returned unfiltered.
        /// </summary>
        public IEnumerable<EventModel> GetEvents(EventDataQuery query)
        {
            return StubDataService.GetDataItems<EventModel>("eventslog");
        }

        public bool CreateEvent(EventCreateParams eventCreateParams)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Task

        /// <summary>
        /// Looks the task up by exact id. If no task matches, t is null,
        /// IncrementTaskProgressIfNeed returns false for it, nothing is written, and null is
        /// returned.
        /// </summary>
        public Task GetTask(string taskId)
        {
            Task t = StubDataService.GetDataItems<Task>("tasks").Where((x) => x.Id == taskId)?.FirstOrDefault();
            // Every read advances an unfinished task by 10 points. For example, a task at 0
            // percent reaches 100 percent and completes on the tenth GetTask call. Only this one
            // task is written back.
            if (IncrementTaskProgressIfNeed(t))
            {
                StubDataService.UpdateDataItem<Task>("tasks", t);
            }

            return t;
        }

        /// <summary>
        /// Advances every unfinished task in the list by one step, then returns the list with the
        /// new progress values.
        /// </summary>
        public IEnumerable<Task> GetTasks()
        {
            List<Task> tasks = StubDataService.GetDataItems<Task>("tasks");
            bool updated = false;
            foreach (Task t in tasks)
            {
                if (IncrementTaskProgressIfNeed(t))
                {
                    updated = true;
                }
            }

            // The whole list is written back at most once per call, and only when at least one
            // task changed, so reading a set of all-completed tasks causes no write.
            if (updated)
            {
                StubDataService.SetDataItems<Task>("tasks", tasks);
            }

            return tasks;
        }

        /// <summary>
        /// Pagination and nodeId are ignored. The call has the same effect as GetTasks, including
        /// advancing each unfinished task's progress.
        /// </summary>
        public IEnumerable<Task> GetTasks(PaginationParams pagination, string nodeId)
        {
            return this.GetTasks();
        }

        #endregion

        #region Storage Management

        /// <summary>
        /// The edit parameters are not used. Only a task with current operation "Preparing" is
        /// recorded, and it completes through later polling.
        /// </summary>
        public AsyncOperationResult EditPool(EditingPoolParams editingPoolParams)
        {
            string taskId = AddTask("EditPool", "EDIT_POOL", string.Empty, VSACommandEntityType.Appliance, "Preparing");
            return new AsyncOperationResult(taskId);
        }

        public AsyncOperationResult RebuildPool(RebuildPoolParams rebuildPoolParams)
        {
            string taskId = AddTask("RebuildPool", "REBUILD_POOL", string.Empty, VSACommandEntityType.Appliance, "Preparing");
            return new AsyncOperationResult(taskId);
        }

        public AsyncOperationResult DeletePool(DeletePoolParams deletePoolParams)
        {
            string taskId = AddTask("DeletePool", "DeletePool", string.Empty, VSACommandEntityType.Appliance, "Preparing");
            return new AsyncOperationResult(taskId);
        }

        public AvailabilityProfilesInfo GetPoolsProfiles(PhysicalDiskIdentity[] disks)
        {
            throw new NotImplementedException();
        }



        /// <summary>
        /// Neither nodeId nor the creation parameters are used. The result is a new task id that
        /// reaches completion as GetTask or GetTasks is called.
        /// </summary>
        public AsyncOperationResult CreateVirtualVolume(string nodeId, VirtualVolumeCreateParams param)
        {
            string taskId = AddTask("CreateVirtualVolume", "CREATE_VIRTUAL_DISK", string.Empty, VSACommandEntityType.Appliance, "Preparing");
            return new AsyncOperationResult(taskId);
        }


        public AsyncOperationResult DeleteVirtualVolume(string nodeId, VirtualVolumeDeleteParamsModel param)
        {
            string taskId = AddTask("DeleteVirtualVolume", "DELETE_VIRTUAL_DISK", string.Empty, VSACommandEntityType.Appliance, "Preparing");
            return new AsyncOperationResult(taskId);
        }

        public AsyncOperationResult WipeDisks(WipeDisksParams wipeDisksParams)
        {
            string taskId = AddTask("DeleteVirtualVolume", "WIPE_DISKS", string.Empty, VSACommandEntityType.Appliance, "Preparing");
            return new AsyncOperationResult(taskId);
        }

        /// <summary>
        /// Builds the task with StubDataGenerator, using the session context and the optional
        /// progress and result objects, stores it under "tasks", and returns its id. Callers wrap
        /// that id in an AsyncOperationResult. The stored progress is what
        /// IncrementTaskProgressIfNeed later parses and advances.
        /// </summary>
        public string AddTask(string commandName, string actionType, string entityName, VSACommandEntityType entityType, string currentOperation, object progress = null, object result = null)
        {
            Task t = StubDataGenerator.GenerateTask(commandName, actionType, entityName, entityType, currentOperation, _sessionContext, result, progress);
            StubDataService.AddDataItem<Task>("tasks", t);

            return t.Id;
        }

        /// <summary>
        /// Same as AddTask, but the task comes from GenerateFailedTask and carries the given
        /// message. Callers such as Run use it to report a rejected request as a task id instead of
        /// throwing.
        /// </summary>
        public string AddFailedTask(string commandName, string actionType, string entityName, VSACommandEntityType entityType, string currentOperation,
            object progress = null, string message = "")
        {
            Task task = StubDataGenerator.GenerateFailedTask(commandName, actionType, entityName, entityType, currentOperation, progress, this._sessionContext, message);
            StubDataService.AddDataItem<Task>("tasks", task);

            return task.Id;
        }

        #endregion

        #region Task

        public bool CancelTask(string taskId)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Storage Nodes Service

        /// <summary>
        /// All filter arguments are ignored. Every node stored under "storage\storagenodes" is
        /// returned, and GetManagementAdapter relies on the first of them.
        /// </summary>
        public IEnumerable<StorageNode> GetStorageNodes(string nodeId, bool includeNetworkAdapters, bool includeSshInfo,
            bool includeHardwareInfo)
        {
            return StubDataService.GetDataItems<StorageNode>("storage\\storagenodes");
        }

        public ApplianceCompability CheckCompatibility(string nodeId, ApplianceCredentials credentials)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Physical Disk Service

        /// <summary>
        /// The key is built from nodeId. For example, "n1" reads "storage\n1\physicaldisks", while
        /// a null nodeId concatenates as an empty string and reads "storage\\physicaldisks".
        /// </summary>
        public IEnumerable<PhysicalDisk> GetPhysicalDisks(string nodeId)
        {
            return StubDataService.GetDataItems<PhysicalDisk>(@"storage\" + nodeId + @"\physicaldisks");
        }


        /// <summary>
        /// The node ids are ignored. The recorded task uses the Disk entity type rather than
        /// Appliance.
        /// </summary>
        public AsyncOperationResult RescanPhysicalDisks(IEnumerable<string> nodeIds)
        {
            string taskId = AddTask("RescanPhysicalDisks", "RESCAN_PHYSICAL_DISKS", string.Empty, VSACommandEntityType.Disk, "Preparing");
            return new AsyncOperationResult(taskId);
        }

        #endregion

        #region Storage Pools Service

        /// <summary>
        /// Uses the same per-node key pattern as GetPhysicalDisks, ending in "storagepools".
        /// </summary>
        public IEnumerable<StoragePool> GetStoragePools(string nodeId)
        {
            return StubDataService.GetDataItems<StoragePool>(@"storage\" + nodeId + @"\storagepools");
        }

        #endregion

        #region Virtual Volume Service

        /// <summary>
        /// groupByLun is ignored. The volumes stored under "storage\&lt;nodeId&gt;\virtualvolumes"
        /// are returned as stored.
        /// </summary>
        public IEnumerable<Volumes.VirtualVolume> GetVirtualVolumes(string nodeId, bool groupByLun)
        {
            return StubDataService.GetDataItems<Volumes.VirtualVolume>(@"storage\" + nodeId + @"\virtualvolumes");
        }




        /// <summary>
        /// Reads the profiles file of the first disk's node; an empty sequence has no first
        /// element, so no node id is put into the path.
        /// </summary>
        public AvailabilityProfilesInfo GetPoolsProfiles(IEnumerable<PhysicalDiskIdentity> disks)
        {
            // For example, a first disk with NodeId "n1" reads
            // "storage\n1\poolsavailableprofiles", and an empty sequence reads
            // "storage\\poolsavailableprofiles".
            return StubDataService.GetDataItem<AvailabilityProfilesInfo>(@"storage\" + disks.FirstOrDefault()?.NodeId + @"\poolsavailableprofiles");
        }

        #region Virtual Disk Service

        /// <summary>
        /// Passes an empty disk sequence, so the node-less profiles item is read whatever nodeId is
        /// given. Only poolId from the arguments reaches the result.
        /// </summary>
        public PoolProfile GetPoolProfileBasedAvailableConfigurations(string nodeId, string poolId)
        {
            AvailabilityProfilesInfo poolProfiles = this.GetPoolsProfiles(Enumerable.Empty<PhysicalDiskIdentity>());

            // Sorts profiles in ascending order of allowed pool type count, with a null count
            // sorting first, then takes the last ResiliencyAndPerformance profile. The chosen
            // profile is the one with the most allowed types. For example, matching profiles with
            // counts 2, null and 5 give the one with 5.
            PoolProfileAvailability resiliencyAndPerformanceProfile = poolProfiles
                ?.AvailableProfiles?.OrderBy(p =>
                    p.SuggestedPoolLayout?.AllowedPoolTypes?.Count())
                .LastOrDefault(p => p.ProfileType == PoolProfileType.ResiliencyAndPerformance);

            // If the item, its profiles or a matching profile is missing, a PoolProfile is still
            // returned, carrying the poolId and null device and layout fields.
            return new PoolProfile()
            {
                PoolId = poolId,
                TargetDevicesInfo = resiliencyAndPerformanceProfile?.TargetDevicesInfo,
                AvailablePoolLayouts = resiliencyAndPerformanceProfile?.AvailablePoolLayouts
            };
        }

        #endregion
        #endregion

        #region UI Widgets Service

        /// <summary>
        /// Turns container filtering off, so the empty container id has no effect and all widgets
        /// are returned.
        /// </summary>
        public WidgetCollection GetAllWidgets(bool includeData)
        {
            return this.GetWidgets(string.Empty, includeData, false);
        }

        public WidgetCollection GetWidgets(string containerId, bool includeData)
        {
            return this.GetWidgets(containerId, includeData, true);
        }

        /// <summary>
        /// Reads every widget under "ui/widgets", optionally keeps only those whose ContainerId
        /// equals containerId exactly, and optionally clears widget data before wrapping the list.
        /// </summary>
        public WidgetCollection GetWidgets(string containerId, bool includeData, bool filterByContainerId)
        {
            List<Widgets.Models.Widget> filteredWidgets = StubDataService.GetDataItems<Widgets.Models.Widget>(@"ui/widgets");
            if (filterByContainerId)
            {
                // Uses a plain equality test, so a null containerId keeps only widgets whose
                // ContainerId is also null.
                filteredWidgets.RemoveAll(w => w.ContainerId != containerId);
            }

            // When no widget is left, the method returns null rather than an empty collection, and
            // callers must handle that.
            if (filteredWidgets.Count == 0)
            {
                return null;
            }

            if (!includeData)
            {
                // Data is cleared on the widget objects in the list returned by the data service.
                // The method does not build copies of them.
                filteredWidgets.ForEach(w => w.Data = null);
            }

            return new Widgets.Models.WidgetCollection()
            {
                Members = filteredWidgets
            };
        }

        #endregion

        #region Resource Monitor Service

        /// <summary>
        /// All arguments are passed through unchanged, so the statistics come entirely from
        /// StubResourceStatisticMonitor.
        /// </summary>
        public NodePerformance GetResourceStatistic(string hostId, string resourceGroup, PerformanceDataQuery query)
        {
            return StubResourceStatisticMonitor.GetClusterResourceStatistic(hostId, resourceGroup, query);
        }

        #endregion

        #region Node Network Service

        public IEnumerable<NetworkAdapter> GetNodeNetwork(string nodeId)
        {
            // Reads one NodeNetwork item at "networks\<nodeId>\data" and returns only its
            // Adapters. If no item comes back, reading Adapters throws.
            return StubDataService.GetDataItem<NodeNetwork>("networks\\" + nodeId + "\\data").Adapters;
        }

        public IEnumerable<RdmaSupportInfo> GetRdmaSupport(string nodeId)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Host Network Service

        /// <summary>
        /// Finds the first stored storage node, then that node's first adapter with the Management
        /// role, and copies its fields. If no node exists, hostId is null and the node-less network
        /// key is read.
        /// </summary>
        public HostNetworkSettingsModel GetManagementAdapter()
        {
            string hostId = GetStorageNodes(null, false, false, false).FirstOrDefault()?.Id;
            // If no adapter has the Management role, managementAdapter is null and the property
            // reads below throw a NullReferenceException.
            NetworkAdapter managementAdapter =
                GetNodeNetwork(hostId).FirstOrDefault(p => p.Role == NetworkAdapterRoleType.Management);

            return new HostNetworkSettingsModel()
            {
                AdapterName = managementAdapter.Name,
                Hostname = managementAdapter.HostName,
                IpAddress = managementAdapter.IpAddress,
                DefaultGateway = managementAdapter.IPv4Properties.Gateway,
                SubnetMask = managementAdapter.IPv4Properties.SubnetMask,
                PrefferedDns = managementAdapter.IPv4Properties.DnsServers,
                EnabledDhcp = managementAdapter.IsDhcpEnabled,
                Mtu = managementAdapter.Mtu,
                Description = managementAdapter.NetworkDescription
            };
        }

        /// <summary>
        /// The config is not applied. Only a task is recorded, with "Successfully Completed" as its
        /// current-operation text.
        /// </summary>
        public AsyncOperationResult ChangeTimeZoneSettings(HostTimeZoneConfig config)
        {
            var taskId = AddTask("ChangeTimeZoneSettings", "CHANGE_TIME_ZONE_SETTINGS", string.Empty, VSACommandEntityType.Appliance, "Successfully Completed");
            return new AsyncOperationResult(taskId);
        }

        /// <summary>
        /// The host network config is not applied. Only a task is recorded, with "Successfully
        /// Completed" as its current-operation text.
        /// </summary>
        public AsyncOperationResult ChangeHostNetworkSettings(HostNetworkSettingsConfig config)
        {
            var taskId = AddTask("ChangeHostNetworkSettings", "CHANGE_HOST_NETWORK_SETTINGS", string.Empty, VSACommandEntityType.Appliance, "Successfully Completed");
            return new AsyncOperationResult(taskId);
        }

        #endregion

        #region HA Network Service
        /// <summary>
        /// Validation always succeeds. The success result is stored as the task's result, as a
        /// one-element array, so the caller reads it back through the task.
        /// </summary>
        public AsyncOperationResult ValidateHaNetworkConfig(HaNetworksConfig networksConfig)
        {
            NetworkValidationResult validationResults = new NetworkValidationResult
            {
                Result = NetworkValidationState.Success
            };

            var taskId = AddTask("ValidateHaNetworkConfig", "VALIDATE_HA_NETWORK_CONFIG", string.Empty, VSACommandEntityType.Appliance, "Successfully Completed", null, new NetworkValidationResult[] { validationResults });
            return new AsyncOperationResult(taskId);
        }

        public NetworkValidationPreparingResult PrepareHaLocalNodeNetwork(HaNetworksConfig networksConfig)
        {
            // Takes NodeId from the first node in the config. An empty Nodes sequence makes
            // FirstOrDefault return null and throws here. Each call generates a fresh transaction
            // GUID.
            NetworkValidationPreparingResult preparingResult = new NetworkValidationPreparingResult
            {
                NodeId = networksConfig.Nodes.FirstOrDefault().NodeId,
                TransactionId = Guid.NewGuid().ToString(),
                ValidationResult = new NetworkValidationResult
                {
                    Result = NetworkValidationState.Success
                }
            };
            return preparingResult;
        }

        /// <summary>
        /// The config is ignored, and each call returns exactly one result with state Success.
        /// </summary>
        public IEnumerable<NetworkValidationResult> ValidateHaLocalNetwork(HaNetworksValidationConfig networksConfig)
        {
            NetworkValidationResult validationResults = new NetworkValidationResult
            {
                Result = NetworkValidationState.Success
            };
            return new NetworkValidationResult[]{validationResults };
        }

        public void RollbackHaLocalNetwork(IEnumerable<Transaction> transactions)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region VMS common
        /// <summary>
        /// The outcome does not depend on hostId. It is true or false at random on each call.
        /// </summary>
        public bool ChangePowerStateOff(string hostId)
        {
            return GetRandomResult();
        }

        /// <summary>
        /// Same random outcome as ChangePowerStateOff, so callers can get either result for any
        /// host.
        /// </summary>
        public bool ChangePowerStateReset(string hostId)
        {
            return GetRandomResult();
        }

        #endregion

        #region License info

        /// <summary>
        /// Returns a fixed trial license with zero capacity figures and no expiration date,
        /// whatever is installed.
        /// </summary>
        public StorageNodeLicense GetLicenseInfo()
        {
            return new StorageNodeLicense
            {
                LicenseInstalled = true,
                LicenseType = GeneralLicenseType.Trial,
                MaxStorageCapacityBytes = 0,
                UsedStorageCapacityBytes = 0,
                ExpirationDate = null
            };
        }

        /// <summary>
        /// Flipped by every ActivateLicense call, so activation results alternate across calls on
        /// one instance.
        /// </summary>
        private bool licensefail = false;

        /// <summary>
        /// The uploaded file is ignored. Because the flag starts false, the first call succeeds,
        /// the second fails with an unknown error, the third succeeds, and so on.
        /// </summary>
        public ActivateLicenseOperationResultModel ActivateLicense(FileUploadModel fileUploadModel)
        {
            ActivateLicenseOperationResultModel result;

            if (licensefail)
            {
                result = new ActivateLicenseOperationResultModel
                {
                    Success = false,
                    DetailedResult = DetailedResult.Unknown,
                    Message = "Activate license unknown error"
                };
            }
            else
            {
                result = new ActivateLicenseOperationResultModel
                {
                    Success = true,
                    DetailedResult = DetailedResult.Success,
                    Message = ""
                };
            }

            // The flip happens after the result is chosen, so the current call uses the old value
            // and the next call gets the opposite outcome.
            licensefail = !licensefail;


            return result;
        }

        #endregion

        #region Zero day wizard

        public void SetZeroDayWizardStatus(bool run)
        {
            throw new NotImplementedException();
        }

        public DtoZeroDayWizardSettings GetZeroDayWizardSettings()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Rejects the request with a failed task when administration login parameters name a user
        /// but give no new password. Otherwise it records a finished task. Null login parameters
        /// take the success path, while a null zeroDayWizardParams throws on the first check.
        /// </summary>
        public AsyncOperationResult Run(ZeroDayWizardParams zeroDayWizardParams)
        {
            EstimatedTaskProgress progress;
            string taskId;

            if (zeroDayWizardParams.AdministrationLoginParams != null &&
                !string.IsNullOrEmpty(zeroDayWizardParams.AdministrationLoginParams.UserName) &&
                string.IsNullOrEmpty(zeroDayWizardParams.AdministrationLoginParams.NewPassword))
            {
                // The failed task is recorded at 60 percent with a password-change stage, and its
                // message is "Invalid user parameters.".
                progress = new EstimatedTaskProgress
                {
                    PercentComplete = 60,
                    TimeElapsed = TimeSpan.FromSeconds(1),
                    TimeEstimated = TimeSpan.FromMinutes(1),
                    CurrentOperation = "OperationProgressStageChangeUserPassword"
                };

                var failedTask = AddFailedTask("RunZeroDayWizard", "RUN_ZERO_DAY_WIZARD", string.Empty,
                    VSACommandEntityType.Appliance, "Successfully Completed", progress, "Invalid user parameters.");


                return new AsyncOperationResult(failedTask);
            }

            // Progress starts at 100. If the task's status is not yet "RanToCompletion", the first
            // poll adds 10 to reach 110, clamps it back to 100 and marks the task complete.
            progress = new EstimatedTaskProgress
            {
                PercentComplete = 100,
                TimeElapsed = TimeSpan.FromMinutes(1),
                TimeEstimated = TimeSpan.FromMinutes(1),
                CurrentOperation = "OperationProgressStageFinished"
            };

            // A new wizard service is created on each call, so any state
            // SetZeroDayWizardStatus(false) changes is kept by that service, not by this adapter.
            var wizardService = new StubZeroDayWizardService();
            wizardService.SetZeroDayWizardStatus(false);

            taskId = AddTask("RunZeroDayWizard", "RUN_ZERO_DAY_WIZARD", string.Empty, VSACommandEntityType.Appliance, "Successfully Completed",
                progress);


            return new AsyncOperationResult(taskId);
        }

        public AsyncOperationResult EditVirtualVolume(string nodeId, VirtualVolumeEditParams param)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// serviceId is ignored. The live field list is returned, so callers receive every service
        /// and the same objects ChangeServiceState modifies.
        /// </summary>
        public IEnumerable<SystemService> GetSystemServices(string serviceId)
        {
            return StubSystemServices;
        }

        /// <summary>
        /// Only the exact, case-sensitive commands "start" and "stop" change the status. Any other
        /// command, or an unknown service id, leaves every service unchanged without error.
        /// </summary>
        public AsyncOperationResult ChangeServiceState(string idService, string command)
        {
            SystemService findedService = StubSystemServices.FirstOrDefault(x => x.Id == idService);

            if (findedService != null)
            {
                if (command == "start")
                {
                    findedService.Status = SystemServiceStatus.Running;
                }
                if (command == "stop")
                {
                    findedService.Status = SystemServiceStatus.Stopped;
                }
            }

            // The returned id is a fresh GUID that is never stored as a task, so GetTask with this
            // id returns null.
            string taskId = Guid.NewGuid().ToString();

            return new AsyncOperationResult(taskId);

        }

        /// <summary>
        /// A new Random is created on each call. Next(0, 2) yields 0 or 1, and only 1 gives true.
        /// </summary>
        private bool GetRandomResult()
        {
            var r = new Random();

            return r.Next(0, 2) > 0;
        }
        #endregion

        #region Task

        /// <summary>
        /// Advances a task's progress by 10 points and reports whether the task changed, which
        /// tells GetTask and GetTasks whether a write-back is needed. A null task gives false.
        /// </summary>
        private bool IncrementTaskProgressIfNeed(Task task)
        {
            if (task == null)
            {
                return false;
            }

            // Only a task whose status is exactly "RanToCompletion" is skipped. Any other status,
            // including a failed task's, is advanced.
            if (task.Status != "RanToCompletion")
            {
                  // Progress is stored as an object, so it is read back by deserializing its
                  // string form as JSON. A null Progress throws here.
                  EstimatedTaskProgress progress = JsonConvert.
                    DeserializeObject<EstimatedTaskProgress>(task.Progress.ToString());

                progress.PercentComplete += 10;
                // For example, 90 becomes 100 and the task completes on this call. A value of 95
                // would become 105 and is clamped to 100.
                if (progress.PercentComplete >= 100)
                {
                    progress.PercentComplete = 100;
                    task.Status = "RanToCompletion";
                    task.FinishTime = DateTime.Now;
                    // Duration is measured from StartTime to the local finish time in seconds and
                    // rounded to two decimals. For example, 12.3456 seconds is stored as 12.35.
                    task.Duration = Math.Round(task.FinishTime.Value.Subtract(task.StartTime).TotalSeconds, 2);
                }

                // The parsed and updated progress object replaces the stored one, and the caller
                // persists it.
                task.Progress = progress;

                return true;
            }

            return false;
        }

        #endregion


        #region UserAccess

        /// <summary>
        /// Reads every stored user, appends a new user with a fresh GUID id, and writes the whole
        /// list back. No duplicate-name check is made. The new user copies the roles of the first
        /// existing user, so an empty user list throws.
        /// </summary>
        public AsyncOperationResult CreateUser(UserCreationContext creationContext)
        {
            var users = GetUsers(creationContext.NodeId).ToList();
            string newUserGuid = Guid.NewGuid().ToString();
            users.Add(new UserAccessData
            {
                User = new UserNode()
                {
                    Name = creationContext.Username,
                    Email = creationContext.Email,
                    FullName = creationContext.FullName,
                    Id = newUserGuid,
                    OriginSystem = "linux"
                },
                RolesLinkedToUser = users.FirstOrDefault().RolesLinkedToUser
            });

            StubDataService.SetDataItems<UserAccessData>("userManagement\\users", users);

            string taskId = AddTask("CreateUser", "CREATE_USER", string.Empty, VSACommandEntityType.Appliance, "Successfully Completed");

            return new AsyncOperationResult(taskId);
        }

        public AsyncOperationResult CreatePrivilegedUser(PrivilegedUserCreationContext creationContext)
        {
            // Uses the same flow as CreateUser, but the roles come from the request, and the
            // recorded task uses the same CREATE_USER names.
            var users = GetUsers(creationContext.AccountCreationContext.NodeId).ToList();
            string newUserGuid = Guid.NewGuid().ToString();
            users.Add(new UserAccessData
            {
                User = new UserNode()
                {
                    Name = creationContext.AccountCreationContext.Username,
                    Email = creationContext.AccountCreationContext.Email,
                    FullName = creationContext.AccountCreationContext.FullName,
                    Id = newUserGuid,
                    OriginSystem = "linux"
                },
                RolesLinkedToUser = GetRoles().Where(role => creationContext.RolesToInclude.Any(roleName => roleName == role.RoleName))
            });

            StubDataService.SetDataItems<UserAccessData>("userManagement\\users", users);

            string taskId = AddTask("CreateUser", "CREATE_USER", string.Empty, VSACommandEntityType.Appliance, "Successfully Completed");

            return new AsyncOperationResult(taskId);
        }

        /// <summary>
        /// nodeId is ignored, so every caller sees the same single user list.
        /// </summary>
        public IEnumerable<UserAccessData> GetUsers(string nodeId)
        {
            return StubDataService.GetDataItems<UserAccessData>("userManagement\\users");
        }

        /// <summary>
        /// Returns the first stored user without consulting the session, and throws
        /// InvalidOperationException when no users are stored.
        /// </summary>
        public UserAccessData GetCurrentUserInfo()
        {
            return GetUsers(string.Empty).First();
        }

        /// <summary>
        /// Matches on UserIdentity.Id only, and returns null when no user has that id.
        /// </summary>
        public UserAccessData GetUser(UserNodeIdentity userIdentity)
        {
            var users = GetUsers(userIdentity.NodeId);
            return users.FirstOrDefault(p => p.UserIdentity.Id == userIdentity.Id);
        }

        /// <summary>
        /// The stored users are not changed. Only a task named EditUser is recorded and its id
        /// returned.
        /// </summary>
        public AsyncOperationResult EditUser(UserEditContext editContext)
        {
            string taskId = AddTask("EditUser", "EDIT_USER", string.Empty, VSACommandEntityType.Appliance, "Successfully Completed");

            return new AsyncOperationResult(taskId);
        }

        /// <summary>
        /// Like EditUser, this records an EDIT_USER task and leaves the stored users unchanged.
        /// </summary>
        public AsyncOperationResult EditPrivilegedUser(PrivilegedUserEditContext editContext)
        {
            string taskId = AddTask("EditUser", "EDIT_USER", string.Empty, VSACommandEntityType.Appliance, "Successfully Completed");

            return new AsyncOperationResult(taskId);
        }

        /// <summary>
        /// The given identities are not used, so the user list stays the same and only a task is
        /// recorded.
        /// </summary>
        public AsyncOperationResult RemoveUsers(IEnumerable<UserNodeIdentity> users)
        {
            string taskId = AddTask("RemoveUsers", "REMOVE_USERS", string.Empty, VSACommandEntityType.Appliance, "Successfully Completed");

            return new AsyncOperationResult(taskId);
        }

        public AsyncOperationResult ChangeUserSshConfig(SetUserSshParams userSshParams)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult RegisterUser(string userName, string originSystem, IEnumerable<string> roleNames)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult UnregisterUser(UserIdentity user)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Access Management

        /// <summary>
        /// The access edit is not applied. The method records a finished-text task and returns its
        /// id.
        /// </summary>
        public AsyncOperationResult ChangeUserAccess(UserAccessEditContext editContext)
        {
            string taskId = AddTask("ChangeUserAccess", "CHANGE_USER_ACCESS", string.Empty, VSACommandEntityType.Appliance,
                "Successfully Completed");

            return new AsyncOperationResult(taskId);
        }

        public AsyncOperationResult RegisterUserAccess(string userName, string originSystem, IEnumerable<string> roleNames)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult UnregisterUserAccess(UserIdentity user)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Also serves as the role source for CreatePrivilegedUser's name matching.
        /// </summary>
        public IEnumerable<AccessRole> GetRoles()
        {
            return StubDataService.GetDataItems<AccessRole>("userManagement\\roles");
        }

        public IEnumerable<Permissions> GetPermissions()
        {
            return StubDataService.GetDataItems<Permissions>("userManagement\\permissions");
        }

        /// <summary>
        /// Returns true for any user and any roles, so every role check made through this method
        /// passes.
        /// </summary>
        public bool UserContainsAnyRole(IUserIdentity user, IEnumerable<RoleType> roles)
        {
            return true;
        }

        #endregion

        #region Storage Volume Service

        /// <summary>
        /// Uses the per-node key pattern, ending in "storageVolumes".
        /// </summary>
        public IEnumerable<StorageVolume> GetStorageVolumes(string nodeId)
        {
            return StubDataService.GetDataItems<StorageVolume>(@"storage\" + nodeId + @"\storageVolumes");
        }

        public AsyncOperationResult CreateVolumes(Volumes.CreateVolumesParams param)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult DeleteVolume(Volumes.DeleteVolumeParams param)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult EditVolume(string nodeId, Volumes.EditVolumeParams param)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult AssignUserToVolume(string nodeId, Volumes.AssignUserToVolumeParams param)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Log Service

        /// <summary>
        /// The port is chosen by scheme: the SSL API port for HTTPS requests and the plain API port
        /// otherwise. The flag is also passed on with the settings.
        /// </summary>
        public AsyncOperationResult ZipAndSaveLogs(bool requestIsHttps)
        {
            var data = new DtoSaveZipLogsSettings()
            {
                ApiPort = requestIsHttps
                    ? VSAManagerInterfaceProviderSettings.API_SSL_port
                    : VSAManagerInterfaceProviderSettings.API_port,
                IsHttps = requestIsHttps
            };
            var result = _logServiceStub.ZipAndSaveLogs(data);

            return CommandHelper.CreateOperationResult(result);
        }

        public SaveZipLogsModel GetSavedLogsByTaskId(string taskId)
        {
            throw new NotImplementedException();
        }
        #endregion



        #region Log settings Service

        /// <summary>
        /// The numeric level from the log service is cast directly to LogLevelType, so both must
        /// use the same numbering.
        /// </summary>
        public LogSettingsModel GetLogSettings()
        {
            var data = _logServiceStub.GetLogSettings();
            return new LogSettingsModel()
            {
                LogLevel = (LogLevelType)data
            };
        }

        /// <summary>
        /// The level is passed as its integer value. Rotation settings are copied only when
        /// supplied, and otherwise LogRotateConfig stays unset in the request.
        /// </summary>
        public AsyncOperationResult SetLogSettings(LogSettingsParam logSettingsParam)
        {
            var dto = new DtoLogSettings()
            {              
                LogLevel = (int)logSettingsParam.LogLevel,
            };

            if (logSettingsParam.RotateSetting != null)
            {
                dto.LogRotateConfig = new DtoLogRotateConfig()
                {
                    ArchiveAboveSize = logSettingsParam.RotateSetting.ArchiveAboveSize,
                    ArchiveDateFormat = logSettingsParam.RotateSetting.ArchiveDateFormat,
                    ArchiveFileName = logSettingsParam.RotateSetting.ArchiveFileName,
                    ArchiveNumbering = logSettingsParam.RotateSetting.ArchiveNumbering,
                    ArchiveOldFileOnStartup = logSettingsParam.RotateSetting.ArchiveOldFileOnStartup,
                    MaxArchiveFiles = logSettingsParam.RotateSetting.MaxArchiveFiles
                };
            }

            var commandResponse = _logServiceStub.SetLogSettings(dto);

            // The log service's response is turned into the operation result the caller receives.
            return CommandHelper.CreateOperationResult(commandResponse);
        }

        #endregion

        #region Spdk Settings Service

        public SpdkSettings GetSettings()
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult ChangeSettings(SpdkSettings settings)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult PrepareSpdkEnvironment()
        {
            throw new NotImplementedException();
        }

        #endregion Spdk Settings Service

        #region Add Appliance Service

        public JoinSettings GetJoinSettings()
        {
            throw new NotImplementedException();
        }

        public AddAppliance AddAppliance(string nodeId, AddAppliance appliance)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult AddStorageAppliance(ApplianceCredentials appliance)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult DeleteStorageAppliance(DeleteAppliance deleteAppliance)
        {
            throw new NotImplementedException();
        }

        #endregion Add Appliance Service

        #region Virtual Disk Service 

        public AsyncOperationResult CreateHaVirtualDisk(VirtualVolumeCreateParams param)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult ChangeHaCommunicationChannels(HaCommunicationChannelsConfig haCommunicationChannelsConfig)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult ChangePartnerHaCommunicationChannels(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult CreateNvmfVirtualVolume(NvmfVirtualVolumeCreationParams creationParams)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult CreateHaNvmfVirtualVolume(HaNvmfVirtualVolumeCreationParams creationParams)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult CreateHaNvmfPartnerDevice(NvmfHaDeviceCreationParams creationParams)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult RemoveHaNvmfPartnerDevice(NvmfHaPartnerDeletionParams deletionParams)
        {
            throw new NotImplementedException();
        }


        #endregion Virtual Disk Service

        #region Node Network Service

        public AsyncOperationResult ChangeNodesNetworkAdapterSettings(NodesNetworkAdapterSettings settings)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Storage Pool Service
        public AsyncOperationResult CreatePools(CreationPoolsParamsModel creationPoolsParams)
        {
            throw new NotImplementedException();
        }

        public ValidateNodesResult ValidateNodes(HaValidateConfigParams haValidateConfigParams)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Storage Management


        public AsyncOperationResult UpdateStorageData(UpdateDataConfig updateDataConfig)
        {
            throw new NotImplementedException();
        }

        public LockIdentity AcquireLock(LockDescriptor lockDescriptor)
        {
            throw new NotImplementedException();
        }

        public void ReleaseLock(string lockUid)
        {
            throw new NotImplementedException();
        }

        public JoinPartnerToken GetJoinPartnerToken(GetJoinPartnerToken partner)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Alert Service 

        public IEnumerable<AlertModel> GetAlerts(string nodeId)
        {
            throw new NotImplementedException();
        }

        public Volumes.VolumesInfoModel GetVolumesInfo(Volumes.GetVolumesInfoModel getVolumeInfoModel)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region HA Partner
        public AsyncOperationResult RemoveHaPartner(HaPartnerDeleteParams param)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult AddHaPartner(HaPartnerAddParams param)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult EditMaintenanceMode(EditMaintenanceModeParams param)
        {
            throw new NotImplementedException();
        }
        #endregion HA Partner

        #region Edit ha synchronization strategy
        public AsyncOperationResult EditHaSynchronizationPriority(EditHaSyncPriority param)
        {
            throw new NotImplementedException();
        }

        #endregion Edit ha synchronization strategy

        #region ChangeAccessRights
        public AsyncOperationResult ChangeAccessRights(ChangeAccessRightsParamsModel param)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region HaSynchrinization

        public AsyncOperationResult HaSynchronization(HaSynchronizationParams syncParams)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult MarkAsSynchronization(HaSynchronizationParams syncParams)
        {
            throw new NotImplementedException();
        }

        public FixConnectivityInfo FixConnectivity(FixConnectivityData connectivityData)
        {
            throw new NotImplementedException();
        }

        public void CreateEventAboutNewVersion(Packages versionData)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult Reset() { throw new NotImplementedException(); }
        public AsyncOperationResult ChangeSyncStrategy(ChangeSyncStrategyModel model) { throw new NotImplementedException(); }
        public bool GetNeedRebootLocalNode() { throw new NotImplementedException(); }

        public AsyncOperationResult RegisterIscsiHaCreationTask(VirtualVolumeRegisterParams registerParams)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult CompleteIscsiHaCreationTask(VirtualVolumeCompletedParams virualVolumeDeleteParams)
        {
            throw new NotImplementedException();
        }

        public AsyncOperationResult DeleteDisks(DeleteDiskParams deleteDiskParams)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
