/*
 * SMB user roles, serialized to JSON as their names; User is zero and the default.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum DtoUserRoleSMB
{
    User,
    Administrator
}
