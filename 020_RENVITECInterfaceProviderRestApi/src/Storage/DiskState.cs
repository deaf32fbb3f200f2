/*
 * Lists the disk states a client can name, written as strings rather than numbers through
 * StringEnumConverter.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage
{
    /// <summary>
    /// Enumeration of the possible disk state
    /// </summary>
    [DataContract]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DiskState
    {
        /// <summary>
        /// Because of the EnumMember value, this member is serialized as "checkState" instead of
        /// its C# name.
        /// </summary>
        [VisibleMember("IDS_PHYSICAL_DISKS_CHECK_STATE")]
        [EnumMember(Value = @"checkState")]
        CheckState
    }
 }
