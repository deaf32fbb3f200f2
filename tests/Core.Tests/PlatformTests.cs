/*
 * Integration tests that drive the single PlatformService instance and PlatformRunner. They cover
 * a runner serving a REST provider over HTTP and HTTPS, refusing a second run and stopping on
 * SIGTERM. They also cover plugin commands dispatched by name, a server certificate issued from a
 * local CA, and data containers kept in storage. Every test that initializes the platform also
 * shuts it down. The certificate and storage tests call Shutdown before reading services, so they
 * expect those services to stay usable after shutdown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using LanroLia.Common.Authentication.Identity;
using LanroLia.Common.Authentication.Identity.Stores;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.DTO;
using LanroLia.Common.Security;
using LanroLia.Common.Services;
using LanroLia.Core;
using LanroLia.Utils;
using Xunit;

namespace Core.Tests
{
    // One class: the platform is a process-wide singleton, so these tests must not run in parallel.
    public class PlatformTests
    {
        /// <summary>
        /// Every test initializes and shuts down this same object, so state left behind by one test
        /// is seen by the next.
        /// </summary>
        private static readonly PlatformService Platform = Singleton<PlatformService>.Instance;
        /// <summary>
        /// The certificate test checks that the Issuer contains this CommonName, so changing it
        /// breaks that assertion.
        /// </summary>
        private static readonly Func<LanroLia.Common.Configuration.IPlatformConfiguration, SSLCertificateParameters> CaParameters =
            c => new SSLCertificateParameters { CommonName = "Core Tests Local CA", CountryName = "US" };

        [Fact]
        public void Runner_ServesHttpAndHttps_AllowsOneInstance_StopsOnSigterm()
        {
            // TestRestProvider.LoadSettings reads these static ports when the platform starts it,
            // so they must be set before Run is called.
            TestRestProvider.HttpPort = FreePort();
            TestRestProvider.HttpsPort = FreePort();
            // Run blocks until the platform stops, so it goes on a pool thread, and its result is
            // the exit code checked at the end.
            var run = Task.Run(() => new PlatformRunner().Run("LanroLia.Core.Tests", Array.Empty<string>(), cfg =>
            {
                cfg.RegisterService(CaParameters);
                cfg.RegisterService<IPlatformUserStore>(c => new UserRuntimeStore());
                cfg.PlatformComponents.Bind<TestRestProvider>();
            }));
            // Started is set only after the provider's base Start returns, so waiting on it keeps
            // the requests from arriving before the listeners are up.
            Assert.True(TestRestProvider.Started.Wait(30000));
            // A second runner with the same name, started while the first is still running, must
            // return AlreadyRunning instead of starting.
            Assert.Equal(PlatformExitCodes.AlreadyRunning, new PlatformRunner().Run("LanroLia.Core.Tests"));

            var ca = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(AppContext.BaseDirectory, "certificates", "ca.pfx"), null);
            using var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (msg, cert, chain, errors) =>
                {
                    // With CustomRootTrust and ca.pfx as the only custom root, chain.Build
                    // succeeds only for server certificates that chain to that CA. Revocation
                    // checking is off so the build does not try to fetch revocation data.
                    chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                    chain.ChainPolicy.CustomTrustStore.Add(ca);
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    return chain.Build(cert);
                }
            };
            using var client = new HttpClient(handler);
            Assert.Equal("pong", client.GetStringAsync($"http://127.0.0.1:{TestRestProvider.HttpPort}/api/v1/ping").Result);
            Assert.Equal("pong", client.GetStringAsync($"https://127.0.0.1:{TestRestProvider.HttpsPort}/api/v1/ping").Result);

            // Closes the client's connections before the process is signalled.
            client.Dispose();
            // Sends SIGTERM to the test process itself through the kill command. The runner must
            // treat it as a stop and return Success within 30 seconds.
            Process.Start("kill", $"-TERM {Environment.ProcessId}").WaitForExit();
            Assert.True(run.Wait(30000));
            Assert.Equal(PlatformExitCodes.Success, run.Result);
        }

        [Fact]
        public void PluginCommands_AreDispatchedByName_WithArguments_AndFailCleanly()
        {
            Platform.Initialize(Array.Empty<string>(), cfg => cfg.PlatformComponents.Bind<TestPlugin>());
            try
            {
                var plugins = Platform.Services.GetService<IPluginsService>();
                // The lookup goes by the name in TestPlugin's ComponentInfo, and an unknown name
                // gives null.
                var uid = plugins.LookupPlugin("TestPlugin");
                Assert.Null(plugins.LookupPlugin("OtherPlugin"));

                // The positional values "abc" and 2 fill EchoHandler's text and count parameters,
                // and the context is supplied non-null, giving "abc" + 2 + True = "abc2True".
                var response = plugins.ExecuteCommand(uid, "Echo", CommandParameters.Create(CommandExecutionType.Serial, null, "abc", 2));
                Assert.False(response.IsFailed());
                Assert.Equal("abc2True", response.GetResult<DtoOperationResult>().Message);

                var noArgs = CommandParameters.Create(CommandExecutionType.Serial, null);
                // An unknown plugin uid, an unknown command name and a handler that throws all
                // come back as failed responses rather than exceptions. For the throwing handler,
                // the exception text ends up in ErrorMessage.
                Assert.True(plugins.ExecuteCommand(new ComponentUid(Guid.NewGuid().ToString()), "Echo", noArgs).IsFailed());
                Assert.True(plugins.ExecuteCommand(uid, "Unknown", noArgs).IsFailed());
                var failed = plugins.ExecuteCommand(uid, "Fail", noArgs);
                Assert.True(failed.IsFailed());
                Assert.Contains("handler failed", failed.ErrorMessage);

                // Asynchronous execution returns a response carrying a TaskId, and the handler's
                // result is read from the task manager once WaitForComplete is true.
                var async = plugins.ExecuteCommand(uid, "Echo", CommandParameters.Create(CommandExecutionType.Asynchronous, null, "x", 1));
                var task = Platform.GetTaskManager().GetTask(async.TaskId);
                Assert.True(task.WaitForComplete());
                Assert.Equal("x1True", task.Result.GetResult<DtoOperationResult>().Message);
            }
            finally
            {
                // Shutdown runs in finally so that a failed assertion does not leave the shared
                // platform initialized for the next test.
                Platform.Shutdown();
            }
        }

        [Fact]
        public void SecurityProvider_IssuesServerCertificateFromLocalCa_AndKeepsIt()
        {
            // Each call runs a full initialize and shutdown with the CA parameters, then asks the
            // security provider for a certificate for 127.0.0.1.
            X509Certificate2 GetCertificate()
            {
                Platform.Initialize(Array.Empty<string>(), cfg => cfg.RegisterService(CaParameters));
                Platform.Shutdown();
                return Platform.GetSecurityProvider().GetCertificate("127.0.0.1");
            }

            var cert = GetCertificate();
            Assert.True(cert.HasPrivateKey);
            Assert.Contains("CN=Core Tests Local CA", cert.Issuer);
            // The address must appear as an IP entry of the subject alternative name extension,
            // and exactly one such extension must exist.
            Assert.Contains("127.0.0.1", cert.Extensions.OfType<X509SubjectAlternativeNameExtension>().Single().EnumerateIPAddresses().Select(a => a.ToString()));
            // A second initialize and shutdown gives the same thumbprint, which shows the issued
            // certificate is kept rather than issued anew.
            Assert.Equal(cert.Thumbprint, GetCertificate().Thumbprint);
        }

        [Fact]
        public void PersistService_KeepsDataContainersInSqlite()
        {
            Platform.Initialize(Array.Empty<string>(), null);
            Platform.Shutdown();
            var storage = Platform.Services.GetService<IPersistService>().Storage;
            storage.SaveObject(new DtoVSADataContainer("core-tests", "{\"a\":1}"));
            // The container goes in and out under the key "core-tests". After RemoveObject,
            // LoadObject gives null, so repeated runs start with nothing stored.
            Assert.Equal("{\"a\":1}", storage.LoadObject<DtoVSADataContainer>("core-tests").Data);
            storage.RemoveObject<DtoVSADataContainer>("core-tests");
            Assert.Null(storage.LoadObject<DtoVSADataContainer>("core-tests"));
        }

        /// <summary>
        /// Binding port 0 lets the OS choose a free loopback port, which is read back and released.
        /// Another process could take it before the test binds it.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
