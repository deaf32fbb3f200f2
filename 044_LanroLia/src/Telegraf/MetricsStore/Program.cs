/*
 * Process entry point for the metrics store. Main picks a platform runner by checking whether the
 * command-line arguments contain the service flag. It then hands the runner the app name, the
 * arguments and a configuration delegate. That delegate sets the build version, registers SSL
 * certificate parameters, binds the interface provider component and registers a UserRuntimeStore
 * as the IPlatformUserStore.
 */
using System;
using System.Linq;
using LanroLia.Common.Authentication.Identity;
using LanroLia.Common.Authentication.Identity.Stores;
using LanroLia.Common.Security;
using LanroLia.Core;
using LanroLia.Core.WindowsService;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider;

namespace LanroLia.Telegraf.MetricsStore
{
    class Program
    {
        private const string AppName = "LanroLia.Telegraf.MetricsStore";
        private const string RunAsServiceParameter = "--as-service";

        static int Main(string[] args)
        {
            try
            {
                // The flag may appear at any position in args. The whole array, flag included, is
                // still passed on to Run.
                IPlatformRunner runner = args.Contains(RunAsServiceParameter) ? (IPlatformRunner)
                    new WinServicePlatformRunner() : new LanroLia.Core.PlatformRunner();

                return runner.Run(AppName, args, DoPlatformConfiguration);
            }
            catch (Exception err)
            {
                // Any exception from creating or running the runner is written to standard error,
                // and the process returns exit code 1.
                Console.Error.WriteLine($"Failed to start {AppName}. Error ('{err.Message ?? ""}')");
                return 1;
            }
        }

        private static void DoPlatformConfiguration(Common.Configuration.IPlatformConfiguration cfg)
        {
            // The build version follows the shared assembly version constant.
            cfg.BuildVersion = ProductBuildInfo.AssemblyVersion;
            InitializeLog();

            cfg.RegisterService(
                (cfgInst) =>
                {
                    // Subject fields describing a local certificate authority certificate.
                    return new SSLCertificateParameters()
                    {
                        CommonName = @"MiveRel Telegraf Metrics Store Local CA",
                        StateOrProvinceName = @"Massachusetts",
                        CountryName = @"US",
                        EmailAddress = @"noreply@miverel.example",
                        OrganizationName = @"MiveRel Software Inc",
                        OrganizationalUnitName = @"MiveRel Software Inc"
                    };
                });

            //Attaching components of Store API    
            cfg.PlatformComponents.Bind<TelegrafInterfaceProvider>();

            // Registered against the interface type, so the store is keyed by IPlatformUserStore
            // rather than by its concrete class.
            cfg.RegisterService<IPlatformUserStore>(
                (cfgInst) =>
                {
                    return new UserRuntimeStore();
                }
            );
        }

        private static void InitializeLog()
        {
        }

        private static void ConfigureSensitiveDataLogging(params string[] targetNames)
        {
        }        
    }
}
