/*
 * Exposes the local Miverel storage node object and its host name.
 */
namespace LanroLia.Storage.Management.Storage
{
    internal interface IMiverelLocalNodeProvider
    {
        SwStorageNode LocalMiverelStorageNode { get; }
        string HostName { get; }
    }
}
