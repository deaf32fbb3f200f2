/*
 * Hosts the license manager REST API as a platform interface provider.
 * InitializeInterfaceProviderSettings builds one static settings object. During OnInitialize,
 * ReInitializeSiteSettings patches it from configuration, and LoadSettings returns it unchanged.
 * InitializeProviderEnv registers the license adapter in PlatformServices and builds the model
 * mapper. ConfigureAspCore hands startup to WebServiceStarter, which reads the static Platform and
 * settings exposed here, so OnInitialize must store the platform before the web host starts.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.OpenApi.Models;
using NLog;
using LanroLia.Common;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.ComponentModel.InterfaceProvider;
using LanroLia.Common.Data.Model;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Common.Security;
using LanroLia.Platform.InterfaceProvider.LicenseManager.Adapters;
using LanroLia.Platform.InterfaceProvider.LicenseManager.Mappers;
using LanroLia.Utils;
using AutoMapper;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager
{
    public class LicenseManagerRestProvider : InterfaceProviderRest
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
        /// Initialized once, before the first instance constructor runs, so the constructor can
        /// read the provider name and description from it; every later read and update goes to this
        /// same object.
        /// </summary>
        private static InterfaceProviderRestSettings _licenseManagerInterfaceProviderSettings = InitializeInterfaceProviderSettings();

        internal static InterfaceProviderRestSettings LicenseManagerInterfaceProviderSettings => _licenseManagerInterfaceProviderSettings;

        public const string ProviderUid = "A2C21C60-1D40-4482-BB6D-6C3F9E831AC2";

        private const string ProviderType = "LanroLia.Platform.InterfaceProvider.LicenseManagerRestProvider";

        /// <summary>
        /// Static so that WebServiceStarter, which the web host creates on its own, can reach the
        /// platform through Platform.
        /// </summary>
        private static IPlatform _currentPlatform;

        internal static IPlatform Platform => _currentPlatform;

        internal static ComponentsModelMapper _componentsModelMapper;


        public LicenseManagerRestProvider() : base(new ComponentInfo(ProviderUid, ProviderType, LicenseManagerInterfaceProviderSettings.ProviderName, LicenseManagerInterfaceProviderSettings.ProviderDescription))
        {
            ((LanroLia.Common.ComponentModel.InterfaceProvider.InterfaceProvider)this).Logger = (LogManager.GetCurrentClassLogger());
        }

        protected override bool OnInitialize(IPlatform platform)
        {
            // Stored first because ReInitializeSiteSettings reads configuration through this
            // platform.
            _currentPlatform = platform;

            // Patch the shared settings before base initialization so the configured ports and
            // HTTPS flags are in place by the time it runs.
            ReInitializeSiteSettings();

            return base.OnInitialize(platform);
        }

        protected override InterfaceProviderRestSettings LoadSettings(IPlatform platform)
        {
            // Returns the shared static object rather than a new one, so the overrides written by
            // ReInitializeSiteSettings are what the base receives.
            return _licenseManagerInterfaceProviderSettings;
        }

        private void ReInitializeSiteSettings()
        {
            // The colon is the configuration key path separator, so this reads NetworkSettings
            // nested under SiteSettings; when the section is absent every default from
            // InitializeInterfaceProviderSettings is kept.
            var siteConfig = _currentPlatform.Parameters.AppConfig.GetSection($@"{SiteConfigConstants.SiteSettingsSection}:{SiteConfigConstants.NetworkSettingsSection}");
            if (siteConfig.Exists())
            {
                try
                {
                    _licenseManagerInterfaceProviderSettings.UseHttps = siteConfig.GetValue<bool>(SiteConfigConstants.NetworkSettings.UseHTTPS, false);
                    _licenseManagerInterfaceProviderSettings.UseLocalhost = siteConfig.GetValue<bool>(SiteConfigConstants.NetworkSettings.UseLocalhost, true);
                    // Redirect holds only when HTTPS is also on: RedirectToHTTPS=true with
                    // UseHTTPS missing or false yields false, and a missing RedirectToHTTPS key
                    // also yields false, replacing the default of true.
                    _licenseManagerInterfaceProviderSettings.RedirectToHTTPS = siteConfig.GetValue<bool>(SiteConfigConstants.NetworkSettings.RedirectToHTTPS) && _licenseManagerInterfaceProviderSettings.UseHttps;
                    // A missing key reads as 0, which is treated as not set, so the default port
                    // (80, or 8643 for SSL) stays; a port of 0 therefore cannot be configured.
                    var portVal = siteConfig.GetValue<int>(SiteConfigConstants.NetworkSettings.API_port);
                    if (portVal != default)
                    {
                        _licenseManagerInterfaceProviderSettings.API_port = portVal;
                    }
                    var sslPortVal = siteConfig.GetValue<int>(SiteConfigConstants.NetworkSettings.API_SSL_port);
                    if (sslPortVal != default)
                    {
                        _licenseManagerInterfaceProviderSettings.API_SSL_port = sslPortVal;
                    }
                }
                catch (Exception e)
                {
                    // A value that cannot convert, such as API_port="abc", throws inside the try;
                    // only the message is logged, and fields assigned before the failing key keep
                    // their new values.
                    _logger.Error($"Update settings error: {e.Message}");
                }
            }
        }

        protected override void InitializeProviderEnv()
        {
            // Creates one LicenseManagerAdapter and stores it under ILicenseManagerAdapter;
            // WebServiceStarter later registers that same instance, which is how LicenseController
            // receives it. A second call throws because the key already exists.
            PlatformServices.Instance.BindToPlatform(_platform).RegisterAdapter<ILicenseManagerAdapter, LicenseManagerAdapter>(out LicenseManagerAdapter manageUsersAdapter);
            manageUsersAdapter.SetPlatform(_platform);
            // Types without a public instance constructor are dropped by this filter.
            var mapperTypes = Assembly.GetExecutingAssembly().GetTypesWithBase<ModelDtoMapper>().Where(mapperType => mapperType.GetConstructors(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault() != null);

            _componentsModelMapper = new ComponentsModelMapper().BindAllModelMappers(mapperTypes).BindAutoMappers(new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new ModelMappingProfile());
                // With AllowNullCollections, AutoMapper maps a null source collection to null
                // instead of an empty collection.
                cfg.AllowNullCollections = true;
            }));
        }

        protected override IWebHostBuilder ConfigureAspCore(IWebHostBuilder webHost, InterfaceProviderRestSettings settings)
        {
            // The settings argument is not used here; WebServiceStarter picks up the same object
            // through LicenseManagerInterfaceProviderSettings.
            return webHost.UseStartup<WebServiceStarter>();
        }

        protected override string GetServiceSummaryLocation()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Builds the default settings, assigning the static field itself as well as returning it
        /// to the field initializer.
        /// </summary>
        private static InterfaceProviderRestSettings InitializeInterfaceProviderSettings()
        {
            var settings = new InterfaceProviderRestSettings(null) 
            {
                API_port = 80,
                API_SSL_port = 8643,
                ProviderName = "LicenseManagerRestProvider",
                ProviderDescription = "REST provider for LicenseManager plugin",
                ProviderVerStr = "V1.0",
                ProviderApiVerStr = "V1.0",
                ProviderApiName = "LicenseManagerRestProvider API",
                ProviderApiDescription = "Documentation of License Manager API",
                ProviderTermsOfService = null,
            };

            settings.Swagger = new SwaggerSettings()
            {
                IsConfigured = true,
                ApiFileName = null,
                EndPointPath = "/swagger/v1/swagger.json",
                EndpointDescription = $"{settings.ProviderName} API {settings.ProviderApiVerStr}",
                Contact = new OpenApiContact()
                {
                    Name = "License Manager Console",
                    Email = "",
                    Url = new Uri("../", UriKind.Relative)
                }
            };

            settings.LocalPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Default only: ReInitializeSiteSettings overwrites it whenever the NetworkSettings
            // section exists, and then it is true only if UseHTTPS is also true.
            settings.RedirectToHTTPS = true;
            settings.ConfigureSwagger = true;
            settings.ConfigureIdentity = true;
            settings.ConfigureCors = true;
            settings.UseRequestLogging = true;
            settings.SSLCertificateSettings = new SSLCertificateParameters()
            {
                CommonName = "MiveRel LicenseManager Local CA",
                StateOrProvinceName = "Massachusetts",
                CountryName = "US",
                EmailAddress = "noreply@licensing.example",
                OrganizationName = "MiveRel Software Inc",
                OrganizationalUnitName = "MiveRel Software Inc"
            };

            _licenseManagerInterfaceProviderSettings = settings;
            return _licenseManagerInterfaceProviderSettings;
        }
    }
}
