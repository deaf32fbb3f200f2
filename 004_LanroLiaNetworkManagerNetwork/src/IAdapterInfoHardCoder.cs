using LanroLia.NetworkManager.Network.Types;

namespace LanroLia.NetworkManager.Network
{
    /// <summary>
    /// Interface for any values that need to be hardcoded in the network adapter.
    /// Hard coding should be done rarely, only when it is absolutely critical!
    /// </summary>
    public interface IAdapterInfoHardCoder
    {
        /// <summary>
        /// Overwrites adapter fields in place after they have been read.
        /// </summary>
        void HardCodeAdapterProperties(NetworkAdapterInfo adapter);
    }
}  
