/*
 * Supplies the host's name as a string.
 */
namespace LanroLia.Storage.Management;

public interface IHostnameProvider
{
    string GetHostname();
}
