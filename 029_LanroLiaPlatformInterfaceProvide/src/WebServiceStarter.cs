/*
 * ASP.NET Core startup used by the license manager web host. It takes the platform and settings
 * from the static properties of LicenseManagerRestProvider, registers every PlatformServices entry
 * as a singleton so controllers can receive the adapter, and sets up MVC with optional HTTPS
 * enforcement and Newtonsoft JSON.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using LanroLia.Common;
using LanroLia.Common.ComponentModel.InterfaceProvider;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Utils;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager
{
    internal class WebServiceStarter : Common.InterfaceProvider.Rest.WebServiceStarter
    {
        public WebServiceStarter(IConfiguration configuration) : base(configuration)
        {
            // Platform is null unless the OnInitialize of the provider has already run.
            _platform = LicenseManagerRestProvider.Platform;
            _settings = LicenseManagerRestProvider.LicenseManagerInterfaceProviderSettings;
        }

        protected override void ConfigureComponents(IServiceCollection services)
        {
            foreach (var service in PlatformServices.Instance.GetServices())
            {
                // The stored instance itself is registered, so every request shares the adapter
                // created in InitializeProviderEnv.
                services.AddSingleton(service.Key, service.Value);
            }
        }

        /// <summary>
        /// Empty overrides, so these hooks register nothing for this provider.
        /// </summary>
        protected override void ConfigureModelMappers(ComponentsModelMapper mapper, IServiceCollection services)
        {
           
        }

        protected override void ConfigureDataServices(IServiceCollection services)
        {
        }

        protected override void AddMvcService(IServiceCollection services)
        {
            // Newtonsoft serialization honours the DataMember names and JsonConverter attributes
            // on the web models.
            services 
                .AddMvc((Action<MvcOptions>)(options =>
                    {
                        options.SslPort = _settings.API_SSL_port;
                        if (this._settings.RedirectToHTTPS)
                        {
                            // RequireHttpsAttribute redirects plain-HTTP GET requests to HTTPS on
                            // SslPort and rejects other methods.
                            options.Filters.Add((IFilterMetadata)new RequireHttpsAttribute());
                        }

                        options.EnableEndpointRouting = false;
                    })).AddNewtonsoftJson();
        }
    }
}
