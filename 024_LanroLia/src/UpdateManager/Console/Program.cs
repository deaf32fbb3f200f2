/*
 * Startup for the update manager service. Main first makes sure a JSON config file exists beside
 * the executable, downloading it from the ConfigUrl in appsettings.json when absent. It then picks
 * a Windows-service or plain platform runner and hands it DoPlatformConfiguration as the
 * configuration callback. That callback sets the build version, starts optional bash client
 * logging, and registers the components and services. Stub mode, read from the process command
 * line, swaps the real authenticator for a stub and leaves out the management plugin. Any
 * exception during startup is written to standard error and turns into exit code 1.
 */
using Microsoft.Extensions.Configuration;
using LanroLia.Common.Authentication;
using LanroLia.Common.Authentication.Identity;
using LanroLia.Common.Authentication.Identity.Stores;
using LanroLia.Common.Authentication.Stub;
using LanroLia.Common.Configuration;
using LanroLia.Common.EventLog;
using LanroLia.Common.Security;
using LanroLia.Core;
using LanroLia.Core.WindowsService;
using LanroLia.Platform.InterfaceProvider.UpdateManager;
using LanroLia.Platform.Plugin.UpdateManager;
using LanroLia.Platform.Plugin.UpdateManager.Helpers;
using LanroLia.Platform.Plugin.UpdateManager.Updater.Types;
using LanroLia.UpdateManager.Console.EventLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace LanroLia.UpdateManager.Console
{
    internal class AssemblyDataConstants
    {
        public const string AssemblyDescription = ""; // replaced by the build system with initiator data.
        public const string AssemblyProduct = "Update manager service";
        public const string AssemblyTitle = "Update manager service";
    }

    public class Program
    {
        /// <summary>
        /// Passed to the runner as the application name and also used in the startup failure
        /// message.
        /// </summary>
        private const string AppName = "LanroLia.UpdateManager.Service";

        private const string RunAsServiceParameter = "--as-service";
        private const string EnableBashClientLogKey = "Log:EnableBashClientLog";
        private const string BashClientLogFilePathKey = "Log:BashClientLogFileName";
        /// <summary>
        /// Shared by the whole process; only the config download uses it.
        /// </summary>
        private static HttpClient _httpClient = new HttpClient();

        public static async Task<int> Main(string[] args)
        {
            try
            {
                // Runs before any runner exists, so a missing appsettings.json, a bad ConfigUrl or
                // a failed download ends startup through the catch below.
                await EnsureConfigExistAsync();

                // Only Main's own args are checked for the service switch, while stub mode is read
                // from the process command line; Run's result becomes the process exit code.
                IPlatformRunner runner = runner = args.Contains(RunAsServiceParameter)
                    ? new WinServicePlatformRunner()
                    : new PlatformRunner();

                return runner.Run(AppName, args, config =>
                {
                    DoPlatformConfiguration(config);
                });
            }
            catch (Exception e)
            {
                // A null message is printed as empty quotes.
                var r = System.Console.Error;
                r.WriteLine($"Failed to start {AppName}. Error ('{e.Message ?? string.Empty}')");
                return 1;
            }
        }

        private static async Task EnsureConfigExistAsync()
        {
            // BaseDirectory normally ends with a separator, so GetDirectoryName returns the folder
            // itself, e.g. "C:\app\" gives "C:\app".
            var appPath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
            var config = GetConfigs(appPath);
            // With ProductId "p" and ConfigId "c" the file becomes "<app>\p\c.json";
            // WriteAllTextAsync does not create folders, so "p" must already exist.
            var configPath = Path.Combine(appPath, config.ProductId, config.ConfigId);
            string configFile = configPath + ".json";
            if (!File.Exists(configFile))
            {
                // Checked only when the file is missing, so an existing config file needs no
                // ConfigUrl; the URL must be absolute.
                if (string.IsNullOrEmpty(config.ConfigUrl) || !Uri.IsWellFormedUriString(config.ConfigUrl, UriKind.Absolute))
                {
                    throw new ApplicationException("ConfigUrl is not a valid URL string.");
                }
                // The body is saved exactly as received without parsing; a non-success status
                // makes GetStringAsync throw.
                var content = await _httpClient.GetStringAsync(config.ConfigUrl);
                await File.WriteAllTextAsync(configFile, content);
            }
        }

        private static ConfigParams GetConfigs(string currentDirectory)
        {
            var json = File.ReadAllText(Path.Combine(currentDirectory, "appsettings.json"));
            // Case-insensitive matching lets "productId" and "ProductId" both bind.
            return JsonSerializer.Deserialize<ConfigParams>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        private static void DoPlatformConfiguration(IPlatformConfiguration cfg)
        {
            cfg.BuildVersion = ProductBuildInfo.AssemblyVersion;

            // Logging is set up before the services are registered.
            InitializeLog(cfg.PlatformParameters.AppConfig);

            cfg.RegisterService(scope =>
            {
                return new SSLCertificateParameters()
                {
                    CommonName = "Contoso Updater Local CA",
                    StateOrProvinceName = "Massachusetts",
                    CountryName = "US",
                    EmailAddress = "noreply@contoso.example",
                    OrganizationName = "Contoso Labs Ltd",
                    OrganizationalUnitName = "Contoso Labs Ltd"
                };
            });

            // The interface provider below is bound in both modes; only this plugin depends on
            // stub mode.
            if (!IsInStubMode())
            {
                cfg.PlatformComponents
                    .Bind<UpdateManagerManagementPlugin>();
            }

            cfg.PlatformComponents
                .Bind<UpdateManagerInterfaceProvider>();

            cfg.RegisterService<IPlatformUserStore>(s =>
            {
                return new UserRuntimeStore();
            });

            // Pairs a reader that returns no events with a writer that throws on every write.
            cfg.RegisterService(s =>
            {
                return new EventProvider(new UpdateManagerEventsReader(), new UpdateManagerEventsWriter());
            });

            // Evaluated once here and captured, so every authenticator resolution sees the same
            // mode.
            var stubMode = IsInStubMode();

            cfg.RegisterService<IPlatformAuthenticator>(scope =>
            {
                if (stubMode)
                {
                    return new PlatformAuthenticatorStub(scope.PlatformParameters.AppConfig);
                }

                return new PlatformAuthenticator(scope.PlatformParameters.AppConfig);
            });
        }

        private static void InitializeLog(Microsoft.Extensions.Configuration.IConfigurationRoot configurationRoot)
        {
            // A missing key counts as false; a missing file name key passes null to LogHelper.
            if (configurationRoot.GetValue(EnableBashClientLogKey, false))
            {
                string bashClientLogFileName = configurationRoot.GetValue<string>(BashClientLogFilePathKey, null);
                LogHelper.InitializeBashClientLog(bashClientLogFileName);
            }
        }

        private static void ConfigureSensitiveDataLogging(params string[] targetNames)
        {
            if(targetNames == null || targetNames.Length == 0)
            {
                return; 
            }
        }

        private static bool IsInStubMode()
        {
            // Exact, case-sensitive match against the full process command line, so it applies in
            // both runner modes.
            return Environment.GetCommandLineArgs().Contains("-InterfaceProviderStub");
        }

        [Conditional("DEBUG")]
        private static void WaitDebuggerOrKeyInputIfRequested(string[] args)
        {
            if (args.Contains("--wait-debugger"))
            {
                while (!Debugger.IsAttached) System.Threading.Thread.Sleep(500);
            }
            else if (args.Contains("--wait-key-input"))
            {
                System.Console.ReadKey(true);
            }
        }
    }
}
