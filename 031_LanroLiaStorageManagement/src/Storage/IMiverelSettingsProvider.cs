/*
 * Exposes Miverel connection settings: address, login, password and port, plus sync and heartbeat
 * addresses.
 */
namespace LanroLia.Storage.Management.Storage
{
    internal interface IMiverelSettingsProvider
    {
        string IpAddress { get; }
        string Login { get; }
        string Password { get; }
        int Port { get; }
        string SyncAddress { get; }
        string HeartbeatAddress { get; }
    }
}
