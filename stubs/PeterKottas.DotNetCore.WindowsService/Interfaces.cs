// Stand-in for the PeterKottas.DotNetCore.WindowsService package (not served by NuGet): only the
// members LanroLia.Core.WindowsService calls; the hosting is handed on to Microsoft.Extensions.Hosting.
namespace PeterKottas.DotNetCore.WindowsService.Interfaces
{
    public interface IMicroService
    {
        void Start();
        void Stop();
    }

    public interface IMicroServiceController
    {
        void Stop();
    }
}

namespace PeterKottas.DotNetCore.WindowsService.Base
{
    using PeterKottas.DotNetCore.WindowsService.Interfaces;

    /// <summary>Controller handed to a service; Stop ends the host it runs in.</summary>
    public class MicroServiceController : IMicroServiceController
    {
        private readonly System.Action _stop;

        public MicroServiceController(System.Action stop)
        {
            _stop = stop;
        }

        public void Stop()
        {
            _stop();
        }
    }
}
