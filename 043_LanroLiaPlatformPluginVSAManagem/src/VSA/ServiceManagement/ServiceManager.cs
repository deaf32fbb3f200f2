/*
 * Lists the whitelisted system services as DtoSystemService records and changes their state
 * through SystemctlHelper. The ServiceManagerConfiguration whitelist decides which services are
 * listed and which commands may run. Raw rows from SystemctlHelper are first reduced to one per
 * id, then mapped into status, autostart and available-action values by the private helpers.
 * ChangeServiceState rejects services missing from a non-empty whitelist, then checks the
 * per-service action flag before calling SystemctlHelper, and turns any exception into a failed
 * result. On a hostname change, three fixed services are restarted on a background task through
 * the same ChangeServiceState path.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using LanroLia.Common.DTO;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Storage.Management.NetworkManagement.Interfaces;
using INetworkEvents = LanroLia.Storage.Management.NetworkManagement.Interfaces.INetworkEvents;
using HostnameChangedArgs = LanroLia.Storage.Management.NetworkManagement.Interfaces.HostnameChangedArgs;

#endregion

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.ServiceManagement;

/// <summary>
/// A class that collects service data from svc manages and allows to manage services
/// </summary>
public class ServiceManager : IServiceManager
{
    private static readonly ILogger _logger = PlatformLogManager.GetDefaultLogger(nameof(ServiceManager));
    /// <summary>
    /// ValidateActionAvailable falls back to this set when the whitelist has no matching action
    /// entry or the lookup throws.
    /// </summary>
    private static readonly string[] KnownCommands = ["start", "stop", "restart", "enable", "disable"];
    private readonly ServiceManagerConfiguration _configuration;

    public ServiceManager(ServiceManagerConfiguration configuration, INetworkEvents networkEvents)
    {
        _configuration = configuration;
        // Once subscribed, every hostname change raised by networkEvents triggers
        // RestartServicesDependentOnHostname.
        networkEvents.HostnameChanged += OnHostnameChangged;
    }

    /// <summary>
    /// Returns list of of all available system services
    /// </summary>
    /// <returns>List of system services</returns>
    public List<DtoSystemService> GetSystemServices()
    {
        // Rows that share an Id are reduced to the first one, so a service reported twice appears
        // once. Title stays null for ids without a whitelist title, unlike GetSystemServicesById,
        // which falls back to the id.
        return SystemctlHelper.GetSystemServices(_configuration.WhiteList.Select(x => x.Service).ToArray(),
                _configuration.AlwaysQueryDetailedInfo)
            .GroupBy(s => s.Id)
            .Select(s => s.First())
            .Select(x =>
            {
                var service = new DtoSystemService
                {
                    Uid = x.Id,
                    Id = x.Id,
                    Title = GetServiceTitle(x.Id),
                    Status = MapSystemctlStatus(x.FileStatus, x.Status, x.SubStatus),
                    Autostart = MapMapSystemctlAutostartStatus(x.State),
                    Description = x.Description,
                    Dependencies = x.Wants,
                    AvailableActions = GetAvailableServiceActions(x.Id)
                };
                return service;
            })
            .ToList();
    }

    /// <summary>
    /// Returns system service title from by id
    /// </summary>
    /// <param name="serviceId">System service id</param>
    /// <returns>System service title</returns>
    public string GetServiceTitle(string serviceId)
    {
        // Matching uses string.Equals, which is ordinal and case-sensitive. The result is null
        // when the configuration, the whitelist or a matching entry is missing.
        return _configuration?.WhiteList?.FirstOrDefault(x => x.Service.Equals(serviceId))?.Title;
    }

    /// <summary>
    /// Returns System service by id
    /// </summary>
    /// <param name="serviceId">System service id</param>
    /// <returns>System service</returns>
    public DtoSystemService GetSystemServicesById(string serviceId)
    {
        var systemctlStatus = SystemctlHelper.GetServicesDetailsById(serviceId);
        // Callers get null for a service SystemctlHelper does not return, rather than a
        // placeholder record.
        if (systemctlStatus == null)
        {
            return null;
        }

        var service = new DtoSystemService
        {
            Uid = systemctlStatus.Id,
            Id = systemctlStatus.Id,
            Title = GetServiceTitle(serviceId) ?? serviceId,
            Status = MapSystemctlStatus(systemctlStatus.FileStatus, systemctlStatus.Status, systemctlStatus.SubStatus),
            Autostart = MapMapSystemctlAutostartStatus(systemctlStatus.State),
            Description = systemctlStatus.Description,
            Dependencies = systemctlStatus.Wants,
            AvailableActions = GetAvailableServiceActions(systemctlStatus.Id)
        };
        return service;
    }

    private DtoAvailableServiceAction GetAvailableServiceActions(string serviceId)
    {
        var availableServiceAction = new DtoAvailableServiceAction();
        // A service absent from the whitelist gives null here, which makes both sections empty
        // lists below.
        var serviceAvailableActions = _configuration.WhiteList.FirstOrDefault(w => w.Service == serviceId);

        availableServiceAction.Autostart = GetAvailableActionsForSection(serviceAvailableActions, ServiceManagerConfiguration.AutostartActionSection)
                                   ?? [];
        availableServiceAction.Maintenance = GetAvailableActionsForSection(serviceAvailableActions, ServiceManagerConfiguration.MaintenanceActionSection)
                                     ?? [];

        return availableServiceAction;
    }

    /// <summary>
    /// Action names have the form section_action, such as maintenance_restart. Entries whose prefix
    /// equals sectionName are kept and returned under the part after the underscore, so
    /// maintenance_restart becomes restart with its Available flag. A null service gives null,
    /// which the caller turns into an empty list.
    /// </summary>
    private List<DtoServiceAvailableAction> GetAvailableActionsForSection(DtoService service, string sectionName)
    {
        if (service == null)
        {
            return null;
        }

        return service
            .Actions
            .Where(x => x.ActionName.Split("_")[0]?
                .Equals(sectionName) == true)
            .Select(x => new DtoServiceAvailableAction
            {
                ActionName = x.ActionName.Split("_")[1],
                Available = x.Available
            })
            .ToList();
    }

    /// <summary>
    /// Restart, start, stop, restart a system service
    /// </summary>
    /// <param name="idService">A service id</param>
    /// <param name="command">The command to execute, one of: start, stop, restart, disable, enable</param>
    public DtoOperationResult ChangeServiceState(string idService, string command)
    {
        try
        {
            // The whitelist only restricts when it has entries. A null or empty whitelist skips
            // this check and sends any service id on to the action check.
            if (_configuration.WhiteList?.Count() > 0
                && !_configuration.WhiteList.Any(z => z.Service.Equals(idService)))
            {
                return new DtoOperationResult(false, string.Format(Error.ERR_MSG_CANNOT_CHANGE_SYSTEM_SERVICE_FROM_NON_WHILE_LIST, idService), true);
            }

            if (!ValidateActionAvailable(idService, command))
            {
                return new DtoOperationResult(false, string.Format(Error.ERR_MSG_SYSTEM_SERVICE_NOT_ALLOWED_THIS_ACTION, idService, command));
            }

            // Reached only after both checks pass. Any exception thrown here is logged and
            // returned as a failed result carrying its message.
            SystemctlHelper.ChangeServiceState(idService, command);
            return DtoOperationResult.Complete();
        }
        catch (Exception ex)
        {
            _logger.Error($"Change service state failed [idService: {idService}, command: {command}, Error: {ex.Message}]");
            return DtoOperationResult.Failed(ex.Message);
        }
    }

    /// <summary>
    /// Finds the whitelisted service's action whose part after the underscore equals command and
    /// returns its Available flag. For example, a configured autostart_enable with Available false
    /// blocks enable. If there is no entry or no matching action, the answer is whether command is
    /// in KnownCommands, so reload is refused.
    /// </summary>
    private bool ValidateActionAvailable(string idService, string command)
    {
        try
        {
            var action = _configuration.WhiteList
                .FirstOrDefault(z => z.Service.Equals(idService))
                ?.Actions.FirstOrDefault(a =>
                    a.ActionName.Split("_")?[1] == command)
                ?.Available;
            
            return action ?? KnownCommands.Contains(command);
        }
        catch (Exception ex)
        {
            // If the lookup throws, for example on an action name without an underscore,
            // validation uses KnownCommands instead of failing the request.
            _logger.Error("ValidateActionAvailable error: " + ex.Message);
            return KnownCommands.Contains(command);
        }
    }

    private void OnHostnameChangged(HostnameChangedArgs obj)
    {
        _logger.Info($"OnHostnameChangged: [Hostname: {obj.Hostname}]");
        // The restarts run on a thread-pool task so the event raiser is not held up. Nothing
        // awaits the task, and its errors are only logged as warnings.
        Task.Run(() =>
        {
            try
            {
                RestartServicesDependentOnHostname();
            }
            catch (Exception e)
            {
                _logger.Warn(e, "Restart services dependent on hostname error.");
            }
        });
    }

    /// <summary>
    /// Each restart goes through ChangeServiceState, so the whitelist and action checks apply. A
    /// refused or failed restart returns a result that is ignored here and does not stop the next
    /// restart.
    /// </summary>
    private void RestartServicesDependentOnHostname()
    {
        _logger.Info("Restart services dependent on hostname: [getty@tty2.service, miverel-metrics-store.service, telegraf.service]");
        ChangeServiceState("getty@tty2.service", "restart");
        ChangeServiceState("miverel-metrics-store.service", "restart");
        ChangeServiceState("telegraf.service", "restart");
    }

    #region Mapping

    private static DtoSystemAutostartState MapMapSystemctlAutostartStatus(string status)
    {
        // Matching ignores case. Any state that is not an enum member name becomes Unknown.
        if (Enum.TryParse(status, true, out DtoSystemAutostartState result))
        {
            return result;
        }
        return DtoSystemAutostartState.Unknown;
    }

    /// <summary>
    /// fileStatus must be exactly loaded, otherwise the service is NOTFOUND whatever its status.
    /// Comparisons are case-sensitive. Both maintenance and failed map to OFFLINE, so the result
    /// cannot tell them from a stopped service. Any other status, including null, gives UNKNOWN.
    /// </summary>
    private static DtoSystemServiceStatus MapSystemctlStatus(string fileStatus, string status, string subStatus)
    {
        if (fileStatus != "loaded")
        {
            return DtoSystemServiceStatus.NOTFOUND;
        }

        if (status == "active")
        {
            return DtoSystemServiceStatus.ONLINE;
        }

        if (status == "activating")
        {
            return DtoSystemServiceStatus.STARTING;
        }

        if (status == "inactive")
        {
            return DtoSystemServiceStatus.OFFLINE;
        }

        if (status == "deactivating")
        {
            return DtoSystemServiceStatus.DYING;
        }

        if (status == "maintenance")
        {
            return DtoSystemServiceStatus.OFFLINE;
        }

        if (status == "failed")
        {
            return DtoSystemServiceStatus.OFFLINE;
        }

        return DtoSystemServiceStatus.UNKNOWN;
    }

    #endregion
}
