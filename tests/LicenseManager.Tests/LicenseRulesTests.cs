/*
 * Tests the licence-type flag table of BackwardCompatibleConverter.SetLicenseFlags, and the
 * behaviour of LicenseManagerProvider and LicenseService against the LicenseServiceStandIn server.
 * That server is built and started in-process on port 8210 inside each test that needs it. The
 * test with no server running shows how an unreachable service is reported.
 */
using System.Text;
using LanroLia.Storage.Management.Converters;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.Storage;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace LicenseManager.Tests;

/// <summary>
/// The rules the licence jobs rest on: flags completed by licence type, the cached licence info
/// while the licence service is away, and the activation results.
/// </summary>
[Collection("service")]
public class LicenseRulesTests
{
    /// <summary>
    /// The provider and the in-process server of each test use this same port.
    /// </summary>
    private const int Port = 8210;

    private static MiverelStorageNodeLicense License(int type, int servers = 1, bool free = false, bool trial = false, int id = 0) =>
        new() { LicenseTypeNumber = type, ServersPerLicense = servers, LicenseFree = free, LicenseTrial = trial, LicenseID = id };

    /// <summary>
    /// Flags are written as letters in a fixed order: V SwVsanf, F FileServices, N SpdkNvmf, C
    /// Vcenter, B BackupRepo. All five give "VFNCB" and none gives "".
    /// </summary>
    private static string Flags(DtoLicenseFlags f) =>
        $"{(f.SwVsanfAllowed ? "V" : "")}{(f.FileServicesAllowed ? "F" : "")}{(f.SpdkNvmfAllowed ? "N" : "")}{(f.VcenterPluginAllowed ? "C" : "")}{(f.BackupRepoAllowed ? "B" : "")}";

    /// <summary>
    /// Each row pins the expected flags. Type 21 with two servers gives VFC, and with trial it also
    /// gets N. Type 21 free with two servers gives nothing, yet free with one server gives VF. Type
    /// 35 with id 33 gives nothing, as does type 19 on trial.
    /// </summary>
    [Theory]
    [InlineData(3, 1, false, false, 0, "V")]
    [InlineData(6, 1, false, false, 0, "VFNCB")]
    [InlineData(22, 1, false, false, 0, "F")]
    [InlineData(21, 2, false, false, 0, "VFC")]
    [InlineData(21, 2, false, true, 0, "VFNC")]
    [InlineData(21, 2, true, false, 0, "")]
    [InlineData(21, 1, true, false, 0, "VF")]
    [InlineData(35, 1, false, false, 33, "")]
    [InlineData(19, 1, false, true, 0, "")]
    public void SetLicenseFlags_AddsTheFlagsOfTheLicenseType(int type, int servers, bool free, bool trial, int id, string expected)
    {
        var license = License(type, servers, free, trial, id);

        BackwardCompatibleConverter.SetLicenseFlags(license);

        Assert.Equal(expected, Flags(license.Flags));
    }

    [Fact]
    public void SetLicenseFlags_Type35WithId34_ClearsAllButNvmfAndVcenter()
    {
        var license = License(35, id: 34);
        // V, F and B are set beforehand, so the expected "NC" shows the conversion both clears
        // them and adds N and C for type 35 with id 34.
        license.Flags = new DtoLicenseFlags { SwVsanfAllowed = true, FileServicesAllowed = true, BackupRepoAllowed = true };

        BackwardCompatibleConverter.SetLicenseFlags(license);

        Assert.Equal("NC", Flags(license.Flags));
    }

    [Fact]
    public void GetLicenseInfo_GivesTheCachedInfoWhileTheServiceIsAway()
    {
        var provider = new LicenseManagerProvider(Port);
        var licenseService = LicenseServiceStandIn.Program.Build(Port);
        licenseService.StartAsync().Wait();
        // The first call reaches the running server and is not from cache. The second, made after
        // the server stops, must report the cache and return the very same object.
        LicenseServiceInfo fresh = provider.GetLicenseInfo(out bool freshFromCache);
        licenseService.StopAsync().Wait();

        LicenseServiceInfo cached = provider.GetLicenseInfo(out bool cache);

        Assert.False(freshFromCache);
        Assert.False(fresh.LicenseInstalled);
        Assert.True(cache);
        Assert.Same(fresh, cached);
        // With the server stopped, the node licence must report no licence installed and an
        // inactive licence manager.
        Assert.True(new LicenseService(provider).GetNodeLicense().LicenseNotInstalled);
        Assert.False(new LicenseService(provider).GetNodeLicense().IsLicenseManagerActive);
    }

    [Fact]
    public void ActivateLicense_ServiceAway_ReportsItUnreachable()
    {
        // No server listens on the port in this test, so activation fails with
        // LicenseServiceUnreachable and a fixed message instead of throwing.
        var result = new LicenseService(new LicenseManagerProvider(Port)).ActivateLicense(new LicenseUpload { License = "bGljZW5jZQ==" });

        Assert.False(result.Success);
        Assert.Equal(DetailedResult.LicenseServiceUnreachable, result.DetailedResult);
        Assert.Equal("License manager unreachable.", result.Message);
    }

    [Fact]
    public void ActivateLicense_SendsTheFileAndReturnsTheRefusal()
    {
        var licenseService = LicenseServiceStandIn.Program.Build(Port);
        licenseService.StartAsync().Wait();
        bool applied = false;
        var service = new LicenseService(new LicenseManagerProvider(Port));
        service.LicenseApplied += () => applied = true;
        byte[] file = Encoding.UTF8.GetBytes("licence file");

        // The file goes in as a Body stream. The expected message is RefusalReason applied to the
        // file's base64 text, so the service sends the file base64-encoded. A refusal must not
        // raise LicenseApplied.
        var result = service.ActivateLicense(new LicenseUpload { Body = new System.IO.MemoryStream(file) });
        licenseService.StopAsync().Wait();

        Assert.False(result.Success);
        Assert.Equal(DetailedResult.ValidateFileLicenseError, result.DetailedResult);
        Assert.Equal(LicenseServiceStandIn.Program.RefusalReason(System.Convert.ToBase64String(file)), result.Message);
        Assert.False(applied);
    }
}
