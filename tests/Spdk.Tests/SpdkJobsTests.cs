/*
 * Builds the local storage appliance the way the storage library's entry point does. It uses an
 * in-memory configuration with a node id, the licence service port and a fresh copy of the SPDK
 * settings file. The tests check three things. With the licence refused, each NVMe-oF job fails
 * with "License validation fail". SPDK settings are read from the settings file. RDMA support is
 * taken from a script run over the net folder named by LANROLIA_SYSFS_NET. StubsFolder and
 * CopySettingsFile are also used by SpdkClientTests.
 */
using System.Text;
using Tests.Shared;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Spdk.Tests;

/// <summary>
/// The NVMe-oF jobs of the local appliance as the storage library builds it, with the licence
/// service stand-in (which refuses every licence) and the SPDK settings file and RDMA script stand-ins.
/// </summary>
public class SpdkJobsTests
{
    private const int LicensePort = 8230;

    /// <summary>
    /// Resolved under the test output folder, not the source tree.
    /// </summary>
    internal static string StubsFolder => Path.Combine(AppContext.BaseDirectory, "stubs");

    /// <summary>
    /// Each call copies the settings template into a new temp folder, so a test that rewrites its
    /// copy leaves the template and other tests untouched.
    /// </summary>
    internal static string CopySettingsFile()
    {
        string path = Path.Combine(Directory.CreateTempSubdirectory("spdk").FullName, "miverel-nvmf-target.conf");
        File.Copy(Path.Combine(StubsFolder, "spdk", "miverel-nvmf-target.conf"), path);
        return path;
    }

    /// <summary>
    /// The local appliance as the storage library's entry builds it for the VSA plugin.
    /// </summary>
    private static IStorageAppliance CreateAppliance(string settingsPath)
    {
        // NvmfTarget:SettingsPath points the appliance at the copied file; LicenseManager:Port
        // must match the port the licence service listens on.
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Storage:NodeId"] = "node-1",
            ["LicenseManager:Port"] = LicensePort.ToString(),
            ["NvmfTarget:SettingsPath"] = settingsPath
        }).Build();
        // Only the local appliance is kept from the created management object.
        return StorageManagement.Create(config, new HostSettings(), new MemoryPersistStorage()).StorageManager.LocalStorageAppliance;
    }

    [Fact]
    public async Task NvmfJobs_StopAtTheLicenceCheck_WhenTheLicenceIsRefused()
    {
        // The licence service listens on the configured port only while activation is tried. The
        // jobs below run after it has been stopped.
        var licenseServer = LicenseServiceStandIn.Program.Build(LicensePort);
        await licenseServer.StartAsync();
        var storage = CreateAppliance(CopySettingsFile());

        var activation = storage.ActivateLicense(new LicenseUpload { Body = new MemoryStream(Encoding.UTF8.GetBytes("licence")) }, null);
        await licenseServer.StopAsync();

        Assert.False(activation.Success);
        var jobs = new Func<Task>[]
        {
            () => storage.CreateSimpleNvmfVirtualDiskAsync(new NvmfVirtualVolumeCreationParams { VolumeId = "lvs/v1", Name = "disk1", NodeConfig = new VirtualVolumeNode { TargetAddresses = new[] { new TargetAddress { Ip = "127.0.0.1", Port = 4420 } } } }, null),
            () => storage.CreateHaNvmfVirtualDisk(new HaNvmfVirtualVolumeCreationParams { Name = "ha1", Nodes = new[] { new NvmfHaPartnerConfig(), new NvmfHaPartnerConfig() } }, null),
            () => storage.CreateNvmfHaPartnerDeviceAsync(new NvmfHaDeviceCreationParams { LocalCreationConfig = new HaNvmfPartnerCreationConfig() }, null),
            () => storage.RemoveHaNvmfPartnerDeviceAsync(new NvmfHaPartnerDeletionParams { Nqn = "nqn.2016-06.io.spdk:ha1" }, null),
            () => storage.ChangeNvmfHaCommunicationChannelsAsync(new HaCommunicationChannelsConfig(), null),
            () => storage.ChangeSpdkSettingsAsync(new SpdkSettings()),
            () => storage.PrepareSpdkEnvironmentAsync(null),
        };
        // Each job must throw InvalidOperationException with exactly this message; any other
        // exception type fails ThrowsAsync.
        foreach (var job in jobs)
        {
            var error = await Assert.ThrowsAsync<InvalidOperationException>(job);
            Assert.Equal("License validation fail", error.Message);
        }
    }

    [Fact]
    public async Task GetSpdkSettings_AnswersFromTheSettingsFile()
    {
        var storage = CreateAppliance(CopySettingsFile());

        SpdkSettings settings = await storage.GetSpdkSettingsAsync();

        // These values come from the copied template, the same file the selector tests read: CPU
        // mask 0xF, polling mask 0x3 and FTL pool [2-3].
        Assert.Equal(2048, settings.AllocatedMemoryMb);
        Assert.Equal("0xF", settings.CpuMask);
        Assert.Equal("0x3", settings.PollingCpuMask);
        Assert.Equal("[2-3]", settings.FtlCpuMask);
        Assert.Equal(1024, settings.BufferLargePoolCount);
    }

    [Fact]
    public async Task GetRdmaSupport_ListsTheAdaptersTheScriptReports()
    {
        // Net folder layout: ib0 has device/infiniband, eth0 has only a device folder and lo has
        // none. The script reports eth0 without RDMA and ib0 with it, and leaves lo out.
        string net = Directory.CreateTempSubdirectory("net").FullName;
        Directory.CreateDirectory(Path.Combine(net, "ib0", "device", "infiniband"));
        Directory.CreateDirectory(Path.Combine(net, "eth0", "device"));
        Directory.CreateDirectory(Path.Combine(net, "lo"));
        Environment.SetEnvironmentVariable("LANROLIA_SYSFS_NET", net);

        var provider = new SpdkRdmaSupportInfoProvider(new CommandExecutor.Bash.BashCommandExecutorAdapter());
        var adapters = (await provider.GetRdmaSupportAsync()).ToList();

        // Adapters come back sorted by name, eth0 before ib0.
        Assert.Equal(new[] { ("eth0", false), ("ib0", true) }, adapters.Select(p => (p.AdapterName, p.RdmaSupport)));

        // A failed script run reports the status ERROR with its message, which is raised.
        Environment.SetEnvironmentVariable("LANROLIA_SYSFS_NET", Path.Combine(net, "missing"));
        // The variable now names a folder that does not exist, so the script fails and the raised
        // error's text contains the path.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(provider.GetRdmaSupportAsync);
        Assert.Contains("missing", error.Message);
        // Cleared so that the process-wide variable does not reach later tests.
        Environment.SetEnvironmentVariable("LANROLIA_SYSFS_NET", null);
    }
}
