/*
 * Holds the platform an adapter works against: SetPlatform stores it, then calls the
 * OnPlatformChanged hook that derived adapters may override.
 */
using LanroLia.Common;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters
{
    internal abstract class AdapterBase
    {
        protected IPlatform Platform;
        public void SetPlatform(IPlatform platform)
        {
            Platform = platform;
            OnPlatformChanged();
        }

        protected virtual void OnPlatformChanged()
        {
        }
    }
}
