/*
 * Carries out storage work on this host by building bash command lines and running them through
 * one helper, RunAsync. RunAsync returns standard output on exit code 0 and otherwise logs and
 * throws. Most methods are a single command. The composite ones (pool deletion, volume creation,
 * name generation) chain awaited calls, and any one that throws stops the rest. Device arguments
 * go through Dev, so bare names such as sdb and full /dev paths are both accepted. Volumes are
 * mounted under the base path given at construction, which mount point naming and owner listing
 * also read.
 */
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.HostComponent.Types;
using LanroLia.Utils.Linux;
using NLog;
using CreateVolumeParams = LanroLia.Storage.Management.DTO.CreateVolumeParams;
using CreateZFSPoolParams = LanroLia.Storage.Management.DTO.CreateZFSPoolParams;
using DeleteMDPoolParams = LanroLia.Storage.Management.DTO.DeleteMDPoolParams;
using DeleteZFSPoolParams = LanroLia.Storage.Management.DTO.DeleteZFSPoolParams;

namespace LanroLia.Storage.Management.HostComponent;

/// <summary>
/// The host component of this node: runs the host's storage tools through bash and hands back their output. A
/// tool that exits with an error throws ShellCommandFailedException carrying the tool's message.
/// </summary>
internal class LocalHostComponent : IHostComponent
{
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Root folder for volume mount points; FormatAndMountAsync, GenerateMountPointNameAsync
    /// callers and GetVolumesOwnerAsync build paths from it.
    /// </summary>
    private readonly string _mountPointBasePath;

    public LocalHostComponent(string mountPointBasePath)
    {
        _mountPointBasePath = mountPointBasePath;
    }

    public bool NeedReboot { get; private set; }

    private static async Task<string> RunAsync(string command, bool logError = true)
    {
        ShellCommand result = await BashToShellAdapter.ExecuteBashCommandErrorCheckAsync(command);
        if (result.ExitCode == 0)
            return result.Output;
        // With logError false a failure is not logged but still throws, so callers that probe a
        // device can catch it quietly.
        if (logError)
            _logger.Error($"Command '{command}' failed [Exit code: {result.ExitCode}, Error: '{result.Error}']");
        // The message joins standard error and standard output, trimmed. Commands ending in "||
        // true" exit 0 and so never reach this throw.
        throw new ShellCommandFailedException(result, (result.Error + result.Output).Trim());
    }

    /// <summary>
    /// Only the /dev/ prefix is checked: "sdb" becomes "/dev/sdb" and "/dev/sdb" stays as it is.
    /// </summary>
    private static string Dev(string device) => device.StartsWith("/dev/") ? device : "/dev/" + device;

    /// <summary>
    /// The three commands run one after another. The DMI reads end in "|| true", so a host without
    /// those files gives an empty model and vendor instead of throwing.
    /// </summary>
    public async Task<HardwareInfo> GetHardwareInfo() => new HardwareInfo
    {
        CPUNum = Environment.ProcessorCount,
        CPUArchitecture = (await RunAsync("uname -m")).Trim(),
        MachineModel = (await RunAsync("cat /sys/class/dmi/id/product_name 2>/dev/null || true")).Trim(),
        Manufacturer = (await RunAsync("cat /sys/class/dmi/id/sys_vendor 2>/dev/null || true")).Trim()
    };

    /// <summary>
    /// Removes any existing RSA key pair in the user's home .ssh, creates a new one without a
    /// passphrase, gives the folder to the user and returns the new public key text. The home comes
    /// from getent, so the user must exist.
    /// </summary>
    public Task<string> GenerateSSHPublicKeyAsync(string username) =>
        RunAsync($"h=$(getent passwd {username} | cut -d: -f6) && mkdir -p $h/.ssh && rm -f $h/.ssh/id_rsa $h/.ssh/id_rsa.pub && ssh-keygen -q -t rsa -N '' -f $h/.ssh/id_rsa && chown -R {username} $h/.ssh && cat $h/.ssh/id_rsa.pub");
    public Task<string> GetSSHPublicKeyAsync(string username) => RunAsync($"cat $(getent passwd {username} | cut -d: -f6)/.ssh/id_rsa.pub");
    /// <summary>
    /// The key is appended with &gt;&gt;, so saving the same key twice leaves two lines in
    /// authorized_keys.
    /// </summary>
    public Task SaveSSHPublicKeyAsync(string username, string sshPublicKey) =>
        RunAsync($"h=$(getent passwd {username} | cut -d: -f6) && mkdir -p $h/.ssh && echo '{sshPublicKey}' >> $h/.ssh/authorized_keys && chown -R {username} $h/.ssh");
    /// <summary>
    /// Keeps every line that does not contain the key as a fixed string, going through a temporary
    /// file. The statements are joined with ";", so only the final mv sets the exit code. Removing
    /// the only line makes grep exit 1 without failing the call, and a missing file is left alone.
    /// </summary>
    public Task DeleteSSHPublicKeyAsync(string username, string sshPublicKey) =>
        RunAsync($"f=$(getent passwd {username} | cut -d: -f6)/.ssh/authorized_keys; [ ! -f $f ] || grep -vF '{sshPublicKey}' $f > $f.tmp; [ ! -f $f ] || mv $f.tmp $f");
    /// <summary>
    /// lsof -t gives the ids of processes with files open under the folder, ps turns them into user
    /// names and sort -u drops duplicates. A failure yields an empty array rather than an
    /// exception.
    /// </summary>
    public async Task<string[]> GetLoggedUsersInDirectoryAsync(string directoryPath) =>
        (await RunAsync($"lsof -t +D '{directoryPath}' 2>/dev/null | xargs -r ps -o user= -p | sort -u || true")).Split('\n', StringSplitOptions.RemoveEmptyEntries);

    public Task<string> GetPhysicalDiskAsync() => RunAsync("lsblk -J -b -o NAME,KNAME,MAJ:MIN,FSTYPE,PATH,MOUNTPOINT,LABEL,UUID,RO,RM,MODEL,SERIAL,SIZE,STATE,OWNER,GROUP,MODE,HCTL,TYPE,TRAN,ROTA,PARTUUID");
    public Task<string> GetNVMeDiskAsync() => RunAsync("nvme list -o json");
    /// <summary>
    /// Each matching line is cut to its last two fields, a token ending in a namespace name such as
    /// nvme0n1 and the lowercase word after it, and prefixed with "- - ". No match gives empty
    /// output.
    /// </summary>
    public Task<string> GetNVMeStateAsync() => RunAsync("nvme list-subsys 2>/dev/null | grep -o '[^ ]*nvme[0-9]*n[0-9]* [a-z]*$' | sed 's/^/- - /' || true");
    public Task<string> GetMDPoolAsync() => RunAsync("mdadm --detail --scan");
    public Task<string> GetMDPoolStatisticsAsync() => RunAsync("cat /proc/mdstat 2>/dev/null || true");
    public Task<string> GetHardwareStorageDiskAsync() => RunAsync("perccli64 /call/eall/sall show J");
    public Task<string> GetSCSIDevicesAsync() => RunAsync("lsscsi");
    public Task<string> GetZFSpoolsAsync() => RunAsync("zpool list -H -p -o name,size,alloc,free,health");
    public Task<string> GetZpoolStatusAsync() => RunAsync("zpool status");
    /// <summary>
    /// A line for each ZFS volume: its name, its size and the block device its /dev/zvol link stands for, tab-separated.
    /// </summary>
    public Task<string> FindZVolAsync() => RunAsync("set -o pipefail; zfs list -H -p -o name,volsize -t volume | while read -r name size; do " +
        "printf '%s\\t%s\\t%s\\n' \"$name\" \"$size\" \"$(lsblk -n -d -o PATH /dev/zvol/$name)\"; done");
    public Task<string> GetLvsAsync() => RunAsync("lvs --reportformat json --units b --nosuffix -o lv_name,vg_name,lv_size,lv_path,lv_dm_path");
    /// <summary>
    /// Without --nosuffix the byte sizes here keep their unit letter, unlike in GetLvsAsync.
    /// </summary>
    public Task<string> GetPvsAsync() => RunAsync("pvs --reportformat json --units b -o pv_name,vg_name,pv_size");
    public Task<string> ActivateLogicalVolumeAsync(string logicalVolume) => RunAsync($"lvchange -ay {logicalVolume}");
    /// <summary>
    /// One "path user" line per entry directly under the base path. If the folder is empty or
    /// missing, the glob stays literal, stat fails and "|| true" returns empty output.
    /// </summary>
    public Task<string> GetVolumesOwnerAsync() => RunAsync($"stat -c '%n %U' {_mountPointBasePath}/* 2>/dev/null || true");
    public Task<string> GetPerccliInfoAsync() => RunAsync("perccli64 /call show all J");
    public Task<string> GetVolumeSubfoldersAsync(string path) => RunAsync($"find '{path}' -mindepth 1 -maxdepth 1 -type d");
    public Task<string> GetOpenCASCacheDevicesAsync() => RunAsync("casadm -L -o csv");
    public Task<string> GetVsanFileLimits() => RunAsync("ulimit -n");
    /// <summary>
    /// Always controller 0, and the level is appended to "r", so level 5 gives r5.
    /// </summary>
    public Task<string> CreateHardwarePoolAsync(DtoCreationPool creationHardwarePool) =>
        RunAsync($"perccli64 /c0 add vd r{creationHardwarePool.Level} name={creationHardwarePool.Name}");
    public Task<string> ExtendHardwarePoolAsync(string device, string mountPoint) => RunAsync($"xfs_growfs {mountPoint}");

    /// <summary>
    /// The member count is the number of disks given. Name md1, level 1 and disks sdb, sdc give
    /// "mdadm --create /dev/md1 --run --level=1 --raid-devices=2 /dev/sdb /dev/sdc".
    /// </summary>
    public Task<string> CreateMDPoolAsync(DtoCreationMDPool creationPool) =>
        RunAsync($"mdadm --create {Dev(creationPool.Name)} --run --level={creationPool.Level} --raid-devices={creationPool.Disks.Count} {string.Join(" ", creationPool.Disks.Select(Dev))}");

    /// <summary>
    /// Each group counts as two devices, so 3 groups asks for 6 raid devices.
    /// </summary>
    public Task<string> EditMD10PoolAsync(string device, int numberOfGroups) => RunAsync($"mdadm --grow {Dev(device)} --raid-devices={numberOfGroups * 2}");

    /// <summary>
    /// Options and level go into the line as given; -f lets zpool use disks that look in use.
    /// </summary>
    public Task<string> CreateZFSPoolAsync(CreateZFSPoolParams createZFSPoolParams) =>
        RunAsync($"zpool create -f {createZFSPoolParams.Options} {createZFSPoolParams.Name} {createZFSPoolParams.Level} {string.Join(" ", createZFSPoolParams.Disks.Select(Dev))}");

    public Task<string> DeleteHardwarePoolAsync(DeleteHardwarePoolParams deleteHardwarePoolParams) =>
        RunAsync($"perccli64 /c0/v{deleteHardwarePoolParams.VirtualDisk} del force");

    /// <summary>
    /// The array is stopped first to release its members. Then each member in turn has its md
    /// superblock zeroed and its signatures wiped, and all outputs are concatenated. A null device
    /// list only stops the array. A failure on one device throws and leaves the later ones
    /// untouched.
    /// </summary>
    public async Task<string> DeleteMDPoolAsync(DeleteMDPoolParams deleteMDPoolParams)
    {
        string output = await RunAsync($"mdadm --stop {Dev(deleteMDPoolParams.MdPoolFullName)}");
        foreach (string device in deleteMDPoolParams.PhysicalDevices ?? new List<string>())
            output += await ZeroSuperblockAsync(device) + await WipeFSAsync(device);
        return output;
    }

    public Task<string> DeleteMD0PoolAsync(DeleteMDPoolParams deleteMDPoolParams) => DeleteMDPoolAsync(deleteMDPoolParams);

    /// <summary>
    /// The pool is destroyed, then each listed device is wiped; the first failure throws and stops
    /// the chain.
    /// </summary>
    public async Task<string> DeleteZFSPoolAsync(DeleteZFSPoolParams deleteZFSPoolParams)
    {
        string output = await RunAsync($"zpool destroy -f {deleteZFSPoolParams.ZfsPoolFullName}");
        foreach (string device in deleteZFSPoolParams.PhysicalDevices ?? new List<string>())
            output += await WipeFSAsync(device);
        return output;
    }

    public Task<string> DeleteZVolAsync(DeleteZFSPoolParams deleteZFSPoolParams) => RunAsync($"zfs destroy {deleteZFSPoolParams.ZfsPoolFullName}");
    /// <summary>
    /// For a big device blkdiscard discards every block, and wipefs runs only if the discard fails.
    /// Otherwise only signatures are removed.
    /// </summary>
    public Task<string> ClearDeviceAsync(string deviceName, bool bigDevice = false) =>
        RunAsync(bigDevice ? $"blkdiscard -f {Dev(deviceName)} || wipefs -a {Dev(deviceName)}" : $"wipefs -a {Dev(deviceName)}");
    public Task<string> AddSpareDiskToZfsPoolAsync(AddSpareDiskToZfsParams addSpareDiskToZfsParams) =>
        RunAsync($"zpool add -f {addSpareDiskToZfsParams.PoolName} spare {Dev(addSpareDiskToZfsParams.Disk)}");
    public Task<string> AddDisksToZFSPoolAsync(string poolName, string poolType, List<string> disks) =>
        RunAsync($"zpool add -f {poolName} {poolType} {string.Join(" ", disks.Select(Dev))}");
    public Task<string> AddSpareDiskToMdPoolAsync(AddSpareDiskToMdParams addSpareDiskToMdParams) =>
        RunAsync($"mdadm --manage {Dev(addSpareDiskToMdParams.PoolName)} --add {Dev(addSpareDiskToMdParams.Disk)}");
    public Task<string> GrowMdPoolAsync(string poolName, int deviceCount) => RunAsync($"mdadm --grow {Dev(poolName)} --raid-devices={deviceCount}");
    /// <summary>
    /// The disks string goes into the add command as given, without Dev. The grow runs only after
    /// the add has succeeded, since a failed add throws.
    /// </summary>
    public async Task<string> GrowMdPoolWithDisksAsync(string poolName, string raidLevel, int deviceCount, string disks)
    {
        await RunAsync($"mdadm --manage {Dev(poolName)} --add {disks}");
        return await RunAsync($"mdadm --grow {Dev(poolName)} --level={raidLevel} --raid-devices={deviceCount}");
    }
    public Task<string> CreatePartitionAsync(string deviceName) => RunAsync($"parted -s {Dev(deviceName)} mklabel gpt mkpart primary 0% 100%");
    /// <summary>
    /// disks is passed through unchanged, so it must already hold full device paths or names mdadm
    /// accepts.
    /// </summary>
    public Task<string> CreateSubPoolAsync(string poolFullName, string level, int raidDeviceCount, string disks) =>
        RunAsync($"mdadm --create {Dev(poolFullName)} --run --level={level} --raid-devices={raidDeviceCount} {disks}");
    /// <summary>
    /// &amp;&amp; makes the grow run only when adding the sub-pool succeeded.
    /// </summary>
    public Task<string> AddSubPoolAsync(string poolFullName, string level, int raidDeviceCount, string subPoolFullName) =>
        RunAsync($"mdadm --manage {Dev(poolFullName)} --add {Dev(subPoolFullName)} && mdadm --grow {Dev(poolFullName)} --level={level} --raid-devices={raidDeviceCount}");
    /// <summary>
    /// Mount points from mount output whose path starts with mountTarget are unmounted deepest
    /// first, because the reverse sort puts /a/b before /a, and their folders are removed. The
    /// final true makes the call succeed even if an unmount fails.
    /// </summary>
    public Task<string> UmountAndRemoveAllByTargetAsync(string mountTarget) =>
        RunAsync($"for m in $(mount | awk '$3 ~ \"^{mountTarget}\" {{print $3}}' | sort -r); do umount $m && rmdir $m 2>/dev/null; done; true");
    public Task<string> StopPoolAsync(string poolFullName) => RunAsync($"mdadm --stop {Dev(poolFullName)}");
    public Task<string> ZeroSuperblockAsync(string device, bool logError = true) => RunAsync($"mdadm --zero-superblock {Dev(device)}", logError);
    public Task<string> PartprobeAsync(string device) => RunAsync($"partprobe {device}");
    public Task<string> WipeFSAsync(string partition, bool logError = true) => RunAsync($"wipefs -a {Dev(partition)}", logError);
    /// <summary>
    /// The size is in mebibytes: 2048 gives volsize=2048M.
    /// </summary>
    public Task<string> SetVolSizeAsync(long megaBytes, string volume, bool logError = true) => RunAsync($"zfs set volsize={megaBytes}M {volume}", logError);
    public Task<string> GrowFSAsync(string device) => RunAsync($"xfs_growfs {device}");
    public Task<string> PvResizeAsync(string device) => RunAsync($"pvresize {Dev(device)}");
    /// <summary>
    /// partprobe without a device rereads the partition table of every disk after the bus rescan.
    /// </summary>
    public Task<string> RescanPhysicalDisksAsync() => RunAsync("rescan-scsi-bus.sh && partprobe");
    public Task<string> GetMdadmDetailAsync(string device) => RunAsync($"mdadm --detail {Dev(device)}");
    public Task<string> ManageMdadmDiskAsync(string poolName, string operation, string device) => RunAsync($"mdadm --manage {Dev(poolName)} --{operation} {Dev(device)}");
    public Task<string> ReplaceZfsDiskAsync(string poolName, string diskId, string diskByPartitionUuid) =>
        RunAsync($"zpool replace -f {poolName} {Dev(diskId)} {Dev(diskByPartitionUuid)}");
    public Task<string> DetachZfsDiskAsync(string poolName, string diskPartitionUuid) => RunAsync($"zpool detach {poolName} {Dev(diskPartitionUuid)}");
    public Task<string> RemoveZfsHotspareDiskAsync(string poolName, string diskPartitionUuid) => RunAsync($"zpool remove {poolName} {Dev(diskPartitionUuid)}");

    /// <summary>
    /// A logical volume in the pool's volume group (made on first use), formatted and mounted under the mount
    /// point base path; returns the mount point.
    /// </summary>
    public async Task<string> CreateStorageVolumeAsync(CreateVolumeParams createVolumeParams)
    {
        // The group is created only when vgs cannot find it: the device becomes a physical volume
        // and the group is made on it. When the group exists, the device argument is not used.
        await RunAsync($"vgs {createVolumeParams.Group} >/dev/null 2>&1 || (pvcreate -f {Dev(createVolumeParams.Device)} && vgcreate {createVolumeParams.Group} {Dev(createVolumeParams.Device)})");
        // The b suffix makes Size a byte count, so 1073741824 gives a 1 GiB volume; -y answers
        // lvcreate's prompts with yes.
        await RunAsync($"lvcreate -y -n {createVolumeParams.Name} -L {createVolumeParams.Size}b {createVolumeParams.Group}");
        // LVM's /dev/group/name path is what gets formatted and mounted.
        return await FormatAndMountAsync($"/dev/{createVolumeParams.Group}/{createVolumeParams.Name}", createVolumeParams);
    }

    public async Task<string> CreateZVolVolumeAsync(CreateVolumeParams createVolumeParams)
    {
        // The volume is made under the pool named by Group, and Size goes to zfs as given.
        await RunAsync($"zfs create -V {createVolumeParams.Size} {createVolumeParams.Group}/{createVolumeParams.Name}");
        return await FormatAndMountAsync($"/dev/zvol/{createVolumeParams.Group}/{createVolumeParams.Name}", createVolumeParams);
    }

    private async Task<string> FormatAndMountAsync(string device, CreateVolumeParams createVolumeParams)
    {
        // Raw volumes are left unformatted and unmounted, and the caller gets an empty string
        // instead of a mount point.
        if (createVolumeParams.VolumeType == VolumeType.Raw)
            return string.Empty;
        // The number comes after the volume name: "data" gets base/data1, or base/data2 if data1
        // is taken.
        string mountPoint = await GenerateMountPointNameAsync(_mountPointBasePath, createVolumeParams.Name);
        // The file system defaults to xfs and -f lets mkfs overwrite an existing one. The && chain
        // stops at the first failing step.
        await RunAsync($"mkfs.{createVolumeParams.FsType ?? "xfs"} -f {device} && mkdir -p {mountPoint} && mount {device} {mountPoint}");
        if (!string.IsNullOrEmpty(createVolumeParams.Owner))
            await RunAsync($"chown {createVolumeParams.Owner} {mountPoint}");
        return mountPoint;
    }

    public async Task<string> EditStorageVolumeAsync(string volume, string size, bool enableGrowFS)
    {
        // -L with the b suffix sets the new absolute size in bytes. GrowFSAsync runs on the same
        // argument only when enableGrowFS is set, and both outputs are joined.
        string output = await RunAsync($"lvresize -L {size}b {volume}");
        return enableGrowFS ? output + await GrowFSAsync(volume) : output;
    }

    public async Task<string> DeleteStorageVolumeAsync(string volume, string group, string device, string mountSearch = "")
    {
        // Mounts under the search path are released first so the volume is not busy when it is
        // removed.
        if (!string.IsNullOrEmpty(mountSearch))
            await UmountAndRemoveAllByTargetAsync(mountSearch);
        // A null group means a ZFS volume, destroyed by its full name.
        if (group == null)
            return await RunAsync($"zfs destroy {volume}");
        // The pool's volume group goes with its last volume, so the pool can be deleted afterwards.
        return await RunAsync($"lvremove -f {group}/{volume} && (lvs --noheadings -o lv_name {group} | grep -q . || (vgremove -f {group} && pvremove -f {Dev(device)}))");
    }

    /// <summary>
    /// The first free name of the type's prefix with a number no pool of any type has, e.g. md3 next to md1
    /// and zfs2.
    /// </summary>
    public async Task<string> GeneratePoolNameAsync(string poolType)
    {
        // The md array lines and the ZFS pool names go into one text; 2>/dev/null || true keeps a
        // host without either tool from failing.
        string used = await RunAsync("(mdadm --detail --scan; zpool list -H -o name) 2>/dev/null || true");
        int number = 1;
        // Counts up from 1 until neither /dev/mdN nor zfsN appears as a whole name. With /dev/md1
        // and zfs2 in use, 1 and 2 are skipped and 3 is returned. \b keeps md10 from blocking 1.
        while (System.Text.RegularExpressions.Regex.IsMatch(used, $@"(/dev/md|\bzfs){number}\b"))
            number++;
        return poolType + number;
    }

    public async Task<string> GenerateMountPointNameAsync(string mountPointBasePath, string mountPointPrefix)
    {
        string used = await RunAsync("mount");
        int number = 1;
        // A number is skipped when a mount line holds " base/prefixN " with spaces on both sides,
        // or when that folder exists. So a leftover empty folder also blocks it, and /base/data10
        // does not block data1.
        while (used.Contains($" {mountPointBasePath}/{mountPointPrefix}{number} ") || Directory.Exists($"{mountPointBasePath}/{mountPointPrefix}{number}"))
            number++;
        return $"{mountPointBasePath}/{mountPointPrefix}{number}";
    }

    public Task<string> UpdateInitramfsAsync() => RunAsync("update-initramfs -u");
    public Task<string> CreateFolderAsync(string path) => RunAsync($"mkdir -p '{path}'");
}
