/*
 * Describes adapter settings as JSON under the keys named in each attribute; most are snake_case,
 * but AutoConnect and IsEnabled are not.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanroLia.NetworkManager.Network.Types
{
    internal class ScriptInput
    {
        /// <summary>
        /// Nullable, so an unset MTU stays null rather than 0.
        /// </summary>
        [JsonProperty("mtu")]
        public int? Mtu { get; set; }

        [JsonProperty("mac_address")]
        public string MacAddress { get; set; }

        [JsonProperty("is_dhcp")]
        public bool EnableDHCP { get; set; }

        [JsonProperty("dns")]
        public List<string> DnsServers { get; set; }

        [JsonProperty("netmask_prefix")]
        public int NetmaskPrefix { get; set; }

        /// <summary>
        /// Defaults to empty rather than null, unlike MacAddress and DnsServers, which stay null
        /// unless set.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("AutoConnect")]
        public bool Autoconnect { get; set; }

        [JsonProperty("ipv4")]
        public string IpAddress { get; set; } = string.Empty;

        [JsonProperty("search")]
        public List<string> Search { get; set; } = new List<string>();

        [JsonProperty("gateway")]
        public string DefaultGateway { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to true, so an object built without setting it describes an enabled adapter.
        /// </summary>
        [JsonProperty("IsEnabled")]
        public bool IsEnabled { get; set; } = true;
    }
}
