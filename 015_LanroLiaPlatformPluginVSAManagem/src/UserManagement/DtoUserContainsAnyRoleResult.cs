/*
 * Carries one flag telling whether the user contains any role.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    public class DtoUserContainsAnyRoleResult : DtoBase
    {
        public bool ContainsAnyRole { get; set; }
    }
}
