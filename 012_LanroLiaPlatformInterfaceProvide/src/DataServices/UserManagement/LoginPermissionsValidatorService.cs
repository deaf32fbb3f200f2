/*
 * Checks whether a user may log in by asking the plugin, in one synchronous command, whether the
 * user holds any allowed role. Login passes silently when the user does and otherwise throws
 * UserPermissionDeniedException. The service has no caller session, so the base builds metadata
 * from a new SessionContext.
 */
using AccountProvider.Exceptions;
using System.Collections.Generic;
using LanroLia.Common.Command;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.Platform;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using UserManagement.DTO;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement
{
    internal class LoginPermissionsValidatorService : DataServiceAdapterBase, ILoginPermissionsValidatorService
    {
        /// <summary>
        /// Only these two roles permit login; adding one here widens who may log in.
        /// </summary>
        private readonly RoleType[] _allowedRoleToLogin = {RoleType.GlobalAdministrator, RoleType.ConsoleUser};

        public LoginPermissionsValidatorService(IPluginServiceProvider pluginServiceProvider) : base(pluginServiceProvider)
        {
        }

        public void ValidateLoginPermissions(IUserIdentity user)
        {
            var isUserAllowedToLogin = UserContainsAnyRole(user, _allowedRoleToLogin);

            if (isUserAllowedToLogin)
            {
                return;
            }

            // user?.Id lets the message be built even when user is null.
            throw new UserPermissionDeniedException("Authorization error. User '" + user?.Id + "' does not have permissions to login.");
        }

        private bool UserContainsAnyRole(IUserIdentity user, IEnumerable<RoleType> roles)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = string.Empty,
                EntityTypeInfo = VSACommandEntityType.User,
                EntityName = string.Empty
            };

            // The user is sent as given, while the roles are mapped to DtoRoleType; the entity
            // descriptor is empty because the check is not tied to one stored user.
            var dtoObj = ExecuteGetCommand<DtoUserContainsAnyRoleResult>("UserContainsAnyRole", entityDescriptor, user, Mapper.Map<IEnumerable<DtoRoleType>>(roles));

            // A null result counts as no matching role, so login is refused.
            return dtoObj?.ContainsAnyRole ?? false;
        }
    }
}
