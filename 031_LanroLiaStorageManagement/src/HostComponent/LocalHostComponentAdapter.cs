using Newtonsoft.Json;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Types.Host;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Storage.Management.HostComponent.Types;
using Spdk.Client.Models;
using LanroLia.Storage.Management.Types;

namespace LanroLia.Storage.Management.HostComponent
{
    /// <summary>
    /// Passes calls directly to the host component. Only the list-reading methods parse or convert
    /// the data.
    /// </summary>
    internal class LocalHostComponentAdapter : IHostComponentAdapter
    {
        private IHostComponent _hostComponent;
        private Logger _logger = LogManager.GetCurrentClassLogger();

        public LocalHostComponentAdapter(IHostComponent hostComponent)
        {
            _hostComponent = hostComponent;
        }
        public BlockDevices GetPhysicalDisk()
        {
            // The host component returns JSON, which is deserialized as is. Parse errors reach the
            // caller.
            return JsonConvert.DeserializeObject<BlockDevices>(_hostComponent.GetPhysicalDisk());
        }
        public NVMeDevices GetNVMeDisk()
        {
            return JsonConvert.DeserializeObject<NVMeDevices>(_hostComponent.GetNVMeDisk());
        }
        /// <summary>
        /// Never throws. On any error it logs the failure and returns the states collected so far,
        /// possibly none.
        /// </summary>
        public List<NvmeDiskState> GetNVMeState()
        {
            var result = new List<NvmeDiskState>();
            try
            {
                // Splits on "\n" only, so a trailing '\r' stays attached to the last field of each
                // line.
                var stateLines = _hostComponent.GetNVMeState().Split("\n")?.Where(entry => !string.IsNullOrEmpty(entry))?.ToArray();
                foreach (var line in stateLines)
                {
                    var rawData = line.Split(" ")?.ToArray();
                    // Only lines with exactly four space-separated fields are kept. The third
                    // field is the disk name and the fourth is the state, so "a b nvme0n1 live"
                    // becomes nvme0n1 with state live. Double spaces change the field count and
                    // the line is dropped.
                    if (rawData.Length == 4)
                    {
                        result.Add(new NvmeDiskState
                        {
                            DiskName = rawData[2],
                            State = rawData[3]
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("GetNVMeState failed fith error: " + ex.Message);
            }
            return result;

        }

        public string GetMDPool()
        {
            return _hostComponent.GetMDPool();

        }
        public string GetMDPoolStatistics()
        {
            return _hostComponent.GetMDPoolStatistics();
        }
        public string GetMdadmDetail(string device)
        {
            return _hostComponent.GetMdadmDetail(device);
        }
        public List<HardwareStorageDisk> GetHardwareStorageDisk()
        {
            return HardwareConfigurationConverter.ConvertStorageDisks(_hostComponent.GetHardwareStorageDisk());
        }
        public List<SCSIDevice> GetSCSIDevices()
        {
            return SCSIDeviceConverter.Convert(_hostComponent.GetSCSIDevices());
        }

        public string GetZFSpools()
        {
            return _hostComponent.GetZFSpools();
        }

        public string GetZpoolStatus()
        {
            return _hostComponent.GetZpoolStatus();
        }

        public void CreateHardwarePool(DtoCreationPool creationHardwarePool)
        {
            _hostComponent.CreateHardwarePool(creationHardwarePool);
        }

        public void ExtendHardwarePool(string device, string mountPoint)
        {
            _hostComponent.ExtendHardwarePool(device, mountPoint);
        }

        public void CreateMDPool(DtoCreationMDPool creationPool)
        {
            _hostComponent.CreateMDPool(creationPool);
        }

        public void CreateZFSPool(CreateZFSPoolParams createZFSPoolParams)
        {
            _hostComponent.CreateZFSPool(createZFSPoolParams);
        }

        public void DeleteHardwarePool(DeleteHardwarePoolParams deleteHardwarePoolParams)
        {
            _hostComponent.DeleteHardwarePool(deleteHardwarePoolParams);
        }

        public void DeleteMDPool(DeleteMDPoolParams deleteMDPoolParams)
        {
            _hostComponent.DeleteMDPool(deleteMDPoolParams);
        }

        public void DeleteMD0Pool(DeleteMDPoolParams deleteMDPoolParams)
        {
            _hostComponent.DeleteMD0Pool(deleteMDPoolParams);
        }

        public void DeleteZFSPool(DeleteZFSPoolParams deleteZFSPoolParams)
        {
            _hostComponent.DeleteZFSPool(deleteZFSPoolParams);
        }

        public void ClearDevice(string deviceName)
        {
            // Calls the host component with false as its second argument in every case.
            _hostComponent.ClearDevice(deviceName, false);
        }

        public void AddSpareDiskToZfsPool(AddSpareDiskToZfsParams addSpareDiskToZfsParams)
        {
            _hostComponent.AddSpareDiskToZfsPool(addSpareDiskToZfsParams);
        }

        public void AddDisksToZFSPool(string poolName, string poolType, List<string> disks)
        {
            _hostComponent.AddDisksToZFSPool(poolName, poolType, disks);
        }

        public void AddSpareDiskToMdPool(AddSpareDiskToMdParams addSpareDiskToMdParams)
        {
            _hostComponent.AddSpareDiskToMdPool(addSpareDiskToMdParams);
        }
  
        public void GrowMdPool(string poolName, int deviceCount)
        {
            _hostComponent.GrowMdPool(poolName, deviceCount);
        }

        public void GrowMdPoolWithDisks(string poolName, string raidLevel, int deviceCount, string disks)
        {
            _hostComponent.GrowMdPoolWithDisks(poolName, raidLevel, deviceCount, disks);
        }

        public void CreatePartition(string deviceName)
        {
            _hostComponent.CreatePartition(deviceName);
        }

        public void CreateSubPool(string poolFullName, string level, int raidDeviceCount, string disks)
        {
            _hostComponent.CreateSubPool(poolFullName, level, raidDeviceCount, disks);
        }

        public void AddSubPool(string poolFullName, string level, int raidDeviceCount, string subPoolFullName)
        {
            _hostComponent.AddSubPool(poolFullName, level, raidDeviceCount, subPoolFullName);
        }

        public void Umount(string mountPoint)
        {
            _hostComponent.Umount(mountPoint);
        }

        public void StopPool(string poolFullName)
        {
            _hostComponent.StopPool(poolFullName);
        }

        public void ZeroSuperblock(string device, bool logError = true)
        {
            _hostComponent.ZeroSuperblock(device, logError);
        }

        public void Partprobe()
        {
            _hostComponent.Partprobe();
        }

        public void WipeFS(string partition, bool logError = true)
        {
            _hostComponent.WipeFS(partition, logError);
        }

        public void SetVolSize(long megaBytes, string volume, bool logError = true)
        {
            _hostComponent.SetVolSize(megaBytes, volume, logError);
        }

        public void GrowFS(string device)
        {
            _hostComponent.GrowFS(device);
        }

        public void RescanPhysicalDisks()
        {
            _hostComponent.RescanPhysicalDisks();
        }

        public void ManageMdadmDisk(string poolName, string operation, string device)
        {
            _hostComponent.ManageMdadmDisk(poolName, operation, device);
        }

        public void ReplaceZfsDisk(string poolName, string diskId, string diskByPartitionUuid)
        {
           _hostComponent.ReplaceZfsDisk(poolName, diskId, diskByPartitionUuid);
        }

        public void DetachZfsDisk(string poolName, string diskPartitionUuid)
        {
            _hostComponent.DetachZfsDisk(poolName, diskPartitionUuid);
        }
    }
}
