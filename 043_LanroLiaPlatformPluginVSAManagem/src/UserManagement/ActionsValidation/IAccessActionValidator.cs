using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using System.Threading.Tasks;
using LanroLia.Common.Command;
using UserManagement.DTO;
using RoleBasedAccessControlProvider.Interfaces;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation 
{
    /// <summary>
    /// Provides methods to validate CRUD operations with users and groups
    /// </summary>
    internal interface IAccessActionValidator {
        /// <summary>
        /// Validates creating if all specified accesses are allowed to be added
        /// on the specified user
        /// </summary>
        /// <param name="creationContext">Creation context</param>
        void ValidateUserCreating(PrivilegedUserCreationContext creationContext);

        /// <summary>
        /// Checks that the user may be removed before removal runs.
        /// </summary>
        Task ValidateUserRemovingAsync(IUserIdentity userIdentity);

        /// <summary>
        /// Checks that the requested access change is allowed for the user.
        /// </summary>
        Task ValidateUserEditingAsync(IUserAccessEditContext editContext);

        /// <summary>
        /// Checks that the group may be removed.
        /// </summary>
        void ValidateGroupRemoving(string groupId);
        void ValidateGroupEditing(GroupEditContext editContext);
    }
}
