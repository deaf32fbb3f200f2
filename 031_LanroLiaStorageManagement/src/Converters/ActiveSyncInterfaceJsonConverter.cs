/*
 * Supplies the PropertyMappings override for CustomJsonConverter, pairing short JSON keys with
 * sync interface property names, for example "ip" with IPAddress and "mask" with SubnetMask.
 */
using System.Collections.Generic;

namespace LanroLia.Storage.Management.Converters
{
    public class ActiveSyncInterfaceJsonConverter : CustomJsonConverter
    {
        protected sealed override Dictionary<string, string> PropertyMappings { get; set; }

        public ActiveSyncInterfaceJsonConverter()
        {
            PropertyMappings = new Dictionary<string, string>
            {
                {"ip", "IPAddress"},
                {"port", "Port"},
                {"mask", "SubnetMask"},
                {"mac", "MacAddress"},
            };
        }
    }
}
