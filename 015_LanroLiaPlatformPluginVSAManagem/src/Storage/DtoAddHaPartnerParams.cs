namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// Parameters for adding an HA partner to a disk; the string identifiers default to empty, not
    /// null.
    /// </summary>
    public class DtoAddHaPartnerParams
    {
        /// <summary>
        /// Идентификатор ноды
        /// </summary>
        public string NodeId { get; set; } = string.Empty;

        /// <summary>
        /// Идентификатор диска
        /// </summary>
        public string DiskId { get; set; } = string.Empty;

        /// <summary>
        /// Идентификатор Volume синхронизации
        /// </summary>
        public string SynchronizationJournalVolumeId { get; set; } = string.Empty;

        /// <summary>
        /// Тип журнала синхронизации для HA диска.
        /// </summary>
        public DtoSynchronizationJournalType SynchronizationJournalType { get; set; }

        /// <summary>
        /// Стратегия отказа при асинхронной синхронизации.
        /// </summary>
        public DtoFailoverStrategyType FailoverStrategy { get; set; }

        /// <summary>
        /// Nodes with their priorities. Defaults to an empty array so that a missing list is never
        /// null.
        /// </summary>
        public DtoStorageNodesPriority[] Nodes { get; set; } = System.Array.Empty<DtoStorageNodesPriority>();
    }
}
