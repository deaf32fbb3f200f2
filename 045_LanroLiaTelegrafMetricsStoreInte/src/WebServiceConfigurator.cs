/*
 * Configures the ASP.NET Core services for the REST provider, and TelegrafInterfaceProvider starts
 * it through UseStartup. Its constructor takes the platform and settings from SharedDataProvider.
 * It registers the data service, the platform component and the model mappers. It then registers
 * the metric side: three metric processors run by a processor manager, the resampling options and
 * services, and finally the metrics store.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using LanroLia.Common;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Common.InterfaceProvider.Rest.Components;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Common.InterfaceProvider.Rest.Extensions;
using LanroLia.Utils;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Common;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.DataServices;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.DataServices.Distributed;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling.Options;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider
{
    internal class WebServiceConfigurator : WebServiceStarter
    {

        public WebServiceConfigurator(IConfiguration configuration) 
            : base(configuration)
        {
            // Both are read here, not injected, because they come from
            // TelegrafInterfaceProvider.LoadSettings; AddMvcService and SwaggerDefineDoc
            // dereference _settings, and ConfigureMetricsStore dereferences _platform.
            _platform = Singleton<SharedDataProvider>.Instance.Platform;
            _settings = Singleton<SharedDataProvider>.Instance.Settings;
        }

        protected override void ConfigureDataServices(IServiceCollection services)
        {
            services.RegisterDataService<IMetricService, MetricService>();
        }

        protected override void ConfigureComponents(IServiceCollection services)
        {
            services.RegisterComponent<PlatformComponentAdapter>();
        }

        protected override void ConfigureModelMappers(ComponentsModelMapper mapper, IServiceCollection services)
        {
            // Register automappers
            mapper.BindAllModelMappers()
                .BindAutoMappers(new MapperConfiguration(cfg => { cfg.AddProfile(new AutoMapperProfile()); }));
        }

        protected override void ConfigureAspServices(IServiceCollection services)
        {
            // Base registrations run first, and the calls below only add to them.
            base.ConfigureAspServices(services);

            // This registration order is the order MetricProcessorManager applies them. The event
            // timestamp and S3 processors read UTC_offset, operation and timestamp before
            // CleanerMetricProcessor removes them.
            services.AddSingleton<IMetricProcessor, EventTimestampMetricProcessor>();
            services.AddSingleton<IMetricProcessor, S3ServiceMetricProcessor>();
            services.AddSingleton<IMetricProcessor, CleanerMetricProcessor>();

            // One manager receives all three processors registered above as its
            // IEnumerable<IMetricProcessor>.
            services.AddSingleton<IMetricProcessorManager, MetricProcessorManager>();

            services.Configure<MetricResamplerOptions>(Configuration.GetSection("TelegrafMetricsStoreInterfaceProvider:MetricResampler"));

            services.AddSingleton<IMetricSampleStore, AerospikeMetricSampleStore>();
            services.AddSingleton<IMetricResamplerManager, MetricResamplerManager>();

            ConfigureMetricsStore(services);
        }

        protected override void AddMvcService(IServiceCollection services)
        {
            services.AddMvc(options =>
                {
                    // HTTPS redirects and links use the SSL port from the settings, which defaults
                    // to 9643.
                    options.SslPort = _settings.API_SSL_port;

                    if(_settings.RedirectToHTTPS)
                        options.Filters.Add(new RequireHttpsAttribute());

                    // Turns off endpoint routing, which ASP.NET Core requires when MVC is served
                    // through the UseMvc middleware.
                    options.EnableEndpointRouting = false;
                })
                .AddNewtonsoftJson();
        }

        protected override void SwaggerDefineDoc(SwaggerGenOptions options)
        {
            options.SwaggerDoc("v1", new OpenApiInfo
            {
                Title = _settings.ProviderApiName,
                Version = _settings.ProviderApiVerStr,
                Description = _settings.ProviderApiDescription,
                TermsOfService = new System.Uri(TelegrafInterfaceProvider.Settings.Api.TermsOfService, System.UriKind.Relative),
                Contact = _settings.Swagger.Contract
            });
        }

        /// <summary>
        /// Chooses the store: the MetricsStoreFileStub parameter switches to a local JSON file,
        /// otherwise metrics go to the performance client with generated ids. The resampled samples
        /// go to the performance client in both modes.
        /// </summary>
        private void ConfigureMetricsStore(IServiceCollection services)
        {
            // Binds the performance client settings from the PerformanceStore section, and the
            // client factory below reads them.
            services.Configure<Performance.Client.DTO.DtoPerformanceClientSettings>(
                Configuration.GetSection("TelegrafMetricsStoreInterfaceProvider:PerformanceStore"));

            services.Configure<SmartMetricIdGeneratorOptions>(
                Configuration.GetSection("TelegrafMetricsStoreInterfaceProvider:MetricIdGenerator"));
            // The id generator bound here is SmartMetricIdGenerator. Its constructor needs a
            // Plugins array in the MetricIdGenerator section.
            services.AddSingleton<IMetricIdGenerator, SmartMetricIdGenerator>();

            // The factory runs on first resolution and builds the client from the bound options;
            // as a singleton, that one client is shared by every consumer.
            services.AddSingleton<Performance.Client.IPerformanceClient, Performance.Client.PerformanceClient>(servs =>
            {
                var perfClientSettings = servs.GetService<Microsoft.Extensions.Options.IOptions<Performance.Client.DTO.DtoPerformanceClientSettings>>();
                return new Performance.Client.PerformanceClient(perfClientSettings.Value);
            });

            // A parameter that is present but empty fails startup rather than falling back to the
            // performance-client store.
            if (_platform.Parameters.TryGetParamValue("MetricsStoreFileStub", out string filePath))
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new System.ArgumentException("App parameter 'MetricsStoreFileStub' must be defined with file path.");
                }

                services.Configure<FileMetricsStoreOptions>(options =>
                {
                    options.FilePath = filePath;
                    // The file is emptied once, when the store is created.
                    // OverwriteFileOnEverySave stays false, so each save appends.
                    options.TruncateFileOnStartup = true;
                });
                services.AddSingleton<IMetricsStore, FileMetricsStore>();
            }
            else
            {
                // The default store depends on the id generator and the performance client
                // registered above.
                services.AddSingleton<IMetricsStore, AerospikeMetricsStore>();
            }
        }
    }
}
