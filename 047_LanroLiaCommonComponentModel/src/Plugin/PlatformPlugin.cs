/*
 * Defines the plugin contract and a base class that stores the component info and the platform,
 * and finds command names by reflection. Initialize sets Platform before calling the OnInitialize
 * hook. The handlers provider is the plugin itself unless a subclass overrides
 * GetCommandHandlersProvider, and GetSupportedCommandNames reads that same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NLog;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.Log;

namespace LanroLia.Common.ComponentModel.Plugin
{
    /// <summary>
    /// A plugin: a component whose [PluginCommandHandler] methods the platform runs as commands.
    /// </summary>
    public interface IPlatformPlugin : IDisposable
    {
        ComponentInfo Info { get; }

        bool Initialize(IPlatform platform);

        /// <summary>
        /// The object whose [PluginCommandHandler] methods handle the plugin's commands.
        /// </summary>
        object GetCommandHandlersProvider();

        IEnumerable<string> GetSupportedCommandNames();
    }

    public abstract class PlatformPlugin : IPlatformPlugin
    {
        protected PlatformPlugin(ComponentInfo info)
        {
            Info = info;
            Logger = PlatformLogManager.GetDefaultLogger();
        }

        public ComponentInfo Info { get; }

        public ILogger Logger { get; set; }

        /// <summary>
        /// The platform the plugin was initialized with.
        /// </summary>
        public IPlatform Platform { get; private set; }

        /// <summary>
        /// Platform is set first, so OnInitialize can read it, and it stays set even when the hook
        /// returns false.
        /// </summary>
        public bool Initialize(IPlatform platform)
        {
            Platform = platform;
            return OnInitialize(platform);
        }

        protected virtual bool OnInitialize(IPlatform platform)
        {
            return true;
        }

        /// <summary>
        /// The explicit implementation forwards to the protected virtual method, so subclasses can
        /// override it.
        /// </summary>
        object IPlatformPlugin.GetCommandHandlersProvider()
        {
            return GetCommandHandlersProvider();
        }

        protected virtual object GetCommandHandlersProvider()
        {
            return this;
        }

        /// <summary>
        /// The names of the command handlers provider's [PluginCommandHandler] methods.
        /// </summary>
        public virtual IEnumerable<string> GetSupportedCommandNames()
        {
            // Only public instance methods count. An attribute with "Run" on method Execute gives
            // "Run"; with no name it gives "Execute". ToList takes the names at call time.
            return GetCommandHandlersProvider().GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Select(m => (Method: m, Attribute: m.GetCustomAttribute<PluginCommandHandlerAttribute>()))
                .Where(p => p.Attribute != null)
                .Select(p => p.Attribute.CommandName ?? p.Method.Name)
                .ToList();
        }

        /// <summary>
        /// Subclasses release their resources by overriding Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
