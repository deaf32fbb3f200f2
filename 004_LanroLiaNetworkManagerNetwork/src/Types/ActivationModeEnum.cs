/*
 * Three activation modes that are written to JSON by name instead of by number.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanroLia.NetworkManager.Network.Types
{
    /// <summary>
    /// StringEnumConverter uses the EnumMember values, so JSON holds "on", "off" or "manual".
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [DataContract]
    internal enum ActivationModeEnum
    {
        [EnumMember(Value = "on")]
        On = 0,

        [EnumMember(Value = "off")]
        Off = 1,

        [EnumMember(Value = "manual")]
        Manual = 2
    }
}
