/*
 * Enforces a rule that at least one global administrator must remain when users or groups are
 * removed or edited. Each public validator method first checks whether the target is an admin user
 * or an admin group. It then looks for some other source of the GlobalAdministrator role, or
 * predicts the role set after the edit. If neither is found, it throws InvalidActionException with
 * a localized message; otherwise it returns normally. All lookups go through the injected
 * IUserAccessControlDataProvider on every call, and no state is cached between calls.
 */
using NLog;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation.Exceptions;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement;
using RoleBasedAccessControlProvider;
using global::UserManagement.DTO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration;
using LanroLia.Utils;
using RoleBasedAccessControlProvider.Interfaces;
using RoleBasedAccessControlProvider.Models;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation
{
    using User = RoleBasedAccessControlProvider.Models.User;

    /// <summary>
    /// Validator that rejects any user or group action that would leave no user holding
    /// GlobalAdministrator.
    /// </summary>
    internal class ExistsLastAdminActionValidator : IAccessActionValidator
    {
        private readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// The single role treated as "admin" by every check in this class; holding it directly or
        /// through a group counts.
        /// </summary>
        private const RoleType _adminRole = RoleType.GlobalAdministrator;
        private IUserAccessControlDataProvider _accessControlDataProvider;

        public ExistsLastAdminActionValidator(IUserAccessControlDataProvider accessControlDataProvider)
        {
            _accessControlDataProvider = accessControlDataProvider;
        }

        /// <summary>
        /// Performs no check, so user creation always passes this validator.
        /// </summary>
        public void ValidateUserCreating(PrivilegedUserCreationContext creationContext)
        {
        }

        /// <summary>
        /// Not async, so the InvalidActionException is thrown directly to the caller rather than
        /// stored in the returned Task. Removal passes when the user is not an admin, or when
        /// another own-account user still holds the admin role.
        /// </summary>
        public Task ValidateUserRemovingAsync(IUserIdentity userIdentity)
        {
            _logger.Info($"User removing command validation. " +
                $"[Name: {userIdentity.Name}, Id: {userIdentity.Id}, Origin: {userIdentity.OriginSystem}]");

            if (!NeedValidation(userIdentity))
            {
                _logger.Info($"User removing command validation successfully. [Name: {userIdentity.Name}, Id: {userIdentity.Id}]");
                return Task.CompletedTask;
            }

            if (ExistsOtherAdmins(userIdentity))
            {
                _logger.Info($"User removing command validation successfully. [Name: {userIdentity.Name}, Id: {userIdentity.Id}]");
                return Task.CompletedTask;
            }
            _logger.Info("The user '" + userIdentity.Name + "' cannot be removed.");
            throw new InvalidActionException(string.Format(Error.ERR_MSG_VALIDATION_USER_REMOVING, userIdentity.Name));
        }

        /// <summary>
        /// Passes when the user is not currently an admin, or when CanBeEdited finds that an admin
        /// will still exist after the edit; the exception is thrown synchronously, as in
        /// ValidateUserRemovingAsync.
        /// </summary>
        public Task ValidateUserEditingAsync(IUserAccessEditContext editContext)
        {
            _logger.Info($"User editing command validation. " +
                $"[Name: {editContext.User.Name}, Id: {editContext.User.Id}]");
            _logger.Info("Groups to include: " + StringUtil.JoinFilter(", ", editContext.GroupsToInclude)
                + "; Groups to exclude: " + StringUtil.JoinFilter(", ", editContext.GroupsToExclude));
            _logger.Info("Roles to include: " + StringUtil.JoinFilter(", ", editContext.RolesToInclude)
                + "; Roles to exclude: " + StringUtil.JoinFilter(", ", editContext.RolesToExclude));

            if (!NeedValidation(editContext.User))
            {
                _logger.Info($"User editing command validation successfully. [Name: {editContext.User.Name}, Id: {editContext.User.Id}]");
                return Task.CompletedTask;
            }

            if (CanBeEdited(editContext))
            {
                _logger.Info($"User editing command validation successfully. [Name: {editContext.User.Name}, Id: {editContext.User.Id}]");
                return Task.CompletedTask;
            }
            _logger.Info("The user '" + editContext.User.Name + "' cannot be edited.");
            throw new InvalidActionException(string.Format(Error.ERR_MSG_VALIDATION_USER_EDITING, editContext.User.Name));
        }

        /// <summary>
        /// An unknown group id is itself an error here. A non-admin group may always be removed. An
        /// admin group may be removed only if some admin user keeps the role without this group.
        /// </summary>
        public void ValidateGroupRemoving(string groupId)
        {
            _logger.Info("Group removing command validation. [Id: " + groupId + "]");

            var group = _accessControlDataProvider.GetGroups().FirstOrDefault(p => p.Id == groupId);
            if (group == null)
            {
                _logger.Warn("Group " + groupId + " not found.");
                throw new InvalidActionException(string.Format(Error.ERR_MSG_GROUP_NOT_FOUND, groupId));
            }

            if (!IsAdminGroup(group))
            {
                _logger.Info($"Group removing command validation successfully. [Id: {groupId}, Name: {group.Name}]");
                return;
            }

            if (AnyUserHasAdminRoleExceptGroup(group))
            {
                _logger.Info($"Group removing command validation successfully. [Id: {groupId}, Name: {group.Name}]");
                return;
            }
            _logger.Info("The group '" + groupId + "' cannot be removed.");
            throw new InvalidActionException(string.Format(Error.ERR_MSG_VALIDATION_GROUP_REMOVING, group.Name));
        }

        /// <summary>
        /// Same checks as group removal, plus one extra fallback: the edit is allowed if the group
        /// itself will still carry the admin role after its role changes are applied.
        /// </summary>
        public void ValidateGroupEditing(GroupEditContext editContext)
        {
            _logger.Info($"Group editing command validation. " +
                $"[Id: {editContext.GroupId}, NewName: {editContext.GroupName}, Description: {editContext.Description}]");
            _logger.Info("Roles to include: " + StringUtil.JoinFilter(", ", editContext.RolesToInclude)
                + "; Roles to exclude: " + StringUtil.JoinFilter(", ", editContext.RolesToExclude));

            var group = _accessControlDataProvider.GetGroups().FirstOrDefault(p => p.Id == editContext.GroupId);
            if (group == null)
            {
                _logger.Warn("Group " + editContext.GroupId + " not found.");
                throw new InvalidActionException(string.Format(Error.ERR_MSG_GROUP_NOT_FOUND, editContext.GroupId));
            }

            _logger.Info("Current group`s roles: " + StringUtil.JoinFilter(", ", group.Roles) + ".");
            if (!IsAdminGroup(group))
            {
                _logger.Info($"Group editing command validation successfully. [Id: {editContext.GroupId}, Name: {group.Name}]");
                return;
            }

            if (AnyUserHasAdminRoleExceptGroup(group))
            {
                _logger.Info($"Group editing command validation successfully. [Id: {editContext.GroupId}, Name: {group.Name}]");
                return;
            }

            if (WillBeExistsAdminRoleInGroup(group, editContext.RolesToInclude, editContext.RolesToExclude))
            {
                _logger.Info($"Group editing command validation successfully. [Id: {editContext.GroupId}, Name: {group.Name}]");
                return;
            }
            _logger.Info($"The group '{editContext.GroupId}' cannot be edited. [Name: {group.Name}]");
            throw new InvalidActionException(string.Format(Error.ERR_MSG_VALIDATION_GROUP_EDITING, group.Name));
        }

        /// <summary>
        /// A user needs the last-admin checks only if they currently hold the admin role; users the
        /// provider cannot find count as non-admins and skip validation.
        /// </summary>
        private bool NeedValidation(IUserIdentity userIdentity)
        {
            _logger.Info("Checking user  " + userIdentity.Id + " on admin role.");
            bool result = CheckForAdminRole(userIdentity);
            _logger.Info($"User need validation: {result}. " +
                $"[Name: {userIdentity.Name}, Id: {userIdentity.Id}, Origin: {userIdentity.OriginSystem}]");
            return result;
        }

        /// <summary>
        /// The checks run from cheapest to most specific and stop at the first that succeeds.
        /// Another admin exists, or the user will stay in an admin group, or the user will keep a
        /// directly linked admin role.
        /// </summary>
        private bool CanBeEdited(IUserAccessEditContext editContext)
        {
            _logger.Info($"Checking possibility to change user. " +
                $"[Name: {editContext.User.Name}, Id: {editContext.User.Id}, Origin: {editContext.User.OriginSystem}]");

            if (ExistsOtherAdmins(editContext.User))
            {
                return true;
            }

            if (WillBeIncludeInAdminGroups(editContext))
            {
                return true;
            }

            if (WiilBeIncludeInAdminRoles(editContext))
            {
                return true;
            }

            _logger.Info($"Checking possibility to change user completed. User cannot be edited. " +
                $"[Name: {editContext.User.Name}, Id: {editContext.User.Id}, Origin: {editContext.User.OriginSystem}]");
            return false;
        }

        /// <summary>
        /// Predicts the user's group ids after the edit. It adds GroupsToInclude with Union and
        /// then removes GroupsToExclude, so exclusion wins for an id in both lists. Example:
        /// current {A}, include {B}, exclude {A, B} gives {}. A null result from GetUserGroups
        /// counts as no groups.
        /// </summary>
        private bool WillBeIncludeInAdminGroups(IUserAccessEditContext editContext)
        {
            _logger.Info($"Validating user {editContext.User.Id} for the admin group in the future. " +
                $"[Username: {editContext.User.Name}]");

            List<string> currGroups = (_accessControlDataProvider.GetUserGroups(editContext.User)?.Select(p => p.Id)
                                     ?? Enumerable.Empty<string>()).ToList();
            if (editContext.GroupsToInclude?.Any() is true)
            {
                currGroups = currGroups.Union(editContext.GroupsToInclude).ToList();
            }
            if (editContext.GroupsToExclude?.Any() is true)
            {
                currGroups = currGroups.Except(editContext.GroupsToExclude).ToList();
            }
            _logger.Debug($"Predictions user groups: {StringUtil.JoinFilter(", ", currGroups)}. " +
                $"[Username: {editContext.User.Name}]");

            // GetAdminGroups resolves the predicted ids against the provider's groups, so ids
            // unknown to the provider drop out silently.
            List<IAccessGroup> currAdminGroups = GetAdminGroups(currGroups)?.ToList();
            _logger.Debug($"Predictions user admin groups: {StringUtil.JoinFilter(", ", currAdminGroups)}. " +
                $"[Username: {editContext.User.Name}]");

            var result = currAdminGroups?.Any() ?? false;
            _logger.Info($"Validating user {editContext.User.Id} for the admin group in the future completed. " +
                $"Will be included in the admin group: {result}. " +
                $"[Username: {editContext.User.Name}");

            return result;
        }

        /// <summary>
        /// Same prediction as for groups, but for directly linked roles only. Union and Except also
        /// collapse duplicate roles. Example: linked {GlobalAdministrator}, exclude
        /// {GlobalAdministrator} gives {} and returns false.
        /// </summary>
        private bool WiilBeIncludeInAdminRoles(IUserAccessEditContext editContext)
        {
            _logger.Info($"Validating user {editContext.User.Id} for the admin role in the future. " +
                $"[Username: {editContext.User.Name}]");

            var currRoles = _accessControlDataProvider
                    .GetUserRolesLinkedToUser(editContext.User)
                    .Select(p => p.Role)
                    .ToList();
            if (editContext.RolesToInclude?.Any() is true)
            {
                currRoles = currRoles.Union(editContext.RolesToInclude).ToList();
            }
            if (editContext.RolesToExclude?.Any() is true)
            {
                currRoles = currRoles.Except(editContext.RolesToExclude).ToList();
            }
            _logger.Debug($"Predictions user roles linked to user: {StringUtil.JoinFilter(", ", currRoles)}. " +
                $"[Username: {editContext.User.Name}]");

            bool result = RolesContainsAdminRole(currRoles);

            _logger.Info($"Validating user {editContext.User.Id} for the admin role in the future completed. " +
                $"Will be included in the admin role: {result}. " +
                $"[Username: {editContext.User.Name}");
            return result;
        }

        /// <summary>
        /// A null role sequence counts as "no admin role" instead of throwing.
        /// </summary>
        private bool RolesContainsAdminRole(IEnumerable<RoleType> roles)
        {
            if (roles == null)
            {
                return false;
            }
            return roles.Any(role => role == _adminRole);
        }

        /// <summary>
        /// Only NullReferenceException from GetUser is treated as "user not found" and returns
        /// false; any other exception propagates. The decision uses AllRoles, while the debug log
        /// shows only the directly linked roles.
        /// </summary>
        private bool CheckForAdminRole(IUserIdentity userIdentity)
        {
            User user;
            try
            {
                user = _accessControlDataProvider.GetUser(userIdentity);
            }
            catch (System.NullReferenceException)
            {
                _logger.Warn($"User {userIdentity.Id} not found. [Username: {userIdentity.Name}, Origin: {userIdentity.OriginSystem}]");
                return false;
            }
            var allRoles = user.AllRoles;
            _logger.Debug($"Current user role linked to user [Username: {userIdentity.Name}, " +
                $"{StringUtil.JoinFilter(", ", user.RolesLinkedToUser.Select(x => x.Role))}].");
            return RolesContainsAdminRole(allRoles.Select(p => p.Role));
        }

        /// <summary>
        /// Counts only users with a different Id and AccessModifiersType.Own. Each candidate goes
        /// through CheckForAdminRole, which means one GetUser call per user. A null user list
        /// yields false, so validation then fails.
        /// </summary>
        private bool ExistsOtherAdmins(IUserIdentity currentUserIdentity)
        {
            _logger.Info($"Checking existing other admins. [Name: {currentUserIdentity.Name}, Id: {currentUserIdentity.Id}, Origin: {currentUserIdentity.OriginSystem}]");

            bool result = _accessControlDataProvider
                .GetUsers()?
                .Where(p => p.Id != currentUserIdentity.Id)?
                .Where(p => p.AccessModifiersType == AccessModifiersType.Own)?
                .Any(CheckForAdminRole) ?? false;

            _logger.Info($"Checking existing other admins completed. Exists other admins: {result}. [Name: {currentUserIdentity.Name}, Id: {currentUserIdentity.Id}, Origin: {currentUserIdentity.OriginSystem}]");
            return result;
        }

        /// <summary>
        /// Resolves group ids to group objects and keeps those whose roles include the admin role.
        /// </summary>
        private IEnumerable<IAccessGroup> GetAdminGroups(IEnumerable<string> groupIds)
        {
            var groups = GetDetailedGroups(groupIds);
            return FilterAdminGroups(groups);
        }

        /// <summary>
        /// Deferred query: GetGroups is enumerated, and groupIds searched, only when the result is
        /// iterated.
        /// </summary>
        private IEnumerable<IAccessGroup> GetDetailedGroups(IEnumerable<string> groupIds)
        {
            return _accessControlDataProvider.GetGroups().Where(group => groupIds.Contains(group.Id));
        }

        /// <summary>
        /// Null passes through as null; callers treat that as "no admin groups".
        /// </summary>
        private IEnumerable<IAccessGroup> FilterAdminGroups(IEnumerable<IAccessGroup> groups)
        {
            if (groups == null)
            {
                return null;
            }
            return groups.Where(IsAdminGroup);
        }

        /// <summary>
        /// A group with null Roles is treated as a non-admin group.
        /// </summary>
        private bool IsAdminGroup(IAccessGroup group)
        {
            var roles = group.Roles;
            if (roles == null)
            {
                return false;
            }
            return roles.Any(role => role.Role == _adminRole);
        }

        /// <summary>
        /// Unlike ExistsOtherAdmins, this does not exclude any user id or filter by
        /// AccessModifiersType. It looks for any admin whose role does not depend on the given
        /// group alone.
        /// </summary>
        private bool AnyUserHasAdminRoleExceptGroup(IAccessGroup currentGroup)
        {
            IEnumerable<User> users = GetAdminUsers();
            if (users == null)
            {
                return false;
            }
            return users.Any(user => UserHasAdminRoleExceptGroup(user, currentGroup));
        }

        /// <summary>
        /// Deferred, like GetDetailedGroups: CheckForAdminRole runs per user only as Any
        /// enumerates. The provider is queried again on each call.
        /// </summary>
        private IEnumerable<User> GetAdminUsers()
        {
            return _accessControlDataProvider.GetUsers().Where(CheckForAdminRole);
        }

        /// <summary>
        /// A user keeps the admin role without the excluded group if the role is linked directly or
        /// comes from at least one other admin group.
        /// </summary>
        private bool UserHasAdminRoleExceptGroup(User user, IAccessGroup exceptionGroup)
        {
            if (HasAdminRoleLinkedToUser(user))
            {
                return true;
            }

            if (HasAdminRoleLinkedToOtherGroups(user, exceptionGroup))
            {
                return true;
            }

            return false;
        }

        private bool HasAdminRoleLinkedToUser(User user)
        {
            return RolesContainsAdminRole(user.RolesLinkedToUser.Select(p => p.Role));
        }

        /// <summary>
        /// Removes the group being validated from the user's groups, using the equality of the
        /// IAccessGroup objects the provider returns, then asks whether any admin group remains. A
        /// null group list gives false.
        /// </summary>
        private bool HasAdminRoleLinkedToOtherGroups(User user, IAccessGroup currentGroup)
        {
            return FilterAdminGroups(_accessControlDataProvider.GetUserGroups(user)?.Except(new[] { currentGroup }))?.Any() ?? false;
        }

        /// <summary>
        /// Predicts the group's roles after the edit: includes first, then excludes, so a role in
        /// both lists ends up removed. Example: roles {GlobalAdministrator}, include
        /// {GlobalAdministrator}, exclude {GlobalAdministrator} gives false. Unlike IsAdminGroup, a
        /// null group.Roles is not guarded here.
        /// </summary>
        private bool WillBeExistsAdminRoleInGroup(
            IAccessGroup @group, IEnumerable<RoleType> rolesToInclude, IEnumerable<RoleType> rolesToExclude)
        {
            var currRoles = group.Roles.Select(p => p.Role);
            if (rolesToInclude != null && rolesToInclude.Any())
            {
                currRoles = currRoles.Union(rolesToInclude);
            }
            if (rolesToExclude != null && rolesToExclude.Any())
            {
                currRoles = currRoles.Except(rolesToExclude);
            }

            return RolesContainsAdminRole(currRoles);
        }

    }
}
