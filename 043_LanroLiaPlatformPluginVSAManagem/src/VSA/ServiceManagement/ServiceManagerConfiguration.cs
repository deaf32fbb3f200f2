/*
 * Reads the managed-service whitelist and the AlwaysQueryDetailedInfo flag from the
 * ManagedServices configuration section. It then completes each whitelisted service's action list
 * with the default maintenance and autostart actions that are not yet configured. Defaults are
 * added as section_action entries marked available, so configured entries keep their flags and
 * only the gaps are filled.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using NLog;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;

#endregion

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.ServiceManagement;

public class ServiceManagerConfiguration
{
    public const string MaintenanceActionSection = "maintenance";
    public const string AutostartActionSection = "autostart";
    private const string ConfigServiceList = "ManagedServices:List";
    private const string ConfigQueryDetailedInfo = "ManagedServices:AlwaysQueryDetailedInfo";
    private static readonly ILogger _logger = PlatformLogManager.GetDefaultLogger(nameof(ServiceManagerConfiguration));

    /// <summary>
    /// The keys must equal the section constants, because FillDefaultActionsForService indexes this
    /// dictionary with them.
    /// </summary>
    private readonly Dictionary<string, string[]> DefaultActions = new()
    {
        ["maintenance"] = ["start", "stop", "restart"],
        ["autostart"] = ["enable", "disable"],
    };

    public List<DtoService> WhiteList { get; }

    public bool AlwaysQueryDetailedInfo { get; }

    public ServiceManagerConfiguration(IConfiguration configuration)
    {
        // A missing section gives an empty list rather than null, so WhiteList can be enumerated
        // without checks.
        WhiteList = configuration.GetSection(ConfigServiceList).Get<List<DtoService>>() ?? [];
        CheckServices();

        // GetValue<bool> reads an absent key as false.
        AlwaysQueryDetailedInfo = configuration?.GetValue<bool>(ConfigQueryDetailedInfo) ?? true;

        _logger.Info($"WhiteList Configuration (count is {WhiteList.Count}): {string.Join(", ", WhiteList.Select(z => z.Service))}");
    }

    private void CheckServices()
    {
        foreach (var service in WhiteList)
        {
            // A service without an Actions list gets a new empty one assigned, so the defaults are
            // stored on the service itself.
            var configActions = service.Actions ?? (service.Actions = []);
            FillDefaultActionsForService(MaintenanceActionSection, ref configActions);
            FillDefaultActionsForService(AutostartActionSection, ref configActions);
        }
    }

    private void FillDefaultActionsForService(string sectionName, ref List<DtoServiceAvailableAction> configActions)
    {
        // Example: with only maintenance_stop configured, with Available false, the configured
        // maintenance names are just stop. So maintenance_start and maintenance_restart are
        // appended with Available true, and stop keeps its configured flag.
        configActions.AddRange(
            DefaultActions[sectionName]
                .Except(configActions
                    .Where(x => x.ActionName.Split("_")?[0]?.Equals(sectionName) == true)
                    .Select(x => x.ActionName.Split("_")?[1]))
                .Select(actionName => new DtoServiceAvailableAction
                {
                    ActionName = $"{sectionName}_{actionName}",
                    Available = true
                }));
    }
}
