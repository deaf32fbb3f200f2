namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Тип HA-канала.
    /// </summary>
    public enum HaChannelType
    {
        /// <summary>
        /// Синхронизирующий канал
        /// </summary>
        Sync = 0,

        /// <summary>
        /// Каналы для heartbeat
        /// </summary>
        Heartbeat = 1
    }
}
