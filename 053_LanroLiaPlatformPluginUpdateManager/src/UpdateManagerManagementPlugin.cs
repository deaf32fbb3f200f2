using NLog;
using LanroLia.Common;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.ComponentModel.Plugin;

namespace LanroLia.Platform.Plugin.UpdateManager
{
    /// <summary>
    /// Management plug-in of the update manager service, bound by the service unless it runs with
    /// -InterfaceProviderStub.
    /// </summary>
    public class UpdateManagerManagementPlugin : PlatformPlugin
    {
        public const string PluginUid = "4C12F196-E3E8-4C0F-997E-81F2A4AF76B2";
        public const string PluginName = "UpdateManagerManagementPlugin";

        public UpdateManagerManagementPlugin()
            : base(new ComponentInfo(PluginUid, PluginName, "UpdateManager management plug-in for LanroLia platform"))
        {
            Logger = LogManager.GetCurrentClassLogger();
        }

        protected override bool OnInitialize(IPlatform platform)
        {
            Logger.Info($"{PluginName} initialized.");
            return true;
        }
    }
}
