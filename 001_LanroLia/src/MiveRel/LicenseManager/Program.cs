/*
 * Starts the license manager through one of two platform runners, picked by a command-line switch,
 * and passes it a callback that configures the platform. The callback records the build version,
 * registers factories for certificate parameters and the user store, then binds the license plugin
 * and its REST provider as platform components.
 */
using System;
using System.Linq;
using LanroLia;
using LanroLia.Common.Authentication.Identity;
using LanroLia.Common.Authentication.Identity.Stores;
using LanroLia.Common.Configuration;
using LanroLia.Common.Security;
using LanroLia.Core;
using LanroLia.Core.WindowsService;
using LanroLia.Platform.InterfaceProvider.LicenseManager;
using LanroLia.Platform.Plugin.LicenseManager;


namespace MiveRel.LicenseManager {
    class Program {
        private const string AppName = "Miverel.LanroLia.LicenseManager";
        private const string RunAsServiceParameter = "--as-service";

        static void Main(string[] args) {
            try {
                // Matching is exact and case-sensitive, and the full args array, switch included,
                // still goes to Run.
                IPlatformRunner runner = args.Contains(RunAsServiceParameter)
                    ? new WinServicePlatformRunner()
                    : new PlatformRunner();
                runner.Run(AppName, args, DoPlatformConfiguration);
            } catch (System.UnauthorizedAccessException) {
                Console.WriteLine($"{AppDomain.CurrentDomain.FriendlyName} is already running as service!");
                Console.WriteLine($"Only one instance of '{AppDomain.CurrentDomain.FriendlyName}' is allowed.");
                Console.ReadKey();
            }
        }
        
        private static void DoPlatformConfiguration(IPlatformConfiguration cfg) {
            cfg.BuildVersion = ProductBuildInfo.AssemblyVersion;
            // Registered as a factory lambda that ignores its configuration argument.
            cfg.RegisterService<SSLCertificateParameters>(cfgInst => new SSLCertificateParameters {
                CommonName = "MiveRel LicenseManager Local CA",
                StateOrProvinceName = "Massachusetts",
                CountryName = "US",
                EmailAddress = "noreply@licensing.example",
                OrganizationName = "MiveRel Software Inc",
                OrganizationalUnitName = "MiveRel Software Inc",
            });
            cfg.RegisterService<IPlatformUserStore>(cfgInst => new UserRuntimeStore());

            cfg.PlatformComponents.Bind<LicenseManagerPlugin>();
            cfg.PlatformComponents.Bind<LicenseManagerRestProvider>();
        }
        
    }
}
