/*
 * Groups a service's actions into maintenance and autostart lists; both have no initializer and
 * start null.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService
{
    public class DtoAvailableServiceAction
    {
        public List<DtoServiceAvailableAction> Maintenance { get; set; }
        public List<DtoServiceAvailableAction> Autostart { get; set; }
    }
}
