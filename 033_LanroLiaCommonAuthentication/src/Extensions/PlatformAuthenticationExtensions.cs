/*
 * Registers an IAccountManager factory on the platform configuration, picking the PAM account
 * manager on Linux and the platform account manager elsewhere. Each factory builds its manager and
 * returns the result of Initialize, called with the argument the registration passes in. The
 * manager is therefore set up inside the factory when it is invoked, not when it is registered.
 * Every method returns the same configuration object so calls can be chained.
 */
using LanroLia.Common.Authentication.AccountProviders;
using LanroLia.Common.Authentication.Identity;
using LanroLia.Common.Configuration;
using System;
using System.Runtime.InteropServices;

namespace LanroLia.Common.Authentication.Extensions
{
    /// <summary>
    /// The true flag turns any use of this class into a compile error rather than a warning.
    /// </summary>
    [Obsolete("Will be remove in the future revisions.", true)]
    public static class PlatformAuthenticationExtensions
    {
        public static IPlatformConfiguration UsePlatformSpecificAuthentication(this IPlatformConfiguration platformConfig)
        {
            // The operating system is checked at run time, not at build time.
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
            platformConfig.RegisterService<IAccountManager>((cfg) =>
            {
                var accountManager = new PlatformAccountManager();
                return accountManager.Initialize(cfg);
            });
            return platformConfig;
        }

        public static IPlatformConfiguration UsePamAccountAuthentication<TAccountProvider>(this IPlatformConfiguration platformConfig)
            where TAccountProvider : class, ISystemAccountProvider, new()
        {
            platformConfig.RegisterService<IAccountManager>((cfg) =>
            {
                var accountManager = new PamAccountManager();
                return accountManager.Initialize(cfg);
            });
            return platformConfig;
        }
    }
}
