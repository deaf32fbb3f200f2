namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Типы журналов для устройств синхронизации.
    /// </summary>
    public enum SynchronizationJournalType
    {
        /// <summary>
        /// Датировано в ОЗУ.
        /// </summary>
        Ram = 0,

        /// <summary>
        /// Датируется для восстановления после сбоя, хранится в файле на диске.
        /// </summary>
        DiskFailure = 1,

        /// <summary>
        /// Датирование устойчивой версии на диске.
        /// </summary>
        DiskContinuous = 2,
    }
}
