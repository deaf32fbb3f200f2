/*
 * Registry reached through Instance that maps an interface type to one service object.
 * LicenseManagerRestProvider binds the platform and registers the adapter; WebServiceStarter reads
 * every pair through GetServices to fill the dependency injection container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common;
using LanroLia.Utils;
using LanroLia.Platform.InterfaceProvider.LicenseManager.Adapters;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager
{
    /// <summary>
    /// Holds the platform binding and the registered services
    /// </summary>
    internal class PlatformServices : Singleton<PlatformServices>
    {
        private static IPlatform _platform;

        private Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public static bool IsStubMode => _platform.Parameters.Exists(InterfaceProviderConstants.InterfaceProviderStubParameter);

        public PlatformServices BindToPlatform(IPlatform platform)
        {
            _platform = platform;
            return this;
        }

        public PlatformServices RegisterService<Interface, Implementation>(Implementation service) where Interface: class where Implementation : Interface
        {
            // Dictionary.Add throws ArgumentException when the interface type is already
            // registered.
            _services.Add(typeof(Interface), service);
            return this;
        }

        public PlatformServices RegisterAdapter<Interface, Implementation>(out Implementation service) where Interface : class where Implementation : Interface, new()
        {
            service = new Implementation();
            return RegisterService<Interface, Implementation>(service);
        }

        public T GetService<T>() where T : AdapterBase
        {
            // The lookup key is exactly typeof(T); null comes back when nothing is stored under it
            // or the stored object is not a T.
            if (!_services.TryGetValue(typeof(T), out object obj))
                return  default(T);
            return obj as T;
        }

        public KeyValuePair<Type, object>[] GetServices()
        {
            // Returns a snapshot array, so services added afterwards do not appear in an array
            // already returned.
            return _services.ToArray();
        }
    }
}
