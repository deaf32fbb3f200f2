/*
 * Lists system services, fetches one service or its title by id, and changes a service's state
 * with a string command, returning a DtoOperationResult.
 */
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Events;
using LanroLia.Library.Utils;
using LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.ServiceManagement
{
    public interface IServiceManager
    {
        DtoSystemService GetSystemServicesById(string serviceId);
        List<DtoSystemService> GetSystemServices();
        DtoOperationResult ChangeServiceState(string idService, string command);
        string GetServiceTitle(string serviceId);
    }
}
