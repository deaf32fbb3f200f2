using System.Runtime.CompilerServices;
using Microsoft.Extensions.Configuration;
using Tests.Shared;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.DTO;

// The host tool stand-ins take their state folder from the environment, which all tests share.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StorageEngine.Tests;

/// <summary>
/// A fresh host (the stubs/hosttools stand-ins on PATH, state in a new folder: system disk sda, data disks
/// sdb..sde of 10 GiB) and the storage library built by its entry, as the VSA plugin builds it.
/// </summary>
public abstract class StorageEngineTestBase : IDisposable
{
    protected const string NodeId = "node-1";
    protected const long GiB = 1024L * 1024 * 1024;
    protected readonly string StateFolder = Path.Combine(Path.GetTempPath(), "lanrolia-hosttools-" + Guid.NewGuid().ToString("N"));
    protected readonly StorageParts Storage;

    protected StorageEngineTestBase()
    {
        string tools = Path.GetFullPath(Path.Combine(SourceFolder(), "../../stubs/hosttools/bin"));
        string path = Environment.GetEnvironmentVariable("PATH");
        if (!path.StartsWith(tools))
            Environment.SetEnvironmentVariable("PATH", tools + ":" + path);
        Environment.SetEnvironmentVariable("LANROLIA_HOSTTOOLS_STATE", StateFolder);
        IConfigurationRoot config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Storage:NodeId"] = NodeId,
            ["Storage:VolumesMountPath"] = Path.Combine(StateFolder, "volumes"),
            ["LicenseManager:Port"] = "1",
            ["MiveRel:Login"] = "root",
            ["MiveRel:Password"] = "pw"
        }).Build();
        Storage = StorageManagement.Create(config, new HostSettings(), new MemoryPersistStorage());
    }

    protected OperationResult<PoolIdentity, OperationStatusCode> CreatePool(PoolType type, params string[] disks) =>
        Storage.StorageManager.PoolManagementService.CreatePools(new CreationPoolsParams
        {
            Pools = { new CreationPoolParams { NodeId = NodeId, PoolType = type, DisksId = disks.ToList() } }
        }, null).Single();

    public void Dispose()
    {
        if (Directory.Exists(StateFolder))
            Directory.Delete(StateFolder, true);
    }

    private static string SourceFolder([CallerFilePath] string path = "") => Path.GetDirectoryName(path);
}
