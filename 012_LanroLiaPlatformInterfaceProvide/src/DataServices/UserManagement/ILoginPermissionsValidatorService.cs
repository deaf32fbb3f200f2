/*
 * Declares a check of a user identity's login permissions that returns nothing.
 */
using UserManagement.DTO;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement
{
    public interface ILoginPermissionsValidatorService
    {
        void ValidateLoginPermissions(IUserIdentity user);
    }

}
