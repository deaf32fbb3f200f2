/*
 * Exposes a single HostnameChanged event that carries HostnameChangedArgs to subscribers.
 */
using System;

namespace LanroLia.Storage.Management.NetworkManagement.Interfaces
{
    public interface INetworkEvents
    {
        event Action<HostnameChangedArgs> HostnameChanged;
    }
}
