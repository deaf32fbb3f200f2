/*
 * Kinds of entity a command can target, serialized through StringEnumConverter using each member's
 * EnumMember value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement
{
    [DataContract]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum VSACommandEntityType
    {
        [EnumMember(Value = "appliance")]
        Appliance,
        [EnumMember(Value = "disk")]
        Disk,
        [EnumMember(Value = "pool")]
        Pool,
        [EnumMember(Value = "virtualDisk")]
        VirtualDisk,
        [EnumMember(Value = "networkAdapter")]
        NetworkAdapter,
        [EnumMember(Value = "datastore")]
        Datastore,
        [EnumMember(Value = "user")]
        User,
        [EnumMember(Value = "group")]
        Group,
        /// <summary>
        /// Serialized as all lower-case "systemservice", unlike the camel-case values of the other
        /// multiword members, so JSON must use that exact spelling.
        /// </summary>
        [EnumMember(Value = "systemservice")]
        SystemService,
        [EnumMember(Value = "storageVolume")]
        StorageVolume,
        [EnumMember(Value = "fileShare")]
        FileShare,
        /// <summary>
        /// Vtl exists here although VSACommandType has no matching category.
        /// </summary>
        [EnumMember(Value = "vtl")]
        Vtl,
    }
}
