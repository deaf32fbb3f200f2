/*
 * Sets the HA synchronization priority for one disk, addressed by its node and disk identifiers.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoEditHaSyncPriority
    {
        public string NodeId { get; set; }
        public string DiskId { get; set; }
        public DtoHaSyncPriorityEnum SyncPriority { get; set; }
    }
}
