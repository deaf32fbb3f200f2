namespace LanroLia.Storage.Management;

/// <summary>
/// Provides the host name.
/// </summary>
public interface IHostnameProvider
{
    string GetHostname();
}

/// <summary>
/// Provides the host's IP address.
/// </summary>
public interface IHostIpAddressProvider
{
    string GetHostIpAddress();
}

/// <summary>
/// Provides the host name, the host's IP address and the version.
/// </summary>
public interface IHostSettingsProvider : IHostnameProvider, IHostIpAddressProvider
{
    public string Version { get; }
}
