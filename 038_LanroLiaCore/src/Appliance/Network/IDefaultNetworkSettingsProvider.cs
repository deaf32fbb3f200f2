/*
 * Declares the settings a default-network provider returns, and whether invalid settings should
 * stop processing.
 */
namespace LanroLia.Core.Appliance.Network
{
    interface IDefaultNetworkSettingsProvider
    {
        bool StopOnInvalidSettings { get; }

        DefaultNetworkSettings GetNetworkSettings();
    }
}
