/*
 * Exercises the storage routes of the shared service fixture: disks, pools and volumes on the
 * local node, iSCSI virtual disks, VTL libraries and tapes, the licence-gated HA and NVMe-oF
 * paths, appliance locks, volume ownership, HA creation tasks and removal of the local node. Each
 * test instance gets a fresh random name, so the objects it creates don't collide with those of
 * other tests or of earlier runs on the same state. Task routes go through RunTask, and the tests
 * search its text for task states such as RanToCompletion or Faulted and for error messages.
 * Listings are read from the rows array of GET answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VsaService.Tests;

/// <summary>
/// The storage jobs through the service's routes: disks, pools and volumes on the host-tool stand-ins, iSCSI virtual disks and VTL
/// on the storage service stand-in (stubs/swapi), HA and NVMe-oF up to the licence check (the licence stand-in refuses).
/// </summary>
[Collection(VsaServiceCollection.Name)]
public class StorageTests
{
    private readonly VsaServiceFixture _service;
    /// <summary>
    /// The name is t plus the first 8 hex digits of a new GUID, for example t3f9a1c07. xUnit builds
    /// a new instance for each test, so every test gets its own name.
    /// </summary>
    private readonly string _name = "t" + Guid.NewGuid().ToString("N")[..8];

    public StorageTests(VsaServiceFixture service) => _service = service;

    /// <summary>
    /// Row 0 of the appliance list is the local node, and it is fetched again on each access.
    /// </summary>
    private string NodeId => (string)_service.Call(HttpMethod.Get, "api/v1/managedappliances").Body["rows"][0]["id"];

    private string Run(HttpMethod method, string path, object body) => _service.RunTask(method, path, body);

    /// <summary>
    /// Expects the answer to be an object holding a rows array. The cast throws when rows is not an
    /// array.
    /// </summary>
    private JArray Rows(string path) => (JArray)_service.Call(HttpMethod.Get, path).Body["rows"];

    [Fact]
    public void DisksListed_PoolCreatedFromTwoOfThem_VolumeOnThePoolCreatedAndDeleted()
    {
        var node = NodeId;
        // The node's disk listing includes sdb and leaves sda out.
        var disks = Rows("api/v1/disks?nodeId=" + node).Select(d => (string)d["id"]).ToList();
        Assert.Contains("sdb", disks);
        Assert.DoesNotContain("sda", disks);

        // Disks whose poolName is null are free. Take(2) yields fewer ids when fewer disks are
        // free, and the pool is then built from those.
        var free = Rows("api/v1/disks?nodeId=" + node).Where(d => d["poolName"].Type == JTokenType.Null).Select(d => (string)d["id"]).Take(2).ToArray();
        Run(HttpMethod.Post, "api/v1/pools", new { pools = new[] { new { nodeId = node, poolType = "zfs_mirror", disksId = free } } });
        // The new pool is the one whose disks contain both chosen ids. Single fails if no pool or
        // more than one pool matches.
        var pool = Rows("api/v1/pools?nodeId=" + node).Single(p => free.All(d => p["disks"].Values<string>().Contains(d)));

        // The size 1L << 30 is 1 GiB, that is 1073741824 bytes.
        Run(HttpMethod.Post, "api/v1/volumes", new { volumes = new[] { new { poolIds = new[] { (string)pool["id"] }, name = _name, sizeBytes = 1L << 30, nodeId = node } } });
        // The volume is matched on both its name and the pool_name of the pool just created.
        var volume = Rows("api/v1/volumes?nodeId=" + node).Single(v => (string)v["volumeName"] == _name && (string)v["pool"] == (string)pool["pool_name"]);
        Assert.Equal("mounted", (string)volume["state"]);
        // The mount point lies under the volumes folder of the fixture's state directory.
        Assert.StartsWith(Path.Combine(_service.State, "volumes"), (string)volume["mountpoint"]);
        // The volume is given as node;volumeId. An unknown id gets 400 with the plain message
        // "Volume not found.", and a value without the ;id part also gets 400.
        Assert.Equal(_name, (string)_service.Call(HttpMethod.Get, $"api/v1/volumes/info?volume={node};{volume["id"]}").Body["volumes"].Single()["volumeName"]);
        var (status, error) = _service.Call(HttpMethod.Get, $"api/v1/volumes/info?volume={node};999");
        Assert.Equal((400, "Volume not found."), (status, (string)error));
        Assert.Equal(400, _service.Call(HttpMethod.Get, $"api/v1/volumes/info?volume={node}").Status);
        // A compatible volume found, the HA check goes on to the licence, which the licence stand-in refuses.
        Assert.Equal("NODE_HAVE_NOT_LICENSE", (string)_service.Call(HttpMethod.Post, "api/v1/virtualdisks/ha/validateNodes", new { nodes = new[] { new { nodeId = node, type = 1 } } }).Body["state"]);

        object Disk(string name) => new { disks = new[] { new { nodeId = node, diskName = name } } };
        // Deleting a disk that now belongs to the pool is refused as not ready, and an unknown
        // disk name as not found. Both messages come back in the task text.
        Assert.Contains($"Disk '{free[0]}' is not ready.", Run(HttpMethod.Delete, "api/v1/disks", Disk(free[0])));
        Assert.Contains("Disk 'sdx' not found.", Run(HttpMethod.Delete, "api/v1/disks", Disk("sdx")));

        // Only the volume is deleted here; the pool built from the two disks is left in place.
        Run(HttpMethod.Delete, "api/v1/volumes", new { volumes = new[] { new { volumeId = (string)volume["id"], nodeId = node } } });
        Assert.DoesNotContain(Rows("api/v1/volumes?nodeId=" + node), v => (string)v["volumeName"] == _name);
    }

    [Fact]
    public void SimpleVirtualDisk_CreatedListedResizedDeleted()
    {
        var node = NodeId;
        // Creates a 1 GiB simple virtual disk with one node at priority 1. The listing reports its
        // size in capacity_bytes.
        Run(HttpMethod.Post, "api/v1/virtualdisks/simple/create", new { name = _name, size_bytes = 1L << 30, nodes = new[] { new { node_id = node, priority = 1 } } });
        var disk = Rows("api/v1/virtualdisks").Single(d => (string)d["volume_name"] == _name);
        Assert.Equal(1L << 30, (long)disk["capacity_bytes"]);

        // Posting newSizeBytes of 2L << 30 to the disk's id resizes it, which shows as
        // capacity_bytes 2147483648.
        Run(HttpMethod.Post, "api/v1/virtualdisks/" + disk["id"], new { nodeId = node, name = _name, newSizeBytes = 2L << 30 });
        Assert.Equal(2L << 30, (long)Rows("api/v1/virtualdisks").Single(d => (string)d["volume_name"] == _name)["capacity_bytes"]);
        // The HA changes of an iSCSI disk reach the storage service, which has no HA device of that name.
        Assert.Contains("HA device", Run(HttpMethod.Post, "api/v1/virtualdisks/ha/syncStrategy", new { diskId = disk["id"], nodeId = node, newType = "Ram" }));
        Assert.Contains("HA device", Run(HttpMethod.Post, "api/v1/virtualdisks/ha/changeChannels", new { virtualDiskId = disk["id"], partnersCommunicationChannels = new[] { new { nodeId = "partner" } } }));

        // Deletion identifies the disk by node and volume name, not by its id.
        Run(HttpMethod.Delete, "api/v1/virtualdisks", new { nodeId = node, virtualVolumeName = _name });
        Assert.DoesNotContain(Rows("api/v1/virtualdisks"), d => (string)d["volume_name"] == _name);
    }

    [Fact]
    public void HaAndNvmfDisks_StopAtTheLicenceCheck()
    {
        var node = NodeId;
        // HA creation fails on a licence without the HA flag, and no disk of that name remains
        // listed.
        Assert.Contains("The license do not have HA flag.",
            Run(HttpMethod.Post, "api/v1/virtualdisks/ha/create", new { name = _name, size_bytes = 1L << 30, nodes = new[] { new { node_id = node, priority = 1 } } }));
        Assert.DoesNotContain(Rows("api/v1/virtualdisks"), d => (string)d["volume_name"] == _name);
        // Both NVMe-oF routes fail licence validation. prepareSpdkEnvironment is sent with no
        // body.
        Assert.Contains("License validation fail", Run(HttpMethod.Post, "api/v1/virtualdisks/swstandalonenvmf/create", new { name = _name, volumeId = "1" }));
        Assert.Contains("License validation fail", Run(HttpMethod.Post, "api/v1/virtualdisks/swhanvmf/prepareSpdkEnvironment", null));
    }

    [Fact]
    public void VtlTapes_AddedWriteProtectedMovedDeleted_WithTheLibrary()
    {
        var node = NodeId;
        // Creates a library on the local node, and its id is then looked up by its unique name.
        Run(HttpMethod.Post, "api/v1/vtl", new { nodeId = node, vtlDeviceName = _name, libraryType = "IBM_TS03584_LTO7" });
        var id = (string)Rows("api/v1/vtl").Single(d => (string)d["name"] == _name)["id"];
        Assert.Equal("IBM_TS03584_LTO7", (string)Rows("api/v1/vtl").Single(d => (string)d["id"] == id)["libraryType"]);
        // Reads the library's tapesInfo again on every call, so changes made by the tasks are
        // seen.
        JArray Tapes() => (JArray)Rows("api/v1/vtl").Single(d => (string)d["id"] == id)["tapesInfo"];

        // Adds two LTO-7 tapes, and their barcodes identify them in the later calls.
        Run(HttpMethod.Post, $"api/v1/vtl/{id}/tapes", new { lTOGeneration = 7, numberOfTapes = 2 });
        var barcodes = Tapes().Select(t => (string)t["barcode"]).ToArray();
        Assert.Equal(2, barcodes.Length);
        // Write protection is turned on for the first tape only.
        Run(HttpMethod.Put, $"api/v1/vtl/{id}/tape/writeProtect", new { nodeId = node, barcodes = new[] { barcodes[0] }, status = "On" });
        Assert.True((bool)Tapes().Single(t => (string)t["barcode"] == barcodes[0])["writeProtected"]);

        // After the first tape is moved offline and the second is deleted, the library lists no
        // tapes, so an offline tape is absent from tapesInfo.
        Run(HttpMethod.Put, $"api/v1/vtl/{id}/tape/move", new { nodeId = node, barcodes = new[] { barcodes[0] }, destination = "offline" });
        Run(HttpMethod.Delete, $"api/v1/vtl/{id}/tapes", new { nodeId = node, barcodes = new[] { barcodes[1] } });
        Assert.Empty(Tapes());

        // With removeData true, the library is deleted together with its data, and it drops out of
        // the listing.
        Run(HttpMethod.Delete, $"api/v1/vtl/{id}", new { nodeId = node, vtlId = id, removeData = true });
        Assert.DoesNotContain(Rows("api/v1/vtl"), d => (string)d["id"] == id);
    }

    [Fact]
    public void WrongRequests_AnswerTheCodesErrors()
    {
        var node = NodeId;
        Run(HttpMethod.Post, "api/v1/vtl", new { nodeId = node, vtlDeviceName = _name, libraryType = "IBM_TS03584_LTO7" });
        var id = (string)Rows("api/v1/vtl").Single(d => (string)d["name"] == _name)["id"];
        // Both zero tapes and LTO generation 9 make the task end in state Faulted, and neither
        // adds a tape.
        Assert.Contains("\"Faulted\"", Run(HttpMethod.Post, $"api/v1/vtl/{id}/tapes", new { lTOGeneration = 7, numberOfTapes = 0 }));
        Assert.Contains("\"Faulted\"", Run(HttpMethod.Post, $"api/v1/vtl/{id}/tapes", new { lTOGeneration = 9, numberOfTapes = 1 }));
        Assert.Empty((JArray)Rows("api/v1/vtl").Single(d => (string)d["id"] == id)["tapesInfo"]);
        // Removes the library this test created before the checks that follow.
        Run(HttpMethod.Delete, $"api/v1/vtl/{id}", new { nodeId = node, vtlId = id, removeData = true });

        // Resizing an unknown virtual disk id fails with the not-found message.
        Assert.Contains("Device with specified Id is not found.", Run(HttpMethod.Post, "api/v1/virtualdisks/no-such-disk", new { nodeId = node, name = "x", newSizeBytes = 1L << 30 }));

        // A create the storage service refuses leaves no device behind.
        var (disks, libraries) = (Rows("api/v1/virtualdisks").Count, Rows("api/v1/vtl").Count);
        // An empty name fails as an invalid target alias for both a virtual disk and a VTL
        // library. The counts taken before are compared afterwards to show that nothing was added.
        Assert.Contains("Invalid target alias", Run(HttpMethod.Post, "api/v1/virtualdisks/simple/create", new { name = "", size_bytes = 1L << 30, nodes = new[] { new { node_id = node, priority = 1 } } }));
        Assert.Contains("Invalid target alias", Run(HttpMethod.Post, "api/v1/vtl", new { nodeId = node, vtlDeviceName = "", libraryType = "IBM_TS03584_LTO7" }));
        Assert.Equal((disks, libraries), (Rows("api/v1/virtualdisks").Count, Rows("api/v1/vtl").Count));
    }

    [Fact]
    public void Alerts_Listed_AndNodeLock_HeldUntilReleased()
    {
        // The alert listing only has to answer 200.
        Assert.Equal(200, _service.Call(HttpMethod.Get, "api/v1/events/alerts").Status);

        var lockDescriptor = new { sourceKey = _name, lockHolderNodeId = "partner" };
        // The first acquire answers 201 with an identity whose uid releases the lock. Acquiring
        // the same sourceKey again while the lock is held gives 406, and after the release it
        // gives 201 again. The lock is still held when the test ends.
        var (status, identity) = _service.Call(HttpMethod.Post, "api/v1/managedappliances/acquireLock", lockDescriptor);
        Assert.Equal(201, status);
        Assert.Equal(406, _service.Call(HttpMethod.Post, "api/v1/managedappliances/acquireLock", lockDescriptor).Status);
        Assert.Equal(200, _service.Call(HttpMethod.Delete, "api/v1/managedappliances/releaseLock/" + identity["uid"]).Status);
        Assert.Equal(201, _service.Call(HttpMethod.Post, "api/v1/managedappliances/acquireLock", lockDescriptor).Status);
    }

    [Fact]
    public void AssignUser_OwnsTheVolume_UnknownUserRefused()
    {
        var node = NodeId;
        var free = Rows("api/v1/disks?nodeId=" + node).Where(d => d["poolName"].Type == JTokenType.Null).Select(d => (string)d["id"]).Take(2).ToArray();
        // Uses the same setup as the pool test, but with the mdadm_raid_1 pool type and one group.
        Run(HttpMethod.Post, "api/v1/pools", new { pools = new[] { new { nodeId = node, poolType = "mdadm_raid_1", numberOfGroups = 1, disksId = free } } });
        var pool = Rows("api/v1/pools?nodeId=" + node).Single(p => free.All(d => p["disks"].Values<string>().Contains(d)));
        Run(HttpMethod.Post, "api/v1/volumes", new { volumes = new[] { new { poolIds = new[] { (string)pool["id"] }, name = _name, sizeBytes = 1L << 30, nodeId = node } } });
        var volume = (string)Rows("api/v1/volumes?nodeId=" + node).Single(v => (string)v["volumeName"] == _name)["id"];

        // Assigning the fixture's admin to the volume completes, and that user then shows as the
        // volume's user. An unknown user fails with the pool-owner message.
        Assert.Contains("\"RanToCompletion\"", Run(HttpMethod.Put, "api/v1/volumes/assignUser", new { volumeId = volume, userName = VsaServiceFixture.AdminName, nodeId = node }));
        Assert.Equal(VsaServiceFixture.AdminName, (string)Rows("api/v1/volumes?nodeId=" + node).Single(v => (string)v["id"] == volume)["user"]);
        Assert.Contains("Could not set pool owner.", Run(HttpMethod.Put, "api/v1/volumes/assignUser", new { volumeId = volume, userName = "no_such_user", nodeId = node }));
    }

    [Fact]
    public void HaCreationTask_CompletedWell_KeepsTheDisk_Failed_DeletesItWhenAsked()
    {
        var node = NodeId;
        // Registers an HA creation task for an existing simple disk named after the test, with the
        // target iqn.test: plus that name.
        Run(HttpMethod.Post, "api/v1/virtualdisks/simple/create", new { name = _name, size_bytes = 1L << 30, nodes = new[] { new { node_id = node, priority = 1 } } });
        Assert.Contains("\"RanToCompletion\"", Run(HttpMethod.Post, "api/v1/virtualdisks/ha/registerCreationTask", new { name = _name, target = "iqn.test:" + _name, nodeId = node }));
        // deleteVolume is true in both completions, yet only the failed completion removes the
        // disk; a successful one keeps it listed.
        object Completed(bool isSuccess) => new { volumeName = _name, volumeTarget = "iqn.test:" + _name, nodeId = node, isSuccess, deleteVolume = true };

        Assert.Contains("\"RanToCompletion\"", Run(HttpMethod.Post, "api/v1/virtualdisks/ha/completeCreationTask", Completed(true)));
        Assert.Contains(Rows("api/v1/virtualdisks"), d => (string)d["volume_name"] == _name);
        Assert.Contains("\"RanToCompletion\"", Run(HttpMethod.Post, "api/v1/virtualdisks/ha/completeCreationTask", Completed(false)));
        Assert.DoesNotContain(Rows("api/v1/virtualdisks"), d => (string)d["volume_name"] == _name);
    }

    [Fact]
    public void LocalNodeRemoved_LeavesItsCluster()
    {
        // Removing the local node with mutualRemove completes, and afterwards exactly one
        // appliance is listed.
        Assert.Contains("\"RanToCompletion\"", Run(HttpMethod.Delete, "api/v1/managedappliances", new { applianceId = NodeId, mutualRemove = true }));
        Assert.Single(Rows("api/v1/managedappliances"));
    }
}
