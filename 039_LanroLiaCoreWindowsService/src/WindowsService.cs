using LanroLia.Common.Configuration;
using LanroLia.Common.Log;
using PeterKottas.DotNetCore.WindowsService;
using PeterKottas.DotNetCore.WindowsService.Base;
using PeterKottas.DotNetCore.WindowsService.Interfaces;


namespace LanroLia.Core.WindowsService
{
    /// <summary>
    /// ServiceRunner creates this type; the runner's factory below supplies the controller through
    /// the public constructor.
    /// </summary>
    sealed class WindowsService : IMicroService
    {
        private IMicroServiceController controller;

        /// <summary>
        /// Hidden constructor needs for ServiceRunner
        /// do not remove or change without update ServiceRunner method
        /// </summary>
        private WindowsService()
        {
            controller = null;
        }

        /// <summary>
        /// Used by the service factory in WinServicePlatformRunner. The private constructor leaves
        /// controller null, and Start then does nothing.
        /// </summary>
        public WindowsService(IMicroServiceController controller)
        {
            this.controller = controller;
        }

        public void Start()
        {
            if (controller != null)
            {
                controller.Stop();
            }
        }

        public void Stop()
        {
            // nothing to do - system shutdown or killed
        }
    }
}
