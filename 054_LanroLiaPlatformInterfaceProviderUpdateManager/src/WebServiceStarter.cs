using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using LanroLia.Common.Data.Model.Mapper;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager
{
    /// <summary>
    /// Startup class of the update manager web service; it takes the platform and settings from
    /// the provider. The service registers no components, model mappers or data services of its own.
    /// </summary>
    internal class WebServiceStarter : Common.InterfaceProvider.Rest.WebServiceStarter
    {
        public WebServiceStarter(IConfiguration configuration) : base(configuration)
        {
            _platform = UpdateManagerInterfaceProvider.Platform;
            _settings = UpdateManagerInterfaceProvider.Settings;
        }

        protected override void ConfigureComponents(IServiceCollection services)
        {
        }

        protected override void ConfigureModelMappers(ComponentsModelMapper mapper, IServiceCollection services)
        {
        }

        protected override void ConfigureDataServices(IServiceCollection services)
        {
        }
    }
}
