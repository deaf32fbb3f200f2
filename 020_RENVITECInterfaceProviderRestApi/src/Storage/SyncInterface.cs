/*
 * Pairs an interface type with its address string under the type and interface keys.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    [DataContract]
    public class SyncInterface
    {
        [DataMember(Name = "type")]
        public SyncInterfaceType Type { get; set; }
        
        [DataMember(Name = "interface")]
        public string Ip { get; set; }

        /// <summary>
        /// With no parameterless constructor, Json.NET uses this one: it matches type by name and
        /// maps ip through JsonProperty to the interface key.
        /// </summary>
        public SyncInterface(SyncInterfaceType type, [JsonProperty("interface")]string ip)
        {
            Type = type;
            Ip = ip;
        }
    }
}
