/*
 * Describes one service by its title and service key, plus a list of actions, each marked
 * available or not; all three start empty rather than null.
 */
using System.Collections.Generic;
using LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO
{
    public class DtoService
    {
        public string Title { get; set; } = string.Empty;
        public string Service { get; set; } = string.Empty;
        public List<DtoServiceAvailableAction> Actions { get; set; } = new List<DtoServiceAvailableAction>();
    }
}
