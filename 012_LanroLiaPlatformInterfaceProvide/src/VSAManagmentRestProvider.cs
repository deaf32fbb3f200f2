/*
 * Hosts the VSA management REST API as a platform interface provider. One static settings object
 * is built with defaults when the type is first used. OnInitialize then overwrites its fields from
 * the SiteSettings:NetworkSettings configuration section. LoadSettings and WebServiceStarter both
 * read that same object. InitializeProviderEnv builds the shared model mapper from the assembly's
 * ModelDtoMapper types and the AutoMapper profile, then registers the plugin adapter with platform
 * services.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.OpenApi.Models;
using NLog;
using LanroLia.Common;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.Data.Model;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Common.Security;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Mappers;
using LanroLia.Utils;
using AutoMapper;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement
{
    /// <summary>
    /// REST interface provider of the VSA management plugin: reads the site network settings,
    /// binds the plugin adapter and the model mappers and starts the web service.
    /// </summary>
    public class VSAManagmentRestProvider : InterfaceProviderRest
    {
        private class SiteConfigConstants
        {
            public const string SiteSettingsSection = "SiteSettings";

            public const string NetworkSettingsSection = "NetworkSettings";
            public class NetworkSettings
            {
                public const string API_port = "API_port";
                public const string API_SSL_port = "API_SSL_port";
                public const string RedirectToHTTPS = "RedirectToHTTPS";
                public const string UseHTTPS = "UseHTTPS";
                public const string UseLocalhost = "UseLocalhost";
            }
        }

        private static ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// InitializeInterfaceProviderSettings also assigns this field itself and returns the same
        /// object, so exactly one settings instance is shared.
        /// </summary>
        private static InterfaceProviderRestSettings _vsaManagerInterfaceProviderSettings = InitializeInterfaceProviderSettings();

        internal static InterfaceProviderRestSettings VSAManagerInterfaceProviderSettings => _vsaManagerInterfaceProviderSettings;

        public const string ProviderUid = "5B0E8E52-6C1D-4C37-9F0A-2A8F0C6E1D47";

        private const string ProviderType = "LanroLia.Platform.InterfaceProvider.VSAManagmentRestProvider";

        /// <summary>
        /// Set in OnInitialize; WebServiceStarter reads it through Platform, so it is null until
        /// the provider is initialized.
        /// </summary>
        private static IPlatform _currentPlatform;

        internal static IPlatform Platform => _currentPlatform;

        internal static ComponentsModelMapper _componentsModelMapper;

        /// <summary>
        /// Reading VSAManagerInterfaceProviderSettings here forces the static initializer first, so
        /// the name and description are already filled in.
        /// </summary>
        public VSAManagmentRestProvider() : base(new ComponentInfo(ProviderUid, ProviderType, VSAManagerInterfaceProviderSettings.ProviderName, VSAManagerInterfaceProviderSettings.ProviderDescription))
        {
            ((LanroLia.Common.ComponentModel.InterfaceProvider.InterfaceProvider)this).Logger = LogManager.GetCurrentClassLogger();
        }

        protected override bool OnInitialize(IPlatform platform)
        {
            // The platform is stored first because ReInitializeSiteSettings reads configuration
            // through _currentPlatform. Site values are applied before base initialization runs.
            _currentPlatform = platform;

            ReInitializeSiteSettings();

            return base.OnInitialize(platform);
        }

        /// <summary>
        /// Nothing is loaded here: it returns the shared object, including whatever
        /// ReInitializeSiteSettings changed on it.
        /// </summary>
        protected override InterfaceProviderRestSettings LoadSettings(IPlatform platform)
        {
            return _vsaManagerInterfaceProviderSettings;
        }

        private void ReInitializeSiteSettings()
        {
            var siteConfig = _currentPlatform.Parameters.AppConfig.GetSection($@"{SiteConfigConstants.SiteSettingsSection}:{SiteConfigConstants.NetworkSettingsSection}");
            // Without the section, every default from InitializeInterfaceProviderSettings stays in
            // place.
            if (siteConfig.Exists())
            {
                // A value that can't convert, such as "abc" for a bool, throws. The error is
                // logged, fields set before it keep their new values, and later ones are skipped.
                try
                {
                    _vsaManagerInterfaceProviderSettings.UseHttps = siteConfig.GetValue<bool>(SiteConfigConstants.NetworkSettings.UseHTTPS, false);
                    _vsaManagerInterfaceProviderSettings.UseLocalhost = siteConfig.GetValue<bool>(SiteConfigConstants.NetworkSettings.UseLocalhost, true);
                    // UseHttps is read first because redirect needs both flags.
                    // RedirectToHTTPS=true with UseHTTPS=false gives false, replacing the initial
                    // true.
                    _vsaManagerInterfaceProviderSettings.RedirectToHTTPS = siteConfig.GetValue<bool>(SiteConfigConstants.NetworkSettings.RedirectToHTTPS) && _vsaManagerInterfaceProviderSettings.UseHttps;
                    var portVal = siteConfig.GetValue<int>(SiteConfigConstants.NetworkSettings.API_port);
                    // A missing key reads as 0 and keeps the default 80 (443 for SSL); a value
                    // such as 8080 replaces it.
                    if (portVal != default)
                    {
                        _vsaManagerInterfaceProviderSettings.API_port = portVal;
                    }
                    var sslPortVal = siteConfig.GetValue<int>(SiteConfigConstants.NetworkSettings.API_SSL_port);
                    if (sslPortVal != default)
                    {
                        _vsaManagerInterfaceProviderSettings.API_SSL_port = sslPortVal;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error($"Update settings error: {e.Message}");
                }
            }
        }

        protected override void InitializeProviderEnv()
        {
            // The mapper is built before any data service, whose static Mapper field reads it.
            var mapperTypes = Assembly.GetExecutingAssembly().GetTypesWithBase<ModelDtoMapper>().Where(mapperType => mapperType.GetConstructors(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault() != null);

            // Types without a public instance constructor are left out before binding.
            // AllowNullCollections makes AutoMapper map null source collections to null rather
            // than to empty ones.
            _componentsModelMapper = new ComponentsModelMapper().BindAllModelMappers(mapperTypes).BindAutoMappers(new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new ModelMappingProfile());
                cfg.AllowNullCollections = true;
            }));

            // WebServiceStarter later fetches this adapter from PlatformServices.Instance and
            // registers it for injection.
            PlatformServices.Instance.BindToPlatform(_platform).RegisterAdapter<VSAManagementAdapter>();
        }

        protected override IWebHostBuilder ConfigureAspCore(IWebHostBuilder webHost, InterfaceProviderRestSettings settings)
        {
            return webHost.UseStartup<WebServiceStarter>();
        }

        protected override string GetServiceSummaryLocation()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        private static InterfaceProviderRestSettings InitializeInterfaceProviderSettings()
        {
            // Ports start at 80 and 443 until site configuration overrides them.
            var settings = new InterfaceProviderRestSettings(null)
            {
                API_port = 80,
                API_SSL_port = 443,
                ProviderName = "VSAManagmentRestProvider",
                ProviderDescription = "REST provider for VSA management plugin",
                ProviderVerStr = "V1.0",
                ProviderApiVerStr = "V1.0",
                ProviderApiName = "VSAManagmentRestProvider API",
                ProviderApiDescription = "Documentation of VSA Management API",
                ProviderTermsOfService = null,
            };

            // The Swagger JSON is served at /swagger/v1/swagger.json. The contact URL "../" is
            // relative, resolved against where the document is served.
            settings.Swagger = new SwaggerSettings()
            {
                IsConfigured = true,
                ApiFileName = null,
                EndPointPath = "/swagger/v1/swagger.json",
                EndpointDescription = $"{settings.ProviderName} API {settings.ProviderApiVerStr}",
                Contact = new OpenApiContact()
                {
                    Name = "VSA Management Console",
                    Email = "",
                    Url = new Uri("../", UriKind.Relative)
                }
            };

            settings.LocalPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // ReInitializeSiteSettings replaces this whenever the network section exists, so it
            // stays true only without that section.
            settings.RedirectToHTTPS = true;
            settings.ConfigureSwagger = true;
            settings.ConfigureIdentity = true;
            settings.ConfigureCors = true;
            settings.UseRequestLogging = true;
            settings.SSLCertificateSettings = new SSLCertificateParameters()
            {
                CommonName = "MiveRel VSA Management Local CA",
                StateOrProvinceName = "Massachusetts",
                CountryName = "US",
                EmailAddress = "noreply@licensing.example",
                OrganizationName = "MiveRel Software Inc",
                OrganizationalUnitName = "MiveRel Software Inc"
            };

            _vsaManagerInterfaceProviderSettings = settings;
            return _vsaManagerInterfaceProviderSettings;
        }
    }
}
