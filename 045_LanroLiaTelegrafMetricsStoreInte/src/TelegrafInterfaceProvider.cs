/*
 * Hosts the metrics store REST service on the platform's REST provider base. It identifies the
 * component with fixed constants and hands web host startup to WebServiceConfigurator. It also
 * builds the REST settings from the nested Settings constants and picks the listening address.
 * LoadSettings puts the platform and settings into the shared SharedDataProvider instance, which
 * the WebServiceConfigurator constructor reads; those values are null there unless LoadSettings
 * has already run.
 */
using System.IO;
using System.Net;
using System.Reflection;

using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;
using NLog;

using LanroLia.Common;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Utils;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Common;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider
{
    public class TelegrafInterfaceProvider : InterfaceProviderRest
    {
        #region ComponentInfo

        public const string ProviderUid = "C7CC2DBE-E5BA-46B4-B877-87928DB12149";
        public const string ProviderType = "LanroLia.Telegraf.MetricsStore.InterfaceProvider";
        public const string ProviderName = "TelegrafMetricsStoreInterfaceProvider";
        public const string ProviderDescription = "REST provider for Telegraf Metrics Store";

        #endregion

        #region Local constants

        private const string WebHostIpConfigPath = "WebHost:Ip"; // Path in platform App.config for WebHost ip

        #endregion

        public TelegrafInterfaceProvider() : base(new ComponentInfo(
                ProviderUid,
                ProviderType,
                ProviderName,
                ProviderDescription, 
                false))
        {
            // NLog names this logger after the declaring class.
            Logger = LogManager.GetCurrentClassLogger();
        }

        protected override IWebHostBuilder ConfigureAspCore(IWebHostBuilder webHost, InterfaceProviderRestSettings settings)
        {
            // The settings argument is not passed on here, because the configurator receives it
            // through SharedDataProvider instead.
            return webHost.UseStartup<WebServiceConfigurator>();
        }

        protected override InterfaceProviderRestSettings LoadSettings(IPlatform platform)
        {
            // Ports default to 9600 for HTTP and 9643 for HTTPS. Because RedirectToHTTPS is false,
            // WebServiceConfigurator adds no filter that requires HTTPS.
            var settings = new InterfaceProviderRestSettings
            {
                API_port = Settings.DefaultApiPort,
                API_SSL_port = Settings.DefaultApiSslPort,

                ProviderVerStr = Settings.ProviderVerStr,

                ProviderApiVerStr = Settings.Api.VerStr,
                ProviderApiName = Settings.Api.ProductName,
                ProviderApiDescription = Settings.Api.Description,
                ProviderTermsOfService = Settings.Api.TermsOfService,

                LocalPath = Settings.GetLocalPath(),

                RedirectToHTTPS = false,
                ConfigureIdentity = true,
                ConfigureCors = true,

                UseRequestLogging = true,
                Swagger = new SwaggerSettings
                {
                    Contract = Settings.Swagger.SupportContact,
                    ApiFileName = Settings.Swagger.ApiFileName,
                    EndPointPath = Settings.Swagger.EndPointPath,
                    EndpointDescription = Settings.Swagger.EndpointDescription
                }
            };

            Singleton<SharedDataProvider>.Instance.Platform = platform;
            Singleton<SharedDataProvider>.Instance.Settings = settings;
                
            return settings;
        }

        protected override IPAddress GetCurrentIp()
        {
            // Uses the WebHost:Ip app-config value when it parses as an IP address, and otherwise
            // falls back to the base class choice.
            return IPAddress.TryParse(_platform.Parameters.AppConfig[WebHostIpConfigPath], out var address) ? 
                address : 
                base.GetCurrentIp();
        }

        #region Internal classes

        /// <summary>
        /// Constants that feed LoadSettings and the Swagger document. ProviderVerStr, Api.VerStr
        /// and the Swagger endpoint description each repeat the same version text separately.
        /// </summary>
        internal static class Settings
        {
            public const int DefaultApiPort = 9600;
            public const int DefaultApiSslPort = 9643;

            public const string ProviderPublicName = "Telegraf Metrics Store Provider REST";
            public const string ProviderCompanyName = "MiveRel";
            public const string ProviderCompanyEmail = "";
            /// <summary>
            /// Built as a relative Uri, because None is not an absolute URI and constructing it as
            /// absolute would throw UriFormatException.
            /// </summary>
            public static readonly System.Uri ProviderCompanyUrl = new System.Uri("None", System.UriKind.Relative);
            public const string ProviderVerStr = "v0.1.1";

            #region Local method

            internal static string GetLocalPath()
            {
                // CodeBase is a URI, so it is turned into a local file path before its directory
                // is taken, which gives the folder holding this assembly.
                return Path.GetDirectoryName(new System.Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            }

            #endregion

            #region Internal classes

            internal static class Swagger
            {
                public const string ApiFileName = "LanroLia.Telegraf.MetricsStore.InterfaceProvider.Rest.xml";

                /// <summary>
                /// Contains v1, the same document name that WebServiceConfigurator.SwaggerDefineDoc
                /// registers.
                /// </summary>
                public const string EndPointPath = "/swagger/v1/swagger.json";
                public const string EndpointDescription = "Telegraf Metrics Store Provider REST API v0.1.1";

                /// <summary>
                /// Static readonly rather than const because OpenApiContact is an object; it is
                /// created when the Swagger class's statics are first touched.
                /// </summary>
                public static readonly Microsoft.OpenApi.Models.OpenApiContact SupportContact = new Microsoft.OpenApi.Models.OpenApiContact
                {
                    Name = ProviderCompanyName,
                    Email = ProviderCompanyEmail,
                    Url = ProviderCompanyUrl
                };
            }

            internal static class Api
            {
                public const string ProductName = "Telegraf Metrics Store Provider REST API";
                public const string VerStr = "v0.1.1";
                public const string Description = "REST endpoint for Telegraf Metrics Store Provider";
                public const string TermsOfService = "None";
            }         

            #endregion

        }

        #endregion
    }
}
