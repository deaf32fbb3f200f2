/*
 * Severity levels, serialized through EnumMember as lower-case names; Info is zero.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;

public enum DtoSeverityType
{
    [EnumMember(Value =  "info")] Info = 0,
    [EnumMember(Value =  "warning")] Warning
}
