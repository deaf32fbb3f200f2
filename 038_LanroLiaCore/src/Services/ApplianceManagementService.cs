using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using LanroLia.Common.Appliance;
using LanroLia.Common.Configuration;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.Services;
using LanroLia.Core.Appliance.Network;

namespace LanroLia.Core.Services
{
    /// <summary>
    /// This machine as the platform sees it: the address of the management adapter named in the
    /// DefaultNetworkSettings section of the application settings (127.0.0.1 when none is named or it has no
    /// IPv4 address), the host name and the build version of the configuration.
    /// </summary>
    internal class ApplianceManagementService : IPlatformApplianceManagementService
    {
        public const string DefaultIpAddress = "127.0.0.1";

        private readonly IPlatformConfiguration _configuration;

        public ApplianceManagementService(IPlatformConfiguration configuration)
        {
            _configuration = configuration;
        }

        public NetworkSettings CurrentNetworkSettings => new NetworkSettings(GetHostname(), GetHostIpAddress(), null, null, null);

        public string Version => _configuration.BuildVersion;

        /// <summary>
        /// "2.6.3414.6809" gives Version "2.6.3414" and Build "6809".
        /// </summary>
        public DtoServiceHostSettings GetServiceHostSettings()
        {
            var version = Version ?? string.Empty;
            var split = version.LastIndexOf('.');
            return new DtoServiceHostSettings
            {
                Version = split < 0 ? version : version.Substring(0, split),
                Build = split < 0 ? string.Empty : version.Substring(split + 1)
            };
        }

        public string GetHostname()
        {
            return Dns.GetHostName();
        }

        public string GetHostIpAddress()
        {
            var appConfig = _configuration.PlatformParameters?.AppConfig;
            var adapterName = appConfig == null ? null : new DefaultNetworkSettingsProvider(appConfig).GetNetworkSettings()?.NetworkAdapterName;
            if (string.IsNullOrEmpty(adapterName))
                return DefaultIpAddress;
            var address = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.Name == adapterName)?
                .GetIPProperties().UnicastAddresses
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address;
            return address?.ToString() ?? DefaultIpAddress;
        }
    }
}
