/*
 * Holds what a platform run is built from: services keyed by the type they were registered under,
 * the component types bound for creation, and the parameters from the command line and
 * appsettings.json. A later registration for the same type replaces the earlier one, so the last
 * one wins. A factory entry is resolved on first request and then swapped for an entry holding the
 * created instance. The service and parameter dictionaries are only touched under locks on
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.Configuration;
using LanroLia.Common.Configuration;
using LanroLia.Library.Utils;

namespace LanroLia.Core
{
    /// <summary>
    /// Registered services (instances or factories, created once on first request) and bound components.
    /// </summary>
    public class PlatformConfiguration : IPlatformConfiguration, IPlatformServiceProvider
    {
        /// <summary>
        /// Keyed by the type argument used at registration, not by the instance's runtime type. A
        /// service registered as IFoo is found only by asking for IFoo.
        /// </summary>
        private readonly Dictionary<Type, PlatformConfigurationItemDescriptor> _services = new Dictionary<Type, PlatformConfigurationItemDescriptor>();
        private readonly PlatformComponentBinder _binder = new PlatformComponentBinder();

        public PlatformConfiguration(IPlatformParameters parameters)
        {
            PlatformParameters = parameters;
        }

        public IPlatformParameters PlatformParameters { get; }

        public IPlatformComponentBinder PlatformComponents => _binder;

        public string BuildVersion { get; set; }

        internal IEnumerable<Type> BindedComponents => _binder.BindedComponents;

        /// <summary>
        /// Returns null when nothing is registered for T; a factory runs once and its result is kept.
        /// </summary>
        public T GetServiceInstance<T>() where T : class
        {
            PlatformConfigurationItemDescriptor item;
            lock (_services)
            {
                if (!_services.TryGetValue(typeof(T), out item))
                    return null;
            }
            // The factory runs outside the lock, so a slow factory does not hold up other lookups.
            // Two threads arriving together may each run it.
            if (item.Instance == null && item.ImplementationFactory != null)
            {
                var instance = item.ImplementationFactory(this);
                lock (_services)
                {
                    // The instance is stored only if the entry is still the descriptor the factory
                    // came from. This keeps a registration made while the factory ran.
                    if (_services.TryGetValue(typeof(T), out var current) && current == item)
                        _services[typeof(T)] = item = new PlatformConfigurationItemDescriptor(typeof(T), instance);
                }
                return instance as T;
            }
            return item.Instance as T;
        }

        /// <summary>
        /// Replaces any entry for T, including one whose factory has already produced an instance.
        /// </summary>
        public void RegisterService<T>(Func<IPlatformConfiguration, T> serviceConfigAction) where T : class
        {
            lock (_services)
                _services[typeof(T)] = new PlatformConfigurationItemDescriptor(typeof(T), serviceConfigAction);
        }

        public void RegisterService<T>(T implementationInstance) where T : class
        {
            lock (_services)
                _services[typeof(T)] = new PlatformConfigurationItemDescriptor(typeof(T), implementationInstance);
        }

        public T GetService<T>() where T : class, LanroLia.Common.Configuration.IPlatformService
        {
            return GetServiceInstance<T>();
        }
    }

    /// <summary>
    /// Records the bound component types in binding order.
    /// </summary>
    public class PlatformComponentBinder : IPlatformComponentBinder
    {
        private readonly List<Type> _components = new List<Type>();

        internal IEnumerable<Type> BindedComponents => _components;

        public IPlatformComponentBinder Bind<T>() where T : class, new()
        {
            // Binding the same type twice keeps its first position. The binder returns itself so
            // binds can be chained.
            if (!_components.Contains(typeof(T)))
                _components.Add(typeof(T));
            return this;
        }
    }

    /// <summary>
    /// Parameters from the command line (see <see cref="CommandLineParser"/>) and the application's
    /// appsettings.json read from the application folder.
    /// </summary>
    public class PlatformParameters : IPlatformParameters
    {
        public const string AppConfigFileName = "appsettings.json";

        private readonly Dictionary<string, string> _parameters;

        public PlatformParameters(string[] args, string appFolder = null)
        {
            // Null args count as no arguments. The copy uses the default comparer, so parameter
            // names match case-sensitively.
            _parameters = new Dictionary<string, string>(CommandLineParser.Parse(args ?? Array.Empty<string>()));
            // The JSON file is optional and is not reloaded. Without it, AppConfig is an empty
            // configuration read once here.
            AppConfig = new ConfigurationBuilder()
                .SetBasePath(appFolder ?? AppContext.BaseDirectory)
                .AddJsonFile(AppConfigFileName, optional: true, reloadOnChange: false)
                .Build();
        }

        public IConfigurationRoot AppConfig { get; }

        public bool Exists(string paramName)
        {
            lock (_parameters)
                return _parameters.ContainsKey(paramName);
        }

        public bool TryGetParamValue(string paramName, out string paramValue)
        {
            lock (_parameters)
                return _parameters.TryGetValue(paramName, out paramValue);
        }

        public void SetParamValue(string paramName, string paramValue)
        {
            lock (_parameters)
                _parameters[paramName] = paramValue;
        }
    }
}
