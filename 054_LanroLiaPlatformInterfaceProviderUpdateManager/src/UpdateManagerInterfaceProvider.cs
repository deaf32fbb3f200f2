/*
 * Builds the REST settings of the update manager service when the base provider asks for them. It
 * keeps those settings and the platform in static properties and points the web host at
 * WebServiceStarter. The starter reads those statics in its constructor, so LoadSettings has to
 * have run before the host creates it, or the starter gets nulls. The statics are per process, so
 * the last LoadSettings call decides what every starter sees.
 */
using System.IO;
using System.Reflection;
using Microsoft.AspNetCore.Hosting;
using NLog;
using LanroLia.Common;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager
{
    /// <summary>
    /// REST interface provider of the update manager service: hosts its web service on the
    /// provider's ports; HTTPS uses the platform's certificate, made from the certificate
    /// parameters the service registers.
    /// </summary>
    public class UpdateManagerInterfaceProvider : InterfaceProviderRest
    {
        public const string ProviderUid = "E9A4E45C-75E0-4526-8DFA-1EC9E639E658";
        public const string ProviderType = "LanroLia.Platform.InterfaceProvider.UpdateManager";
        public const string ProviderName = "UpdateManagerInterfaceProvider";
        public const string ProviderDescription = "REST provider for Update Manager";

        public const int DefaultApiPort = 9700;
        public const int DefaultApiSslPort = 9743;

        internal static IPlatform Platform { get; private set; }

        internal static InterfaceProviderRestSettings Settings { get; private set; }

        public UpdateManagerInterfaceProvider()
            : base(new ComponentInfo(ProviderUid, ProviderType, ProviderName, ProviderDescription))
        {
            Logger = LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// Publishes the platform and settings for the startup class, which the web host builds by
        /// type.
        /// </summary>
        protected override InterfaceProviderRestSettings LoadSettings(IPlatform platform)
        {
            Platform = platform;
            // RedirectToHTTPS is false, so requests on the plain port 9700 are served rather than
            // redirected. LocalPath is the folder of the assembly holding this class.
            Settings = new InterfaceProviderRestSettings
            {
                API_port = DefaultApiPort,
                API_SSL_port = DefaultApiSslPort,
                ProviderName = ProviderName,
                ProviderDescription = ProviderDescription,
                ProviderVerStr = "v1.0",
                ProviderApiVerStr = "v1.0",
                ProviderApiName = "Update Manager REST API",
                ProviderApiDescription = "REST endpoint for Update Manager",
                LocalPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                RedirectToHTTPS = false,
                ConfigureIdentity = true,
                ConfigureCors = true,
                UseRequestLogging = true,
                Swagger = new SwaggerSettings { IsConfigured = false }
            };
            // The same instance goes to the base class and to the Settings property, so both see
            // one object.
            return Settings;
        }

        protected override IWebHostBuilder ConfigureAspCore(IWebHostBuilder webHost, InterfaceProviderRestSettings settings)
        {
            // The settings argument is not used here; the starter takes its settings from the
            // static property instead.
            return webHost.UseStartup<WebServiceStarter>();
        }
    }
}
