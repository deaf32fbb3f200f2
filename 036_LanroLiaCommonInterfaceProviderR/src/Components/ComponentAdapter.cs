using LanroLia.Common.Configuration;

namespace LanroLia.Common.InterfaceProvider.Rest.Components
{
    /// <summary>
    /// Base of the adapters a REST provider registers with RegisterComponent; each gets the platform from the
    /// web host's services.
    /// </summary>
    public abstract class ComponentAdapter
    {
        protected ComponentAdapter(IPlatform platform)
        {
            Platform = platform;
        }

        public IPlatform Platform { get; }
    }

    /// <summary>
    /// Gives controllers the platform's services.
    /// </summary>
    public class PlatformComponentAdapter : ComponentAdapter
    {
        public PlatformComponentAdapter(IPlatform platform) : base(platform)
        {
        }

        public T GetService<T>() where T : class, IPlatformService
        {
            return Platform.Services.GetService<T>();
        }
    }
}
