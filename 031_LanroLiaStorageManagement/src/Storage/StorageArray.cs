/*
 * Wraps an IStorageArrayManager, created in the constructor, behind one lazily created instance.
 * Initialize must run once before any operation that uses the host settings or the processing
 * state manager. It wires up the event callback, license manager provider and configuration,
 * applies optional emulated RAID disks and registers the configured storage node. Most operations
 * on pools, disks and virtual volumes pass through ProcessingStateManager.RunOperation under an
 * object key and then through ExecuteCommand, which turns exceptions into failed results. Queries
 * mostly pass straight through, with some filtering or a placeholder result.
 */
using Microsoft.Extensions.Configuration;
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Library.Utils.Exceptions;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Maper;
using LanroLia.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;


namespace LanroLia.Storage.Management.Storage
{
    /// <summary>
    /// Adapts storage-manager calls into DTO results and turns exceptions from guarded operations
    /// into failed results instead of throwing them to callers.
    /// </summary>
    public class StorageArray : IStorageArray
    {
        /// <summary>
        /// Configuration key for the license manager port; read once in
        /// CreateLicenseManagerProvider.
        /// </summary>
        private const string LicenseManagerPortParam = "LicenseManager:Port";
        private const int DefaultLicenseManagerPort = 8200;
        /// <summary>
        /// Set on the first read of Instance and returned on every later read.
        /// </summary>
        private static StorageArray instance;
        private static ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Becomes true only after InitStorage returns without throwing, so a failed initialization
        /// can be attempted again.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Stays null until InitStorage runs; _hostIp and the StorageNodes fallback read through
        /// it.
        /// </summary>
        private IHostSettingsProvider _hostSettingsProvider;
        /// <summary>
        /// Created in InitStorage, so operations that call RunOperation need Initialize first.
        /// </summary>
        private ProcessingStateManager _processingStateManager;
        private IStorageArrayManager _storageManager;
        /// <summary>
        /// Stored before InitStorage runs, because InitStorage passes it on to the storage manager.
        /// </summary>
        private WriteEvent _writeEventAction;


        /// <summary>
        /// Asks the provider on every read; nothing is cached.
        /// </summary>
        private string _hostIp
        {
            get
            {
                return _hostSettingsProvider.GetHostIpAddress();
            }
        }

        /// <summary>
        /// Lets a lambda both hand back its result object through the out parameter and report
        /// success as the return value.
        /// </summary>
        private delegate bool CommandDelegate<T>(out T resultValue);

        /// <summary>
        /// The storage manager exists from construction, but it is only initialized later by
        /// Initialize.
        /// </summary>
        private StorageArray()
        {
            _logger.Info("Create StorageArray");
            _storageManager = new StorageManager();
        }

        public static IStorageArray Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StorageArray();
                }
                return instance;
            }
        }

        /// <summary>
        /// Every exception is logged and swallowed, including the one for a second call. A caller
        /// cannot tell from this method whether initialization succeeded.
        /// </summary>
        public void Initialize(IConfigurationRoot configurationRoot, IHostSettingsProvider hostSettingsProvider, IPersistStorage persistStorage, WriteEvent writeEventAction)
        {
            _logger.Info("Initialize StorageArray");
            try
            {
                if (!isInitialized)
                {
                    _writeEventAction = writeEventAction;
                    InitStorage(configurationRoot, hostSettingsProvider, persistStorage);
                    isInitialized = true;
                }
                else
                {
                    throw new Exception("The type " + typeof(StorageArray).FullName + " already initialized.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Initialize error: " + ex.Message);
                _logger.Trace("Initialize trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Maps the local node from the storage manager to its DTO on each read.
        /// </summary>
        public DtoStorageNode LocalStorageNode
        {
            get { return StorageNodeMapper.ConvertToDto(_storageManager.LocalStorageNode()); }
        }

        public DtoStorageNode[] StorageNodes
        {
            get
            {
                var storageNodes = _storageManager.StorageNodes;

                // A null list makes the comparison false, so null and empty lists both fall
                // through to the placeholder node.
                if (storageNodes?.Count > 0)
                {
                    return storageNodes.Select(x => StorageNodeMapper.ConvertToDto(x)).ToArray();
                }

                _logger.Error("StorageNodes not found");

                //return empty node for allow to GUI start
                return new DtoStorageNode[] {
                    new DtoStorageNode
                    {
                        // The placeholder uses Uid "0", the current host IP, a ConnectionError
                        // status and no sync interfaces.
                        Uid = "0",
                        Ip = _hostIp,
                        NodeName = "local",
                        AvailabilityStatusInfo = new DtoAvailabilityStatusInfo( DtoAvailabilityStatus.ConnectionError, ""),
                        SyncInterfaces = new List<DtoSyncInterface>()
                    }
                };
            }
        }

        /// <summary>
        /// Drops disks marked IsSystem, so system disks never reach the caller.
        /// </summary>
        public List<StoragePhysicalDisk> GetPhysicalDisks(string nodeId)
        {
            List<StoragePhysicalDisk> physicalDisks = _storageManager.GetPhysicalDisk(nodeId);

            return physicalDisks.Where(x => !x.IsSystem).ToList();
        }

        /// <summary>
        /// The operation key is the fixed text "RescanPhysicalDisks", so every node shares the same
        /// key.
        /// </summary>
        public DtoOperationResult RescanPhysicalDisks(string nodeId)
        {
            return ExecuteCommand((out DtoOperationResult outRes) =>
            {
                outRes = _processingStateManager.RunOperation("RescanPhysicalDisks", false, () =>
                {
                    return _storageManager.RescanPhysicalDisks(nodeId);
                });
                return outRes.IsSuccess();
            });
        }

        /// <summary>
        /// A new GUID becomes the key on each call, so two pool creations never share a key.
        /// </summary>
        public OperationResult<PoolIdentity, OperationStatusCode> CreatePool(CreationPoolParams creationPool, ICommandContext cmdContext)
        {
            return ExecuteCommand((out OperationResult<PoolIdentity, OperationStatusCode> outRes) =>
            {
                outRes = _processingStateManager.RunOperation(Guid.NewGuid().ToString(), false, () =>
                {
                    return _storageManager.CreatePool(creationPool, cmdContext);
                });
                return outRes.Successfully;
            });
        }

        /// <summary>
        /// Exceptions are still wrapped by ExecuteCommand, but this call does not go through
        /// RunOperation.
        /// </summary>
        public DtoOperationResult CreateStorageVolume(CreateStorageVolumeParams createStorageVolumeParams, ICommandContext cmdContext)
        {
            return ExecuteCommand((out DtoOperationResult outRes) =>
            {
                outRes = _storageManager.CreateStorageVolume(createStorageVolumeParams, cmdContext);
                return outRes.IsSuccess();
            });
        }

        /// <summary>
        /// Plain pass-through: exceptions from the storage manager reach the caller unwrapped. The
        /// same holds for the next two methods.
        /// </summary>
        public DtoOperationResult EditStorageVolume(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext)
        {
            return _storageManager.EditStorageVolume(editStorageVolumeParams, cmdContext);
        }

        public DtoOperationResult DeleteStorageVolume(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext)
        {
            return _storageManager.DeleteStorageVolume(deleteStorageVolumeParams, cmdContext);
        }

        public DtoOperationResult ConfigureHardenedRepository(string volumeId, string username)
        {
            return _storageManager.ConfigureHardenedRepository(volumeId, username);
        }

        /// <summary>
        /// The pool id is the key, the same key that RebuildPool and DeletePool use for the same
        /// pool.
        /// </summary>
        public DtoOperationResult EditPool(EditingPoolParams editingPoolParams, ICommandContext cmdContext)
        {
            return ExecuteCommand((out DtoOperationResult outRes) =>
            {
                outRes = _processingStateManager.RunOperation(editingPoolParams.PoolId, false, () =>
                {
                    return _storageManager.EditPool(editingPoolParams, cmdContext);
                });
                return outRes.IsSuccess();
            });
        }

        public DtoOperationResult RebuildPool(RebuildPoolParams rebuildPoolParams)
        {
            return ExecuteCommand((out DtoOperationResult outRes) =>
            {
                outRes = _processingStateManager.RunOperation(rebuildPoolParams.PoolId, false, () =>
                {
                    return _storageManager.RebuildPool(rebuildPoolParams);
                });
                return outRes.IsSuccess();
            });
        }

        /// <summary>
        /// The disk name is the operation key.
        /// </summary>
        public DtoOperationResult CheckDiskState(string nodeId, string disk, ICommandContext cmdContext)
        {
            return ExecuteCommand((out DtoOperationResult outRes) =>
            {
                outRes = _processingStateManager.RunOperation(disk, false, () =>
                {
                    return _storageManager.CheckDiskState(nodeId, disk, cmdContext);
                });
                return outRes.IsSuccess();
            });
        }

        /// <summary>
        /// Pass-through; the same method is also used internally during initialization to register
        /// the configured node.
        /// </summary>
        public MiverelOperationResult<DtoStorageNode> AddStorageNode(DtoCreationStorageNode creationInfo)
        {
            return _storageManager.AddStorageNode(creationInfo);
        }

        /// <summary>
        /// The lambda reports success whenever CreateVirtualVolume returns, so only a thrown
        /// exception yields a failed result.
        /// </summary>
        public DtoOperationResult CreateVirtualVolume(string nodeId, CreateStorageParamsModel createStorageParams)
        {
            return ExecuteCommand((out DtoOperationResult outRes) =>
            {
                outRes = _processingStateManager.RunOperation(
                    "virtual disk: " + createStorageParams.Name,
                    createStorageParams.VolumeId,
                    false, () =>
                    {
                        _storageManager.CreateVirtualVolume(nodeId, createStorageParams);
                        return new DtoOperationResult(true, "Success", true, true);
                    });
                return outRes.IsSuccess();
            });
        }

        public DtoOperationResult EditVirtualVolume(string nodeId, VirtualVolumeEditParams virtualVolumeEditParams)
        {
            // Finds the volume by DiskId; GetVirtualVolumes does not use nodeId.
            StorageVirtualVolume disk = GetVirtualVolumes(nodeId).FirstOrDefault(p => p.Id.Equals(virtualVolumeEditParams.DiskId));

            // A missing volume gives a failed result without calling RunOperation.
            if (disk == null)
            {
                return new DtoOperationResult(
                    false,
                    "Virtual volume not found. [Name: " + virtualVolumeEditParams.Name + "]",
                    true,
                    true);
            }

            return ExecuteCommand((out DtoOperationResult outRes) =>
            {
                outRes = _processingStateManager.RunOperation(
                    "virtual disk: " + disk.VolumeName,
                    disk.PoolId ?? disk.VolumeName,
                    false, () =>
                    {
                        _storageManager.ChangeDiskSize(virtualVolumeEditParams.DiskId, virtualVolumeEditParams.NewSizeBytes);
                        return new DtoOperationResult(true, "Success", true, true);
                    });
                return outRes.IsSuccess();
            });
        }

        public DtoOperationResult DeleteVirtualVolume(string nodeId, VirtualVolumeDeleteParams virtualVolumeDeleteParams)
        {
            // Finds the volume by an exact VolumeName match.
            StorageVirtualVolume disk = GetVirtualVolume(nodeId, virtualVolumeDeleteParams.VirtualVolumeName);

            if (disk == null)
            {
                return new DtoOperationResult(
                    false,
                    "Virtual volume not found. [Name: " + virtualVolumeDeleteParams.VirtualVolumeName + "]",
                    true,
                    true);
            }

            return ExecuteCommand((out DtoOperationResult outRes) =>
            {
                outRes = _processingStateManager.RunOperation(
                    "virtual disk: " + virtualVolumeDeleteParams.VirtualVolumeName,
                    disk.PoolId ?? virtualVolumeDeleteParams.VirtualVolumeName,
                    false, () =>
                    {
                        // A failed result from the storage manager keeps its message, and a
                        // successful one is reported as "Success".
                        MiverelOperationResult result =
                            _storageManager.DeleteVirtualVolume(nodeId, virtualVolumeDeleteParams);
                        return new DtoOperationResult(
                            result.Successfully,
                            result.Successfully ? "Success" : result.Message,
                            true, true);
                    });

                return outRes.IsSuccess();
            });
        }

        public DtoStorageVirtualDiskAvailabilityData GetVirtualDiskAvailabilityData()
        {
            return _storageManager.GetVirtualDiskAvailabilityData();
        }

        /// <summary>
        /// nodeId is not passed on; the pool list is the storage manager's whole list.
        /// </summary>
        public List<ApplianceStoragePool> GetStoragePools(string nodeId)
        {
            return _storageManager.GetStoragePools();
        }

        public List<StorageVolume> GetStorageVolumes(string nodeId)
        {
            // Volumes whose Pool is null or empty are left out.
            return _storageManager.GetStorageVolumes().Where(v => !string.IsNullOrEmpty(v.Pool)).ToList();
        }

        /// <summary>
        /// nodeId is ignored here too, and EditVirtualVolume and GetVirtualVolume search this whole
        /// list.
        /// </summary>
        public List<StorageVirtualVolume> GetVirtualVolumes(string nodeId)
        {
            return _storageManager.GetVirtualVolumes();
        }

        public StoragePoolsAvailableConfigurations GetPoolsAvailableConfigurations(string nodeId)
        {
            return _storageManager.GetPoolsAvailableConfigurations(nodeId);
        }

        public OperationResult<PoolIdentity, OperationStatusCode> DeletePool(string nodeId, DeletePoolParams deletePoolParams, ICommandContext cmdContext)
        {
            return ExecuteCommand((out OperationResult<PoolIdentity, OperationStatusCode> outRes) =>
            {
                outRes = _processingStateManager.RunOperation(deletePoolParams.PoolId, false, () =>
                {
                    return _storageManager.DeletePool(nodeId, deletePoolParams, cmdContext);
                });
                return outRes.Successfully;
            });
        }

        public LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload)
        {
            return _storageManager.ActivateLicense(licenseUpload);
        }

        public LicenseRemoveResult DeleteLicense()
        {
            return _storageManager.DeleteLicense();
        }

        public StorageUsage GetStorageUsage()
        {
            return _storageManager.GetStorageUsage();
        }

        #region Private

        /// <summary>
        /// The license provider is built before the storage manager's Initialize because it is
        /// passed in. RAID emulation and node registration run only after that initialization. The
        /// method returns true or throws.
        /// </summary>
        private bool InitStorage(IConfigurationRoot configurationRoot, IHostSettingsProvider hostSettingsProvider, IPersistStorage persistStorage)
        {
            _logger.Info("Init storage array");

            _hostSettingsProvider = hostSettingsProvider;

            _processingStateManager = new ProcessingStateManager();

            ILicenseManagerProvider licenseManagerProvider = CreateLicenseManagerProvider(configurationRoot);

            _storageManager.Initialize(persistStorage, _hostSettingsProvider, _writeEventAction, licenseManagerProvider, configurationRoot);

            CheckHardwareRaidImulation(configurationRoot);

            RegisterStorageNode(configurationRoot);

            return true;
        }

        private void RegisterStorageNode(IConfigurationRoot configurationRoot)
        {
            // Reads the node address, credentials, port and sync addresses from the same
            // configuration.
            IMiverelSettingsProvider miverelSettingsProvider = new MiverelSettingsProvider(configurationRoot);

            List<DtoSyncInterface> syncInterfaceList = new List<DtoSyncInterface>();
            // Sync and heartbeat interfaces are added only when their addresses are not blank, so
            // the list may be empty.
            if (!string.IsNullOrWhiteSpace(miverelSettingsProvider.SyncAddress))
            {
                syncInterfaceList.Add(new DtoSyncInterface(DtoSyncInterfaceType.SYNC, miverelSettingsProvider.SyncAddress));
            }
            if (!string.IsNullOrWhiteSpace(miverelSettingsProvider.HeartbeatAddress))
            {
                syncInterfaceList.Add(new DtoSyncInterface(DtoSyncInterfaceType.HEARTBEAT, miverelSettingsProvider.HeartbeatAddress));
            }

            // The returned result of AddStorageNode is not inspected here.
            _storageManager.AddStorageNode(new DtoCreationStorageNode
            {
                Ip = miverelSettingsProvider.IpAddress,
                Login = miverelSettingsProvider.Login,
                Password = miverelSettingsProvider.Password,
                Port = miverelSettingsProvider.Port,
                SyncInterfaces = syncInterfaceList
            });
        }

        private ILicenseManagerProvider CreateLicenseManagerProvider(IConfigurationRoot configurationRoot)
        {
            // When the key is missing, GetValue returns the default, so the port is 8200.
            int licenseManagerPort = configurationRoot.GetValue(LicenseManagerPortParam, DefaultLicenseManagerPort);
            _logger.Info($"Licence Manage port: '{licenseManagerPort}'");
            return new LicenseManagerFactory(licenseManagerPort).Create();
        }

        private void CheckHardwareRaidImulation(IConfigurationRoot configurationRoot)
        {
            // Errors here are logged and swallowed, so InitStorage still goes on to register the
            // storage node.
            try
            {
                var configSection = configurationRoot.GetSection("HardwareRaidImulation");

                if (configSection.Exists())
                {
                    // When PhysicalDisks is absent, Get returns null and the null-conditional
                    // keeps diskNames null.
                    var diskNames = configSection.GetSection("PhysicalDisks").Get<string[]>()?.ToList();

                    // Disk names reach the storage manager only when there is at least one.
                    if (!diskNames.IsNullOrEmpty())
                    {
                        _storageManager.SetHardwareImulationDisks(diskNames);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("CheckHardwareRaidImulation error : " + ex.Message);
                _logger.Trace("CheckHardwareRaidImulation trace error : " + ex.StackTrace);
            }
        }

        private StorageVirtualVolume GetVirtualVolume(string nodeId, string virtualVolumeName)
        {
            // The match is on the full VolumeName using string Equals, which is case-sensitive.
            // The first match wins.
            return GetVirtualVolumes(nodeId).FirstOrDefault(p => p.VolumeName.Equals(virtualVolumeName));
        }

        /// <summary>
        /// If Invoke throws, commandResult has not been assigned from the delegate and is still
        /// false, so the result is a failure carrying the mapped message. A delegate that returns
        /// without an exception but leaves parameter null yields "Unknown error!". Otherwise the
        /// delegate's out value is returned, whatever its boolean was.
        /// </summary>
        private DtoOperationResult ExecuteCommand(CommandDelegate<DtoOperationResult> command)
        {
            bool commandResult = false;

            DtoOperationResult parameter;
            try
            {
                commandResult = command.Invoke(out parameter);
            }
            catch (Exception ex)
            {
                _logger.Error(GetMessageByException(ex));
                _logger.Error($"Stack Trace: {ex.StackTrace}");
                return new DtoOperationResult(commandResult, GetMessageByException(ex), true, true);
            }

            return parameter ?? new DtoOperationResult(false, "Unknown error!", true, true);
        }

        /// <summary>
        /// Same wrapping for pool results, but an exception maps to INTERNAL_SERVER_ERROR and a
        /// null out value is returned unchanged.
        /// </summary>
        private OperationResult<T, OperationStatusCode> ExecuteCommand<T>(CommandDelegate<OperationResult<T, OperationStatusCode>> command)
        {
            bool commandResult = false;

            OperationResult<T, OperationStatusCode> parameter;
            try
            {
                commandResult = command.Invoke(out parameter);
            }
            catch (Exception ex)
            {
                _logger.Error(GetMessageByException(ex));
                _logger.Error($"Stack Trace: {ex.StackTrace}");
                return new OperationResult<T, OperationStatusCode>(
                    commandResult, OperationStatusCode.INTERNAL_SERVER_ERROR, GetMessageByException(ex));
            }

            return parameter;
        }

        /// <summary>
        /// Both branches overwrite the initial success text, so the message is always either the
        /// in-progress text or ex.Message.
        /// </summary>
        private string GetMessageByException(Exception ex)
        {
            string message = Info.MSG_SUCCESS_OPERATION;

            var inProgressException = ex as ObjectAlreadyInProgressException;
            if (inProgressException != null)
            {
                // The object name in the exception is shown through its pool friendly name where
                // one can be found.
                message = string.Format(Error.ERR_MSG_ANOTHER_OPERATION_ON_OBJECT_IN_PROGRESS, GetFriendlyNameByPoolName(inProgressException.ObjectName));
            }
            else
            {
                message = ex.Message;
            }

            return message;
        }

        /// <summary>
        /// For example, the name "p1" gives the FriendlyName of the pool whose Name is "p1". An
        /// unknown name, or a null or empty one, is returned as given.
        /// </summary>
        private string GetFriendlyNameByPoolName(string poolName)
        {
            if (string.IsNullOrEmpty(poolName))
            {
                return poolName;
            }

            // A null pool list or no matching pool both leave objectName null.
            string objectName = _storageManager.GetStoragePools()?.FirstOrDefault(x => x.Name == poolName)?.FriendlyName;

            if (objectName == null)
            {
                _logger.Error($"Pool with name '{poolName}' not found");
                return poolName;
            }

            return objectName;
        }

        #endregion Private
    }
}
