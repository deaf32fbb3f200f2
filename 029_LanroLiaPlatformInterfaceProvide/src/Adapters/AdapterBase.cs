/*
 * Base for platform adapters: SetPlatform stores the platform and then calls OnPlatformChanged, so
 * a subclass override already sees the new value in Platform.
 */
using Newtonsoft.Json;
using LanroLia.Common;
using LanroLia.Utils;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager.Adapters
{
    internal abstract class AdapterBase
    {
        protected class CMCommands
        {
            public const string GetEvents = "GetEvents";
            public const string ConfirmEvent = "ConfirmEvent";
        }

        protected IPlatform Platform;

        public void SetPlatform(IPlatform platform)
        {
            Platform = platform;
            OnPlatformChanged();
        }

        protected virtual void OnPlatformChanged() {}
    }
}
