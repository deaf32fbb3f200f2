namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Тип узла MiveRel Virtual SAN
    /// Определяет, является ли данный узел полноценным LanroLia.Storage.Management.Storage или узлом свидетеля.
    /// </summary>
    public enum StorageNodeType
    {
        /// <summary>
        /// Тип узла неизвестен.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Данный узел является полноценным MiveRel Virtual SAN LanroLia.Storage.Management.Storage.
        /// </summary>
        MiveRelStorage = 1,

        /// <summary>
        /// Данный узел является кворумным узлом (свидетелем), к нему не подключается ни одно клиентское устройство.
        /// </summary>
        MiveRelWitness = 2
    }
}
