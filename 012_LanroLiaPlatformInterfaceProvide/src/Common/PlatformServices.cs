/*
 * A process-wide singleton registry of adapters keyed by their concrete runtime type, with fluent
 * registration. BindToPlatform must come before the generic RegisterAdapter, which hands the bound
 * platform to each adapter it creates.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Utils;
using System;
using System.Collections.Generic;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common
{
    internal class PlatformServices : Singleton<PlatformServices>
    {
        /// <summary>
        /// Keys are exact runtime types. Registering a second adapter of the same type makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<Type, AdapterBase> _platformAdapters = new Dictionary<Type, AdapterBase>();

        private static LanroLia.Common.IPlatform _platform;
        /// <summary>
        /// Reads the parameters of the bound platform, which is held in a static field. Calling
        /// this before BindToPlatform dereferences a null platform.
        /// </summary>
        public static bool IsStubMode => _platform.Parameters.Exists("InterfaceProviderStub");

        public PlatformServices BindToPlatform(LanroLia.Common.IPlatform platform)
        {
            _platform = platform;
            return this;
        }

        public PlatformServices RegisterAdapter(AdapterBase adapterInstace)
        {
            _platformAdapters.Add(adapterInstace.GetType(), adapterInstace);
            return this;
        }

        public PlatformServices RegisterAdapter<T>() where T : AdapterBase, new()
        {
            T newAdapter = new T();
            newAdapter.SetPlatform(_platform);
            return RegisterAdapter(newAdapter);
        }

        public T GetService<T>() where T : AdapterBase
        {
            // Matches only the exact type T. An adapter stored under a subclass type is not found
            // through its base type, and null is returned when nothing matches.
            if (_platformAdapters.TryGetValue(typeof(T), out AdapterBase service))
            {
                return service as T;
            }

            return default(T);
        }

        public static IVSAManagmentAdapter VSAManagement()
        {
            return Instance.GetService<VSAManagementAdapter>();
        }
    }
}
