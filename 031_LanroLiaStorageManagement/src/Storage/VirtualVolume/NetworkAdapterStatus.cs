namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Тип статуса кабеля.
    /// </summary>
    public enum NetworkAdapterStatus
    {
        /// <summary>
        /// Состояние подключения сетевого адаптера неизвестно.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Сетевой адаптер успешно подключен к сети.
        /// </summary>
        Up = 1,

        /// <summary>
        /// Подключение к сети сетевого адаптера потеряно (сетевой кабель отключен, порт FC потерял соединение и т.д.).
        /// </summary>
        Down = 2
    }
}
