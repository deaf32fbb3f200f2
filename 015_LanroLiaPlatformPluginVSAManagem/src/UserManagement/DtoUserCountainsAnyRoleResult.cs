/*
 * Result that reports, as a single flag, whether a user has any of the roles asked about.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;

public class DtoUserCountainsAnyRoleResult : DtoBase
{
    public bool ContainsAnyRole { get; set; }
}
