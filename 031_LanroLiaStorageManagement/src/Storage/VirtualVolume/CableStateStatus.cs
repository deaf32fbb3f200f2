namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Тип статуса кабеля.
    /// </summary>
    public enum CableStateStatus
    {
        /// <summary>
        /// Статус состояния кабеля неизвестен.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Кабель подключен.
        /// </summary>
        Plugged = 1,

        /// <summary>
        /// Кабель отключен.
        /// </summary>
        Unplugged = 2
    }
}
