/*
 * Looks data services up by type in the service provider given at construction.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace LanroLia.Common.InterfaceProvider.Rest.DataServices
{
    /// <summary>
    /// Resolves data services from the web host's service container.
    /// </summary>
    public class DataServiceRepository : IDataServiceRepository
    {
        private readonly IServiceProvider _serviceProvider;

        public DataServiceRepository(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public T GetDataService<T>() where T : class, IDataService
        {
            // The GetService extension returns null when T is not registered, rather than
            // throwing.
            return _serviceProvider.GetService<T>();
        }
    }
}
