/*
 * Access actions; Deny is zero, so an unset action means deny, unlike DtoSessionStatus.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualDisk;

public enum DtoAccessRightsAction
{
    Deny = 0,
    AllowAll = 1
}
