/*
 * Starts a LicenseServiceStandIn server on port 8200 in the constructor and stops and disposes it
 * in Dispose, so each test gets its own server. Each test then runs the licence manager DLL as a
 * separate process through ServiceProcess and sends requests only after port 8280 is open. The
 * process is ended by the test's using block. Send issues one synchronous request and parses any
 * non-empty JSON answer. The tests check the status and JSON fields of the manager's get, apply
 * and remove routes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using Xunit;

namespace LicenseManager.Tests;

/// <summary>
/// Runs the licence manager as its start command does (appsettings.json beside it: API on
/// 127.0.0.1:8280, licence service on 127.0.0.1:8200) with the licence service stand-in, and calls
/// its three routes.
/// </summary>
[Collection("service")]
public sealed class LicenseServiceTests : IDisposable
{
    private const string Url = "http://127.0.0.1:8280/api/v1/license";
    /// <summary>
    /// The manager DLL must sit beside the test binaries.
    /// </summary>
    private static readonly string DllPath = Path.Combine(AppContext.BaseDirectory, "MiveRel.LicenseManager.dll");
    private readonly WebApplication _licenseService = LicenseServiceStandIn.Program.Build(LicenseServiceStandIn.Program.DefaultPort);
    private readonly HttpClient _http = new();

    public LicenseServiceTests()
    {
        _licenseService.StartAsync().Wait();
    }

    private static ServiceProcess Start(params string[] args)
    {
        // The process gets an empty extra environment and the given command-line arguments.
        var service = new ServiceProcess(DllPath, new Dictionary<string, string>(), args);
        service.WaitForPort(8280);
        return service;
    }

    private (HttpStatusCode Status, JObject Body) Send(HttpMethod method, string path, string json = null)
    {
        var request = new HttpRequestMessage(method, Url + path);
        if (json != null)
            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
        var response = _http.Send(request);
        string body = response.Content.ReadAsStringAsync().Result;
        // An empty response body gives a null JObject rather than a parse error.
        return (response.StatusCode, string.IsNullOrEmpty(body) ? null : JObject.Parse(body));
    }

    [Fact]
    public void GetLicense_ReportsNoLicenseAndTheUsedCapacity()
    {
        using var service = Start();
        var (status, body) = Send(HttpMethod.Get, "");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.False((bool)body["licenseInstalled"]);
        Assert.Equal("unlicensed", (string)body["licenseType"]);
        // With no licence installed, both used capacities are expected to be zero.
        Assert.Equal(0L, (long)body["used_capacity"]);
        Assert.Equal(0L, (long)body["used_miverel_vsan_capacity"]);
    }

    [Fact]
    public void ApplyLicense_IsRefusedWithTheLicenseServiceReason()
    {
        using var service = Start();
        string license = Convert.ToBase64String(Encoding.UTF8.GetBytes("licence file"));

        // The licence goes as base64 text in the "license" field. The expected message equals
        // RefusalReason of the same text, so the manager passes the server's reason through, still
        // with status 200.
        var (status, body) = Send(HttpMethod.Put, "/apply", $"{{\"license\":\"{license}\"}}");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.False((bool)body["success"]);
        Assert.Equal(LicenseServiceStandIn.Program.RefusalReason(license), (string)body["message"]);
    }

    [Fact]
    public void RemoveLicense_FailsAsNoLicenseIsInstalled()
    {
        using var service = Start();
        var (status, body) = Send(HttpMethod.Post, "/remove");

        // The expected text differs from the server's "No license is installed.", so this message
        // and the 400 status come from the manager itself.
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.False((bool)body["success"]);
        Assert.Equal("License is not installed", (string)body["message"]);
    }

    [Fact]
    public void ApplyLicense_WithoutLicenseContent_FailsBeforeTheLicenseService()
    {
        using var service = Start();
        // With no licence field, the manager answers 200 with success false and a message holding
        // the .NET null-argument text.
        var (status, body) = Send(HttpMethod.Put, "/apply", "{}");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.False((bool)body["success"]);
        Assert.Contains("Value cannot be null", (string)body["message"]);
    }

    [Fact]
    public void AsService_AnswersTheSameRoutes()
    {
        // The --as-service argument must still serve the same API on port 8280.
        using var service = Start("--as-service");

        var (status, body) = Send(HttpMethod.Get, "");

        Assert.Equal(HttpStatusCode.OK, status);
        Assert.False((bool)body["licenseInstalled"]);
    }

    public void Dispose()
    {
        // The server is stopped before it is disposed, and the next test's constructor starts a
        // new one on the same port.
        _licenseService.StopAsync().Wait();
        _licenseService.DisposeAsync().AsTask().Wait();
        _http.Dispose();
    }
}
