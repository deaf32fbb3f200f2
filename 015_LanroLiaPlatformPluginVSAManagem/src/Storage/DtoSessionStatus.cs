/*
 * Session access policy; AllowAll is zero, the reverse of DtoAccessRightsAction, where Deny is
 * zero.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoSessionStatus
{
    AllowAll = 0,
    Deny = 1
}
