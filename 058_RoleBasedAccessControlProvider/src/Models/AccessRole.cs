using System.Collections.Generic;
using System.Linq;

namespace RoleBasedAccessControlProvider.Models
{
    /// <summary>
    /// A role and the permissions it grants.
    /// </summary>
    public class AccessRole
    {
        public RoleType Role { get; }
        public IEnumerable<Permissions> Permissions { get; }

        public AccessRole(RoleType role, IEnumerable<Permissions> permissions)
        {
            Role = role;
            Permissions = permissions.ToList();
        }

        /// <summary>
        /// The built-in roles: the administrator may read and change everything, a console user may
        /// read everything and change its own account ("accountBase": EditUser, which lets a caller edit only itself), the Cyleno service may read and change storage.
        /// </summary>
        public static readonly IReadOnlyDictionary<RoleType, AccessRole> Defined = new Dictionary<RoleType, AccessRole>
        {
            [RoleType.GlobalAdministrator] = new AccessRole(RoleType.GlobalAdministrator,
                new[] { new Permissions(Models.Permissions.AnyResource, AccessType.Read, AccessType.Write) }),
            [RoleType.ConsoleUser] = new AccessRole(RoleType.ConsoleUser,
                new[] { new Permissions(Models.Permissions.AnyResource, AccessType.Read), new Permissions("accountBase", AccessType.Read, AccessType.Write) }),
            [RoleType.CylenoService] = new AccessRole(RoleType.CylenoService,
                new[] { new Permissions("storage", AccessType.Read, AccessType.Write) }),
        };

        public override string ToString() => Role.ToString();
    }
}
