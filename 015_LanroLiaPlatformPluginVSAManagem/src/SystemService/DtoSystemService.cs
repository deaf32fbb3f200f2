/*
 * Describes one system service: identity, title, description, run status, autostart state,
 * dependencies held as one string, and its available actions.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService
{
    public class DtoSystemService : DtoBase
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DtoSystemServiceStatus Status { get; set; }
        public DtoSystemAutostartState Autostart { get; set; }
        public string Dependencies { get; set; } 
        public DtoAvailableServiceAction AvailableActions { get; set; }
    }
}
