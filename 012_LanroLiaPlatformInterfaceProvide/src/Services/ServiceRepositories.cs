/*
 * Holds at most one registered provider per requested type, in registration order, and returns it
 * by type lookup.
 */
using Newtonsoft.Json;
using NLog;
using LanroLia.Common.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices;
using System;
using System.Collections.Generic;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services
{
    public class ServiceRepositories : IServiceRepositories
    {
        private ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly List<object> _serviceProviders = new List<object>();

        public void RegisterServiceProvider<T>(T serviceRepository)
        {
            _logger.Debug($"Registering of the '{typeof(T)}' service provider.");
            // The "is" test also matches subtypes and implementers. For example, after registering
            // a class that implements an interface, registering under that interface throws.
            if (_serviceProviders.Exists(p => p is T))
            {
                throw new ArgumentException("The type " + typeof(T).FullName + " already registered.");
            }
            _serviceProviders.Add(serviceRepository);
        }

        public T GetService<T>()
        {
            // Find returns the first provider that matches, or the default when none does.
            T service = (T)_serviceProviders.Find(p => p is T);
            return service;
        }
    }
}
