/*
 * Contract for host-level settings: reading and changing network settings, reading time zone
 * settings, changing the power state, validating a network settings DTO, and reading service host
 * settings with an optional forced refresh.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using LanroLia.Common.DTO.Appliance;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    public interface IHostManagementServiceProvider
    {
        HostNetworkSettingsModel GetNetworkSettings();

        bool ChangeNetworkSettings(HostNetworkSettingsConfig config);

        HostTimeZoneSettingsModel GetTimeZoneSettings();

        bool ChangePowerState(HostPowerStateParam powerState);

        bool ValidateNetworkSettings(DtoNetworkSettings dtoSettings);

        ServiceHostSettingsModel GetServiceHostSettings(bool forceRefresh);
    }
}
