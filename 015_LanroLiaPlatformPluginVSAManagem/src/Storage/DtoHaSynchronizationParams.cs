/*
 * Identifies one disk on a node for an HA synchronization request.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoHaSynchronizationParams
    {
        public string NodeId { get; set; }
        public string DiskId { get; set; }
    }
}
