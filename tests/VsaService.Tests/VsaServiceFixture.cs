using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using Xunit;

namespace VsaService.Tests;

/// <summary>
/// The VSA management service started as its README says (064 with the licence service stand-in and the host
/// stand-ins of stubs/ on PATH), its state in a new folder, and a client logged in as an administrator.
/// </summary>
public sealed class VsaServiceFixture : IDisposable
{
    /// <summary>The service's port: 18380, or VSA_TESTS_PORT where several runs share the machine.</summary>
    public static readonly int Port = int.Parse(System.Environment.GetEnvironmentVariable("VSA_TESTS_PORT") ?? "18380");
    public static readonly int LicensePort = Port + 2;
    public const string AdminName = "admin";
    public const string AdminPassword = "secret1";
    public const string ServiceUserName = "vsa-service";

    public readonly string State = Path.Combine(Path.GetTempPath(), "vsa-tests-" + Guid.NewGuid().ToString("N"));
    public readonly string Root = Path.GetFullPath(Path.Combine(SourceDirectory(), "..", ".."));
    public readonly Dictionary<string, string> Environment;
    private readonly ServiceProcess _license;
    private readonly ServiceProcess _service;

    public VsaServiceFixture()
    {
        Environment = NodeEnvironment(State);
        _license = new ServiceProcess(Path.Combine(AppContext.BaseDirectory, "LicenseService.dll"), Environment, "--port", LicensePort.ToString());
        _service = StartNode(AppContext.BaseDirectory, State, Port, Environment);
        Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Port}/"), Timeout = TimeSpan.FromMinutes(2) };
        var token = Login(AdminName, AdminPassword)["accessToken"].ToString();
        Client.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse(token);
    }

    /// <summary>The stand-ins on PATH and their state under a node's state folder.</summary>
    public Dictionary<string, string> NodeEnvironment(string state)
    {
        Directory.CreateDirectory(state);
        return new Dictionary<string, string>
        {
            ["PATH"] = string.Join(":", Stub("accounts/bin"), Stub("network/bin"), Stub("hosttools/bin"), Stub("systemctl/bin"), System.Environment.GetEnvironmentVariable("PATH")),
            ["TMPDIR"] = state,
            ["LANROLIA_ACCOUNTS_STATE"] = Path.Combine(state, "accounts"),
            ["LANROLIA_NETWORK_STATE"] = Path.Combine(state, "network"),
            ["LANROLIA_HOSTTOOLS_STATE"] = Path.Combine(state, "hosttools"),
            ["SWAPI_STATE_DIR"] = Path.Combine(state, "swapi"),
        };
    }

    /// <summary>
    /// Starts the service from a folder (the start's own settings with the node's port, node id and state), after
    /// making its administrator and the node-to-node service user in the accounts stand-in.
    /// </summary>
    public ServiceProcess StartNode(string folder, string state, int port, Dictionary<string, string> environment)
    {
        WriteSettings(folder, new Dictionary<string, object>
        {
            ["SiteSettings:NetworkSettings:API_port"] = port,
            ["SiteSettings:NetworkSettings:API_SSL_port"] = port + 1,
            ["LicenseManager:Port"] = LicensePort,
            ["Storage:NodeId"] = Guid.NewGuid().ToString(),
            ["PersistStorageSettings:DataBaseFileName"] = Path.Combine(state, "platform.db"),
            ["PersistStorageSettings:PluginDataBaseFileName"] = Path.Combine(state, "plugin.db"),
            ["Storage:VolumesMountPath"] = Path.Combine(state, "volumes"),
            ["GeneralOptions:HostsFile"] = Path.Combine(state, "hosts"),
            ["GeneralOptions:TimeSyncFile"] = Path.Combine(state, "timesyncd.conf"),
            ["SshManagement:ConfigFolder"] = Path.Combine(state, "ssh"),
            ["NvmfTarget:SettingsPath"] = Path.Combine(state, "miverel-nvmf-target.conf"),
            ["PlatformAuthenticatorConfig:CertificatesDirectoryPath"] = Path.Combine(state, "partners"),
            ["PartnerConnection:Address"] = $"127.0.0.1:{port}",
            ["FileServices:ScriptsPath"] = Stub("fileservices"),
            ["Integration:VCenter:PluginEnabled"] = true,
            ["Integration:VCenter:PluginEndpoint"] = $"http://127.0.0.1:{Port + 5}",
            ["Integration:VCenter:PluginSetupEndpoint"] = "/vcenter/plugin/setup",
        });
        Run(environment, "useradd", "-p", Crypt(AdminPassword), AdminName);
        Run(environment, "useradd", ServiceUserName);
        var service = new ServiceProcess(Path.Combine(folder, "MiveRel.VSAManagement.dll"), environment);
        service.WaitForPort(port, 120);
        return service;
    }

    public HttpClient Client { get; }

    public string Output => _service.Output;

    /// <summary>POST api/v1/account/login without the fixture's token; the answer's JSON.</summary>
    public JObject Login(string name, string password)
    {
        using var client = new HttpClient { BaseAddress = Client?.BaseAddress ?? new Uri($"http://127.0.0.1:{Port}/") };
        var response = client.PostAsync("api/v1/account/login", Json(new { username = name, password })).Result;
        return JObject.Parse(response.Content.ReadAsStringAsync().Result);
    }

    /// <summary>Calls the service; the status code and the body's JSON (null when the body is empty or no JSON).</summary>
    public (int Status, JToken Body) Call(HttpMethod method, string path, object body = null)
    {
        var request = new HttpRequestMessage(method, path) { Content = body == null ? null : Json(body) };
        var response = Client.SendAsync(request).Result;
        var text = response.Content.ReadAsStringAsync().Result;
        JToken json = null;
        try { json = string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text); } catch (Newtonsoft.Json.JsonReaderException) { json = text; }
        return ((int)response.StatusCode, json);
    }

    /// <summary>Waits for the task a long-running route answered with; the task as GET api/v1/tasks/{id} gives it.</summary>
    public JToken Finished(JToken created)
    {
        for (var i = 0; i < 120; i++)
        {
            var (status, task) = Call(HttpMethod.Get, "api/v1/tasks/" + created["id"]);
            if (status == 200 && task["finish_time"]?.Type is JTokenType.String or JTokenType.Date)
                return task;
            Thread.Sleep(500);
        }
        throw new TimeoutException("task " + created["id"]);
    }

    /// <summary>Runs a long-running route (answered 201) and waits for its task; the task's text.</summary>
    public string RunTask(HttpMethod method, string path, object body)
    {
        var (status, created) = Call(method, path, body);
        Assert.Equal(201, status);
        return Finished(created).ToString();
    }

    public static StringContent Json(object body) => new(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

    /// <summary>Runs a stand-in tool of the run (on the fixture's PATH and state); its standard output.</summary>
    public string Run(string tool, params string[] args) => Run(Environment, tool, args);

    private string Run(Dictionary<string, string> environment, string tool, params string[] args)
    {
        var info = new ProcessStartInfo(tool) { RedirectStandardOutput = true, UseShellExecute = false };
        foreach (var arg in args) info.ArgumentList.Add(arg);
        foreach (var (key, value) in environment) info.Environment[key] = value;
        info.FileName = Path.Combine(Root, "stubs", "accounts", "bin", tool);
        using var process = Process.Start(info);
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    private static string Crypt(string password)
    {
        var info = new ProcessStartInfo("openssl", "passwd -6 -stdin") { RedirectStandardInput = true, RedirectStandardOutput = true };
        using var process = Process.Start(info);
        process.StandardInput.Write(password);
        process.StandardInput.Close();
        return process.StandardOutput.ReadToEnd().Trim();
    }

    /// <summary>The service reads only its appsettings.json: the start's own file with the run's values.</summary>
    private void WriteSettings(string folder, Dictionary<string, object> values)
    {
        var settings = JObject.Parse(File.ReadAllText(Path.Combine(Root, "064_MiveRelVSAManagement", "appsettings.json")));
        foreach (var (key, value) in values)
        {
            var parts = key.Split(':');
            var section = settings;
            foreach (var part in parts[..^1])
                section = (JObject)(section[part] ??= new JObject());
            section[parts[^1]] = JToken.FromObject(value);
        }
        File.WriteAllText(Path.Combine(folder, "appsettings.json"), settings.ToString());
    }

    private string Stub(string folder) => Path.Combine(Root, "stubs", folder);

    private static string SourceDirectory([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

    public void Dispose()
    {
        Client.Dispose();
        _service.Dispose();
        _license.Dispose();
    }
}

[CollectionDefinition(Name)]
public class VsaServiceCollection : ICollectionFixture<VsaServiceFixture>
{
    public const string Name = "VSA service";
}
