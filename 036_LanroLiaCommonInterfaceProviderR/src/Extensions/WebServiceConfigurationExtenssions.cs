/*
 * Extension methods that register a stub data provider, component adapters and data services as
 * singletons, each returning the collection so calls can chain.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using LanroLia.Common.Configuration;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest.Components;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Common.InterfaceProvider.Rest.DataServices.Stub;
using LanroLia.Utils;

namespace LanroLia.Common.InterfaceProvider.Rest.Extensions
{
    public static class WebServiceConfigurationExtenssions
    {
        public static IServiceCollection UseFileBasedStubData(this IServiceCollection services, string? customLocation=null)
        {
            // The provider is built here at registration time, not by the container, and
            // customLocation is passed through unchanged, null when omitted.
            return services.AddSingleton<IStubDataProvider>(new StubDataProviderFileBased(customLocation));
        }

        public static IServiceCollection RegisterComponent<T>(this IServiceCollection services) where T : ComponentAdapter
        {
            // T is registered under its own concrete type only, not as ComponentAdapter.
            services.AddSingleton<T>();
            return services;
        }

        public static IServiceCollection RegisterDataService<Tservice, TImplementation>(this IServiceCollection services)
            where Tservice : class, IDataService where TImplementation : class, Tservice
        {

            services.AddSingleton<TImplementation>();
            // Both forwards resolve the one TImplementation instance, so all three lookups share
            // an object; each call adds an IDataService entry, so IEnumerable<IDataService> lists
            // every registered service.
            services.AddSingleton<Tservice>(ctx => ctx.GetRequiredService<TImplementation>());
            services.AddSingleton<IDataService, Tservice>(ctx=> ctx.GetRequiredService<Tservice>());

            return services;
        }

    }
}
