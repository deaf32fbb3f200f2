using AccessControlProvider;
using AccountProvider.Models;
using RoleBasedAccessControlProvider;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation
{
    /// <summary>
    /// Validates CRUD operations for specified user
    /// </summary>
    public interface IUserActionValidator
    {
        /// <summary>
        /// Validates if user can be removed from the system
        /// </summary>
        /// <param name="user">The user to remove</param>
        /// <exception cref="UserActionValidationException">Occures if user can't be removed</exception>
        void ValidateUserRemoving(DtoMemberRole user);

        /// <summary>
        /// Validates if user can be edited at this moment
        /// </summary>
        /// <param name="user">The user to edit</param>
        /// <exception cref="UserActionValidationException">Occures if user can't be edited</exception>
        void ValidateUserEditing(DtoMemberRole user);
    }
}
