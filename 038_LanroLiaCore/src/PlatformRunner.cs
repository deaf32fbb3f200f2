/*
 * Runs one installation of an application. A machine-wide named mutex turns away a second start,
 * the platform service is initialized, and the calling thread then blocks in Run until Ctrl+C or
 * SIGTERM calls Shutdown. Each outcome becomes a platform exit code, and once owned, the mutex is
 * released on every path.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using LanroLia.Common.Configuration;
using LanroLia.Common.Log;
using LanroLia.Utils;

namespace LanroLia.Core
{
    /// <summary>
    /// Runs the platform in the console: one instance per application name and folder (a copy of the application
    /// in another folder, with its own settings, is another installation), stopped by Ctrl+C or SIGTERM.
    /// </summary>
    public class PlatformRunner : IPlatformRunner
    {
        protected IPlatformService PlatformService { get; }

        public PlatformRunner()
        {
            PlatformService = Singleton<PlatformService>.Instance;
        }

        public virtual int Run(string appName, string[] args = null, Action<IPlatformConfiguration> runAction = null)
        {
            var logger = PlatformLogManager.GetDefaultLogger();
            // A mutex held by a service of another account cannot be opened: UnauthorizedAccessException reaches the caller.
            using var instanceGuard = new Mutex(true, "Global\\" + appName + InstallationSuffix(), out bool createdNew);
            // When the mutex already existed, this process does not own it. The method therefore
            // returns before the try whose finally would release it.
            if (!createdNew)
            {
                Console.Error.WriteLine($"'{appName}' is already running.");
                return PlatformExitCodes.AlreadyRunning;
            }
            try
            {
                try
                {
                    PlatformService.Initialize(args ?? Array.Empty<string>(), runAction);
                }
                catch (Exception ex)
                {
                    logger?.Error($"Platform initialization failed: {ex.Message}");
                    Console.Error.WriteLine($"'{appName}' initialization failed: {ex.Message}");
                    // Shutdown here disposes the components that were added to the lists before
                    // the failure.
                    PlatformService.Shutdown();
                    return PlatformExitCodes.InitializationFailed;
                }

                ConsoleCancelEventHandler onCancel = (s, e) =>
                {
                    // Cancelling the default handling keeps the process alive, so Run returns
                    // normally and the finally blocks still run.
                    e.Cancel = true;
                    PlatformService.Shutdown();
                };
                Console.CancelKeyPress += onCancel;
                // Setting Cancel stops the runtime's default termination on SIGTERM. The
                // registration is disposed when the method ends.
                using var onTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx =>
                {
                    ctx.Cancel = true;
                    PlatformService.Shutdown();
                });
                try
                {
                    PlatformService.Run();
                }
                finally
                {
                    Console.CancelKeyPress -= onCancel;
                }
                return PlatformExitCodes.Success;
            }
            catch (Exception ex)
            {
                logger?.Error($"Platform failed: {ex.Message}");
                Console.Error.WriteLine($"'{appName}' failed: {ex.Message}");
                return PlatformExitCodes.UnknownError;
            }
            finally
            {
                // Reached on the same thread that took the mutex, because Run blocks this thread.
                instanceGuard.ReleaseMutex();
            }
        }

        /// <summary>
        /// Uses the first 16 hex characters of the SHA-256 of the application folder. Copies in
        /// different folders therefore get different mutex names of fixed length.
        /// </summary>
        private static string InstallationSuffix()
            => "." + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(AppContext.BaseDirectory)))[..16];
    }
}
