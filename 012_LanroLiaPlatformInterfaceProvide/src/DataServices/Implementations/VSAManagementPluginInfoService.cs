using LanroLia.Common.ComponentModel;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
    /// <summary>
    /// Name and component id of the VSA management plugin, as the adapter looked it up.
    /// </summary>
    internal class VSAManagementPluginInfoService : IVSAManagementPluginInfoService
    {
        private readonly IPluginServiceProvider _pluginServiceProvider;

        public VSAManagementPluginInfoService(IPluginServiceProvider pluginServiceProvider)
        {
            _pluginServiceProvider = pluginServiceProvider;
        }

        public string PluginName => VSAManagementAdapter.VSAManagementPluginName;

        public ComponentUid PluginUid => _pluginServiceProvider.PluginUid;
    }
}
