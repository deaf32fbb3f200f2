using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Common.InterfaceProvider.Rest.Model;

namespace LanroLia.Common.InterfaceProvider.Rest.Controllers
{
    /// <summary>
    /// Base of the controllers that work through one data service of the provider.
    /// </summary>
    public abstract class ModelController<TService> : ControllerBase where TService : class, IDataService
    {
        protected ModelController(IPlatform platform, IDataServiceRepository repository, ModelServiceRoot serviceRoot)
        {
            Platform = platform;
            Repository = repository;
            ServiceRoot = serviceRoot;
        }

        protected IPlatform Platform { get; }

        protected IDataServiceRepository Repository { get; }

        protected ModelServiceRoot ServiceRoot { get; }

        /// <summary>
        /// The registered data service of type TService.
        /// </summary>
        protected TService Service => Repository.GetDataService<TService>();
    }
}
