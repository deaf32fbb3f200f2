/*
 * Declares checks of a user identity or a role string against a resource, and lookup of a user's
 * role.
 */
using LanroLia.Core.Common.Authorization.DTO;
using UserManagement.DTO;

namespace LanroLia.Core.Common.Authorization
{
    public interface IAuthorization
    {
        bool Authorize(IUserIdentity userIdentity, ResourceIdentity resourceIdentity);
        bool Authorize(string userRole, ResourceIdentity resourceIdentity);

        string GetUserRole(IUserIdentity user);
    }
}
