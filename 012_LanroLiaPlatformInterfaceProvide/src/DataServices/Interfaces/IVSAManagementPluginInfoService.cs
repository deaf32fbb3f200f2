/*
 * Exposes the plugin's name and its component uid as read-only properties.
 */
using LanroLia.Common.ComponentModel;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces
{
    public interface IVSAManagementPluginInfoService
    {
        string PluginName { get; }

        ComponentUid PluginUid { get; }
    }
}
