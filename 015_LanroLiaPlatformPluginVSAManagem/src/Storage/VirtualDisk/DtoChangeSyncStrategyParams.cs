/*
 * Request to switch a disk's synchronization journal type, listing for each node the volume that
 * holds its journal.
 */
using System;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualDisk
{
    public class DtoChangeSyncStrategyParams
    {
        public string DiskId { get; set; } = string.Empty;
        public string NodeId { get; set; } = string.Empty;
        public DtoSynchronizationJournalType NewType { get; set; }
        /// <summary>
        /// Starts as the shared empty array, so it is never null unless a caller assigns null.
        /// </summary>
        public DtoNodeSyncJournal[] Nodes { get; set; } = Array.Empty<DtoNodeSyncJournal>();
    }

    public class DtoNodeSyncJournal
    {
        public string NodeId { get; set; } = string.Empty;
        public string SynchronizationJournalVolumeId { get; set; } = string.Empty;
    }
}
