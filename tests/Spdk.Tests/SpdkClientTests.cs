/*
 * Checks the SPDK client parts. First, the Bash and HTTP executors must return the same exit code,
 * stdout and stderr for one shell command. Second, failed target scripts must be parsed into JSON
 * errors. Third, the settings provider must rewrite the settings file. Last, the core and FTL mask
 * selectors must choose cores from the settings file and from the target's start configuration.
 * StartTarget writes a start configuration into a temp service folder and initialises a client
 * with the scripts under stubs/spdk; several tests build on the client it returns.
 */
using System.Diagnostics;
using System.Net.Sockets;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Storage.Management.SPDK.CoreMaskSelection;
using Newtonsoft.Json.Linq;
using Spdk.Client;
using Spdk.Client.CommandExecutor;
using Spdk.Client.CommandExecutor.Bash;
using Spdk.Client.CommandExecutor.Http;
using Spdk.Client.Exceptions;
using Spdk.Client.Models;
using Spdk.Client.Models.Enums;
using Xunit;

namespace Spdk.Tests;

/// <summary>
/// Spdk.Client's executors and script-result handling, with the SPDK target stand-in (stubs/spdk),
/// and the CPU core selectors over the settings file and the target's start configuration.
/// </summary>
public class SpdkClientTests
{
    /// <summary>
    /// Fixed port on which the Python command server is started and probed.
    /// </summary>
    private const int CommandServerPort = 8231;
    /// <summary>
    /// The command prints a string with embedded double quotes to stdout, prints "err" to stderr
    /// and exits with 3. A correct result therefore shows that the quoting survived and that the
    /// two streams and the exit code are kept apart.
    /// </summary>
    private const string Command = "printf 'a \"b\" c'; echo err >&2; exit 3";

    private static SpdkClient StartTarget(string config)
    {
        // Each call gets its own service folder, so tests never share a target configuration file.
        string servicePath = Directory.CreateTempSubdirectory("spdk-svc").FullName;
        File.WriteAllText(Path.Combine(servicePath, "spdk_config.json"), config);
        var client = SpdkClient.CreateInstance(new ClientSettings(new BashCommandExecutor()));
        // Starts the service with 512 MB of memory and the scripts folder; the target starts from
        // the config file written above.
        client.InitializeService(new ServiceInitParams
        {
            ScriptsPath = Path.Combine(SpdkJobsTests.StubsFolder, "spdk"),
            ServicePath = servicePath,
            AllocateMemoryInMb = 512
        });
        return client;
    }

    private static void AssertCommandResult(CommandResult result)
    {
        Assert.Equal(3, result.ExitCode);
        // printf adds no newline, and StdError equals "err" although echo ends it with a newline,
        // so the executor hands back stderr without that trailing newline.
        Assert.Equal("a \"b\" c", result.StdOut);
        Assert.Equal("err", result.StdError);
    }

    [Fact]
    public void BashAndHttpExecutors_RunTheCommandAndReturnItsResult()
    {
        AssertCommandResult(new BashCommandExecutor().Execute(new CommandDescriptor { Command = Command }));

        // Starts the HTTP command server. The finally block kills it even when an assertion fails.
        using var server = Process.Start(new ProcessStartInfo("python3")
        {
            ArgumentList = { Path.Combine(SpdkJobsTests.StubsFolder, "spdk", "command_server.py"), CommandServerPort.ToString() }
        });
        try
        {
            // Waits up to 50 × 100 ms = 5 s for the port to accept connections. If it never does,
            // the loop just ends and the request below fails.
            for (int i = 0; i < 50; i++)
            {
                try { using var probe = new TcpClient("127.0.0.1", CommandServerPort); break; }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
            var executor = new RequestExecutor(new Uri($"http://127.0.0.1:{CommandServerPort}/"));
            AssertCommandResult(executor.Execute(new CommandDescriptor { Command = Command }));
            // A blank command is refused and comes out as SpdkClientException.
            Assert.Throws<SpdkClientException>(() => executor.Execute(new CommandDescriptor { Command = " " }));
        }
        finally
        {
            server.Kill();
        }
    }

    [Fact]
    public void FailedScripts_AreRaisedWithTheParsedError()
    {
        var client = StartTarget("{\"subsystems\":[]}");
        // The first TCP transport is created here; the identical second call fails because that
        // transport type already exists.
        client.InitializeTransport(TransportTypeEnum.TCPTransport);

        var error = Assert.Throws<SpdkClientException>(() => client.InitializeTransport(TransportTypeEnum.TCPTransport));
        // The exception message is itself the JSON document built from the failed script's output.
        var output = JObject.Parse(error.Message);
        Assert.Equal("Failed", (string)output["status"]);
        Assert.Equal(1, (int)output["result"][0]["code"]);
        Assert.Equal("Transport type TCP already exists", ((string)output["result"][0]["other_message"]).Trim());

        // rpc.py prints the request, the JSON-RPC error response and the error line.
        var rpcOutput = new CommandResult(1,
            "request:\n{\"method\": \"nvmf_create_subsystem\", \"params\": {\"nqn\": \"nqn.2016-06.io.spdk:d1\"}}\n" +
            "Got JSON-RPC error response\nresponse:\n{\"code\": -32603, \"message\": \"Unable to create subsystem\"}\n" +
            "Error: subsystem exists", "");
        // ErrorHandler splits rpc.py's output into three parts: the JSON after "request:" goes
        // under "request", the JSON-RPC error goes under "message", and the text after "Error:"
        // goes under "other_message".
        var result = ScriptResultHandler.ErrorHandler(rpcOutput, false).Result[0];
        Assert.Equal("nvmf_create_subsystem", (string)result["request"]["method"]);
        Assert.Equal(-32603, (int)result["message"]["code"]);
        Assert.Equal("subsystem exists", ((string)result["other_message"]).Trim());
        // Exit code 0 gives null, meaning no error.
        Assert.Null(ScriptResultHandler.ErrorHandler(new CommandResult(0, "{}", ""), false));
    }

    [Fact]
    public void SettingsChange_RewritesTheFileAndRestartsTheTarget()
    {
        string settingsPath = SpdkJobsTests.CopySettingsFile();
        // An unrelated key is appended so the test can check that the rewrite keeps it.
        File.AppendAllText(settingsPath, "OTHER=\"kept\"\n");
        var provider = new SpdkSettingsProvider(StartTarget("{\"subsystems\":[]}"), settingsPath);

        // Writes every value into the settings file and restarts the target through the client
        // that was passed to the provider.
        provider.ChangeSettings(new SpdkSettings { AllocatedMemoryMb = 4096, CpuMask = "0xFF", PollingCpuMask = "0xF", FtlCpuMask = "[4-7]", BufferLargePoolCount = 2048 });
        SpdkSettings settings = provider.GetSettings();

        Assert.Equal((4096, "0xFF", "0xF", "[4-7]", 2048L),
            (settings.AllocatedMemoryMb, settings.CpuMask, settings.PollingCpuMask, settings.FtlCpuMask, settings.BufferLargePoolCount));
        Assert.Contains("OTHER=\"kept\"", File.ReadAllLines(settingsPath));
        // Reading a missing file throws; Assert.Throws demands exactly Exception, not a subclass.
        Assert.Throws<Exception>(() => new SpdkSettingsProvider(null, settingsPath + ".missing").GetSettings());
    }

    [Fact]
    public async Task CoreMaskSelector_PicksTheLeastUsedNonPollingCore()
    {
        var provider = new SpdkSettingsProvider(null, SpdkJobsTests.CopySettingsFile());
        var devices = new List<MiverelCoreMaskSelector.DeviceCpuCoreInfo> { new(1, 2), new(2, 2), new(3, 3), new(4, 0) };

        // CPUMASK 0xF without POLL_GROUPS_MASK 0x3 leaves cores 2 and 3; core 3 has fewer devices.
        Assert.Equal(3, await new MiverelCoreMaskSelector(provider, () => Task.FromResult<IEnumerable<MiverelCoreMaskSelector.DeviceCpuCoreInfo>>(devices)).GetOptimalCpuCoreAsync());
        // With no devices, cores 2 and 3 tie at zero and core 2 is chosen.
        Assert.Equal(2, await new MiverelCoreMaskSelector(provider, () => Task.FromResult(Enumerable.Empty<MiverelCoreMaskSelector.DeviceCpuCoreInfo>())).GetOptimalCpuCoreAsync());
        // Bracket form lists ranges and single cores: 0-2 expands to 0, 1, 2, followed by 6.
        Assert.Equal(new[] { 0, 1, 2, 6 }, SpdkConfigHelper.ParseCpuMasks("[0-2,6]"));
        // Hex form reads the set bits: 0x11 is binary 10001, so bits 0 and 4.
        Assert.Equal(new[] { 0, 4 }, SpdkConfigHelper.ParseCpuMasks("0x11"));
    }

    [Fact]
    public void FtlMaskSelector_PicksTheFtlCoreWithFewestFtlBdevs()
    {
        // The start config holds one FTL bdev pinned to core 2 and one malloc bdev, which is not
        // counted as an FTL bdev.
        var client = StartTarget("{\"subsystems\":[{\"subsystem\":\"bdev\",\"config\":[" +
            "{\"method\":\"bdev_ftl_create\",\"params\":{\"name\":\"ftl0\",\"core_mask\":\"[2]\"}}," +
            "{\"method\":\"bdev_malloc_create\",\"params\":{\"name\":\"m0\"}}]}]}");
        var provider = new SpdkSettingsProvider(client, SpdkJobsTests.CopySettingsFile());

        // FTL_CORES_POOL [2-3]: ftl0 runs on core 2, so core 3 is chosen.
        Assert.Equal("[3]", new FtlMaskSelector(client, provider).GetOptimalFtlCpuMask());
        // Without a bdev subsystem the selection fails and falls back to core 0.
        Assert.Equal("[0]", new FtlMaskSelector(StartTarget("{\"subsystems\":[]}"), provider).GetOptimalFtlCpuMask());
    }
}
