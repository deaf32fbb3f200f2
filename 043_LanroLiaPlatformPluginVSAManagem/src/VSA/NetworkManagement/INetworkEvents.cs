using System;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
    /// <summary>
    /// Lets listeners react to host changes.
    /// </summary>
    public interface INetworkEvents
    {
        /// <summary>
        /// Fired when hostname was changed.
        /// </summary>
        event Action<HostnameChangedArgs> HostnameChanged;
    }
}
