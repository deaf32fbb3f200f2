/*
 * Outcome of validating a session, serialized as the member name. Numbering starts at 1, so
 * default(ESessionValidationStatus) is 0 and matches no named member.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DTO.VCenterPlugin
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ESessionValidationStatus
    {
        [EnumMember(Value = "Ok")]
        Ok = 1,
        [EnumMember(Value = "Failed")]
        Failed = 2,
        [EnumMember(Value = "Expired")]
        Expired = 3,
        [EnumMember(Value = "InvalidData")]
        InvalidData = 4,
        [EnumMember(Value = "NoPrivileges")]
        NoPrivileges = 5,
    }
}
