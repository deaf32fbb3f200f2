/*
 * Starts the metrics store program as a separate process on port 9600, posts one Telegraf-style
 * JSON batch and checks the results: raw records and a minute sample in Aerospike, the batch
 * written to a file in the file mode, and 400 for malformed input. The class is in the "service"
 * collection, so xUnit runs its tests one after another and never starts two services on the port
 * at once. Each test gets its own data folder, passed to the service through the environment and
 * deleted on dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Aerospike.Client;
using LanroLia.Performance.Client;
using LanroLia.Performance.Client.DTO;
using Tests.Shared;
using Xunit;

namespace Telegraf.Tests;

/// <summary>
/// Runs the metrics store service as its start command does, with the Aerospike data folder in a
/// temporary directory, and posts Telegraf batches to it.
/// </summary>
[Collection("service")]
public sealed class MetricsServiceTests : IDisposable
{
    private const string Url = "http://127.0.0.1:9600/api/v1/metrics";
    private static readonly string DllPath = Path.Combine(AppContext.BaseDirectory, "LanroLia.Telegraf.MetricsStore.dll");
    private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "telegraf-tests-" + Guid.NewGuid().ToString("N"));
    private readonly HttpClient _http = new();
    /// <summary>
    /// A whole minute ten minutes back, so every sample lies in the past: at 1000 s now it gives
    /// 1000/60*60-600 = 960-600 = 360.
    /// </summary>
    private readonly long _t0 = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 60 * 60 - 600;

    public MetricsServiceTests()
    {
        // The test reads the store through the same stand-in folder the service writes to.
        Environment.SetEnvironmentVariable("Aerospike__DataPath", _dataPath);
    }

    private ServiceProcess Start(params string[] args)
    {
        // Aerospike__DataPath is the environment form of the Aerospike:DataPath setting in .NET
        // configuration.
        var service = new ServiceProcess(DllPath, new Dictionary<string, string> { ["Aerospike__DataPath"] = _dataPath }, args);
        service.WaitForPort(9600);
        return service;
    }

    /// <summary>
    /// Five entries: a log event at t0 and four cpu metrics at t0, t0+30, t0+60 and t0+90 with
    /// usage_idle 10, 20, 30 and 40.
    /// </summary>
    private string Batch() =>
        "{\"metrics\":[" +
        $"{{\"name\":\"log\",\"timestamp\":{_t0},\"tags\":{{\"host\":\"h1\",\"plugin_name\":\"mdadm\",\"level\":\"warning\"}},\"fields\":{{\"message\":\"md0 degraded\"}}}}," +
        string.Join(",", new[] { 10.0, 20.0, 30.0, 40.0 }.Select((v, i) =>
            $"{{\"name\":\"metric\",\"timestamp\":{_t0 + i * 30},\"tags\":{{\"host\":\"h1\",\"plugin_name\":\"cpu\",\"cpu\":\"cpu-total\"}},\"fields\":{{\"usage_idle\":{v:F1}}}}}")) +
        "]}";

    private HttpResponseMessage Post(string json) =>
        _http.PostAsync(Url, new StringContent(json, Encoding.UTF8, "application/json")).Result;

    [Fact]
    public void PostedBatch_StoresRawMetricsAndResampledSamples()
    {
        // Disposing ends the service before the store is read.
        using (Start())
        {
            Assert.Equal(HttpStatusCode.OK, Post(Batch()).StatusCode);
        }

        // Raw measurements land in the base set (events are not kept there).
        using var client = new AerospikeClient("127.0.0.1", 3000);
        var statement = new Statement();
        statement.SetNamespace("lanrolia");
        statement.SetSetName("metrics");
        var raw = new List<Aerospike.Client.Record>();
        using (var rs = client.Query(new QueryPolicy(), statement))
            while (rs.Next()) raw.Add(rs.Record);
        Assert.Equal(new[] { 10.0, 20.0, 30.0, 40.0 }, raw.Select(r => (double)r.GetMap("fields")["usage_idle"]).OrderBy(v => v));

        // The window t0..t0+60 is closed by the sample at t0+60 and read back as the VSA reader does.
        using var reader = new PerformanceClient(new DtoPerformanceClientSettings { Ip = "127.0.0.1", Port = 3000, Namespace = "lanrolia", Set = "metrics" });
        // Assert.Single fails if any other minute in t0-60..t0+600 also has a sample.
        var sample = Assert.Single(reader.GetMetrics<DtoCpuMetric>(new GetMetricsQuery("minute", _t0 - 60, _t0 + 600)));
        Assert.Equal(_t0, sample.Timestamp);
        Assert.Equal(20.0, sample.Fields.UsageIdle, 6);
        Assert.Equal("h1", sample.Tags.Host);
    }

    [Fact]
    public void FileStubMode_WritesTheBatchToTheFile()
    {
        var file = Path.Combine(_dataPath, "metrics.json");
        using (Start("-MetricsStoreFileStub", file))
        {
            Assert.Equal(HttpStatusCode.OK, Post(Batch()).StatusCode);
        }

        var text = File.ReadAllText(file);
        // Five is the log event plus the four metrics of Batch.
        Assert.Contains("\"count\": 5", text);
        Assert.Contains("md0 degraded", text);
    }

    [Fact]
    public void MalformedBatch_IsRejected()
    {
        using (Start())
        {
            // An empty metrics list and a metric without tags are both refused.
            Assert.Equal(HttpStatusCode.BadRequest, Post("{\"metrics\":[]}").StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest,
                Post($"{{\"metrics\":[{{\"name\":\"metric\",\"timestamp\":{_t0},\"fields\":{{\"usage_idle\":1.0}}}}]}}").StatusCode);
        }
    }

    public void Dispose()
    {
        _http.Dispose();
        // Clears the variable set in the constructor so the next test instance starts without it.
        Environment.SetEnvironmentVariable("Aerospike__DataPath", null);
        if (Directory.Exists(_dataPath)) Directory.Delete(_dataPath, true);
    }
}
