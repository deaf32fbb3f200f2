// Stand-in for the PeterKottas.DotNetCore.WindowsService package (not served by NuGet): the service
// runs in a Microsoft.Extensions.Hosting host with the Windows-service and systemd lifetimes (each is
// active only under its service manager; in a console Ctrl+C/SIGTERM stop it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using PeterKottas.DotNetCore.WindowsService.Base;
using PeterKottas.DotNetCore.WindowsService.Interfaces;

namespace PeterKottas.DotNetCore.WindowsService
{
    public class HostConfigurator<SERVICE> where SERVICE : IMicroService
    {
        /// <summary>
        /// DisplayName and Description are stored but never read in this stub, whereas the package
        /// uses them when it installs the Windows service.
        /// </summary>
        internal string Name;
        internal string DisplayName;
        internal string Description;
        internal ServiceConfigurator<SERVICE> ServiceConfig = new ServiceConfigurator<SERVICE>();

        public void SetName(string serviceName, bool force = false) => Name = serviceName;

        public void SetDisplayName(string displayName, bool force = false) => DisplayName = displayName;

        public void SetDescription(string description, bool force = false) => Description = description;

        public void Service(Action<ServiceConfigurator<SERVICE>> serviceConfigAction) => serviceConfigAction(ServiceConfig);
    }

    public class ServiceConfigurator<SERVICE> where SERVICE : IMicroService
    {
        internal Func<List<string>, IMicroServiceController, SERVICE> Factory;
        internal Action<SERVICE, List<string>> Start;
        internal Action<SERVICE> Stop;
        internal Action<SERVICE> Install;
        internal Action<Exception> Error;

        public void ServiceFactory(Func<List<string>, IMicroServiceController, SERVICE> factory) => Factory = factory;

        public void OnStart(Action<SERVICE, List<string>> onStart) => Start = onStart;

        public void OnStop(Action<SERVICE> onStop) => Stop = onStop;

        public void OnInstall(Action<SERVICE> onInstall) => Install = onInstall;

        public void OnError(Action<Exception> onError) => Error = onError;
    }

    public static class ServiceRunner<SERVICE> where SERVICE : IMicroService
    {
        /// <summary>
        /// Runs the configured service until its controller stops it or the host is stopped; returns 0, or 1 when the
        /// service failed. With the argument "action:install" only the install callback runs (registering the unit is
        /// left to sc.exe / systemd).
        /// </summary>
        public static int Run(Action<HostConfigurator<SERVICE>> runAction)
        {
            var config = new HostConfigurator<SERVICE>();
            runAction(config);
            var sc = config.ServiceConfig;
            var extraArgs = Environment.GetCommandLineArgs().Skip(1).ToList();
            // This stub recognises only action:install, and then just creates the service and runs
            // the install callback, registering nothing. The package instead installs the Windows
            // service itself and also handles other actions such as uninstall.
            if (extraArgs.Contains("action:install"))
            {
                sc.Install?.Invoke(sc.Factory(extraArgs, new MicroServiceController(() => { })));
                return 0;
            }

            var failed = false;
            using var host = Host.CreateDefaultBuilder()
                .UseWindowsService(o => o.ServiceName = config.Name)
                .UseSystemd()
                .ConfigureServices(s => s.AddHostedService(p => new MicroServiceHost(sc, extraArgs,
                    p.GetRequiredService<IHostApplicationLifetime>(), () => failed = true)))
                .Build();
            host.Run();
            return failed ? 1 : 0;
        }

        private sealed class MicroServiceHost : IHostedService
        {
            private readonly ServiceConfigurator<SERVICE> _sc;
            private readonly List<string> _args;
            private readonly IHostApplicationLifetime _lifetime;
            private readonly Action _failed;
            private SERVICE _service;
            private Task _run;

            public MicroServiceHost(ServiceConfigurator<SERVICE> sc, List<string> args, IHostApplicationLifetime lifetime, Action failed)
            {
                _sc = sc;
                _args = args;
                _lifetime = lifetime;
                _failed = failed;
            }

            public Task StartAsync(CancellationToken cancellationToken)
            {
                _service = _sc.Factory(_args, new MicroServiceController(_lifetime.StopApplication));
                // OnStart may block for the whole life of the service, so it runs beside the host.
                _run = Task.Run(() =>
                {
                    try
                    {
                        _sc.Start?.Invoke(_service, _args);
                    }
                    catch (Exception e)
                    {
                        _failed();
                        _sc.Error?.Invoke(e);
                        _lifetime.StopApplication();
                    }
                });
                return Task.CompletedTask;
            }

            public async Task StopAsync(CancellationToken cancellationToken)
            {
                try
                {
                    _sc.Stop?.Invoke(_service);
                }
                catch (Exception e)
                {
                    _failed();
                    _sc.Error?.Invoke(e);
                }
                await _run;
            }
        }
    }
}
