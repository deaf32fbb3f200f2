/*
 * Checks the storage manager's rules on the node StorageEngineTestBase provides: the pool layouts
 * offered for the free disks, refusals of disk counts, disk names and volume sizes, pool
 * numbering, and what a hardened repository does to a folder and the firewall. Messages are
 * compared as exact strings, so any change of wording fails these tests.
 */
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;

namespace StorageEngine.Tests;

/// <summary>
/// The rules the pool and volume jobs rest on: the layouts offered for the free disks, the disk counts and sizes
/// checked, pool names, and the hardened repository profile on a volume.
/// </summary>
public class StorageRulesTests : StorageEngineTestBase
{
    [Fact]
    public void LayoutsOfferedFollowTheFreeDisks()
    {
        var pools = Storage.StorageManager.PoolManagementService;
        // With no pool yet, RAID 10 is offered for up to four disks and RAIDZ3 is not offered at
        // all.
        List<AvailablePoolLayout> fourDisks = pools.GetPoolsAvailableConfigurations(NodeId).AvailablePoolLayouts;
        Assert.Contains(fourDisks, l => l.Type == PoolType.MDADM_RAID_10 && l.MaxNumberOfDisks == 4);
        Assert.DoesNotContain(fourDisks, l => l.Type == PoolType.ZFS_RAIDZ3);

        CreatePool(PoolType.MDADM_RAID_1, "sdb", "sdc");

        List<AvailablePoolLayout> twoDisks = pools.GetPoolsAvailableConfigurations(NodeId).AvailablePoolLayouts;
        // Both sides are sorted, so only the set of layouts counts, not the order the service
        // returns them in.
        Assert.Equal(new[] { PoolType.ZFS_Stripe, PoolType.ZFS_Mirror, PoolType.MDADM_RAID_0, PoolType.MDADM_RAID_1 }.Order(), twoDisks.Select(l => l.Type).Order());
        Assert.All(twoDisks, l => Assert.Equal(2, l.MaxNumberOfDisks));
    }

    [Fact]
    public void DiskCountsAreCheckedAndNamesNumberPoolsOfAllTypes()
    {
        // These refused creates give no pool a number: the first successful pool below still gets
        // id "1".
        Assert.Equal("Pool type MDADM_RAID_10 takes 4 or more disks, 3 given.", CreatePool(PoolType.MDADM_RAID_10, "sdb", "sdc", "sdd").Message);
        Assert.Equal("Pool type MDADM_RAID_1 takes 2 disks, 3 given.", CreatePool(PoolType.MDADM_RAID_1, "sdb", "sdc", "sdd").Message);
        Assert.Equal("Disk 'sdx' not found.", CreatePool(PoolType.ZFS_Stripe, "sdx").Message);

        // Ids count across pool types: the md pool takes 1 and the following ZFS pool 2, and each
        // name is its type prefix followed by that id.
        Assert.Equal(("1", "md1"), (CreatePool(PoolType.MDADM_RAID_1, "sdb", "sdc").ResultValue is var md ? (md.PoolId, md.PoolName) : default));
        Assert.Equal(("2", "zfs2"), (CreatePool(PoolType.ZFS_Stripe, "sdd").ResultValue is var zfs ? (zfs.PoolId, zfs.PoolName) : default));
    }

    [Fact]
    public async Task VolumeSizesAreCheckedAgainstThePool()
    {
        string poolId = CreatePool(PoolType.MDADM_RAID_1, "sdb", "sdc").ResultValue.PoolId;
        var volumes = Storage.VolumeManagementService;
        DtoOperationResult Create(long size) => volumes.CreateStorageVolumeAsync(NodeId, new CreateStorageVolumesParams
        {
            Volumes = { new CreateStorageVolumesItem { PoolId = poolId, VolumeName = "v", VolumeSizeBytes = size } }
        }, null).GetAwaiter().GetResult();

        // 11 GiB does not fit, 6 GiB does, and after that 5 GiB no longer fits.
        Assert.Equal("Not enough free space to create pool devices.", Create(11 * GiB).Message);
        Assert.True(Create(6 * GiB).Successfully);
        Assert.Equal("Not enough free space to create pool devices.", Create(5 * GiB).Message);
        // Asking for 6 GiB, the volume's current size, is refused as smaller, so an edit must ask
        // for strictly more.
        Assert.Equal("New volume size smaller then current.",
            (await volumes.EditStorageVolumeAsync(NodeId, new EditStorageVolumeParams { VolumeId = "1", NewSizeBytes = 6 * GiB }, null)).Message);
        Assert.Equal("Not enough free space to create pool devices.",
            (await volumes.EditStorageVolumeAsync(NodeId, new EditStorageVolumeParams { VolumeId = "1", NewSizeBytes = 11 * GiB }, null)).Message);
        Assert.Equal("Volume not found.", (await volumes.DeleteStorageVolumeAsync(new DeleteStorageVolumeParams { NodeId = NodeId, VolumeId = 7 }, null)).Message);
    }

    [Fact]
    public async Task HardenedRepositoryOwnsTheFolderAndOpensThePorts()
    {
        string repository = Directory.CreateDirectory(Path.Combine(StateFolder, "repository")).FullName;

        DtoOperationResult result = await Storage.StorageManager.LocalStorageAppliance.ConfigureHardenedRepositoryAsync(repository, Environment.UserName);

        Assert.True(result.Successfully, result.Message);
        // The folder is left readable, writable and searchable by its owner only (mode 0700).
        Assert.Equal(UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute, File.GetUnixFileMode(repository));
        string rules = LanroLia.Utils.Linux.BashToShellAdapter.ExecuteBashCommandWithRedirectOutput("ufw status");
        Assert.Contains("6162/tcp", rules);
        Assert.Contains("2500:3300/tcp", rules);

        // An account that does not exist makes the whole call fail.
        Assert.False((await Storage.StorageManager.LocalStorageAppliance.ConfigureHardenedRepositoryAsync(repository, "no-such-user")).Successfully);
    }
}
