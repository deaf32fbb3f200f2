/*
 * Reads this node's storage by parsing the text and JSON output of the host component: block
 * devices, the MD array scan and each array's detail, zpool status and list, lvs and pvs reports,
 * the zvol list and mount owners. From these it builds disks, pools and volumes. Each change first
 * refreshes this state so its checks see the current host, then runs a host command through
 * RunAsync, which refreshes again on success and turns a ShellCommandException into a failed
 * result. Pool creation and deletion also update the pool persist provider. The virtual disk and
 * SPDK members throw InvalidOperationException.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DataProviders;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.ApplianceConfiguration;
using LanroLia.Storage.Management.HostComponent;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Pools;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Utils.Linux;
using MiveRel.Service.Client.Common.Types;
using NLog;

namespace LanroLia.Storage.Management.Storage.Host
{
    /// <summary>
    /// The host storage of this node: MD RAID and ZFS pools made of its physical disks, and LVM volumes (on MD
    /// pools) or ZFS volumes on them, all through the host component. Pools are named by the host component with a
    /// number no other pool has (md1, zfs2, ...), which is the pool's id; a volume's id is the number in its
    /// name (v3_data). Virtual disks and SPDK belong to the storage service and the NVMe-oF engine.
    /// </summary>
    internal class HostStorage : IHostStorage
    {
        /// <summary>
        /// The message carried by the exception that NotAttached builds.
        /// </summary>
        private const string VirtualDisksNotAttached = "Virtual disks and SPDK are served by the storage service engine, which is not attached to the host storage.";
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IHostComponent _hostComponent;
        private readonly IHostComponentAdapter _hostComponentAdapter;
        private readonly string _nodeId;
        private readonly string _mountPointBasePath;
        private readonly IPoolPersistProvider _poolPersistProvider;

        public HostStorage(IHostComponent hostComponent, string nodeId, string mountPointBasePath, IPoolPersistProvider poolPersistProvider)
        {
            _poolPersistProvider = poolPersistProvider;
            _hostComponent = hostComponent;
            // The adapter wraps the same host component and is used only to list block devices.
            _hostComponentAdapter = new LocalHostComponentAdapter(hostComponent);
            _nodeId = nodeId;
            _mountPointBasePath = mountPointBasePath;
        }

        public IHostComponent HostComponent => _hostComponent;
        public bool NeedReboot => _hostComponent.NeedReboot;
        /// <summary>
        /// These lists stay empty until the first UpdateStorageInfoAsync replaces them.
        /// </summary>
        public List<StorageHostPhysicalDisk> PhysicalDisks { get; private set; } = new List<StorageHostPhysicalDisk>();
        public List<HostStoragePool> Pools { get; private set; } = new List<HostStoragePool>();
        public List<StorageVolume> Volumes { get; private set; } = new List<StorageVolume>();
        public List<LvDetails> Lvs { get; private set; } = new List<LvDetails>();
        public List<PvDetails> Pvs { get; private set; } = new List<PvDetails>();
        public List<StorageVirtualVolume> VirtualVolumes { get; } = new List<StorageVirtualVolume>();

        /// <summary>
        /// Pool ids are the digits at the end of the pool name, compared as strings, so "1" matches
        /// md1 but "01" matches nothing.
        /// </summary>
        public HostStoragePool GetPoolById(string id) => Pools.FirstOrDefault(p => p.Id == id);
        public HostStoragePool GetPoolByName(string name) => Pools.FirstOrDefault(p => p.Name == name);

        /// <summary>
        /// Reads the host's storage. lsblk names a logical volume by its device-mapper path and a ZFS volume by the
        /// block device (zdN, listed as a disk of its own) that its /dev/zvol link stands for, which FindZVolAsync
        /// gives beside each volume; a volume's mount point and owner are those of that device.
        /// </summary>
        public async Task UpdateStorageInfoAsync()
        {
            // Each non-empty zvol line is split on tabs: field 0 is pool/volume, field 1 is the
            // size and field 2 is the device path compared with lsblk paths.
            List<string[]> zvols = (await _hostComponent.FindZVolAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('\t')).ToList();
            List<BlockDevice> blockDevices = _hostComponentAdapter.GetPhysicalDisk().Devices;
            // Physical disks are the devices of type disk that are not a zvol's device. The
            // unfiltered blockDevices list is kept for finding mount points.
            List<BlockDevice> devices = blockDevices.Where(d => d.Type == "disk" && !zvols.Any(z => z[2] == d.Path)).ToList();
            var pools = new List<HostStoragePool>();
            // Matches each ARRAY /dev/mdN line at the start of a line; the captured mdN is both
            // the pool name and, through its digits, the pool id.
            foreach (Match array in Regex.Matches(await _hostComponent.GetMDPoolAsync(), @"^ARRAY /dev/(md\d+)", RegexOptions.Multiline))
            {
                string detail = await _hostComponent.GetMdadmDetailAsync(array.Groups[1].Value);
                // For example, "Raid Level : raid10" gives "10". A level without digits gives an
                // empty string to MdPoolType.
                string level = Regex.Match(detail, @"Raid Level : raid(\d+)").Groups[1].Value;
                // The array size is read in KiB and converted to bytes, for example 1046528 × 1024
                // = 1071644672. A detail without an Array Size line makes long.Parse throw and the
                // refresh fail.
                long size = long.Parse(Regex.Match(detail, @"Array Size : (\d+)").Groups[1].Value) * 1024;
                // Members are the "active sync /dev/X" devices and spares the "spare /dev/X"
                // devices; a device shown in any other state is in neither list.
                pools.Add(NewPool(array.Groups[1].Value, StorageType.MD, PoolLayouts.MdPoolType(level), size,
                    Regex.Matches(detail, @"active sync\s+/dev/(\S+)").Select(m => m.Groups[1].Value),
                    Regex.Matches(detail, @"spare\s+/dev/(\S+)").Select(m => m.Groups[1].Value)));
            }
            string zpoolStatus = await _hostComponent.GetZpoolStatusAsync();
            // Each tab-split zpool list line gives the name in field 0, the size in field 1 and
            // the free space in field 3.
            foreach (string line in (await _hostComponent.GetZFSpoolsAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = line.Split('\t');
                // The pool's block of zpool status is the chunk after "pool: " that begins with
                // its name and a newline; with no such chunk the config is empty.
                string config = zpoolStatus.Split("pool: ").FirstOrDefault(p => p.StartsWith(fields[0] + "\n")) ?? string.Empty;
                // The text before the tab-prefixed "spares" header holds the data vdevs, and the
                // text after it holds the spares.
                string[] sections = config.Split("\tspares");
                // A disk belongs to the text when a line starts with a tab, whitespace, the disk's
                // name and whitespace. Only names of the filtered physical disks are tried.
                Func<string, IEnumerable<string>> disksIn = text => devices.Where(d => Regex.IsMatch(text, $@"^\t\s+{d.Name}\s", RegexOptions.Multiline)).Select(d => d.Name);
                // The layout is the first mirror-N or raidzN-N vdev line. A pool of plain disks
                // matches neither, so ZfsPoolType gets an empty string.
                HostStoragePool pool = NewPool(fields[0], StorageType.ZFS, PoolLayouts.ZfsPoolType(Regex.Match(config, @"^\t  (mirror|raidz\d?)-", RegexOptions.Multiline).Groups[1].Value),
                    long.Parse(fields[1]), disksIn(sections[0]), sections.Length > 1 ? disksIn(sections[1]) : Enumerable.Empty<string>());
                // ZFS free space comes from zpool list. An MD pool instead keeps its full size as
                // free space, less the LV sizes that AddVolume subtracts.
                pool.FreeSpace = long.Parse(fields[3]);
                pools.Add(pool);
            }

            // Keeps only the LV and VG names; the same report is requested again below to build
            // the volumes.
            Lvs = ((JArray)JObject.Parse(await _hostComponent.GetLvsAsync())["report"][0]["lv"]).ToObject<List<JObject>>()
                .Select(lv => new LvDetails { LvName = (string)lv["lv_name"], VgName = (string)lv["vg_name"] }).ToList();
            Pvs = ((JArray)JObject.Parse(await _hostComponent.GetPvsAsync())["report"][0]["pv"]).ToObject<List<JObject>>()
                .Select(pv => new PvDetails { PvName = (string)pv["pv_name"], VgName = (string)pv["vg_name"] }).ToList();
            var volumes = new List<StorageVolume>();
            // The LV size is parsed after its trailing B is dropped, for example "10737418240B"
            // gives 10737418240.
            foreach (JObject lv in ((JArray)JObject.Parse(await _hostComponent.GetLvsAsync())["report"][0]["lv"]).Cast<JObject>())
                AddVolume(volumes, pools, blockDevices, (string)lv["vg_name"], (string)lv["lv_name"], long.Parse(((string)lv["lv_size"]).TrimEnd('B')), (string)lv["lv_dm_path"], false);
            // For example, "tank/v2_data" gives group tank and name v2_data. These are marked
            // zvols, so they do not reduce the pool's free space.
            foreach (string[] zvol in zvols)
                AddVolume(volumes, pools, blockDevices, zvol[0].Split('/')[0], zvol[0].Split('/')[1], long.Parse(zvol[1]), zvol[2], true);
            // Owner lines have the form "mountpoint owner". The space after the mount point keeps
            // /mnt/v3 from matching /mnt/v3_data, and the rest of the line is the user.
            string[] owners = (await _hostComponent.GetVolumesOwnerAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries);
            foreach (StorageVolume volume in volumes.Where(v => v.MountPoint != null))
                volume.User = owners.FirstOrDefault(o => o.StartsWith(volume.MountPoint + " "))?.Substring(volume.MountPoint.Length + 1);

            // Disks are built after the pools so each disk can be tied to the pool that lists it.
            PhysicalDisks = devices.Select(d => NewDisk(d, pools)).ToList();
            Pools = pools;
            Volumes = volumes;
        }

        /// <summary>
        /// The id is the trailing digits of the name (md1 gives "1", zfs2 gives "2"), and a name
        /// without trailing digits gives an empty id. Free space starts at the usable size.
        /// </summary>
        private HostStoragePool NewPool(string name, StorageType type, PoolType poolType, long usable, IEnumerable<string> disks, IEnumerable<string> spares)
        {
            return new HostStoragePool
            {
                Id = Regex.Match(name, @"\d+$").Value, Name = name, FriendlyName = name, Node = _nodeId, Type = type, PoolType = poolType,
                UsableCapacity = usable, FreeSpace = usable, NumberOfGroups = 1,
                Disks = disks.Select(d => new ApplianceStoragePoolDisk { DiskId = d, Name = d }).ToList(),
                HotSpareDisks = spares.Select(d => new ApplianceStoragePoolDisk { DiskId = d, Name = d }).ToList()
            };
        }

        /// <summary>
        /// A volume whose group is not one of the parsed pools is skipped, for example an LV on a
        /// volume group outside these pools.
        /// </summary>
        private void AddVolume(List<StorageVolume> volumes, List<HostStoragePool> pools, List<BlockDevice> devices, string group, string name, long size, string device, bool isZVol)
        {
            HostStoragePool pool = pools.FirstOrDefault(p => p.Name == group);
            if (pool == null)
                return;
            // Only LVs take space from the pool's free space.
            pool.FreeSpace -= isZVol ? 0 : size;
            pool.HasVolumes = true;
            // Searches the whole device tree, because the mounted device can be a child of a
            // listed device; the first match with a mount point wins.
            string mountPoint = Flatten(devices).FirstOrDefault(d => d.Path == device && d.Mountpoint != null)?.Mountpoint;
            // For example, "v3_data" gives Id "3" and VolumeName "data". A name without the v<N>_
            // prefix gives an empty Id and keeps the whole name.
            volumes.Add(new StorageVolume
            {
                NodeId = _nodeId, Node = _nodeId, Id = Regex.Match(name, @"^v(\d+)_").Groups[1].Value, VolumeName = Regex.Replace(name, @"^v\d+_", ""),
                VolumeFullName = name, VolumeGroup = group, PoolId = pool.Id, Pool = pool.Name, PoolType = pool.PoolType, SizeBytes = size, FreeSpaceBytes = size,
                IsZVol = isZVol, MountPoint = mountPoint, State = mountPoint == null ? VolumeState.Unmounted : VolumeState.Mounted
            });
        }

        /// <summary>
        /// Depth-first, with each device before its children; null children count as none.
        /// </summary>
        private static IEnumerable<BlockDevice> Flatten(IEnumerable<BlockDevice> devices) =>
            devices.SelectMany(d => new[] { d }.Concat(Flatten(d.Children ?? new List<BlockDevice>())));

        /// <summary>
        /// A disk is used when a pool lists it as a member or spare, or it has a filesystem,
        /// children or a mount point. It is a system disk when it or any of its descendants is
        /// mounted at / or /boot.
        /// </summary>
        private StorageHostPhysicalDisk NewDisk(BlockDevice device, List<HostStoragePool> pools)
        {
            HostStoragePool pool = pools.FirstOrDefault(p => p.Disks.Concat(p.HotSpareDisks).Any(d => d.DiskId == device.Name));
            bool used = pool != null || device.Fstype != null || device.Children?.Count > 0 || device.Mountpoint != null;
            return new StorageHostPhysicalDisk
            {
                Id = device.Name, Name = device.Name, Path = device.Path, SizeBytes = device.SizeBytes, Model = device.Model, Serial = device.Serial,
                FileSystemType = device.Fstype ?? string.Empty, MountPoint = device.Mountpoint, Type = device.Type, BusProtocol = device.Tran,
                Used = used, PoolName = pool?.Name, HotSpare = pool?.HotSpareDisks.Any(d => d.DiskId == device.Name) == true,
                IsSystem = Flatten(new[] { device }).Any(d => d.Mountpoint == "/" || d.Mountpoint == "/boot"),
                State = used ? PhysicalDiskState.InUse : PhysicalDiskState.Ready, NodeId = _nodeId, Children = device.Children
            };
        }

        /// <summary>
        /// RunAsync reads the storage again after the rescan succeeds.
        /// </summary>
        public async Task<DtoOperationResult> RescanPhysicalDisksAsync()
        {
            return await RunAsync(() => _hostComponent.RescanPhysicalDisksAsync());
        }

        /// <summary>
        /// Refreshes first so the checks see current disks. Pool disks and system disks are
        /// refused, while a disk that only has a filesystem or partitions may be wiped.
        /// </summary>
        public async Task<DtoOperationResult> WipeDiskAsync(string disk, ICommandContext cmdContext)
        {
            await UpdateStorageInfoAsync();
            StorageHostPhysicalDisk physicalDisk = PhysicalDisks.FirstOrDefault(d => d.Id == disk);
            if (physicalDisk == null)
                return new DtoOperationResult(false, string.Format(Error.ERR_MSG_DISK_NAME_IS_NOT_EXISTS, disk));
            if (physicalDisk.PoolName != null || physicalDisk.IsSystem)
                return new DtoOperationResult(false, string.Format(Error.ERR_MSG_DISK_NAME_IS_NOT_READY, disk));
            return await RunAsync(() => _hostComponent.WipeFSAsync(physicalDisk.Path));
        }

        /// <summary>
        /// Uses the volumes from the last refresh; gives null for an unknown or unmounted volume.
        /// </summary>
        public string GetVolumeLocation(string volumeId) => Volumes.FirstOrDefault(v => v.Id == volumeId)?.MountPoint;

        public async Task<OperationResult<PoolIdentity, OperationStatusCode>> CreatePoolAsync(CreationPoolParams creationPoolParams, ICommandContext cmdContext)
        {
            await UpdateStorageInfoAsync();
            // Members and spares must all exist and be unused, and the first failing disk's
            // message is returned. The count check runs only when all disks pass and counts
            // members only.
            string error = CheckDisksReady(creationPoolParams.DisksId.Concat(creationPoolParams.HotSpareDisks ?? new List<string>()))
                ?? PoolLayouts.CheckDisksCount(creationPoolParams.PoolType, creationPoolParams.DisksId.Count);
            if (error != null)
                return new OperationResult<PoolIdentity, OperationStatusCode>(false, null, OperationStatusCode.INTERNAL, error);

            // Pool types that do not map to MD go to the ZFS branch.
            bool md = StorageTypeByPoolTypeGetter.StorageTypeByPool(creationPoolParams.PoolType) == StorageType.MD;
            try
            {
                // The host component picks the name from the prefix; Trim drops the trailing
                // newline of its output.
                string name = (await _hostComponent.GeneratePoolNameAsync(md ? "md" : "zfs")).Trim();
                if (md)
                    await _hostComponent.CreateMDPoolAsync(new DtoCreationMDPool { Name = name, Level = PoolLayouts.MdLevel(creationPoolParams.PoolType), Disks = creationPoolParams.DisksId });
                else
                    await _hostComponent.CreateZFSPoolAsync(new CreateZFSPoolParams { Name = name, Level = PoolLayouts.ZfsLevel(creationPoolParams.PoolType), Disks = creationPoolParams.DisksId });
                foreach (string spare in creationPoolParams.HotSpareDisks ?? new List<string>())
                {
                    if (md)
                        await _hostComponent.AddSpareDiskToMdPoolAsync(new HostComponent.Types.AddSpareDiskToMdParams { PoolName = name, Disk = spare });
                    else
                        await _hostComponent.AddSpareDiskToZfsPoolAsync(new HostComponent.Types.AddSpareDiskToZfsParams { PoolName = name, Disk = spare });
                }
                // The persisted disk details come from the refresh made before creation, filtered
                // to the requested members and spares.
                await _poolPersistProvider.AddPool(new DtoPersistStoragePool
                {
                    Name = name,
                    AllDiskWithInfo = PhysicalDisks.Where(d => creationPoolParams.DisksId.Concat(creationPoolParams.HotSpareDisks ?? new List<string>()).Contains(d.Id))
                        .Select(d => new DtoPersistStorageDisk { Id = d.Id, Name = d.Name, Serial = d.Serial, SizeBytes = d.SizeBytes, MediaType = d.MediaType, SlotNumber = d.SlotNumber, PartitionUuid = d.PartitionUuid }).ToList()
                });
                // Refreshes so the new pool is listed and its id can be read by name.
                await UpdateStorageInfoAsync();
                return new OperationResult<PoolIdentity, OperationStatusCode>(true, new PoolIdentity(GetPoolByName(name).Id, name, _nodeId), OperationStatusCode.Success, null);
            }
            catch (ShellCommandException ex)
            {
                _logger.Error($"Failed to create pool: {ex.Message}");
                return new OperationResult<PoolIdentity, OperationStatusCode>(false, null, OperationStatusCode.INTERNAL, ex.Message);
            }
        }

        /// <summary>
        /// Checks disks in the given order and returns the first problem, or null when all pass,
        /// including for an empty list.
        /// </summary>
        private string CheckDisksReady(IEnumerable<string> disks)
        {
            foreach (string disk in disks)
            {
                StorageHostPhysicalDisk physicalDisk = PhysicalDisks.FirstOrDefault(d => d.Id == disk);
                if (physicalDisk == null)
                    return string.Format(Error.ERR_MSG_DISK_NAME_IS_NOT_EXISTS, disk);
                if (physicalDisk.Used)
                    return string.Format(Error.ERR_MSG_DISK_NAME_IS_NOT_READY, disk);
            }
            return null;
        }

        /// <summary>
        /// New disks join an MD pool as members (the array grows) and a ZFS pool as one more vdev of its layout.
        /// </summary>
        public async Task<DtoOperationResult> EditPoolAsync(EditingPoolParams editingPoolParams, ICommandContext cmdContext)
        {
            await UpdateStorageInfoAsync();
            HostStoragePool pool = GetPoolById(editingPoolParams.PoolId);
            if (pool == null)
                return new DtoOperationResult(false, Error.ERR_MSG_POOL_NOT_FOUND);
            // A null disk list is treated as empty, which passes the check.
            List<string> disks = editingPoolParams.NewDisks ?? new List<string>();
            string error = CheckDisksReady(disks);
            if (error != null)
                return new DtoOperationResult(false, error);
            // For MD, the member count becomes current members plus new disks (3 + 1 gives 4), and
            // the disks are passed as space-separated /dev paths. For ZFS, the new disks are added
            // with the pool's current layout level.
            return await RunAsync(() => pool.Type == StorageType.MD
                ? _hostComponent.GrowMdPoolWithDisksAsync(pool.Name, PoolLayouts.MdLevel(pool.PoolType).ToString(), pool.Disks.Count + disks.Count, string.Join(" ", disks.Select(d => "/dev/" + d)))
                : _hostComponent.AddDisksToZFSPoolAsync(pool.Name, PoolLayouts.ZfsLevel(pool.PoolType), disks));
        }

        /// <summary>
        /// Takes the removed disks out of the pool and puts the replacement disks in (in the same order).
        /// </summary>
        public async Task<DtoOperationResult> RebuildPoolAsync(RebuildPoolParams rebuildPoolParams)
        {
            await UpdateStorageInfoAsync();
            HostStoragePool pool = GetPoolById(rebuildPoolParams.PoolId);
            if (pool == null)
                return new DtoOperationResult(false, Error.ERR_MSG_POOL_NOT_FOUND);
            // Only the replacement disks are checked; the disks being removed are not.
            string error = CheckDisksReady(rebuildPoolParams.ReplacementDisks);
            if (error != null)
                return new DtoOperationResult(false, error);
            return await RunAsync(async () =>
            {
                // Pairs disks by index: RemoveDisks[i] with ReplacementDisks[i]. Removals beyond
                // the replacement count have none, and extra replacements are ignored.
                for (int i = 0; i < rebuildPoolParams.RemoveDisks.Count; i++)
                {
                    string removed = rebuildPoolParams.RemoveDisks[i];
                    string replacement = i < rebuildPoolParams.ReplacementDisks.Count ? rebuildPoolParams.ReplacementDisks[i] : null;
                    if (pool.Type == StorageType.ZFS)
                    {
                        // For ZFS, a disk with a replacement is replaced, and one without a
                        // replacement is detached.
                        await (replacement != null ? _hostComponent.ReplaceZfsDiskAsync(pool.Name, removed, replacement) : _hostComponent.DetachZfsDiskAsync(pool.Name, removed));
                        continue;
                    }
                    // For MD, the replacement is added before the old disk is failed and removed,
                    // so the array has a spare to rebuild onto.
                    if (replacement != null)
                        await _hostComponent.ManageMdadmDiskAsync(pool.Name, "add", replacement);
                    await _hostComponent.ManageMdadmDiskAsync(pool.Name, "fail", removed);
                    await _hostComponent.ManageMdadmDiskAsync(pool.Name, "remove", removed);
                }
                // A shell failure partway through stops the loop, and the earlier steps stay done.
                return string.Empty;
            });
        }

        /// <summary>
        /// Reports problems by throwing: ArgumentException for an unknown pool and
        /// InvalidOperationException for a pool with volumes. Shell failures are not caught here.
        /// </summary>
        public async Task<PoolIdentity> DeletePoolAsync(DeletePoolParams deletePoolParams, ICommandContext cmdContext)
        {
            await UpdateStorageInfoAsync();
            HostStoragePool pool = GetPoolById(deletePoolParams.PoolId) ?? throw new ArgumentException(Error.ERR_MSG_POOL_NOT_FOUND);
            // HasVolumes is set only when the refresh finds a volume on the pool.
            if (pool.HasVolumes)
                throw new InvalidOperationException(Error.ERR_MSG_POOL_HAS_VOLUME);
            List<string> disks = pool.Disks.Concat(pool.HotSpareDisks).Select(d => d.Name).ToList();
            if (pool.Type == StorageType.MD)
                await _hostComponent.DeleteMDPoolAsync(new DeleteMDPoolParams { MdPoolFullName = pool.Name, PhysicalDevices = disks });
            else
                await _hostComponent.DeleteZFSPoolAsync(new DeleteZFSPoolParams { ZfsPoolFullName = pool.Name, PhysicalDevices = disks });
            // The persisted pool is removed only after the host deletion returns.
            await _poolPersistProvider.RemovePool(pool.Name);
            await UpdateStorageInfoAsync();
            // The identity comes from the pool read before deletion.
            return new PoolIdentity(pool.Id, pool.Name, _nodeId);
        }

        public async Task<DtoOperationResult> CreateStorageVolumeAsync(CreateStorageVolumeParams createStorageVolumeParams, ICommandContext cmdContext)
        {
            await UpdateStorageInfoAsync();
            HostStoragePool pool = GetPoolById(createStorageVolumeParams.PoolId.ToString());
            if (pool == null)
                return new DtoOperationResult(false, Error.ERR_MSG_POOL_NOT_FOUND);
            // The size is a byte count given as text. Zero, a negative size or more than the
            // pool's free space is refused.
            long size = long.Parse(createStorageVolumeParams.Size);
            if (size <= 0 || size > pool.FreeSpace)
                return new DtoOperationResult(false, Error.ERR_MSG_POOL_NOT_ENOUGH_FREE_DISK_SPACE);
            // A positive VolId is used as given; otherwise the highest existing id + 1 is used, so
            // ids 1 and 3 give 4 and no volumes give 1. int.Parse needs every listed volume id to
            // be numeric.
            int id = createStorageVolumeParams.VolId > 0 ? createStorageVolumeParams.VolId : Volumes.Select(v => int.Parse(v.Id)).DefaultIfEmpty(0).Max() + 1;
            // The name "v<id>_<name>" is the form that AddVolume parses back into Id and
            // VolumeName. The filesystem is always xfs, and the device is /dev plus the pool name.
            var volumeParams = new CreateVolumeParams
            {
                ID = id, Name = $"v{id}_{createStorageVolumeParams.VolName}", FsType = "xfs", Size = createStorageVolumeParams.Size,
                VolumeType = createStorageVolumeParams.VolumeType, Device = "/dev/" + pool.Name, Group = pool.Name,
                EnableGrowFS = createStorageVolumeParams.EnableGrowFS, EnableThinProvisioning = createStorageVolumeParams.EnableThinProvisioning
            };
            // A ZFS pool gets a zvol; an MD pool gets an LVM volume.
            return await RunAsync(() => pool.Type == StorageType.ZFS ? _hostComponent.CreateZVolVolumeAsync(volumeParams) : _hostComponent.CreateStorageVolumeAsync(volumeParams));
        }

        public async Task<DtoOperationResult> EditStorageVolumeAsync(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext)
        {
            await UpdateStorageInfoAsync();
            StorageVolume volume = Volumes.FirstOrDefault(v => v.Id == editStorageVolumeParams.VolumeId);
            if (volume == null)
                return new DtoOperationResult(false, Error.ERR_MSG_VOLUME_NOT_FOUND);
            // Only growth is allowed; an equal or smaller size is refused.
            if (editStorageVolumeParams.NewSizeBytes <= volume.SizeBytes)
                return new DtoOperationResult(false, Error.ERR_MSG_NEW_VOLUME_SIZE_SMALLER_THEN_ACTUAL);
            // Only LV growth is checked against the pool's free space; zvol growth is not checked
            // here.
            if (!volume.IsZVol && editStorageVolumeParams.NewSizeBytes - volume.SizeBytes > GetPoolById(volume.PoolId).FreeSpace)
                return new DtoOperationResult(false, Error.ERR_MSG_POOL_NOT_ENOUGH_FREE_DISK_SPACE);
            // A zvol size is passed in MiB by integer division, so 21474836480 bytes gives 20480
            // and any remainder below a MiB is dropped. An LV gets its device path, the byte count
            // and whether it is mounted.
            return await RunAsync(() => volume.IsZVol
                ? _hostComponent.SetVolSizeAsync(editStorageVolumeParams.NewSizeBytes / (1024 * 1024), $"{volume.VolumeGroup}/{volume.VolumeFullName}")
                : _hostComponent.EditStorageVolumeAsync($"/dev/{volume.VolumeGroup}/{volume.VolumeFullName}", editStorageVolumeParams.NewSizeBytes.ToString(), volume.MountPoint != null));
        }

        public async Task<DtoOperationResult> DeleteStorageVolumeAsync(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext)
        {
            await UpdateStorageInfoAsync();
            StorageVolume volume = Volumes.FirstOrDefault(v => v.Id == deleteStorageVolumeParams.VolumeId.ToString());
            if (volume == null)
                return new DtoOperationResult(false, Error.ERR_MSG_VOLUME_NOT_FOUND);
            // A zvol is passed as pool/volume with no group or device, and an LV by name, group
            // and /dev/group. Both use the mount path under the base path.
            return await RunAsync(() => volume.IsZVol
                ? _hostComponent.DeleteStorageVolumeAsync($"{volume.VolumeGroup}/{volume.VolumeFullName}", null, null, $"{_mountPointBasePath}/{volume.VolumeFullName}")
                : _hostComponent.DeleteStorageVolumeAsync(volume.VolumeFullName, volume.VolumeGroup, "/dev/" + volume.VolumeGroup, $"{_mountPointBasePath}/{volume.VolumeFullName}"));
        }

        /// <summary>
        /// Uses the volumes from the last refresh without refreshing, and requires the volume to be
        /// mounted.
        /// </summary>
        public async Task<string[]> GetStorageVolumesFoldersAsync(string volumeId)
        {
            string location = GetVolumeLocation(volumeId) ?? throw new ArgumentException(Error.ERR_MSG_VOLUME_NOT_MOUNT);
            return (await _hostComponent.GetVolumeSubfoldersAsync(location)).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Runs a host change, reads the storage again and reports the tool's error as a failed result.
        /// </summary>
        private async Task<DtoOperationResult> RunAsync(Func<Task<string>> change)
        {
            try
            {
                // The storage is read again only after a successful change; a failed one returns
                // without refreshing.
                string output = await change();
                await UpdateStorageInfoAsync();
                // Trims the tool output; null output stays null.
                return new DtoOperationResult(true, output?.Trim());
            }
            catch (ShellCommandException ex)
            {
                _logger.Error(ex.Message);
                return new DtoOperationResult(false, ex.Message);
            }
        }

        /// <summary>
        /// These members are expression-bodied rather than async, so calling them throws at once
        /// instead of returning a faulted Task.
        /// </summary>
        public Task<MiverelOperationResult> DeleteVirtualVolumeAsync(string nodeId, VirtualVolumeDeleteParams deleteParams, ICommandContext context) => throw NotAttached();
        public Task<StorageVirtualVolume> CreateSimpleVirtualDiskAsync(string nodeId, HAVirtualDiskCreationParams createParams, ICommandContext context) => throw NotAttached();
        public Task<StorageVirtualVolume> CreateHaVirtualDiskAsync(HAVirtualDiskCreationParams createParams, List<MiverelStorageNodeParam> targetNodes, ICommandContext context) => throw NotAttached();
        public Task<StorageVirtualVolume> CreateSimpleNvmfVirtualDiskAsync(NvmfVirtualVolumeCreationParams creationParams, ICommandContext context) => throw NotAttached();
        public Task<StorageVirtualVolume> CreateHaNvmfVirtualDisk(HaNvmfVirtualVolumeCreationParams creationParams, ICommandContext context) => throw NotAttached();
        public Task<StorageVirtualVolume> CreateHaPartnerDeviceAsync(NvmfHaDeviceCreationParams haDeviceParams, ICommandContext context) => throw NotAttached();
        public Task RemoveHaNvmfPartnerDeviceAsync(NvmfHaPartnerDeletionParams partnerDeletionParams, ICommandContext context) => throw NotAttached();
        public Task ChangeNvmfHaCommunicationChannelsAsync(HaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context) => throw NotAttached();
        public Task ChangePartnerHaChannelsAsync(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig) => throw NotAttached();
        public Task<SpdkSettings> GetSpdkSettings() => throw NotAttached();
        public Task<SpdkSettings> ChangeSpdkSettingsAsync(SpdkSettings settings) => throw NotAttached();
        public Task PrepareSpdkEnvironmentAsync() => throw NotAttached();
        /// <summary>
        /// The version is always "1", and the pools come from the persist provider, not from the
        /// host.
        /// </summary>
        public async Task<DtoApplianceConfiguration> GetApplianceConfiguration() =>
            new DtoApplianceConfiguration { Version = "1", Pools = (await _poolPersistProvider.GetPoolsAsync()).ToList() };

        /// <summary>
        /// The pools of the configuration that this node does not hold yet become its own pools.
        /// </summary>
        public void ImportApplianceConfiguration(DtoApplianceConfiguration configuration)
        {
            // Blocks on the async provider calls. The known names are read once, so two
            // configuration pools with the same new name are both added.
            var known = _poolPersistProvider.GetPoolsAsync().GetAwaiter().GetResult().Select(p => p.Name).ToList();
            foreach (var pool in configuration.Pools.Where(p => !known.Contains(p.Name)))
                _poolPersistProvider.AddPool(pool).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Every virtual disk and SPDK member throws this same exception.
        /// </summary>
        private static InvalidOperationException NotAttached() => new InvalidOperationException(VirtualDisksNotAttached);
    }
}
