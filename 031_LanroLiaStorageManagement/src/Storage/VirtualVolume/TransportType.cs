namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Represents transport types.
    /// </summary>
    public enum TransportType
    {
        /// <summary>
        /// TCP
        /// </summary>
        TCP = 0,

        /// <summary>
        /// RDMA
        /// </summary>
        RDMA = 1
    }
}
