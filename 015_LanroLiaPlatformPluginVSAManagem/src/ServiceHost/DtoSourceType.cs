/*
 * Source kinds whose EnumMember values match the member names for serialization.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;

public enum DtoSourceType
{
    [EnumMember(Value =  "vCenterPlugin")] vCenterPlugin = 0,
    [EnumMember(Value =  "UpdateManager")] UpdateManager
}
