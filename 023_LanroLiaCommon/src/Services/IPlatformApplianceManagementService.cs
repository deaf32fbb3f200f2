using LanroLia.Common.Appliance;
using LanroLia.Common.Configuration;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Storage.Management;

namespace LanroLia.Common.Services;

/// <summary>
/// This machine as the platform sees it: its network settings, host name, address and version.
/// </summary>
public interface IPlatformApplianceManagementService : IPlatformService, IHostSettingsProvider
{
    NetworkSettings CurrentNetworkSettings { get; }

    DtoServiceHostSettings GetServiceHostSettings();
}
