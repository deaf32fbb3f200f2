/*
 * Reports sync progress as estimated seconds, synchronized and unsynchronized byte counts, a
 * decimal percent, a status and an autosync-wait flag.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoSynchronizationState
    {
        public int EstimatedTimeSecond { get; set; }

        public long SynchronizedBytes { get; set; }

        public decimal SynchronizedPercents { get; set; }

        public long NotSynchronizedBytes { get; set; }

        public DtoSyncStatus SyncStatus { get; set; }

        public bool IsWaitingAutosync { get; set; }
    }
}
