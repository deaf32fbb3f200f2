using System;
using LanroLia.Common.Log;
using LanroLia.Common.Configuration;

namespace LanroLia.Core.WindowsService
{
    /// <summary>
    /// Platform runner that enhances the LanroLia to operate as a WinService
    /// This is a wrapper class around https://github.com/PeterKottas/DotNetCore.WindowsService
    /// and must be installed with https://github.com/PeterKottas/DotNetCore.WindowsService/wiki/Installing-and-uninstalling
    /// </summary>
    public sealed class WinServicePlatformRunner : PlatformRunner
    {
        public WinServicePlatformRunner()
            : base()
        {
        }

        /// <summary>
        /// The windows service will run the platform
        /// </summary>
        /// <param name="appName">Service name</param>
        /// <param name="args"></param>
        /// <returns></returns>
        public override int Run(string appName, string[] args = null, Action<IPlatformConfiguration> runAction = null)
        {
            return PeterKottas.DotNetCore.WindowsService.ServiceRunner<WindowsService>.Run(config =>
            {
                // Both objects are created per configuration call, and the start, stop and error
                // handlers below read them.
                var windowsServiceConfig = new WinServiceConfigurator();
                var platformConfig = new WinServiceConfiguration();

                // set default config
                windowsServiceConfig.SetDisplayName(AppDomain.CurrentDomain.FriendlyName);
                // A null or empty appName keeps the friendly-name default set in the constructor.
                windowsServiceConfig.SetName(appName);

                // overlay service platform config from caller
                windowsServiceConfig?.ServiceConfigAction?.Invoke(platformConfig);

                // now we can configure the Microservice
                config.SetDisplayName(windowsServiceConfig.DisplayName, false);
                // Name, display name and description come from the configurator after defaults and
                // caller overrides are applied.
                config.SetName(windowsServiceConfig.Name, false);
                config.SetDescription(windowsServiceConfig.Description, false);

                // configure the service 
                config.Service(serviceConfig => {
                    // Every service instance gets the controller, so WindowsService.Start can
                    // reach it.
                    serviceConfig.ServiceFactory((extraArguments, controller) => {
                        return new WindowsService(controller);
                    });

                    // Order matters: caller init hook, platform Initialize, platform Run, caller
                    // start hook, then the service's own Start. A throw at any step skips the
                    // later steps.
                    serviceConfig.OnStart((service, extraParams) =>
                    {
                        platformConfig.onInitAction?.Invoke(args);

                        // we must delegate from here..
                        PlatformService.Initialize(args, runAction);

                        // we must delegate from here..
                        PlatformService.Run();

                        platformConfig.onStartAction?.Invoke(args);

                        service.Start();
                    });

                    serviceConfig.OnInstall(service =>
                    {
                        Console.WriteLine($"Installing windows service '{windowsServiceConfig.Name}'");
                    });

                    // The caller's stop hook runs before the platform shuts down, and Shutdown
                    // completes synchronously before the stopped message and service.Stop.
                    serviceConfig.OnStop(service =>
                    {
                        platformConfig.onStopAction?.Invoke();

                        Console.WriteLine("Platfrom stopping...");

                        // Hm... we cannot use here async
                        PlatformService.Shutdown();

                        Console.WriteLine("Service {0} stopped", windowsServiceConfig.Name);

                        service.Stop();
                    }); 

                    // The default logger may be null, hence ?. and the console copy. Logging
                    // happens before the caller's error hook, so it is recorded even if that hook
                    // throws.
                    serviceConfig.OnError(e =>
                    {
                        // service failed
                        PlatformLogManager.GetDefaultLogger()?.Error($"Service {windowsServiceConfig.Name} execution failed. Error:{e.Message}");
                        Console.Error.WriteLine($"Service {windowsServiceConfig.Name} execution failed. Error:{e.Message}");

                        platformConfig.onErrorAction?.Invoke(e);
                    });

                }); 
            }); 
        }
    }
}
