/*
 * SMB user access levels, written to JSON by name rather than number through StringEnumConverter.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum DtoUserAccessLevelSMB
{
    NoAccess,
    ReadOnly,
    ReadWrite
}
