/*
 * Declares listing of system services and changing a service's state through a command string,
 * with the change returned as an asynchronous result.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    public interface ISystemServicesProvider
    {
        /// <summary>
        /// The id defaults to null, so a caller may omit it.
        /// </summary>
        IEnumerable<SystemService> GetSystemServices(string serviceId = null);
        AsyncOperationResult ChangeServiceState(string idService, string command);
    }
}
