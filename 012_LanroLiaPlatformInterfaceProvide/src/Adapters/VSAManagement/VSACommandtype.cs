/*
 * Command categories that actions are grouped under, serialized through StringEnumConverter as
 * their lower camel-case EnumMember values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement
{
    [DataContract]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum VSACommandType
    {
        [EnumMember(Value = "appliance")]
        Appliance,
        [EnumMember(Value = "storage")]
        Storage,
        [EnumMember(Value = "network")]
        Network,
        [EnumMember(Value = "user")]
        User,
        /// <summary>
        /// There is no VTL category; VTL actions are registered as Storage.
        /// </summary>
        [EnumMember(Value = "fileShare")]
        FileShare,
    }
}
