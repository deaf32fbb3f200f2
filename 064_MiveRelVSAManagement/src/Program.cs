/*
 * Starts the VSA management platform, either as a Windows service when --as-service is among the
 * arguments or as a plain process, and hands the runner a configuration callback. The callback
 * registers each service as a factory that receives the configuration instance, so several
 * factories resolve other services from it: the account manager, the user store and the
 * persistence storage. After the services, it binds the VSA plugin and its REST provider as
 * platform components.
 */
using System;
using System.Linq;
using LanroLia.Common.Authentication.AccountProviders;
using LanroLia.Common.Authentication.Extenssions;
using LanroLia.Common.Authentication.Identity;
using LanroLia.Common.Authentication.Identity.Stores;
using LanroLia.Common.Configuration;
using LanroLia.Common.Security;
using LanroLia.Common.Services;
using LanroLia.Core;
using LanroLia.Core.Common.Authorization;
using LanroLia.Core.WindowsService;
using LanroLia.Platform.InterfaceProvider.VSAManagement;
using LanroLia.Platform.Plugin.VSAManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration;

namespace MiveRel.VSAManagement
{
    /// <summary>
    /// Start of the VSA management service: the VSA plugin and its REST provider in one platform.
    /// </summary>
    class Program
    {
        private const string AppName = "Miverel.LanroLia.VSAManagement";
        private const string RunAsServiceParameter = "--as-service";

        static void Main(string[] args)
        {
            try
            {
                IPlatformRunner runner = args.Contains(RunAsServiceParameter)
                    ? new WinServicePlatformRunner()
                    : new PlatformRunner();
                runner.Run(AppName, args, DoPlatformConfiguration);
            }
            catch (UnauthorizedAccessException)
            {
                // An UnauthorizedAccessException from the runner is reported as another instance
                // already running as a service; any other exception leaves Main.
                Console.WriteLine($"{AppDomain.CurrentDomain.FriendlyName} is already running as service!");
                Console.WriteLine($"Only one instance of '{AppDomain.CurrentDomain.FriendlyName}' is allowed.");
            }
        }

        private static void DoPlatformConfiguration(IPlatformConfiguration cfg)
        {
            // The subject fields for SSLCertificateParameters are fixed here, not read from
            // configuration.
            cfg.RegisterService<SSLCertificateParameters>(cfgInst => new SSLCertificateParameters
            {
                CommonName = "MiveRel VSA Management Local CA",
                StateOrProvinceName = "Massachusetts",
                CountryName = "US",
                EmailAddress = "noreply@licensing.example",
                OrganizationName = "MiveRel Software Inc",
                OrganizationalUnitName = "MiveRel Software Inc",
            });
            cfg.RegisterService<IPlatformUserStore>(cfgInst => new UserRuntimeStore());
            cfg.UsePamAccountAuthentication<LinuxAccountProvider>();
            // The factory resolves its dependencies through cfgInst only when it runs, so
            // IAccountManager and IPlatformUserStore must be registered with the configuration by
            // then.
            cfg.RegisterService<IAuthorizationService>(cfgInst => new AuthorizationService(
                cfgInst.GetServiceInstance<IAccountManager>(), cfgInst.GetServiceInstance<IPlatformUserStore>()));

            cfg.RegisterService<ILogEventsService>(cfgInst => new LogEventsService(cfgInst.GetServiceInstance<IPersistService>().Storage));
            // The authorization provider is the AccessControlProvider of a user management
            // instance built from the app config, the persistence storage and a new
            // HostDataProvider.
            cfg.RegisterService<IAuthorizationProvider>(cfgInst => UserManagementBuilder.CreateInstance(cfgInst.PlatformParameters.AppConfig,
                cfgInst.GetServiceInstance<IPersistService>().Storage, new HostDataProvider()).AccessControlProvider);

            cfg.PlatformComponents.Bind<VSAManagerPlugin>();
            cfg.PlatformComponents.Bind<VSAManagmentRestProvider>();
        }
    }
}
