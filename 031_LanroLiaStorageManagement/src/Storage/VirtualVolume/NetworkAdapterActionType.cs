namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Предоставляет типы, которые определяют набор действий,
    /// которые можно выполнять с сетевым интерфейсом.
    /// </summary>
    public enum NetworkAdapterActionType
    {
        /// <summary>
        /// Действие Включить.
        /// </summary>
        Enable = 0,

        /// <summary>
        /// Действие Отключить.
        /// </summary>
        Disable = 1
    }
}
