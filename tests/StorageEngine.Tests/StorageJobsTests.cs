/*
 * Runs the storage manager's disk, pool and volume jobs against the host tool state
 * StorageEngineTestBase prepares: data disks sdb..sde of 10 GiB each. Each test checks a job by
 * reading the disk, pool or volume listing after it. Expected capacities follow from the 10 GiB
 * disk size. GetPool returns null once a pool is gone, and the delete checks rely on that.
 */
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;

namespace StorageEngine.Tests;

/// <summary>
/// The disk, pool and volume jobs as the VSA plugin calls them on the storage manager, run on the host tool
/// stand-ins; each step shows in the next listing.
/// </summary>
public class StorageJobsTests : StorageEngineTestBase
{
    /// <summary>
    /// SingleOrDefault yields null for a deleted pool; two pools with one id would throw.
    /// </summary>
    private async Task<ApplianceStoragePool> GetPool(string id) =>
        (await Storage.StorageManager.PoolManagementService.GetStoragePools(NodeId, null)).SingleOrDefault(p => p.Id == id);

    [Fact]
    public async Task ListAndRescanDisks()
    {
        var disks = Storage.StorageManager.DiskManagmentService;
        // The rescan on the one node must succeed before the listing is read.
        Assert.True((await disks.RescanPhysicalDisksAsync(new[] { NodeId }, null)).Successfully);

        List<StoragePhysicalDisk> listed = await disks.GetPhysicalDisksAsync(NodeId, null);

        // Only the four data disks are listed, in name order; sda is absent.
        Assert.Equal(new[] { "sdb", "sdc", "sdd", "sde" }, listed.Select(d => d.Id));
        // On a fresh host each data disk is Ready, 10 GiB and unused.
        Assert.All(listed, d => Assert.Equal((PhysicalDiskState.Ready, 10 * GiB, false), (d.State, d.SizeBytes, d.Used)));
    }

    [Fact]
    public async Task DiskGoneFromTheHost_ListedOfflineUntilDeleted()
    {
        var disks = Storage.StorageManager.DiskManagmentService;
        // This first listing records all four disks, sde included.
        await disks.GetPhysicalDisksAsync(NodeId, null);
        // The same host without sde: a new stand-in state made with the other three disks.
        Environment.SetEnvironmentVariable("LANROLIA_HOSTTOOLS_STATE", Path.Combine(StateFolder, "without-sde"));
        // Limits the new state to three 10 GiB disks, leaving sde out.
        Environment.SetEnvironmentVariable("LANROLIA_HOSTTOOLS_DISKS", "sdb:10,sdc:10,sdd:10");
        try
        {
            // A disk seen before but no longer on the host is listed as Offline rather than
            // dropped.
            Assert.Equal(PhysicalDiskState.Offline, (await disks.GetPhysicalDisksAsync(NodeId, null)).Single(d => d.Name == "sde").State);
            DtoOperationResult Delete(string disk) => disks.DeleteDisksAsync(new DtoDeleteDisksParams { Disks = new[] { new DtoDiskIdentity { NodeId = NodeId, DiskName = disk } } }, null).Result;
            // sdb is still present and Ready, yet deletion refuses it with this message, while the
            // Offline sde is deleted.
            Assert.Equal("Disk 'sdb' is not ready.", Delete("sdb").Message);
            Assert.True(Delete("sde").Successfully);
            // After its deletion sde leaves the listing, and a second delete reports it not found.
            Assert.Equal(new[] { "sdb", "sdc", "sdd" }, (await disks.GetPhysicalDisksAsync(NodeId, null)).Select(d => d.Id));
            Assert.Equal("Disk 'sde' not found.", Delete("sde").Message);
        }
        finally
        {
            // Clears the disk list so later tests get the default disks; each test's base
            // constructor sets the state folder variable again.
            Environment.SetEnvironmentVariable("LANROLIA_HOSTTOOLS_DISKS", null);
        }
    }

    [Fact]
    public async Task CreateAndDeleteMdPool_DiskInUseIsRefused()
    {
        // RAID 1 over two 10 GiB disks gives 10 GiB usable; the first md pool is named md1.
        var created = CreatePool(PoolType.MDADM_RAID_1, "sdb", "sdc");
        Assert.True(created.Successfully, created.Message);
        ApplianceStoragePool pool = await GetPool(created.ResultValue.PoolId);
        Assert.Equal(("md1", PoolType.MDADM_RAID_1, 10 * GiB), (pool.Name, pool.PoolType, pool.UsableCapacity));
        Assert.Equal(new[] { "sdb", "sdc" }, pool.Disks.Select(d => d.DiskId));
        // Member disks report the name of their pool.
        Assert.Equal("md1", (await Storage.StorageManager.DiskManagmentService.GetPhysicalDisksAsync(NodeId, null)).Single(d => d.Id == "sdb").PoolName);

        // sdc already belongs to md1, so a new pool using it is refused as not ready.
        var again = CreatePool(PoolType.ZFS_Mirror, "sdc", "sdd");
        Assert.False(again.Successfully);
        Assert.Equal("Disk 'sdc' is not ready.", again.Message);

        var deleted = await Storage.StorageManager.PoolManagementService.DeletePoolAsync(new DeletePoolParams { NodeId = NodeId, PoolId = pool.Id }, null);
        Assert.True(deleted.Successfully, deleted.Message);
        Assert.Null(await GetPool(pool.Id));
        // After the pool is deleted, no disk is marked used.
        Assert.All(await Storage.StorageManager.DiskManagmentService.GetPhysicalDisksAsync(NodeId, null), d => Assert.False(d.Used));
    }

    [Fact]
    public async Task EditAndRebuildMdPool()
    {
        // RAID 5 on three disks. Adding sde makes four, and usable capacity is (4 − 1) × 10 = 30
        // GiB.
        string id = CreatePool(PoolType.MDADM_RAID_5, "sdb", "sdc", "sdd").ResultValue.PoolId;

        var edited = await Storage.StorageManager.PoolManagementService.EditPoolAsync(NodeId, new EditingPoolParams { PoolId = id, NewDisks = new List<string> { "sde" } }, null);
        Assert.True(edited.Successfully, edited.Message);
        Assert.Equal((4, 30 * GiB), ((await GetPool(id)).Disks.Count, (await GetPool(id)).UsableCapacity));

        // A rebuild with a removal and no replacement drops sde, leaving the first three. Order()
        // makes the check independent of member order.
        var rebuilt = await Storage.StorageManager.PoolManagementService.RebuildPoolAsync(new RebuildPoolParams { NodeId = NodeId, PoolId = id, RemoveDisks = { "sde" } }, null);
        Assert.True(rebuilt.Successfully, rebuilt.Message);
        Assert.Equal(new[] { "sdb", "sdc", "sdd" }, (await GetPool(id)).Disks.Select(d => d.DiskId).Order());
    }

    [Fact]
    public async Task CreateEditRebuildAndDeleteZfsPool()
    {
        // The first ZFS pool is named zfs1.
        var created = CreatePool(PoolType.ZFS_Mirror, "sdb", "sdc");
        Assert.True(created.Successfully, created.Message);
        string id = created.ResultValue.PoolId;
        Assert.Equal(("zfs1", PoolType.ZFS_Mirror), ((await GetPool(id)).Name, (await GetPool(id)).PoolType));

        // The edit adds sdd to the mirror as a third member.
        Assert.True((await Storage.StorageManager.PoolManagementService.EditPoolAsync(NodeId, new EditingPoolParams { PoolId = id, NewDisks = new List<string> { "sdd" } }, null)).Successfully);
        Assert.Equal(new[] { "sdb", "sdc", "sdd" }, (await GetPool(id)).Disks.Select(d => d.DiskId));

        // The rebuild swaps sdc for sde, leaving sdb, sdd and sde once sorted.
        var rebuilt = await Storage.StorageManager.PoolManagementService.RebuildPoolAsync(
            new RebuildPoolParams { NodeId = NodeId, PoolId = id, RemoveDisks = { "sdc" }, ReplacementDisks = { "sde" } }, null);
        Assert.True(rebuilt.Successfully, rebuilt.Message);
        Assert.Equal(new[] { "sdb", "sdd", "sde" }, (await GetPool(id)).Disks.Select(d => d.DiskId).Order());

        // The delete leaves no pool with this id.
        Assert.True((await Storage.StorageManager.PoolManagementService.DeletePoolAsync(new DeletePoolParams { NodeId = NodeId, PoolId = id }, null)).Successfully);
        Assert.Null(await GetPool(id));
    }

    [Theory]
    [InlineData(PoolType.MDADM_RAID_0)]
    [InlineData(PoolType.ZFS_Stripe)]
    public async Task CreateEditAndDeleteVolume(PoolType poolType)
    {
        // Both stripe types, on sdb and sdc, run the same volume steps.
        string poolId = CreatePool(poolType, "sdb", "sdc").ResultValue.PoolId;
        var volumes = Storage.VolumeManagementService;

        var created = await volumes.CreateStorageVolumeAsync(NodeId, new CreateStorageVolumesParams
        {
            Volumes = { new CreateStorageVolumesItem { PoolId = poolId, VolumeName = "data", VolumeSizeBytes = GiB } }
        }, null);
        Assert.True(created.Successfully, created.Message);
        StorageVolume volume = (await volumes.GetStorageVolumesAsync(NodeId, null)).Single();
        // The first volume gets id "1" and carries the requested name, size and pool.
        Assert.Equal(("1", "data", GiB, poolId), (volume.Id, volume.VolumeName, volume.SizeBytes, volume.PoolId));
        // A new volume is mounted and owned by the user running the tests.
        Assert.Equal((VolumeState.Mounted, Environment.UserName), (volume.State, volume.User));
        // A pool that still holds a volume cannot be deleted.
        Assert.False((await Storage.StorageManager.PoolManagementService.DeletePoolAsync(new DeletePoolParams { NodeId = NodeId, PoolId = poolId }, null)).Successfully);

        // The edit grows the volume to 2 GiB, naming it by its string id.
        var edited = await volumes.EditStorageVolumeAsync(NodeId, new EditStorageVolumeParams { VolumeId = "1", NewSizeBytes = 2 * GiB }, null);
        Assert.True(edited.Successfully, edited.Message);
        Assert.Equal(2 * GiB, (await volumes.GetStorageVolumesAsync(NodeId, null)).Single().SizeBytes);

        // Delete takes the id as the number 1, where the edit took the string "1".
        var deleted = await volumes.DeleteStorageVolumeAsync(new DeleteStorageVolumeParams { NodeId = NodeId, VolumeId = 1 }, null);
        Assert.True(deleted.Successfully, deleted.Message);
        Assert.Empty(await volumes.GetStorageVolumesAsync(NodeId, null));
        // With its volume gone, the pool can now be deleted.
        Assert.True((await Storage.StorageManager.PoolManagementService.DeletePoolAsync(new DeletePoolParams { NodeId = NodeId, PoolId = poolId }, null)).Successfully);
    }
}
