/*
 * Runs host-storage operations on an SPDK NVMe-oF back end. Pool, volume and virtual-disk requests
 * become calls on an SpdkNvmfManagement object, and the results are mapped to the shared storage
 * models. Firewall ports are opened or closed for exported disks. The management object exists
 * only after a license allowing SPDK NVMe-oF is applied; before that, any member that reaches it
 * throws InvalidOperationException with the license error. During pool creation the chosen disks
 * sit in a shared used-disk cache, and disk listings show them as Reserved.
 */
using AutoMapper;
using Microsoft.Extensions.Configuration;
using NLog;
using Spdk.Client.Models.Enums;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.ApplianceConfiguration;
using MiveRel.Service.Client.Common.Types;
using LanroLia.Storage.Management.Firewall;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.OperationsMessages;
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
    internal class SpdkHostStorage: IHostStorage
    {
        /// <summary>
        /// Pool names are this prefix plus a number (spdk1, spdk2). CreatePoolAsync builds them,
        /// and CreateStorageVolumeAsync finds a pool by this prefix plus the given pool id.
        /// </summary>
        private const string PoolNamePrefix = "spdk";
        /// <summary>
        /// Stays null until LicenseAppliedHandler creates it.
        /// </summary>
        private SpdkNvmfManagement _spdkNvmfManagementInstance;
        /// <summary>
        /// All SPDK calls go through this getter, so use before a permitting license throws rather
        /// than hitting a null reference.
        /// </summary>
        private SpdkNvmfManagement _spdkNvmfManagement => _spdkNvmfManagementInstance ?? throw new InvalidOperationException(ErrorMessages.ERR_MSG_LICENSE_INAVLID);
        private readonly SpdkSettingsProvider _spdkSettingsProvider;
        private ComponentsModelMapper _mapper;
        private IStorageAppliance _appliance;
        private ILicenseService _licenseService;
        private IFirewallService _firewallService;
        /// <summary>
        /// Disk names queued here read as Reserved in PhysicalDisks.
        /// </summary>
        private UsedDiskListCache _usedDiskListCache;
        private readonly IConfigurationRoot _configurationRoot;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        #region Properties

        /// <summary>
        /// Each property read calls the management object again. GetPoolById and GetPoolByName, for
        /// example, fetch and scan the whole pool list on every call.
        /// </summary>
        public List<StorageHostPhysicalDisk> PhysicalDisks => FillAdditionalData(_spdkNvmfManagement.GetPhysicalDisks());
        public List<HostStoragePool> Pools => _spdkNvmfManagement.GetPools().ToList();
        /// <summary>
        /// Volumes and Lvs map the same SPDK volume list to two different model types.
        /// </summary>
        public List<StorageVolume> Volumes => _mapper.MapItems<StorageVolume>(_spdkNvmfManagement.GetVolumes(), true).ToList();
        public List<LvDetails> Lvs => _mapper.MapItems<LvDetails>(_spdkNvmfManagement.GetVolumes(), true).ToList();
        /// <summary>
        /// SPDK pools stand on bdevs, not on LVM physical volumes, and need no reboot.
        /// </summary>
        public List<PvDetails> Pvs => new List<PvDetails>();
        public bool NeedReboot => false;
        public List<StorageVirtualVolume> VirtualVolumes => _mapper.MapItems<StorageVirtualVolume>(_spdkNvmfManagement.GetVirtualVolumes(), true).ToList();

		#endregion Properties

		public SpdkHostStorage(IStorageAppliance appliance, IConfigurationRoot config, 
            ILicenseService licenseService, IFirewallService firewallService, UsedDiskListCache usedDiskListCache)
        {
            _appliance = appliance;
            // AllowNullCollections maps a null source collection to null instead of an empty one.
            _mapper = _mapper = new ComponentsModelMapper().BindAutoMappers(new MapperConfiguration((cfg) =>
            {
                cfg.AddProfile(new SpdkStorageMapperProfile(_appliance));
                cfg.AllowNullCollections = true;
            }));
            _configurationRoot = config;
            // The settings file is read without the service; changing it restarts the service and
            // goes through the management object.
            _spdkSettingsProvider = new SpdkSettingsProvider(null, new SpdkNvmfManagementFactory(config).SettingsPath);


            _licenseService = licenseService;
            _firewallService = firewallService;
            // This subscription is what later creates the management object; until the license
            // service raises LicenseApplied with SPDK allowed, the instance stays null.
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
            // Exact id match; returns null if no pool has it.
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
        public Task UpdateStorageInfoAsync() => Task.CompletedTask;

        /// <summary>
        /// Re-discover drives
        /// </summary>
        public Task<DtoOperationResult> RescanPhysicalDisksAsync()
        {
            // SPDK lists its bdevs live, so a rescan is a new reading of them.
            return Task.Run(() =>
            {
                // Reading PhysicalDisks is the rescan itself. The names are only logged and the
                // result holds no disk data. Without a license the read throws and the returned
                // task faults.
                _logger.Info($"SPDK physical disks: {string.Join(", ", PhysicalDisks.Select(p => p.Name))}");
                return DtoOperationResult.Completed(null, true);
            });
        }

        public Task<DtoOperationResult> WipeDiskAsync(string disk, ICommandContext cmdContext)
        {
            throw new NotSupportedException($"SPDK not support wiping of the disk '{disk}'; a pool clear method clears its disks.");
        }

        /// <summary>
        /// Get volume location
        /// </summary>
        /// <param name="volumeId"></param>
        /// <returns></returns>
        public string GetVolumeLocation(string volumeId)
        {
            // An lvol is addressed as <lvstore name>/<lvol name>.
            SpdkVolume volume = _spdkNvmfManagement.GetVolumes().First(p => p.Id == volumeId || p.Name.StartsWith($"v{volumeId}_"));
            // The volume matches by SPDK id or by the "v{id}_" name prefix that
            // CreateStorageVolumeAsync gives it. Id 7 in pool spdk1 with volume v7_data gives
            // "spdk1/v7_data". First throws if the volume or its pool is missing.
            return $"{Pools.First(p => p.Id == volume.PoolId).Name}/{volume.Name}";
        }

        /// <summary>
        /// Create pool on LUN from disks ("striped pool")
        /// </summary>
        public async Task<OperationResult<PoolIdentity, OperationStatusCode>> CreatePoolAsync(CreationPoolParams creationPoolParams, ICommandContext cmdContext)
        {
            var names = Pools.Select(p => p.Name).ToHashSet();
            // Picks the lowest free number. With spdk1 and spdk3 present, the range 1..3 tries 1,
            // then 2, and gives spdk2. The range holds one more candidate than there are names, so
            // a free number always exists.
            int number = Enumerable.Range(1, names.Count + 1).First(n => !names.Contains(PoolNamePrefix + n));
            // The mappers run inside this initializer, so an unsupported pool type or clear method
            // throws before any disk is queued.
            SpdkCreationPoolParams poolParams = new SpdkCreationPoolParams()
            {
                PoolName = PoolNamePrefix + number,
                RaidLevel = MapPoolTypeToSpdkPoolLevel(creationPoolParams.PoolType),
                DiskNames = creationPoolParams.DisksId,
                StripSizeKb = creationPoolParams.StripSizeKb,
                ClusterSizeBytes = creationPoolParams.ClusterSizeBytes,
                ClearMethod = MapClearMethodToSpdk(creationPoolParams.ClearMethod),
            };
            // While creation runs, the queued disks read as Reserved. The finally block dequeues
            // them whether creation succeeds or throws.
            _usedDiskListCache.AddToQueue(poolParams.DiskNames);
            try
            {
                var createdPool = await _spdkNvmfManagement.CreatePoolAsync(poolParams);
                return new OperationResult<PoolIdentity, OperationStatusCode>(true, new PoolIdentity(createdPool.Id, createdPool.Name, _appliance.Id), OperationStatusCode.Success, null);
            }
            finally
            {
                _usedDiskListCache.RemoveFromQueue(poolParams.DiskNames);
            }
        }

        /// <summary>
        /// A null clear method stays null; an enum value outside the three known ones throws
        /// NotSupportedException.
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
                    throw new NotSupportedException($"Unknown pool clear method: {clearMethod.Value.ToString()}.");
            }
        }

        /// <summary>
        /// Only the two CSAL pool types map to SPDK RAID levels; any other type throws
        /// NotSupportedException.
        /// </summary>
        private Spdk.Client.Models.Enums.RaidLevel MapPoolTypeToSpdkPoolLevel(PoolType poolType)
        {
            switch (poolType)
            {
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
        public Task<DtoOperationResult> EditPoolAsync(EditingPoolParams editingPoolParams, ICommandContext cmdContext)
        {
            throw new NotSupportedException($"SPDK not support editing of the pool '{editingPoolParams.PoolId}'.");
        }

        /// <summary>
        /// Rebuild storage pool
        /// </summary>
        /// <returns></returns>
        public Task<DtoOperationResult> RebuildPoolAsync(RebuildPoolParams rebuildPoolParams)
        {
            throw new NotSupportedException("SPDK not support rebuilding of RAID 0 and concatenated pools.");
        }
        /// <summary>
        /// Delete pool ("remove pool and drives" in UI)
        /// </summary>
        public async Task<PoolIdentity> DeletePoolAsync(DeletePoolParams deletePoolParams, ICommandContext cmdContext)
        {
            PoolDeleteParams poolModel = new PoolDeleteParams()
            {
                PoolId = deletePoolParams.PoolId,
            };
            await _spdkNvmfManagement.RemovePoolAsync(poolModel);
            // Only the id is known here, so the returned identity has an empty name.
            return new PoolIdentity(deletePoolParams.PoolId, string.Empty, _appliance.Id);
        }

        /// <summary>
        /// Create storage volume
        /// </summary>
        public async Task<DtoOperationResult> CreateStorageVolumeAsync(CreateStorageVolumeParams createStorageVolumeParams, ICommandContext cmdContext)
        {
            // The caller's PoolId is a pool number: "1" resolves to spdk1, and an unknown number
            // passes a null PoolId on. The name gets the prefix "v{VolId}_" (VolId 7 and name data
            // give v7_data), which GetVolumeLocation and DeleteStorageVolumeAsync match later.
            // long.Parse throws on a non-numeric or null size.
            VolumeCreationParams volumeParams = new VolumeCreationParams()
            {
                PoolId = GetPoolByName(PoolNamePrefix + createStorageVolumeParams.PoolId)?.Id,
                VolumeName = $"v{createStorageVolumeParams.VolId}_{createStorageVolumeParams.VolName}",
                VolumeSizeBytes = long.Parse(createStorageVolumeParams.Size),
            };

            await _spdkNvmfManagement.CreateVolumeAsync(volumeParams);

            return DtoOperationResult.Completed(null, true);
        }


        /// <summary>
        /// Edit storage volume
        /// </summary>
        public async Task<DtoOperationResult> EditStorageVolumeAsync(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext)
        {
            // ResizeVolume is synchronous, so it runs on the thread pool; its exceptions surface
            // from the await.
            await Task.Run(() => _spdkNvmfManagement.ResizeVolume(editStorageVolumeParams.VolumeId, editStorageVolumeParams.NewSizeBytes));
            return DtoOperationResult.Completed(null, true);
        }

        /// <summary>
        /// Delete storage volume
        /// </summary>
        public async Task<DtoOperationResult> DeleteStorageVolumeAsync(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext)
        {
            var volume = deleteStorageVolumeParams;
            {
                try
                {
                    // The volume is found by its "v{VolumeId}_" name prefix, not by its SPDK id. A
                    // missing match, a missing license and a removal error all end in the catch
                    // and come back as a failed result instead of an exception.
                    VolumeDeleteParams removingParams = new VolumeDeleteParams()
                    {
                        VolumeId = _spdkNvmfManagement.GetVolumes().First(p => p.Name.StartsWith($"v{volume.VolumeId}_")).Id,
                    };
                    await _spdkNvmfManagement.RemoveVolumeAsync(removingParams);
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

        /// <summary>
        /// An lvol is a block device exported over NVMe-oF; it holds no file system folders.
        /// </summary>
        public Task<string[]> GetStorageVolumesFoldersAsync(string volumeId)
        {
            return Task.FromResult(Array.Empty<string>());
        }

        public async Task<MiverelOperationResult> DeleteVirtualVolumeAsync(string nodeId, VirtualVolumeDeleteParams deleteParams, ICommandContext context)
        {
            try
            {
                // Exact name match; a missing volume becomes an error result rather than an
                // exception.
                SpdkHaVirtualVolume storageVirtualVolume = _spdkNvmfManagement.GetVirtualVolumes().FirstOrDefault(p => p.Name == deleteParams.VirtualVolumeName);
                if (storageVirtualVolume == null)
                {
                    return new MiverelOperationResult(false, EStatus.kStatusError, $"Virtual volume with name '{deleteParams.VirtualVolumeName}' not found.");
                }

                LunDeleteParams removingParams = new LunDeleteParams()
                {
                    Nqn = storageVirtualVolume.VolumeNqn,
                };
                // The LUN is removed first and its firewall port closed after. An error in either
                // step ends in the catch below as a failed result.
                await _spdkNvmfManagement.RemoveLunAsync(removingParams, context);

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
        public Task<StorageVirtualVolume> CreateSimpleVirtualDiskAsync(string nodeId, HAVirtualDiskCreationParams createParams, ICommandContext context)
        {
            throw new NotSupportedException("SPDK storage serves NVMe-oF virtual disks; iSCSI virtual disks are served by the storage service.");
        }

        public Task<StorageVirtualVolume> CreateHaVirtualDiskAsync(HAVirtualDiskCreationParams createParams, List<MiverelStorageNodeParam> targetNodes, ICommandContext context)
        {
            throw new NotSupportedException("SPDK storage serves NVMe-oF virtual disks; iSCSI virtual disks are served by the storage service.");
        }

        public async Task<StorageVirtualVolume> CreateSimpleNvmfVirtualDiskAsync(NvmfVirtualVolumeCreationParams creationParams, ICommandContext context)
        {
            // IP and port come from the first target address only, and both are null if there is
            // none.
            LunCreationParams removingParams = new LunCreationParams()
            {
                VolumeId = creationParams.VolumeId,
                Name = creationParams.Name,
                Ip = creationParams.NodeConfig?.TargetAddresses?.FirstOrDefault()?.Ip,
                Port = creationParams.NodeConfig?.TargetAddresses?.FirstOrDefault()?.Port,
                TargetName = creationParams.TargetName,
            };

            // The port is opened only once the LUN exists. The returned model is read back from
            // VirtualVolumes by NQN and is null if the listing lacks it.
            SpdkVirtualVolume createdVirtualVolume = await _spdkNvmfManagement.CreateSimpleLunAsync(removingParams);
            OpenPortForVirtualVolume(createdVirtualVolume);
            return GetVirtualVolume(createdVirtualVolume.VolumeNqn);
        }

        /// <summary>
        /// The first node is this one, the second the partner; their HA node ids follow that order
        /// (1, 2). The partner's device is created on the partner node (CreateHaPartnerDeviceAsync
        /// there).
        /// </summary>
        public async Task<StorageVirtualVolume> CreateHaNvmfVirtualDisk(HaNvmfVirtualVolumeCreationParams creationParams, ICommandContext context)
        {
            // Nodes needs at least two entries, or First throws InvalidOperationException.
            NvmfHaPartnerConfig local = creationParams.Nodes.First();
            NvmfHaPartnerConfig partner = creationParams.Nodes.Skip(1).First();
            // The partner supplies only its first IP; its volume id and port are not used on this
            // node.
            var lunParams = new HaLunCreationParams
            {
                VolumeId = local.VolumeId,
                Name = creationParams.Name,
                TargetName = creationParams.TargetName,
                Ip = local.TargetAddresses?.FirstOrDefault()?.Ip,
                Port = local.TargetAddresses?.FirstOrDefault()?.Port,
                PartnerIp = partner.TargetAddresses?.FirstOrDefault()?.Ip,
                LocalHaNodeId = 1,
                PartnerHaNodeId = 2,
            };

            // The callback passed in does nothing.
            SpdkVirtualVolume createdVirtualVolume = await _spdkNvmfManagement.CreateHaLun(lunParams, () => Task.CompletedTask, context);
            OpenPortForVirtualVolume(createdVirtualVolume);
            return GetVirtualVolume(createdVirtualVolume.VolumeNqn);
        }

        public async Task<StorageVirtualVolume> CreateHaPartnerDeviceAsync(NvmfHaDeviceCreationParams haDeviceParams, ICommandContext context)
        {
            // A missing device identity gives device id 0. LocalCreationConfig must be set, while
            // a null PartnerCreationConfig just leaves PartnerIp null. Name and HaDeviceName get
            // the same value.
            var deviceParams = new HaDeviceCreationParams
            {
                SerialNumber = haDeviceParams.SerialNumber,
                HaDeviceName = haDeviceParams.HaDeviceName,
                DeviceId = haDeviceParams.DeviceIdentity?.DeviceId ?? 0,
                VolumeId = haDeviceParams.LocalCreationConfig.VolumeId,
                TargetName = haDeviceParams.LocalCreationConfig.TargetName,
                Name = haDeviceParams.HaDeviceName,
                Ip = haDeviceParams.LocalCreationConfig.TargetAddresses?.FirstOrDefault()?.Ip,
                Port = haDeviceParams.LocalCreationConfig.TargetAddresses?.FirstOrDefault()?.Port,
                PartnerIp = haDeviceParams.PartnerCreationConfig?.TargetAddresses?.FirstOrDefault()?.Ip,
                LocalHaNodeId = haDeviceParams.LocalHaNodeId,
                PartnerHaNodeId = haDeviceParams.PartnerHaNodeId,
            };

            SpdkVirtualVolume createdVirtualVolume = await _spdkNvmfManagement.CreateHaPartnerDevice(deviceParams);
            OpenPortForVirtualVolume(createdVirtualVolume);
            return GetVirtualVolume(createdVirtualVolume.VolumeNqn);
        }

        public async Task RemoveHaNvmfPartnerDeviceAsync(NvmfHaPartnerDeletionParams partnerDeletionParams, ICommandContext context)
        {
            // RemoveLunAsync returns the removed volume or null, and only a returned volume has a
            // port to close.
            SpdkHaVirtualVolume removed = await _spdkNvmfManagement.RemoveLunAsync(new LunDeleteParams { Nqn = partnerDeletionParams.Nqn }, context);
            if (removed != null)
            {
                ClosePortForVirtualVolume(removed);
            }
        }

        public Task ChangeNvmfHaCommunicationChannelsAsync(HaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context)
        {
            return _spdkNvmfManagement.ChangeHaCommunicationChannelsAsync(haCommunicationChannelsConfig, context);
        }

        public Task ChangePartnerHaChannelsAsync(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig)
        {
            return _spdkNvmfManagement.ChangePartnerHaChannelsAsync(haCommunicationChannelsConfig);
        }

        public Task<SpdkSettings> ChangeSpdkSettingsAsync(SpdkSettings settings)
        {
            return _spdkNvmfManagement.ChangeSettingsAsync(settings);
        }

        public Task<SpdkSettings> GetSpdkSettings()
        {
            // Reads through the settings provider, not the management object, so it needs no
            // license.
            return _spdkSettingsProvider.GetSettingsAsync();
        }

        public Task PrepareSpdkEnvironmentAsync()
        {
            return _spdkNvmfManagement.PrepareEnvironmentAsync();
        }

        /// <summary>
        /// The appliance configuration holds the storage service's settings; SPDK keeps its own in
        /// its settings file.
        /// </summary>
        public Task<DtoApplianceConfiguration> GetApplianceConfiguration()
        {
            throw new NotSupportedException("SPDK storage keeps its configuration in the SPDK settings file.");
        }

        public void ImportApplianceConfiguration(DtoApplianceConfiguration configuration)
        {
            throw new NotSupportedException("SPDK storage keeps its configuration in the SPDK settings file.");
        }

        #endregion methods

        #region Private methods

        private void LicenseAppliedHandler()
        {
            // A license without the SPDK flag leaves things as they are, so an instance made
            // earlier stays in place.
            if (!_licenseService.License.SpdkNvmfAllowed)
            {
                return;
            }

            // The instance is built once and reused; each later license event only reinitializes
            // it.
            if (_spdkNvmfManagementInstance == null)
            {
				_spdkNvmfManagementInstance = new SpdkNvmfManagementFactory(_configurationRoot).Create(_appliance.Id);
			}

            // A reinitialization error is logged as a warning and swallowed, so the license event
            // itself does not fail.
            try
            {
                _spdkNvmfManagement.ReinitializeService();
            }
            catch (Exception ex)
            {
                _logger.Warn($"NVMF service reinitialization error: {ex.Message}. This can be caused by license without SPDK flag.");
            }
        }

        private void OpenPortForVirtualVolume(SpdkVirtualVolume virtualVolume)
        {
            try
            {
                // A volume without a port is logged and skipped instead of failing.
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

                // The original exception is logged but not attached, and the new one carries only
                // the port and volume name. The create method that called this then throws even
                // though the LUN already exists.
                throw new Exception($"Error of the open port {virtualVolume.Port} for '{virtualVolume.LogicalVolumeName}'");
            }
        }

        private StorageVirtualVolume GetVirtualVolume(string nqn)
        {
            // The NQN is compared with each mapped model's IscsiLun value; null if none matches.
            return VirtualVolumes.FirstOrDefault(p => p.IscsiLun == nqn);
        }

        private void ClosePortForVirtualVolume(SpdkHaVirtualVolume virtualVolume)
        {
            try
            {
                if (!virtualVolume.Port.HasValue)
                {
                    _logger.Info($"The port for LUN {virtualVolume.Name} cannot be closed. A virtual volume has no port value.");
                    return;
                }

                _logger.Info($"Close port {virtualVolume.Port} for '{virtualVolume.Name}'");

                _firewallService.DeleteRuleThatAllowsPort(virtualVolume.Port.Value);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error of the close port {virtualVolume.Port} for '{virtualVolume.Name}': {ex.Message}");
                _logger.Debug($"Stack trace: {ex.StackTrace}");

                // As with opening, a failure is rethrown. DeleteVirtualVolumeAsync turns it into a
                // failed result, and RemoveHaNvmfPartnerDeviceAsync lets it propagate.
                throw new Exception($"Error of the close port {virtualVolume.Port} for '{virtualVolume.Name}'");
            }
        }

        private List<StorageHostPhysicalDisk> FillAdditionalData(IEnumerable<StorageHostPhysicalDisk> disks)
        {
            // Disk objects are changed in place: any disk whose Id is queued in the used-disk
            // cache gets State Reserved, and the others keep the state SPDK reported.
            return disks.Select(SetReservedStateIfNeeded).ToList();
        }

        private StorageHostPhysicalDisk SetReservedStateIfNeeded(StorageHostPhysicalDisk disk)
        {
            if (_usedDiskListCache.IsQueueContain(disk.Id))
            {
                disk.State = PhysicalDiskState.Reserved;
            }

            return disk;
        }

        #endregion Private methods
    }
}
