/*
 * Supplies the host's IP address as a string.
 */
namespace LanroLia.Storage.Management;

public interface IHostIpAddressProvider
{
    string GetHostIpAddress();
}
