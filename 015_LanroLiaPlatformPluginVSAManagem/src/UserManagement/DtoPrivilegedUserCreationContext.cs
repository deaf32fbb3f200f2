/*
 * Combines an account creation request with roles to include; the non-generic subclass fixes the
 * role type to DtoRoleType.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    public class DtoPrivilegedUserCreationContext<T>
    {
        public DtoUserCreationContext AccountCreationContext { get; set; }
        public IEnumerable<T> RolesToInclude { get; set; }
    }

    public class DtoPrivilegedUserCreationContext : DtoPrivilegedUserCreationContext<AccessManagement.DtoRoleType> { }
}
