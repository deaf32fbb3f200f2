/*
 * Forwards user access changes and role and permission queries to the VSA management plugin
 * through DataServiceAdapterBase. Each change is a referenced task command under the
 * CHANGE_USER_ACCESS action, with a User entity built from the user name, and returns the plugin's
 * AsyncOperationResult. REST models are mapped to plugin DTOs with Mapper before sending. Queries
 * unwrap the plugin's container list and map each item back to a REST model.
 */
using System.Collections.Generic;
using System.Linq;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement
{
    /// <summary>
    /// User roles, permissions and SSH access through the plugin's access rule commands.
    /// </summary>
    internal class UserAccessControlService : DataServiceAdapterBase, IUserAccessControlService
    {
        public UserAccessControlService(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider) : base(sessionContext, pluginServiceProvider)
        {
        }

        public AsyncOperationResult RegisterUser(string userName, string originSystem, IEnumerable<string> roleNames)
        {
            // Role names are parsed to DtoRoleType ignoring case. A name that matches no member
            // makes Enum.Parse throw, and ToList forces that parse before any command is sent.
            var roles = roleNames.Select(p => System.Enum.Parse<DtoRoleType>(p, true)).ToList();
            return ExecuteReferencedTaskCommand("RegisterUserAccessRules", "CHANGE_USER_ACCESS", UserEntity(userName), userName, originSystem, roles);
        }

        public AsyncOperationResult UnregisterUser(UserIdentity user)
        {
            return ExecuteReferencedTaskCommand("UnregisterUserAccessRules", "CHANGE_USER_ACCESS", UserEntity(user.Name), Mapper.Map<DtoUserIdentity>(user));
        }

        public AsyncOperationResult ChangeUserAccess(UserAccessEditContext editContext)
        {
            // A context without a user yields an entity with a null name instead of throwing.
            return ExecuteReferencedTaskCommand("ChangeUserAccess", "CHANGE_USER_ACCESS", UserEntity(editContext.User?.Name), Mapper.Map<DtoUserAccessEditContext>(editContext));
        }

        public IEnumerable<AccessRole> GetRoles()
        {
            // With a null response, the Select is skipped and null goes to the mapper. Otherwise
            // each container item is unwrapped with GetValue before mapping.
            var roles = ExecuteGetCommand<DtoContainerList<DtoAccessRole>>("GetRoles")?.Items.Select(p => p.GetValue<DtoAccessRole>());
            return Mapper.Map<IEnumerable<AccessRole>>(roles);
        }

        public IEnumerable<Permissions> GetPermissions()
        {
            var permissions = ExecuteGetCommand<DtoContainerList<DtoPermissions>>("GetPermissions")?.Items.Select(p => p.GetValue<DtoPermissions>());
            return Mapper.Map<IEnumerable<Permissions>>(permissions);
        }

        public AsyncOperationResult ChangeUserSshConfig(SetUserSshParams userSshParams)
        {
            return ExecuteReferencedTaskCommand("ChangeUserSshConfig", "CHANGE_USER_ACCESS", UserEntity(userSshParams.UserIdentity?.Name), Mapper.Map<DtoSetUserSshParams>(userSshParams));
        }

        private static VSACommandMetadata.EntityDescriptor UserEntity(string userName)
        {
            return new VSACommandMetadata.EntityDescriptor
            {
                EntityId = VSACommandEntityType.User.ToString(),
                EntityTypeInfo = VSACommandEntityType.User,
                EntityName = userName
            };
        }
    }
}
