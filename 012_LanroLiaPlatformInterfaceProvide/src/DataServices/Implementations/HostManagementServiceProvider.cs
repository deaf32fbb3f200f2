/*
 * Serves host settings to the REST layer from two sources. Network and service host settings are
 * read from the platform's appliance management service, which is looked up again on each access.
 * Network changes and power actions are handed to the VSA host management provider. Time zone
 * settings are never queried; they are built from this process's local time zone. The results of
 * changes are reduced to booleans.
 */
using System;
using System.Linq;
using System.Net;
using LanroLia.Common;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.Services;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
    /// <summary>
    /// The service host's settings from the platform's appliance management service; changes of
    /// host name and power go through the plugin (IVSAHostManagementServiceProvider).
    /// </summary>
    internal class HostManagementServiceProvider : IHostManagementServiceProvider
    {
        private readonly IPlatform _platform;
        private readonly IVSAHostManagementServiceProvider _vsaHostManagement;

        public HostManagementServiceProvider(IPlatform platform, IVSAHostManagementServiceProvider vsaHostManagement)
        {
            _platform = platform;
            _vsaHostManagement = vsaHostManagement;
        }

        private IPlatformApplianceManagementService ApplianceManagement => _platform.Services.GetService<IPlatformApplianceManagementService>();

        public HostNetworkSettingsModel GetNetworkSettings()
        {
            var settings = ApplianceManagement.CurrentNetworkSettings;
            return new HostNetworkSettingsModel
            {
                Hostname = settings.HostName,
                IpAddress = settings.IpAddress,
                SubnetMask = settings.SubnetMask,
                DefaultGateway = settings.DefaultGateway,
                PrefferedDns = settings.DNSServers,
                EnabledDhcp = settings.EnableDHCP
            };
        }

        public bool ChangeNetworkSettings(HostNetworkSettingsConfig config)
        {
            // A non-null async result counts as accepted, so this neither waits for the task nor
            // reports its outcome. The provider passes on only the host name from the config.
            return _vsaHostManagement.ChangeHostNetworkSettings(config) != null;
        }

        public HostTimeZoneSettingsModel GetTimeZoneSettings()
        {
            // The sync mode is always HOST with no NTP servers, whatever the host itself is set
            // to.
            return new HostTimeZoneSettingsModel(new DtoTimeZoneSettings
            {
                TimeZoneId = TimeZoneInfo.Local.Id,
                DateTimeSynchronizationMode = DtoTimeSynchronizationMode.HOST,
                NtpServers = Enumerable.Empty<string>()
            });
        }

        public bool ChangePowerState(HostPowerStateParam powerState)
        {
            // Any action other than SHUTDOWN, including unknown values, resets the host. A null
            // host id is passed, and the provider forwards it as-is.
            return powerState.PowerAction == HostPowerActionType.SHUTDOWN
                ? _vsaHostManagement.ChangePowerStateOff(null)
                : _vsaHostManagement.ChangePowerStateReset(null);
        }

        public bool ValidateNetworkSettings(DtoNetworkSettings dtoSettings)
        {
            return dtoSettings.EnableDHCP
                || (IPAddress.TryParse(dtoSettings.IpAddress, out _) && IPAddress.TryParse(dtoSettings.SubnetMask, out _));
        }

        public ServiceHostSettingsModel GetServiceHostSettings(bool forceRefresh)
        {
            return VSAManagmentRestProvider._componentsModelMapper.Map<ServiceHostSettingsModel>(ApplianceManagement.GetServiceHostSettings());
        }
    }
}
