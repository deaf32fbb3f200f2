/*
 * Finds the VSA management plugin on each platform change. It fetches the plugin service, looks up
 * the plugin registered as VSAPlugin, and exposes both through IPluginServiceProvider for code
 * that runs plugin commands.
 */
using NLog;
using LanroLia.Common;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.Services;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement
{
    public interface IPluginServiceProvider
    {
        ComponentUid PluginUid { get; }
        IPluginsService PluginService { get; }
    }

    internal sealed class VSAManagementAdapter : AdapterBase, IVSAManagmentAdapter, IPluginServiceProvider
    {
        internal const string VSAManagementPluginName = "VSAPlugin";

        // plugin component uid
        public ComponentUid PluginUid { get; private set; }

        // plugin service
        public IPluginsService PluginService { get; private set; }

        private ILogger _logger = LogManager.GetCurrentClassLogger();
        public VSAManagementAdapter()
        {

        }

        protected override void OnPlatformChanged()
        {
            PluginService = Platform?.Services.GetService<IPluginsService>();
            // Must follow the service lookup, since it goes through PluginService; with no service
            // the uid comes out unset, and the log line shows that.
            PluginUid = PluginService?.LookupPlugin(VSAManagementPluginName);
            _logger.Info($"Platform changed. [Plugin Id: {PluginUid}]");
        }
    }
}
