/*
 * Supplies default adapter settings and a flag saying whether invalid settings should stop
 * processing.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.DefaultSettingsProvider;

internal interface IDefaultNetworkSettingsProvider
{
    bool StopOnInvalidSettings { get; }

    IReadOnlyCollection<DefaultNetworkAdapterSettings> GetNetworksSettings();
}
