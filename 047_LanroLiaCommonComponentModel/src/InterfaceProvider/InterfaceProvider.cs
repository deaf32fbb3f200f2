/*
 * Defines the contract of components that expose the platform to the outside and a base class for
 * them. Initialize stores the platform before it calls the OnInitialize hook and returns whatever
 * that hook reports; Start, Reset and Dispose(bool) do nothing unless they are overridden. Dispose
 * follows the standard pattern: it calls the virtual overload with true and suppresses
 * finalization.
 */
using System;
using System.Collections.Generic;
using NLog;
using LanroLia.Common.DTO;
using LanroLia.Common.Log;

namespace LanroLia.Common.ComponentModel.InterfaceProvider
{
    /// <summary>
    /// An interface provider: a component that opens the platform to the outside (a REST service for instance).
    /// </summary>
    public interface IInterfaceProvider : IDisposable
    {
        ComponentInfo Info { get; }

        bool Initialize(IPlatform platform);

        void Start();
    }

    public abstract class InterfaceProvider : IInterfaceProvider
    {
        /// <summary>
        /// Set by Initialize, so it is null until then.
        /// </summary>
        protected IPlatform _platform;

        protected InterfaceProvider(ComponentInfo info)
        {
            Info = info;
            // Each provider starts with the platform's default logger; the setter lets it be
            // replaced.
            Logger = PlatformLogManager.GetDefaultLogger();
        }

        public ComponentInfo Info { get; }

        public ILogger Logger { get; set; }

        /// <summary>
        /// Why the initialization failed, when it did.
        /// </summary>
        public Exception InitializationException { get; set; }

        public bool Initialize(IPlatform platform)
        {
            _platform = platform;
            // The platform is stored first, so an override of OnInitialize can already use
            // _platform.
            return OnInitialize(platform);
        }

        /// <summary>
        /// Without an override, initialization always succeeds.
        /// </summary>
        protected virtual bool OnInitialize(IPlatform platform)
        {
            return true;
        }

        public virtual void Start()
        {
        }

        public virtual void Reset(List<DtoNamedParameter> parameters)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the cleanup has already run through
            // Dispose(true).
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
