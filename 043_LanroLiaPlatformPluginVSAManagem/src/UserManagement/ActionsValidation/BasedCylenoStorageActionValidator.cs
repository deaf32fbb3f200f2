/*
 * Enforces that a global administrator who has storage volumes bound to them on the local
 * appliance keeps that role through an edit. NeedValidationAsync gates each check: a user
 * qualifies only if their full role set includes GlobalAdministrator and at least one volume on
 * the local appliance names them as its user. For qualifying users, an edit is allowed only if the
 * predicted directly linked roles still contain GlobalAdministrator; otherwise the volume names
 * are fetched and reported in an InvalidActionException. Removal runs the same gate and returns in
 * both branches, while group operations throw NotImplementedException.
 */
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Interfaces;
using LanroLia.Common.Command;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation.Exceptions;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.Services.Volumes;
using LanroLia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation
{
    internal class BasedCylenoStorageActionValidator : IAccessActionValidator
    {
        /// <summary>
        /// Only its Id is used, to scope the volume query to the local appliance.
        /// </summary>
        private IStorageApplianceIdentity _localAppliance;
        private IVolumeManagementService _volumeManagementService;
        /// <summary>
        /// Supplies both the full role set read by CheckForRole and the directly linked roles read
        /// by WiilBeIncludeInRole.
        /// </summary>
        private IUserAccessControlDataProvider _accessControlDataProvider;
        private readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public BasedCylenoStorageActionValidator(IStorageApplianceIdentity localAppliance, IVolumeManagementService volumeManagementService, IUserAccessControlDataProvider accessControlDataProvider)
        {
            _localAppliance = localAppliance;
            _volumeManagementService = volumeManagementService;
            _accessControlDataProvider = accessControlDataProvider;
        }

        /// <summary>
        /// Creation is accepted without any check, since the body is empty.
        /// </summary>
        public void ValidateUserCreating(PrivilegedUserCreationContext creationContext)
        {
            
        }

        /// <summary>
        /// Both paths after the gate end with the same success log, so this method raises no
        /// exception of its own.
        /// </summary>
        public async Task ValidateUserRemovingAsync(IUserIdentity userIdentity)
        {
            _logger.Info($"User removing command validation. [Name: {userIdentity.Name}, Id: {userIdentity.Id}, Origin: {userIdentity.OriginSystem}]");

            if (!await NeedValidationAsync(userIdentity))
            {
                _logger.Info($"User removing command validation successfully. [Name: {userIdentity.Name}, Id: {userIdentity.Id}]");
                return;
            }

            _logger.Info($"User removing command validation successfully. [Name: {userIdentity.Name}, Id: {userIdentity.Id}]");
        }

        public async Task ValidateUserEditingAsync(IUserAccessEditContext editContext)
        {
            _logger.Info($"User editing command validation. [Name: {editContext.User.Name}, Id: {editContext.User.Id}]");
            _logger.Info("Groups to include: " + StringUtil.JoinFilter(", ", editContext.GroupsToInclude) +
               "; Groups to exclude: " + StringUtil.JoinFilter(", ", editContext.GroupsToExclude));
            _logger.Info("Roles to include: " + StringUtil.JoinFilter(", ", editContext.RolesToInclude) +
              "; Roles to exclude: " + StringUtil.JoinFilter(", ", editContext.RolesToExclude));

            // Users who are not global administrators, or who have no bound volumes, pass without
            // checking the requested role changes.
            if (!await NeedValidationAsync(editContext.User))
            {
                _logger.Info($"User editing command validation successfully. [Name: {editContext.User.Name}, Id: {editContext.User.Id}]");
                return;
            }

            // For example, a user linked to {GlobalAdministrator} with RolesToExclude =
            // {GlobalAdministrator} gets a predicted set of {}, so CanBeEdited is false and the
            // exception below is raised.
            if (CanBeEdited(editContext))
            {
                _logger.Info($"User editing command validation successfully. [Name: {editContext.User.Name}, Id: {editContext.User.Id}]");
                return;
            }

            // The volumes are queried again here, separately from the query made inside
            // NeedValidationAsync.
            List<string> linkedVolumesNames = (await GetLinkedVolumesAsync(editContext.User.Name)).Select(p => p.VolumeName).ToList();
            _logger.Info($"The user '{editContext.User.Name}' cannot be edited. There are volumes bound to the user. Volumes names: '{StringUtil.JoinFilter(", ", linkedVolumesNames)}'");
            // The format string receives the user name and the comma-joined volume names, in that
            // order.
            throw new InvalidActionException(string.Format(Error.ERR_MSG_VALIDATION_CYLENO_USER_EDITING, editContext.User.Name, StringUtil.JoinFilter(", ", linkedVolumesNames)));
        }

        /// <summary>
        /// Both group operations always throw, so callers must not route group changes to this
        /// validator.
        /// </summary>
        public void ValidateGroupRemoving(string groupId)
        {
            throw new NotImplementedException("Groups are currently not supported.");
        }

        public void ValidateGroupEditing(GroupEditContext editContext)
        {
            throw new NotImplementedException("Groups are currently not supported");
        }

        private async Task<bool> NeedValidationAsync(IUserIdentity userIdentity)
        {
            _logger.Info("Checking user  " + userIdentity.Id + " on admin role.");
            bool result = false;
            // The volume query runs only for users holding the role, so non-admins cost a single
            // role lookup.
            if (CheckForRole(userIdentity, RoleType.GlobalAdministrator))
            {
                result = await UserHasLinkedVolumeAsync(userIdentity.Name);
            }
            _logger.Info($"User need validation: {result}. [Name: {userIdentity.Name}, Id: {userIdentity.Id}, Origin: {userIdentity.OriginSystem}]");
            return result;
        }

        private bool CheckForRole(IUserIdentity userIdentity, RoleType expectedRole)
        {
            RoleBasedAccessControlProvider.Models.User user;
            try
            {
                // A NullReferenceException during the lookup is treated as "user not found", and
                // the method returns false, so that user skips validation.
                user = _accessControlDataProvider.GetUser(userIdentity);
			}
            catch(NullReferenceException)
            {
                _logger.Warn($"User {userIdentity.Id} not found. [Username: {userIdentity.Name}, Origin: {userIdentity.OriginSystem}]");
                return false;
			}
            

            // AllRoles is checked here, while the prediction in WiilBeIncludeInRole starts from
            // GetUserRolesLinkedToUser, so the two checks may start from different role sets.
            var roles = user.AllRoles;
            _logger.Debug($"Current user role linked to user: {StringUtil.JoinFilter(", ", user.RolesLinkedToUser)}.");
            return roles.Any(p => p.Role == expectedRole);
        }

        private bool CanBeEdited(IUserAccessEditContext editContext)
        {
            _logger.Info($"Checking possibility to change user. [Name: {editContext.User.Name}, Id: {editContext.User.Id}, Origin: {editContext.User.OriginSystem}]");
            if (WiilBeIncludeInRole(editContext, RoleType.GlobalAdministrator))
            {
                return true;
            }
            _logger.Info($"Checking possibility to change user completed. User cannot be edited. [Name: {editContext.User.Name}, Id: {editContext.User.Id}, Origin: {editContext.User.OriginSystem}]");

            return false;
        }

        private bool WiilBeIncludeInRole(IUserAccessEditContext editContext, RoleType expectedRole)
        {
            _logger.Info($"Validating user {editContext.User.Id} for the '{expectedRole}' role in the future. [Username: {editContext.User.Name}]");

            // The prediction starts from the user's current directly linked roles.
            var result = _accessControlDataProvider.GetUserRolesLinkedToUser(editContext.User).Select(p => p.Role).ToList();

            // Null or empty include and exclude lists are skipped.
            if (editContext.RolesToInclude?.Any() == true)
            {
                // Union also removes duplicates; for example, {A} with RolesToInclude {A, B} gives
                // {A, B}.
                result = result.Union(editContext.RolesToInclude).ToList();
            }

            if (editContext.RolesToExclude?.Any() == true)
            {
                // The exclusion runs after the inclusion, so a role present in both lists ends up
                // excluded.
                result = result.Except(editContext.RolesToExclude).ToList();
            }

            _logger.Debug($"Predictions user roles linked to user: {StringUtil.JoinFilter(", ", result)}. [Username: {editContext.User.Name}]");

            var willBeInIncluded = result.Any(p => p == expectedRole);

            _logger.Info($"Validating user {editContext.User.Id} for the '{expectedRole}' role in the future completed. Will be included in the '{expectedRole}' role. [Username: {editContext.User.Name}");
            return willBeInIncluded;
        }

        private async Task<bool> UserHasLinkedVolumeAsync(string username)
        {
            // A null or empty sequence both count as having no linked volumes.
            return (await GetLinkedVolumesAsync(username))?.Any() == true;
        }

        private async Task<IEnumerable<LanroLia.Storage.Management.DTO.StorageVolume>> GetLinkedVolumesAsync(string username)
        {
            var volumes = await _volumeManagementService.GetStorageVolumesAsync(_localAppliance.Id, GetCommandContext());
            // Volumes are matched by comparing the volume's User to the user name, ignoring case
            // under the invariant culture, so "admin" matches "Admin"; a volume whose User is null
            // does not match.
            return volumes?
                .Where(volume => username.Equals(volume.User, StringComparison.InvariantCultureIgnoreCase))
                   ?? Enumerable.Empty<LanroLia.Storage.Management.DTO.StorageVolume>();
        }

        /// <summary>
        /// Supplies the context argument for the volume query; it returns null.
        /// </summary>
        private ICommandContext GetCommandContext()
        {
            return null;
        }
    }
}
