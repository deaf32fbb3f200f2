/*
 * Network settings view copied from DtoNetworkSettings, with snake_case data-contract names. Most
 * members are readonly fields assigned only in the copy constructor, so the parameterless
 * constructor leaves them at their defaults. AdapterName is instead a settable property with a
 * camelCase name, filled from the DTO's NetworkAdapterName.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;
using LanroLia.Common.DTO.Appliance;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.StubModels;

public class StubNetworkSettings: ModelObject
{
    public StubNetworkSettings()
    {}

    /// <summary>
    /// Needs a non-null DTO, since every member is read from it without checks. The values are
    /// fixed once the constructor returns, except AdapterName.
    /// </summary>
    public StubNetworkSettings(DtoNetworkSettings dtoNetworkSettings)
    {
        HostName = dtoNetworkSettings.HostName;
        IpAddress = dtoNetworkSettings.IpAddress;
        SubnetMask = dtoNetworkSettings.SubnetMask;
        DefaultGateway = dtoNetworkSettings.DefaultGateway;
        DNSServers = dtoNetworkSettings.DNSServers;
        EnableDHCP = dtoNetworkSettings.EnableDHCP;
        Mtu = dtoNetworkSettings.Mtu;
        Description = dtoNetworkSettings.Description;
        AdapterName = dtoNetworkSettings.NetworkAdapterName;
    }

    [DataMember(Name = "host_name")]
    public readonly string HostName;

    [DataMember(Name = "enable_dhcp")]
    public readonly bool EnableDHCP;

    [DataMember(Name = "ip_address")]
    public readonly string IpAddress;

    [DataMember(Name = "subnet_mask")]
    public readonly string SubnetMask;

    [DataMember(Name = "default_gateway")]
    public readonly string DefaultGateway;

    [DataMember(Name = "dns_servers")]
    public readonly IEnumerable<string> DNSServers;

    [DataMember(Name = "mtu")]
    public readonly int? Mtu;

    [DataMember(Name = "description")]
    public readonly string Description;

    [DataMember(Name = "adapterName")]
    public string AdapterName { get; set; }
}
