/*
 * Declares the exit codes the platform process reports, zero for success and one to three for
 * distinct failures, and the service lifecycle contract of Initialize, Run and Shutdown.
 */
using System;
using LanroLia.Common.Configuration;

namespace LanroLia.Core
{
    public static class PlatformExitCodes
    {
        public const int                    Success               = 0;
        public const int                    UnknownError          = 1;
        public const int                    AlreadyRunning        = 2;
        public const int                    InitializationFailed  = 3;
    }
    
    public interface IPlatformService
    {
        void                                Run();
        void                                Shutdown();
        /// <summary>
        /// The callback receives the platform configuration, which lets the caller adjust it during
        /// initialization.
        /// </summary>
        void                                Initialize(string[] args, Action<IPlatformConfiguration> cfgAction);
    }
}
