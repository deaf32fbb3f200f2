using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Logging;
using NLog.Web;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Common.Security;
using LanroLia.Common.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;


namespace LanroLia.Common.InterfaceProvider.Rest
{

    /// <summary>
    /// Base class for REST providers. It builds a Kestrel host during OnInitialize, serves it
    /// through Start, and writes a summary file next to the assembly.
    /// </summary>
    public abstract class InterfaceProviderRest : ComponentModel.InterfaceProvider.InterfaceProvider
    {
        protected InterfaceProviderRestSettings _settings;
        protected IWebHost _host;

        private readonly string _summaryFileName = "service_summary.txt";

        /// <summary>
        /// Gets the component model mapper.
        /// </summary>
        /// <value>The models mapper.</value>
        protected ComponentsModelMapper ModelsMapper { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InterfaceProviderRest"/> class.
        /// </summary>
        /// <param name="providerInfo">The provider information.</param>
        protected InterfaceProviderRest(ComponentModel.ComponentInfo providerInfo) : base(providerInfo)
        {
        }
        /// <summary>
        /// Starts the web host, if it has been built.
        /// Start errors are logged.
        /// </summary>
        public override void Start()
        {
#pragma warning disable CA1416 // 'Microsoft.AspNetCore.Hosting.IWebHost.RunAsync(CancellationToken)' is unsupported on: 'ios', 'maccatalyst', 'tvos'
            try
            {
                // The returned task is not awaited; exceptions thrown synchronously reach the catch
                // below, and a faulted task is logged by its continuation. The host keeps running in
                // the background. If the build failed, _host is null and nothing starts.
                _host?.RunAsync()?.ContinueWith(
                    t => LogRestInterfaceProviderExceptions(t.Exception.GetBaseException(), "Starting web host error."),
                    TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                LogRestInterfaceProviderExceptions(ex, "Starting web host error.");
            }
#pragma warning restore CA1416
        }

        /// <summary>
        /// Initializes the provider.
        /// </summary>
        /// <param name="platform">The platform.</param>
        /// <returns>true if successful init, false otherwise</returns>
        protected override bool OnInitialize(IPlatform platform)
        {
            try
            {
                // Settings must be loaded before the host is configured, because the ports and
                // LocalPath are read from them.
                _settings = LoadSettings(platform);
                // _platform has to be set before ConfigureAspSSL and the summary file code run,
                // since GetCurrentIp and GetCertificate read it.
                _platform = platform;
                ModelsMapper = new ComponentsModelMapper();

                InitializeProviderEnv();

                // The builder is configured in a fixed order: logging, then derived-class
                // configuration, then logging filters, and Kestrel last.
                IWebHostBuilder aspHost = WebHost.CreateDefaultBuilder();
                try
                {
                    NLog.Web.AspNetExtensions.UseNLog(aspHost);
                    aspHost.UseSetting(WebHostDefaults.DetailedErrorsKey, "true");
                    ConfigureAspCore(aspHost, _settings);
                    ConfigureAspLogging(aspHost);
                    ConfigureAspSSL(aspHost);
                    _host = aspHost.Build();
                }
                catch (Exception ex)
                {
                    // A build failure is stored and returns false, so the summary file is not
                    // written.
                    this.InitializationException = ex;
                    LogRestInterfaceProviderExceptions(ex, "Web application host build error.");
                    return false;
                }

                /* Create MOTD. */
                CreateMOTDFile(
                    GetServiceSummaryFile(),
                    GetBuildNumber(),
                    GetBuildDate(),
                    GetCurrentIp()?.ToString(),
                    _settings.API_port,
                    GetCertificate().Thumbprint);
                // If the summary file cannot be written, the outer catch reports initialization as
                // failed even though the host was already built.
                return true;
            }
            catch (Exception ex)
            {
                this.InitializationException = ex;
                LogRestInterfaceProviderExceptions(ex, "Web host initialization error.");
                return false;
            }
        }

        /// <summary>
        /// Stops the web host when the platform shuts down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _host?.StopAsync().GetAwaiter().GetResult();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Removes the summary file after the base reset, so that stale connection details are not
        /// left behind.
        /// </summary>
        public override void Reset(List<DtoNamedParameter> parameters)
        {
            base.Reset(parameters);
            DeleteServiceSummaryFile();
        }

        /// <summary>
        /// Load InterfaceProviderRest appsettings.json, to load more settings use InitializeProviderEnv()
        /// </summary>
        /// <param name="platform">Platform object.</param>
        /// <returns>InterfaceProviderRestSettings file content.</returns>
        protected abstract InterfaceProviderRestSettings LoadSettings(IPlatform platform);

        /// <summary>
        /// Initializes the provider environment.
        /// This method is called during initialization, before the web host is built.
        /// </summary>
        protected virtual void InitializeProviderEnv()
        { }

        /// <summary>
        /// Configures the Asp.net core web host
        /// </summary>
        /// <param name="webHost">asp.net core web host which will be used to create web application.</param>
        /// <param name="settings">Provider's rest settings object.</param>
        protected virtual IWebHostBuilder ConfigureAspCore(IWebHostBuilder webHost, InterfaceProviderRestSettings settings)
        {
            return webHost;
        }

        /// <summary>
        /// Configures the Asp.net core logging
        /// </summary>
        /// <param name="hostBuilder">ASP.NET Core web host which will be used to configure logging.</param>
        protected virtual IWebHostBuilder ConfigureAspLogging(IWebHostBuilder hostBuilder)
        {
            return hostBuilder.ConfigureLogging(logging =>
             {
                 // Framework logs below Error are suppressed, and DataProtection logs are turned
                 // off entirely.
                 logging.AddFilter("Microsoft", LogLevel.Error).AddFilter("Microsoft.AspNetCore.DataProtection", LogLevel.None).AddConsole();
             });
        }

        /// <summary>
        /// Opens a plain listener on API_port and an HTTPS listener on API_SSL_port, both bound to
        /// the same address. If the two ports are equal, the listeners conflict.
        /// </summary>
        protected virtual void UseKestrel(IWebHostBuilder hostBuilder, string contentRootPath, IPAddress ipAddress, X509Certificate2 sslSert)
        {
#pragma warning disable IL3050 // Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality when AOT compiling.
            hostBuilder.UseKestrel(options =>
            {
                // Leaves the Server header out of responses.
                options.AddServerHeader = false;
                options.Listen(ipAddress, _settings.API_port);
                options.Listen(ipAddress, _settings.API_SSL_port, listenOptions =>
                {
                    listenOptions.UseHttps(sslSert);
                });
            }).UseContentRoot(contentRootPath);
#pragma warning restore IL3050 // Calling members annotated with 'RequiresDynamicCodeAttribute' may break functionality when AOT compiling.
        }


        #region MOTD Interface

        /// <summary>
        /// Creates the service summary file.
        /// </summary>
        /// <param name="serviceSummaryFile">The service summary file.</param>
        /// <param name="assemblyVersion">The assembly version.</param>
        /// <param name="dateVersion">The date version.</param>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="port">The port.</param>
        /// <param name="certificateThumbprint">The certificate thumbprint.</param>
        protected virtual void CreateMOTDFile(
            string serviceSummaryFile,
            string assemblyVersion,
            string dateVersion,
            string ipAddress,
            int port,
            string certificateThumbprint)
        {
            Logger.Info("MOTD file creating ... [TBD]");
            Logger.Debug("MOTD path: " + GetServiceSummaryFile() + ")");
            // File.CreateText overwrites any existing summary file.
            StreamWriter outputFile = File.CreateText(serviceSummaryFile);
            outputFile.Write("=====================================================================\n");
            outputFile.Write($"Build: {assemblyVersion} ({dateVersion})\n");
            // The link shows only the plain HTTP port. If the IP cannot be parsed, it reads
            // 0.0.0.0.
            outputFile.Write($"Web console: http://{ipAddress}:{port}\n");
            outputFile.Write("SSL certificate fingerprint: " + certificateThumbprint + "\n");
            outputFile.Write("=====================================================================\n");
            outputFile.Close();
        }

        /// <summary>
        /// Returns the current IP Address, or IPAddress.Any when it cannot be parsed.
        /// </summary>
        protected virtual IPAddress GetCurrentIp()
        {
            // Reads the appliance address on each call, so the host binding and the summary file
            // can differ if settings change between calls.
            var systemManager = _platform.Services.GetService<IPlatformApplianceManagementService>();
            var ipString = systemManager.CurrentNetworkSettings.IpAddress;
            if (!IPAddress.TryParse(ipString, out IPAddress ip))
            {
                // A missing or invalid address falls back to IPAddress.Any, which makes Kestrel
                // listen on all interfaces.
                ip = IPAddress.Any;
            }
            return ip;
        }

        /// <summary>
        /// Gets the certificate.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <returns>An instance of X509Certificate2`</returns>
        protected virtual X509Certificate2 GetCertificate(string? ipAddress = null)
        {
            if (string.IsNullOrEmpty(ipAddress))
            {
                ipAddress = GetCurrentIp().ToString();
            }
            // If there is no security provider, the result is null. The summary file code then
            // dereferences Thumbprint and throws.
            var securityProvider = _platform.GetSecurityProvider();
            var cert = securityProvider?.GetCertificate(ipAddress);
            return cert;
        }

        /// <summary>
        /// Configures the Asp.net core SSL
        /// </summary>
        /// <param name="hostBuilder">web host that is being built</param>
        protected IWebHostBuilder ConfigureAspSSL(IWebHostBuilder hostBuilder)
        {
            // The certificate is chosen for the current IP, so it matches the address that Kestrel
            // binds to.
            var certificate = GetCertificate();
            var contentRoot = _settings.LocalPath;
            UseKestrel(hostBuilder, contentRoot, GetCurrentIp(), certificate);
            return hostBuilder;
        }

        /// <summary>
        /// Logs the REST interface provider exceptions.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="errorDescription">The error description.</param>
        protected virtual void LogRestInterfaceProviderExceptions(Exception ex, string errorDescription)
        {
            Logger.Error($"{errorDescription} [Error:'{ex.Message}']");
            if (ex.InnerException != null)
            {
                Logger.Debug("Inner exception message: " + ex.InnerException.Message);
            }

            if (!string.IsNullOrEmpty(ex.StackTrace))
            {
                Logger.Debug("Stack Trace: " + ex.StackTrace);
            }
        }


        /// <summary>
        /// Create build number
        /// </summary>
        /// <returns>string</returns>
        protected virtual string GetBuildNumber()
        {
            DtoServiceHostSettings SystemInfo = _platform.Services.GetService<IPlatformApplianceManagementService>().GetServiceHostSettings();
            // Formatted as "Version.Build", for example "2.1" and "345" give "2.1.345".
            return SystemInfo.Version + "." + SystemInfo.Build;
        }

        /// <summary>
        /// Create build date
        /// </summary>
        /// <returns>string</returns>
        protected virtual string GetBuildDate()
        {
            // Uses the file creation time of the assembly, formatted in the current culture's
            // short date.
            return File.GetCreationTime(Assembly.GetExecutingAssembly().Location).ToShortDateString();
        }

        /// <summary>
        /// Deletes the MOTD file.
        /// </summary>
        private void DeleteServiceSummaryFile()
        {
            Logger.Trace("Deleting MOTD file " + GetServiceSummaryFile());
            try
            {
                // File.Delete does not throw when the file is absent. Other errors are logged and
                // ignored.
                File.Delete(GetServiceSummaryFile());
            }
            catch (Exception ex)
            {
                Logger.Error("Delete MOTD file error : " + ex.Message);
            }
        }

        /// <summary>
        /// Gets the service summary location.
        /// </summary>
        protected virtual string GetServiceSummaryLocation()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Gets the service (.Rest) summary file.
        /// </summary>
        protected virtual string GetServiceSummaryFile()
        {
            return Path.Combine(GetServiceSummaryLocation(), _summaryFileName);
        }

        #endregion MOTD Interface
    }
}
