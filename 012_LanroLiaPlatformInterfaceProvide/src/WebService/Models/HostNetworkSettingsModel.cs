/*
 * Serializable snapshot of a host's network configuration: host and adapter names, address, mask
 * and gateway as strings, DNS servers, DHCP state and MTU.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models
{
    /// <summary>
    /// The host's network settings as the management adapter (DtoNetworkAdapter) gives them.
    /// </summary>
    [DataContract]
    public class HostNetworkSettingsModel : ModelObject
    {
        [DataMember(Name = "hostname")]
        public string Hostname { get; set; }

        [DataMember(Name = "adapter_name")]
        public string AdapterName { get; set; }

        [DataMember(Name = "ip_address")]
        public string IpAddress { get; set; }

        [DataMember(Name = "subnet_mask")]
        public string SubnetMask { get; set; }

        [DataMember(Name = "default_gateway")]
        public string DefaultGateway { get; set; }

        /// <summary>
        /// The JSON key is "preffered_dns" as written; clients read that key, whatever the property
        /// is called.
        /// </summary>
        [DataMember(Name = "preffered_dns")]
        public IEnumerable<string> PrefferedDns { get; set; }

        [DataMember(Name = "enabled_dhcp")]
        public bool EnabledDhcp { get; set; }

        /// <summary>
        /// Nullable, so an absent MTU can be told apart from zero.
        /// </summary>
        [DataMember(Name = "mtu")]
        public int? Mtu { get; set; }
    }
}
