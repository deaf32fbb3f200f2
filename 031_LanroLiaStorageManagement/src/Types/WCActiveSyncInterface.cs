/*
 * Holds one active sync interface's IP address, port, subnet mask and MAC address. Its overrides
 * let code holding the base type WCTypeBase parse one such object or a list of them from a JSON
 * string. Json.NET applies the converter named on the class whenever it reads this type.
 */
using System.Collections.Generic;
using System.Linq;
using LanroLia.Storage.Management.Converters;
using Newtonsoft.Json;

namespace LanroLia.Storage.Management.Types
{
    [JsonConverter(typeof(ActiveSyncInterfaceJsonConverter))]
    internal class WCActiveSyncInterface : WCTypeBase
    {
        [JsonProperty("IPAddress")] public string IpAddress { get; set; }
        public string Port { get; set; }
        public string SubnetMask { get; set; }

        [JsonProperty("MACAddress")] public string MacAddress { get; set; }

        public override WCTypeBase DeserializeObject(string value)
        {
            return JsonConvert.DeserializeObject<WCActiveSyncInterface>(value);
        }

        public override IList<WCTypeBase> DeserializeListObject(string value)
        {
            var listObj = JsonConvert.DeserializeObject<List<WCActiveSyncInterface>>(value);
            // The list is copied as a list of the base type; a JSON null gives null.
            return listObj?.ToList<WCTypeBase>();
        }
    }
}
