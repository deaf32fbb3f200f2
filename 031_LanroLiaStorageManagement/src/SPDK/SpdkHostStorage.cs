using AutoMapper;
using Microsoft.Extensions.Configuration;
using NLog;
using Spdk.Client.Models.Enums;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Firewall;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.SPDK.SpdkFactory;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Storage.Host;
using LanroLia.Storage.Management.Storage.Mappers;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Storage.Management.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK
{
    /// <summary>
    /// Storage backend over SPDK NVMe-oF. The management object exists only after a license
    /// allowing SPDK NVMe-oF is applied; until then members that use it throw.
    /// </summary>
    internal class SpdkHostStorage: IHostStorage
    {
        private SpdkNvmfManagement _spdkNvmfManagement;
        private ComponentsModelMapper _mapper;
        private IStorageAppliance _appliance;
        private ILicenseService _licenseService;
        private IFirewallService _firewallService;
        private UsedDiskListCache _usedDiskListCache;
        private readonly IConfigurationRoot _configurationRoot;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        #region Properties

        /// <summary>
        /// Every read queries SPDK again and builds a new list; cache repeated results locally.
        /// </summary>
        public List<StorageHostPhysicalDisk> PhysicalDisks => FillAdditionalData(_spdkNvmfManagement.GetPhysicalDisks());
        public List<HostStoragePool> Pools => _spdkNvmfManagement.GetPools().ToList();
        public List<LvDetails> Lvs => _mapper.MapItems<LvDetails>(_spdkNvmfManagement.GetVolumes(), true).ToList();
        public List<StorageVirtualVolume> VirtualVolumes => _mapper.MapItems<StorageVirtualVolume>(_spdkNvmfManagement.GetVirtualVolumes(), true).ToList();

		#endregion Properties

		public SpdkHostStorage(IStorageAppliance appliance, IConfigurationRoot config, 
            ILicenseService licenseService, IFirewallService firewallService, UsedDiskListCache usedDiskListCache)
        {
            _appliance = appliance;
            // Profile receives the appliance, so _appliance must be set before this line.
            _mapper = _mapper = new ComponentsModelMapper().BindAutoMappers(new MapperConfiguration((cfg) =>
            {
                cfg.AddProfile(new SpdkStorageMapperProfile(_appliance));
                cfg.AllowNullCollections = true;
            }));
            _configurationRoot = config;


            _licenseService = licenseService;
            _firewallService = firewallService;
            // Subscribing is the only path that creates _spdkNvmfManagement, so it stays null
            // until LicenseApplied fires.
            _licenseService.LicenseApplied += LicenseAppliedHandler;
            _usedDiskListCache = usedDiskListCache;
        }
        #region methods

        /// <summary>
        /// Получить информацию о ловилде по идентификатору
        /// </summary>
        /// <param name="id">идентификатор пула</param>
        /// <returns>Информация о субпуле</returns>
        public HostStoragePool GetPoolById(string id)
        {
            // Fetches all pools on each call; returns null when no id matches.
            return this.Pools.FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// Получить информацию о ловилде по имени
        /// </summary>
        /// <param name="name">имя пула</param>
        /// <returns>Информация о субпуле</returns>
        public HostStoragePool GetPoolByName(string name)
        {
            return this.Pools.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// Rescan disks state
        /// </summary>
        public void UpdateStorageInfo()
        { }

        /// <summary>
        /// Re-discover drives
        /// </summary>
        public DtoOperationResult RescanPhysicalDisks()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Check state of drive
        /// </summary>
        public DtoOperationResult CheckDiskState(string disk, ICommandContext cmdContext)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Get volume location
        /// </summary>
        /// <param name="volumeId"></param>
        /// <returns></returns>
        public string GetVolumeLocation(string volumeId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Create pool on LUN from disks ("striped pool")
        /// </summary>
        public OperationResult<PoolIdentity, OperationStatusCode> CreatePool(CreationPoolParams creationPoolParams, ICommandContext cmdContext)
        {
            SpdkCreationPoolParams poolParams = new SpdkCreationPoolParams()
            {                
                RaidLevel = MapPoolTypeToSpdkPoolLevel(creationPoolParams.PoolType),
                DiskNames = creationPoolParams.DisksId,
                StripSizeKb = creationPoolParams.StripSizeKb,
                ClusterSizeBytes = creationPoolParams.ClusterSizeBytes,
                ClearMethod = MapClearMethodToSpdk(creationPoolParams.ClearMethod),
            };
            var createdPool = _spdkNvmfManagement.CreatePool(poolParams);
            // The pool id is the one SPDK returns, not one chosen by the caller.
            return new OperationResult<PoolIdentity, OperationStatusCode>(true, new PoolIdentity(createdPool.Id, createdPool.Name, _appliance.Id));
        }

        /// <summary>
        /// A null method passes through as null.
        /// </summary>
        private Spdk.Client.Models.Enums.LVStoreClearMethod? MapClearMethodToSpdk(ClearMethod? clearMethod)
        {
            if (!clearMethod.HasValue)
            {
                return null;
            }

            switch (clearMethod.Value)
            {
                case ClearMethod.None:
                    return Spdk.Client.Models.Enums.LVStoreClearMethod.none;
                case ClearMethod.Unmap:
                    return Spdk.Client.Models.Enums.LVStoreClearMethod.unmap;
                case ClearMethod.WriteZeroes:
                    return Spdk.Client.Models.Enums.LVStoreClearMethod.write_zeroes;
                default:
                    throw new NotImplementedException($"Unknown pool clear method: {clearMethod.Value.ToString()}.");
            }
        }

        private Spdk.Client.Models.Enums.RaidLevel MapPoolTypeToSpdkPoolLevel(PoolType poolType)
        {
            switch (poolType)
            {
                // Only RAID 0 and concatenation map to SPDK levels; other pool types throw
                // NotSupportedException.
                case PoolType.CSAL_RAID_0:
                    return Spdk.Client.Models.Enums.RaidLevel.raid0;
                case PoolType.CSAL_CONCAT:
                    return Spdk.Client.Models.Enums.RaidLevel.concat;
                default:
                    throw new NotSupportedException($"SPDK not support '{poolType.ToString()}' pool.");
            }
        }

        /// <summary>
        /// Edit pool information
        /// </summary>
        public DtoOperationResult EditPool(EditingPoolParams editingPoolParams, ICommandContext cmdContext)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Rebuild storage pool
        /// </summary>
        /// <returns></returns>
        public DtoOperationResult RebuildPool(RebuildPoolParams rebuildPoolParams)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Delete pool ("remove pool and drives" in UI)
        /// </summary>
        public PoolIdentity DeletePool(DeletePoolParams deletePoolParams, ICommandContext cmdContext)
        {
            PoolDeleteParams poolModel = new PoolDeleteParams()
            {
                PoolId = deletePoolParams.PoolId,
            };
            _spdkNvmfManagement.RemovePool(poolModel);
            // Name is left empty since only the id is known at deletion.
            return new PoolIdentity(deletePoolParams.PoolId, string.Empty, _appliance.Id);
        }

        /// <summary>
        /// Create storage volume
        /// </summary>
        public DtoOperationResult CreateStorageVolume(CreateStorageVolumeParams createStorageVolumeParams, ICommandContext cmdContext)
        {
            VolumeCreationParams volumeParams = new VolumeCreationParams()
            {
                PoolId = createStorageVolumeParams.PoolId,
                VolumeName = createStorageVolumeParams.VolumeName,
                VolumeSizeBytes = createStorageVolumeParams.VolumeSizeBytes,
            };

            _spdkNvmfManagement.CreateVolume(volumeParams);

            return DtoOperationResult.Completed(null, true);
        }


        /// <summary>
        /// Edit storage volume
        /// </summary>
        public DtoOperationResult EditStorageVolume(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Delete storage volume
        /// </summary>
        public DtoOperationResult DeleteStorageVolume(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext)
        {
            // Stops at the first failure; volumes already removed stay removed and later ones are
            // not tried.
            foreach (var volume in deleteStorageVolumeParams.Volumes)
            {
                try
                {
                    VolumeDeleteParams removingParams = new VolumeDeleteParams()
                    {
                        VolumeId = volume.VolumeId,
                    };
                    _spdkNvmfManagement.RemoveVolume(removingParams);
                }
                catch (Exception ex)
                {
                    _logger.Error($"Error removing of the volume '{volume.VolumeId }'. Error: {ex.Message}");
                    _logger.Debug($"Stack trace: {ex.StackTrace}");
                    return DtoOperationResult.Failed(ex);
                }
            }
            return DtoOperationResult.Completed(null, true);
        }

        public async Task<string[]> GetStorageVolumesFolders(string volumeId)
        {
            throw new NotImplementedException();
        }

        public MiverelOperationResult DeleteVirtualVolume(string nodeId, VirtualVolumeDeleteParams deleteParams, ICommandContext context)
        {
            try
            {
                // Looked up by name; the first match wins if names repeat.
                StorageVirtualVolume storageVirtualVolume = VirtualVolumes.FirstOrDefault(p => p.VolumeName == deleteParams.VirtualVolumeName);
                if (storageVirtualVolume == null)
                {
                    return new MiverelOperationResult(false, EStatus.kStatusError, $"Virtual volume with name '{deleteParams.VirtualVolumeName}' not found.");
                }

                LunDeleteParams removingParams = new LunDeleteParams()
                {
                    Nqn = storageVirtualVolume.IscsiLun,
                };
                // LUN is removed before its port is closed; a port failure throws inside the try
                // and returns an error even though the LUN is already gone.
                _spdkNvmfManagement.RemoveLun(removingParams);

                ClosePortForVirtualVolume(storageVirtualVolume);

                return new MiverelOperationResult(true, null);
            }
            catch (Exception ex)
            {
                _logger.Error($"SPDK lun '{deleteParams.VirtualVolumeName}' removing error: {ex.Message}.");
                _logger.Debug($"Stack trace: {ex.StackTrace}");
                return new MiverelOperationResult(false, EStatus.kStatusError, ex.Message);
            }
        }
        public WCDevice CreateSimpleVirtualDisk(string nodeId, HAVirtualDiskCreationParams createParams, ICommandContext context)
        {
            throw new NotImplementedException();
        }

        public void CreateSimpleNvmfVirtualDisk(NvmfVirtualVolumeCreationParams creationParams, ICommandContext context)
        {
            LunCreationParams removingParams = new LunCreationParams()
            {
                VolumeId = creationParams.VolumeId,
                Name = creationParams.Name,
                Ip = creationParams.Ip,
                Port = creationParams.Port,
                TargetName = creationParams.Nodes.FirstOrDefault()?.TargetName,
            };

            SpdkVirtualVolume createdVirtualVolume = _spdkNvmfManagement.CreateLun(removingParams);
            // Port is opened only after the LUN exists; a port failure throws, and the LUN is not
            // removed.
            OpenPortForVirtualVolume(createdVirtualVolume);
        }

        public SpdkSettings ChangeSpdkSettings(SpdkSettings settings)
        {
            return _spdkNvmfManagement.ChangeSettings(settings);
        }

        public SpdkSettings GetSpdkSettings()
        {
            return _spdkNvmfManagement.GetSettings();
        }

        #endregion methods

        #region Private methods

        /// <summary>
        /// Does nothing unless the license allows SPDK NVMe-oF. The management object is created
        /// once and reused, then reinitialized on every such license event.
        /// </summary>
        private void LicenseAppliedHandler()
        {
            if (!_licenseService.License.SpdkNvmfAllowed)
            {
                return;
            }

            if (_spdkNvmfManagement == null)
            {
				_spdkNvmfManagement = new SpdkNvmfManagementFactory(_configurationRoot).Create();
			}

            try
            {
                _spdkNvmfManagement.ReinitializeService();
            }
            catch (Exception ex)
            {
                // Reinitialization errors are only logged, leaving the existing instance in place.
                _logger.Warn($"NVMF service reinitialization error: {ex.Message}. This can be caused by license without SPDK flag.");
            }
        }

        private void OpenPortForVirtualVolume(SpdkVirtualVolume virtualVolume)
        {
            try
            {
                // A volume without a port is logged and skipped instead of treated as an error.
                if (!virtualVolume.Port.HasValue)
                {
                    _logger.Info($"The port for LUN {virtualVolume.VolumeNqn} cannot be opened. A virtual volume has no port value.");
                    return;
                }

                _logger.Info($"Open port {virtualVolume.Port} for '{virtualVolume.LogicalVolumeName}'");

                _firewallService.AllowPort(virtualVolume.Port.Value);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error of the open port {virtualVolume.Port} for '{virtualVolume.LogicalVolumeName}': {ex.Message}");
                _logger.Debug($"Stack trace: {ex.StackTrace}");

                // Rethrows with a message only; the inner exception is logged but not attached.
                throw new Exception($"Error of the open port {virtualVolume.Port} for '{virtualVolume.LogicalVolumeName}'");
            }
        }

        private void ClosePortForVirtualVolume(StorageVirtualVolume virtualVolume)
        {
            try
            {
                if (!virtualVolume.Port.HasValue)
                {
                    _logger.Info($"The port for LUN {virtualVolume.VolumeName} cannot be closed. A virtual volume has no port value.");
                    return;
                }

                _logger.Info($"Close port {virtualVolume.Port} for '{virtualVolume.VolumeName}'");

                _firewallService.DeleteRuleThatAllowsPort(virtualVolume.Port.Value);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error of the close port {virtualVolume.Port} for '{virtualVolume.VolumeName}': {ex.Message}");
                _logger.Debug($"Stack trace: {ex.StackTrace}");

                throw new Exception($"Error of the close port {virtualVolume.Port} for '{virtualVolume.VolumeName}'");
            }
        }

        private List<StorageHostPhysicalDisk> FillAdditionalData(IEnumerable<StorageHostPhysicalDisk> disks)
        {
            return disks.Select(SetReservedStateIfNeeded).ToList();
        }

        private StorageHostPhysicalDisk SetReservedStateIfNeeded(StorageHostPhysicalDisk disk)
        {
            // Disks in the used-disk queue are shown as Reserved, whatever state SPDK reported.
            if (_usedDiskListCache.IsQueueContain(disk.Id))
            {
                disk.State = PhysicalDiskState.Reserved;
            }

            return disk;
        }

        #endregion Private methods
    }
}
