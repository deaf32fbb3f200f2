/*
 * Tape shelf placement, serialized through EnumMember as the same lower-case names.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL;

public enum DtoVtlTapeShelfTypeEnum
{
    [EnumMember(Value =  "online")] 
    online = 0,
    [EnumMember(Value =  "offline")] 
    offline = 1
}
