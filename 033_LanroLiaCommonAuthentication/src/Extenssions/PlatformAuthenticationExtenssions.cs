/*
 * Registers an account manager on a platform configuration, picking a Pam-based manager plus a
 * system account provider on Linux and a platform account manager elsewhere; each method returns
 * the same configuration so calls can be chained.
 */
using System;
using LanroLia.Common.Authentication.AccountProviders;
using LanroLia.Common.Authentication.Identity;
using LanroLia.Common.Configuration;
using System.Runtime.InteropServices;

namespace LanroLia.Common.Authentication.Extenssions
{
    public static class PlatformAuthenticationExtenssions
    {
        public static IPlatformConfiguration UsePlatformDependentAuthentication(this IPlatformConfiguration platformConfig)
        {
            // Only Linux takes the Pam path, with LinuxAccountProvider as the provider; every
            // other OS falls back to the platform account manager.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                platformConfig.UsePamAccountAuthentication<LinuxAccountProvider>();
            }
            else
            {
                platformConfig.UsePlatformAccountAuthentication();
            }
            return platformConfig;
        }

        public static IPlatformConfiguration UsePlatformAccountAuthentication(this IPlatformConfiguration platformConfig)
        {
            platformConfig.RegisterService<IAccountManager>( (cfg) => new PlatformAccountManager().Initialize( cfg) );
            return platformConfig;
        }

        public static IPlatformConfiguration UsePamAccountAuthentication<TAccountProvider>( this IPlatformConfiguration platformConfig) where TAccountProvider : class, ISystemAccountProvider, new()
        {
            // The new() constraint guarantees a parameterless constructor, so this factory builds
            // a TAccountProvider and ignores the configuration it receives.
            platformConfig.RegisterService<ISystemAccountProvider>((cfg) => (Activator.CreateInstance(typeof(TAccountProvider)) as TAccountProvider));
            platformConfig.RegisterService<IAccountManager>((cfg) => new PamAccountManager().Initialize(cfg)); 

            return platformConfig;
        }
    }
}
