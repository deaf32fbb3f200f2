/*
 * Copies the test's output folder to a new temporary folder, writes appsettings.json and
 * nlog.config there, and runs the update manager from it as a separate process. A local
 * HttpListener serves the configuration file named by ConfigUrl and counts how often it is
 * fetched, so the tests can tell whether a start downloaded it. The tests check that a normal
 * start fetches the file once and reuses it, that the -InterfaceProviderStub mode starts without
 * fetching, and that an invalid or missing URL ends the process with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Tests.Shared;
using Xunit;

namespace UpdateManager.Tests;

/// <summary>
/// Runs the update manager service from a copy of its program folder, with its own
/// appsettings.json, as it is installed and started.
/// </summary>
public sealed class UpdateManagerServiceTests : IDisposable
{
    private const int ProviderPort = 9700;
    private const string ConfigJson = "{\"channel\":\"stable\"}";
    private readonly string _appPath = Path.Combine(Path.GetTempPath(), "updatemanager-tests-" + Guid.NewGuid().ToString("N"));
    private readonly HttpListener _configServer = new();
    private readonly string _configServerUrl;
    private int _downloads;

    public UpdateManagerServiceTests()
    {
        // Every top-level file is copied, and EnsureFolder creates _appPath on the first copy;
        // subfolders are not copied.
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory))
            File.Copy(file, Path.Combine(_appPath, Path.GetFileName(file)).EnsureFolder());
        Directory.CreateDirectory(Path.Combine(_appPath, "lanrolia"));
        // The platform's log on the console shows which components it initializes.
        File.WriteAllText(Path.Combine(_appPath, "nlog.config"),
            "<nlog><targets><target name=\"c\" type=\"Console\" layout=\"${message}\"/></targets>" +
            "<rules><logger name=\"LanroLia\" minlevel=\"Info\" writeTo=\"c\"/></rules></nlog>");

        // A local HTTP server stands for the ConfigUrl host: it serves the config file and counts downloads.
        var port = FreePort();
        _configServerUrl = $"http://127.0.0.1:{port}/";
        _configServer.Prefixes.Add(_configServerUrl);
        _configServer.Start();
        // Answers one request at a time on a background thread, so it does not keep the test
        // process alive; only /lanrolia/updater.json gets 200 with ConfigJson, everything else
        // gets 404.
        new Thread(() =>
        {
            while (_configServer.IsListening)
            {
                // Closing the listener in Dispose makes GetContext throw; those exceptions are
                // swallowed, and the loop ends once IsListening is false.
                try
                {
                    var context = _configServer.GetContext();
                    var found = context.Request.Url!.AbsolutePath == "/lanrolia/updater.json";
                    // Interlocked because the count is read on the test thread.
                    if (found) Interlocked.Increment(ref _downloads);
                    context.Response.StatusCode = found ? 200 : 404;
                    var body = Encoding.UTF8.GetBytes(found ? ConfigJson : "not found");
                    context.Response.OutputStream.Write(body);
                    context.Response.Close();
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>
    /// Binding port 0 lets the system pick an unused loopback port, which is read and then
    /// released.
    /// </summary>
    private static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private void WriteSettings(string configUrl, bool bashClientLog = false) =>
        File.WriteAllText(Path.Combine(_appPath, "appsettings.json"),
            $"{{\"ProductId\":\"lanrolia\",\"ConfigId\":\"updater\",\"ConfigUrl\":\"{configUrl}\"," +
            $"\"Log\":{{\"EnableBashClientLog\":{(bashClientLog ? "true" : "false")},\"BashClientLogFileName\":\"logs/bash_client.log\"}}," +
            $"\"PlatformAuthenticatorConfig\":{{\"CertificatesDirectoryPath\":\"{Path.Combine(_appPath, "certificates")}\"}}}}");

    private ServiceProcess Start(params string[] args) =>
        new(Path.Combine(_appPath, "LanroLia.UpdateManager.Console.dll"), new Dictionary<string, string>(), args);

    [Fact]
    public void Start_DownloadsTheConfigOnce()
    {
        WriteSettings(_configServerUrl + "lanrolia/updater.json");
        var configFile = Path.Combine(_appPath, "lanrolia", "updater.json");

        // The using var inside the loop ends each run before the next, freeing port 9700; the
        // second run finds updater.json already present.
        for (var run = 0; run < 2; run++)
        {
            using var service = Start();
            service.WaitForPort(ProviderPort);
            Assert.Equal(ConfigJson, File.ReadAllText(configFile));
            Assert.Contains("Initializing 'UpdateManagerManagementPlugin'", service.Output);
        }

        // One fetch over two starts shows the second start reused the file.
        Assert.Equal(1, _downloads);
    }

    [Fact]
    public void StubMode_StartsAndTheBashClientSwitchCreatesItsLog()
    {
        // Port 1 on loopback is never served here; the config file is written beforehand.
        WriteSettings("http://127.0.0.1:1/unused", bashClientLog: true);
        File.WriteAllText(Path.Combine(_appPath, "lanrolia", "updater.json"), ConfigJson);

        using var service = Start("-InterfaceProviderStub");
        service.WaitForPort(ProviderPort);

        Assert.Contains("Initializing 'UpdateManagerInterfaceProvider'", service.Output);
        Assert.DoesNotContain("UpdateManagerManagementPlugin", service.Output);
        Assert.True(File.Exists(Path.Combine(_appPath, "logs", "bash_client.log")));
        Assert.Equal(0, _downloads);
    }

    [Theory]
    [InlineData("not a url", "ConfigUrl is not a valid URL string.")]
    [InlineData("missing.json", "404")]
    public void Start_FailsWithExitCode1_WhenTheConfigCannotBeHad(string configUrl, string message)
    {
        // Only "missing.json" is turned into a URL on the local server, which answers it with 404.
        WriteSettings(configUrl == "missing.json" ? _configServerUrl + configUrl : configUrl);

        using var service = Start();

        Assert.Equal(1, service.WaitForExit());
        Assert.Contains("Failed to start LanroLia.UpdateManager.Service", service.Output);
        Assert.Contains(message, service.Output);
        // A failed start leaves no config file behind.
        Assert.False(File.Exists(Path.Combine(_appPath, "lanrolia", "updater.json")));
    }

    public void Dispose()
    {
        _configServer.Close();
        Directory.Delete(_appPath, true);
    }
}

internal static class PathExtensions
{
    public static string EnsureFolder(this string path)
    {
        // Creates the parent folder and returns the path unchanged, so it can be used inline in
        // File.Copy.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        return path;
    }
}
