/*
 * Carries one platform run through three calls. Initialize builds a fresh configuration and
 * creates the bound plugins and interface providers. Run starts the providers and blocks.
 * Shutdown, callable from another thread such as a signal handler, disposes the components and
 * lets Run return. The _stopped event serves both as Run's wait and as Shutdown's already-stopped
 * check. Services exist only after Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NLog;
using LanroLia.Common;
using LanroLia.Common.Authentication.SessionManagement;
using LanroLia.Common.Authentication.Token;
using LanroLia.Common.ComponentModel.InterfaceProvider;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.Configuration;
using LanroLia.Common.Log;
using LanroLia.Common.Security;
using LanroLia.Common.Services;
using LanroLia.Common.SignInManagement;
using LanroLia.Common.Task;
using LanroLia.Core.Common.Authorization;
using LanroLia.Core.Services;
using LanroLia.Core.Tasks;
using LanroLia.Utils;

namespace LanroLia.Core
{
    /// <summary>
    /// The platform: builds the configuration, creates and initializes the bound components (plugins first, then
    /// interface providers), starts the providers and runs until <see cref="Shutdown"/>.
    /// </summary>
    public class PlatformService : IPlatformService, IPlatform
    {
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private readonly ManualResetEventSlim _stopped = new ManualResetEventSlim(false);
        private PlatformConfiguration _configuration;
        private readonly List<IPlatformPlugin> _plugins = new List<IPlatformPlugin>();
        private readonly List<IInterfaceProvider> _providers = new List<IInterfaceProvider>();

        public IPlatformServiceProvider Services => _configuration;

        public IPlatformParameters Parameters => _configuration?.PlatformParameters;

        /// <summary>
        /// Builds the configuration from the arguments, registers the platform's own services (the caller's
        /// callback may replace them), then creates and initializes every bound component.
        /// Throws when a component fails to initialize.
        /// </summary>
        public void Initialize(string[] args, Action<IPlatformConfiguration> cfgAction)
        {
            // Clearing the state lets a stopped instance be initialized again, and Reset makes the
            // next Run wait anew.
            _stopped.Reset();
            _plugins.Clear();
            _providers.Clear();
            _configuration = new PlatformConfiguration(new PlatformParameters(args));
            RegisterDefaultServices(_configuration);
            // The callback runs after the defaults, so any registration it makes for the same type
            // replaces the default.
            cfgAction?.Invoke(_configuration);

            // This is null when the callback registered a different IPluginsService type. Plugins
            // are then registered with no plugins service.
            var pluginsService = _configuration.GetServiceInstance<IPluginsService>() as PluginsService;
            foreach (var type in _configuration.GetBindedPlugins())
            {
                var plugin = (IPlatformPlugin)Activator.CreateInstance(type);
                // A component whose Initialize throws or returns false is never added to the
                // lists, so Shutdown does not dispose it. The exception also ends Initialize, and
                // later components are not created.
                InitializeComponent(plugin.Info.Name, () => plugin.Initialize(this));
                _plugins.Add(plugin);
                pluginsService?.RegisterPlugin(plugin);
            }
            // Providers come after all plugins, so their Initialize can already find every plugin
            // through the plugins service.
            foreach (var type in _configuration.GetBindedInterfaceProviders())
            {
                var provider = (IInterfaceProvider)Activator.CreateInstance(type);
                InitializeComponent(provider.Info.Name, () => provider.Initialize(this));
                _providers.Add(provider);
            }
        }

        /// <summary>
        /// Starts every interface provider and blocks until <see cref="Shutdown"/> is called.
        /// </summary>
        public void Run()
        {
            foreach (var provider in _providers)
            {
                _logger?.Info($"Starting '{provider.Info.Name}'");
                provider.Start();
            }
            _logger?.Info("Platform is running.");
            _stopped.Wait();
        }

        /// <summary>
        /// Disposes the components (providers first) and releases <see cref="Run"/>.
        /// </summary>
        public void Shutdown()
        {
            if (_stopped.IsSet)
                return;
            _logger?.Info("Platform is stopping.");
            // Providers are listed before plugins and the list is reversed, so plugins go first,
            // last bound first, then providers in reverse. Providers A, B and plugins X, Y are
            // disposed Y, X, B, A.
            foreach (var component in _providers.Cast<IDisposable>().Concat(_plugins).Reverse().ToList())
            {
                try
                {
                    // Each failure is logged and the loop continues, so one component cannot leave
                    // the others undisposed or keep Run blocked.
                    component.Dispose();
                }
                catch (Exception ex)
                {
                    _logger?.Error($"Component shutdown error: {ex.Message}");
                }
            }
            _stopped.Set();
        }

        public ITaskManager GetTaskManager()
        {
            // The defaults register no ITaskManager, so unless the callback registers one, the
            // shared TaskManager singleton is used.
            return _configuration.GetServiceInstance<ITaskManager>() ?? Singleton<TaskManager>.Instance;
        }

        public ISecurityProvider GetSecurityProvider()
        {
            return _configuration.GetServiceInstance<ISecurityProvider>();
        }

        /// <summary>
        /// A false return becomes an exception, which the runner reports as an initialization
        /// failure.
        /// </summary>
        private void InitializeComponent(string name, Func<bool> initialize)
        {
            _logger?.Info($"Initializing '{name}'");
            if (!initialize())
                throw new InvalidOperationException($"Component '{name}' failed to initialize.");
        }

        /// <summary>
        /// The services every program gets without registering them.
        /// </summary>
        private void RegisterDefaultServices(PlatformConfiguration cfg)
        {
            // Every default is a factory resolved on first request, so the order here does not
            // matter. The plugins service looks up the authorization service through a delegate on
            // each use.
            cfg.RegisterService<IPluginsService>(c => new PluginsService(() => c.GetServiceInstance<IPermissionAuthorizationService>()));
            cfg.RegisterService<ITaskService>(c => TaskService.CreateInstance(c));
            cfg.RegisterService<IObjectStoreService>(c => ObjectStoreService.CreateInstance());
            cfg.RegisterService<IPermissionAuthorizationService>(c => PermissionAuthorizationService.CreateInstance(c));
            // ISessionTerminator and SSLCertificateParameters are not registered here. These
            // factories get whatever the callback registered, or null.
            cfg.RegisterService<ISessionTerminatorService>(c => new SessionTerminatorServiceService(c.GetServiceInstance<ISessionTerminator>()));
            cfg.RegisterService<IPlatformApplianceManagementService>(c => new ApplianceManagementService(c));
            cfg.RegisterService<ISecurityProvider>(c => new SecurityProvider(c.GetServiceInstance<SSLCertificateParameters>()));
            cfg.RegisterService<ITokenGenerator>(c => new JwtTokenGenerator(JwtTokenGenerator.CreateDefaultParameters()));
            cfg.RegisterService<ITokenManager>(c => new TokenManager(c.GetServiceInstance<ITokenGenerator>()));
            cfg.RegisterService<IUserSessionManager>(c => new UserSessionManager());
            cfg.RegisterService<IAuthenticationService>(c => new AuthenticationService(c));
            cfg.RegisterService<IPersistService>(c => new PersistService(c.PlatformParameters.AppConfig));
            cfg.RegisterService<ILogService>(c => new LogService());
        }
    }
}
