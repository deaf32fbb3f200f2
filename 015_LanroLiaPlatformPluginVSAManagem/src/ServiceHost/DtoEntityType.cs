/*
 * Entity kinds whose EnumMember values give the serialized names. Two of those names differ in
 * case from their members, for example vCenterPlugin for VCenterPlugin.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;

public enum DtoEntityType
{
    [EnumMember(Value =  "vCenterPlugin")] VCenterPlugin = 0,
    [EnumMember(Value =  "vCenterUser")] VCenterUser,
    [EnumMember(Value =  "UpdateManager")] UpdateManager,
    [EnumMember(Value =  "Appliance")] Appliance
}
