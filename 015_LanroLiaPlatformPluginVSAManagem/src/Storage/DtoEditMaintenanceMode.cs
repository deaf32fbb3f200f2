/*
 * Requests a maintenance-mode change for one disk on a node, giving the target State and a Force
 * flag.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoEditMaintenanceMode
    {
        public string DiskId { get; set; }
        public bool State { get; set; }
        public string NodeId { get; set; }
        public bool Force { get; set; }
    }
}
