/*
 * Maps one adapter description read from JSON: name, link state, MTU, addressing, DNS, link speed,
 * duplex, port and link modes. String and list fields start empty rather than null, so missing
 * keys leave usable defaults; Description has no default and stays null if absent.
 * LinkModesConverter normalises the two link mode fields, which may arrive either as an array or
 * as a single string.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanroLia.NetworkManager.Network.Types
{
    class ScriptSuccessResult
    {
        [JsonProperty("type")]
        public string Type { get; set; } = string.Empty;

        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("mtu")]
        public int Mtu { get; set; }

        [JsonProperty("operstate")]
        public string Operstate { get; set; } = string.Empty;

        [JsonProperty("flags")]
        public List<string> Flags { get; set; } = new List<string>();

        [JsonProperty("cable_state")]
        public string CableState { get; set; } = string.Empty;

        [JsonProperty("is_dhcp")]
        public bool EnableDHCP { get; set; }

        [JsonProperty("mac_address")]
        public string MacAddress { get; set; } = string.Empty;

        [JsonProperty("ipv4")]
        public string IpAddress { get; set; } = string.Empty;

        [JsonProperty("dns")]
        public List<string> DnsServers { get; set; } = new List<string>();

        [JsonProperty("search")]
        public List<string> Search { get; set; } = new List<string>();

        [JsonProperty("netmask_prefix")]
        public int NetmaskPrefix { get; set; }

        [JsonProperty("gateway")]
        public string DefaultGateway { get; set; } = string.Empty;

        /// <summary>
        /// Nullable, so a missing or null link_speed stays null instead of 0.
        /// </summary>
        [JsonProperty("link_speed")]
        public int? LinkSpeed { get; set; }

        [JsonProperty("duplex")]
        public string Duplex { get; set; } = string.Empty;

        [JsonProperty("port_type")]
        public string PortType { get; set; } = string.Empty;

        [JsonProperty("advertised_link_modes")]
        [JsonConverter(typeof(LinkModesConverter))]
        public List<string> AdvertisedLinkModes { get; set; } = new List<string>();

        [JsonProperty("supported_link_modes")]
        [JsonConverter(typeof(LinkModesConverter))]
        public List<string> SupportedLinkModes { get; set; } = new List<string>();

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("master")]
        public string Master { get; set; } = string.Empty;

        [JsonProperty("activation_mode")]
        public ActivationModeEnum ActivationMode { get; set; }
    }

    /// <summary>
    /// Turns a link modes token into a list: an array is copied, the string "Not reported" becomes
    /// an empty list, and any other token becomes a one-item list.
    /// </summary>
    class LinkModesConverter : JsonConverter
    {
        const string NotReportedKey = "Not reported";

        public override bool CanConvert(Type objectType)
        {
            return objectType.Equals(typeof(IEnumerable<string>)) || objectType.Equals(typeof(string));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = Newtonsoft.Json.Linq.JToken.Load(reader);
            // For example ["1000baseT/Full"] gives that one item, while the bare string
            // "1000baseT/Full" gives the same list through the last return.
            if (token.Type == Newtonsoft.Json.Linq.JTokenType.Array)
                return token.ToObject<List<string>>();

            if (token.Type == Newtonsoft.Json.Linq.JTokenType.String && token.Value<string>() == NotReportedKey)
                return new List<string>();

            return new List<string>() { token.ToObject<string>() };
        }

        /// <summary>
        /// Writes the list back as a plain array, so a list emptied from "Not reported" is written
        /// as [] rather than the original string.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
