/*
 * Turns the asynchronous host component into a synchronous adapter. Each method calls one
 * IHostComponent operation and blocks on it with GetAwaiter().GetResult(), so the calling thread
 * waits and a failed task rethrows its own exception rather than an AggregateException. Query
 * methods return the raw text, deserialize it with Json.NET, or hand it to a converter; command
 * methods return nothing. GetNVMeState alone parses text itself and catches errors. Apart from the
 * injected component and a logger the class keeps no state.
 */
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
    internal class LocalHostComponentAdapter : IHostComponentAdapter
    {
        private IHostComponent _hostComponent;
        private Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The component is stored as given; a null one only fails on the first method call, with a
        /// NullReferenceException.
        /// </summary>
        public LocalHostComponentAdapter(IHostComponent hostComponent)
        {
            _hostComponent = hostComponent;
        }
        /// <summary>
        /// Deserializes the host's JSON text into BlockDevices; malformed JSON throws from
        /// JsonConvert, and GetNVMeDisk follows the same pattern for NVMeDevices.
        /// </summary>
        public BlockDevices GetPhysicalDisk()
        {
            return JsonConvert.DeserializeObject<BlockDevices>(_hostComponent.GetPhysicalDiskAsync().GetAwaiter().GetResult());
        }
        public NVMeDevices GetNVMeDisk()
        {
            return JsonConvert.DeserializeObject<NVMeDevices>(_hostComponent.GetNVMeDiskAsync().GetAwaiter().GetResult());
        }
        /// <summary>
        /// Parses the NVMe state text line by line into pairs of disk name and state. It never
        /// throws: any failure is logged and the list built so far is returned, so callers can get
        /// a partial or empty list.
        /// </summary>
        public List<NvmeDiskState> GetNVMeState()
        {
            var result = new List<NvmeDiskState>();
            try
            {
                // Splits the output on '\n' and drops empty entries, so blank lines and a trailing
                // newline produce no records; a null result from the host ends up in the catch
                // block.
                var stateLines = _hostComponent.GetNVMeStateAsync().GetAwaiter().GetResult().Split("\n")?.Where(entry => !string.IsNullOrEmpty(entry))?.ToArray();
                foreach (var line in stateLines)
                {
                    // Tokens are split on single spaces, so a run of spaces yields empty tokens
                    // and changes the count.
                    var rawData = line.Split(" ")?.ToArray();
                    // Only lines with exactly four tokens are kept, using the third token as the
                    // disk name and the fourth as the state. For example, 'a b nvme0 live' gives
                    // DiskName 'nvme0' and State 'live', while a line with five tokens is skipped.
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
                // Only the exception message is logged, not the stack trace.
                _logger.Error("GetNVMeState failed fith error: " + ex.Message);
            }
            return result;

        }

        /// <summary>
        /// These MD queries return the host's text unparsed and leave its interpretation to
        /// callers.
        /// </summary>
        public string GetMDPool()
        {
            return _hostComponent.GetMDPoolAsync().GetAwaiter().GetResult();

        }
        public string GetMDPoolStatistics()
        {
            return _hostComponent.GetMDPoolStatisticsAsync().GetAwaiter().GetResult();
        }
        public string GetMdadmDetail(string device)
        {
            return _hostComponent.GetMdadmDetailAsync(device).GetAwaiter().GetResult();
        }
        /// <summary>
        /// The raw host data is turned into the list by HardwareConfigurationConverter;
        /// GetSCSIDevices likewise relies on SCSIDeviceConverter.
        /// </summary>
        public List<HardwareStorageDisk> GetHardwareStorageDisk()
        {
            return HardwareConfigurationConverter.ConvertStorageDisks(_hostComponent.GetHardwareStorageDiskAsync().GetAwaiter().GetResult());
        }
        public List<SCSIDevice> GetSCSIDevices()
        {
            return SCSIDeviceConverter.Convert(_hostComponent.GetSCSIDevicesAsync().GetAwaiter().GetResult());
        }

        /// <summary>
        /// The ZFS pool list and status are returned as raw text, just like the MD queries.
        /// </summary>
        public string GetZFSpools()
        {
            return _hostComponent.GetZFSpoolsAsync().GetAwaiter().GetResult();
        }

        public string GetZpoolStatus()
        {
            return _hostComponent.GetZpoolStatusAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// The pool and disk commands from here on forward their parameters unchanged and return
        /// nothing; success shows only as the absence of an exception from the awaited task.
        /// </summary>
        public void CreateHardwarePool(DtoCreationPool creationHardwarePool)
        {
            _hostComponent.CreateHardwarePoolAsync(creationHardwarePool).GetAwaiter().GetResult();
        }

        public void ExtendHardwarePool(string device, string mountPoint)
        {
            _hostComponent.ExtendHardwarePoolAsync(device, mountPoint).GetAwaiter().GetResult();
        }

        public void CreateMDPool(DtoCreationMDPool creationPool)
        {
            _hostComponent.CreateMDPoolAsync(creationPool).GetAwaiter().GetResult();
        }

        public void CreateZFSPool(CreateZFSPoolParams createZFSPoolParams)
        {
            _hostComponent.CreateZFSPoolAsync(createZFSPoolParams).GetAwaiter().GetResult();
        }

        public void DeleteHardwarePool(DeleteHardwarePoolParams deleteHardwarePoolParams)
        {
            _hostComponent.DeleteHardwarePoolAsync(deleteHardwarePoolParams).GetAwaiter().GetResult();
        }

        public void DeleteMDPool(DeleteMDPoolParams deleteMDPoolParams)
        {
            _hostComponent.DeleteMDPoolAsync(deleteMDPoolParams).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Calls a host operation separate from DeleteMDPool's, although both take the same
        /// parameter type.
        /// </summary>
        public void DeleteMD0Pool(DeleteMDPoolParams deleteMDPoolParams)
        {
            _hostComponent.DeleteMD0PoolAsync(deleteMDPoolParams).GetAwaiter().GetResult();
        }

        public void DeleteZFSPool(DeleteZFSPoolParams deleteZFSPoolParams)
        {
            _hostComponent.DeleteZFSPoolAsync(deleteZFSPoolParams).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Always passes false as the second argument of ClearDeviceAsync, so callers cannot change
        /// it through this adapter.
        /// </summary>
        public void ClearDevice(string deviceName)
        {
            _hostComponent.ClearDeviceAsync(deviceName, false).GetAwaiter().GetResult();
        }

        public void AddSpareDiskToZfsPool(AddSpareDiskToZfsParams addSpareDiskToZfsParams)
        {
            _hostComponent.AddSpareDiskToZfsPoolAsync(addSpareDiskToZfsParams).GetAwaiter().GetResult();
        }

        public void AddDisksToZFSPool(string poolName, string poolType, List<string> disks)
        {
            _hostComponent.AddDisksToZFSPoolAsync(poolName, poolType, disks).GetAwaiter().GetResult();
        }

        public void AddSpareDiskToMdPool(AddSpareDiskToMdParams addSpareDiskToMdParams)
        {
            _hostComponent.AddSpareDiskToMdPoolAsync(addSpareDiskToMdParams).GetAwaiter().GetResult();
        }
  
        public void GrowMdPool(string poolName, int deviceCount)
        {
            _hostComponent.GrowMdPoolAsync(poolName, deviceCount).GetAwaiter().GetResult();
        }

        public void GrowMdPoolWithDisks(string poolName, string raidLevel, int deviceCount, string disks)
        {
            _hostComponent.GrowMdPoolWithDisksAsync(poolName, raidLevel, deviceCount, disks).GetAwaiter().GetResult();
        }

        public void CreatePartition(string deviceName)
        {
            _hostComponent.CreatePartitionAsync(deviceName).GetAwaiter().GetResult();
        }

        public void CreateSubPool(string poolFullName, string level, int raidDeviceCount, string disks)
        {
            _hostComponent.CreateSubPoolAsync(poolFullName, level, raidDeviceCount, disks).GetAwaiter().GetResult();
        }

        public void AddSubPool(string poolFullName, string level, int raidDeviceCount, string subPoolFullName)
        {
            _hostComponent.AddSubPoolAsync(poolFullName, level, raidDeviceCount, subPoolFullName).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Forwards to UmountAndRemoveAllByTargetAsync with the mount point as the target, not to a
        /// plain unmount operation.
        /// </summary>
        public void Umount(string mountPoint)
        {
            _hostComponent.UmountAndRemoveAllByTargetAsync(mountPoint).GetAwaiter().GetResult();
        }

        public void StopPool(string poolFullName)
        {
            _hostComponent.StopPoolAsync(poolFullName).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The logError flag is passed through unchanged and defaults to true here, as it does in
        /// WipeFS and SetVolSize.
        /// </summary>
        public void ZeroSuperblock(string device, bool logError = true)
        {
            _hostComponent.ZeroSuperblockAsync(device, logError).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Passes string.Empty as the argument, so callers cannot name a device through this
        /// adapter.
        /// </summary>
        public void Partprobe()
        {
            _hostComponent.PartprobeAsync(string.Empty).GetAwaiter().GetResult();
        }

        public void WipeFS(string partition, bool logError = true)
        {
            _hostComponent.WipeFSAsync(partition, logError).GetAwaiter().GetResult();
        }

        public void SetVolSize(long megaBytes, string volume, bool logError = true)
        {
            _hostComponent.SetVolSizeAsync(megaBytes, volume, logError).GetAwaiter().GetResult();
        }

        public void GrowFS(string device)
        {
            _hostComponent.GrowFSAsync(device).GetAwaiter().GetResult();
        }

        public void RescanPhysicalDisks()
        {
            _hostComponent.RescanPhysicalDisksAsync().GetAwaiter().GetResult();
        }

        public void ManageMdadmDisk(string poolName, string operation, string device)
        {
            _hostComponent.ManageMdadmDiskAsync(poolName, operation, device).GetAwaiter().GetResult();
        }

        public void ReplaceZfsDisk(string poolName, string diskId, string diskByPartitionUuid)
        {
           _hostComponent.ReplaceZfsDiskAsync(poolName, diskId, diskByPartitionUuid).GetAwaiter().GetResult();
        }

        public void DetachZfsDisk(string poolName, string diskPartitionUuid)
        {
            _hostComponent.DetachZfsDiskAsync(poolName, diskPartitionUuid).GetAwaiter().GetResult();
        }
    }
}
