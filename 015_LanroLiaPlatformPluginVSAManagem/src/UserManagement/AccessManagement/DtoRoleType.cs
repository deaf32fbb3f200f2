/*
 * Role kinds; GlobalAdministrator is zero, so an unset role reads as administrator.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;

public enum DtoRoleType
{
    GlobalAdministrator = 0,
    ConsoleUser,
    CylenoService,
}
