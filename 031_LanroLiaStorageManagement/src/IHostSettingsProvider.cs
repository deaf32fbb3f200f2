/*
 * Combines the hostname and IP address providers and adds a version string.
 */
namespace LanroLia.Storage.Management;

public interface IHostSettingsProvider : IHostnameProvider, IHostIpAddressProvider
{
    public string Version { get; }
}
