/*
 * Handles user-account operations by mapping REST models to plugin DTOs and sending them as plugin
 * commands through the base-class helpers. Create, edit and remove run as referenced asynchronous
 * task commands, and their metadata names the user or users affected. Reads run synchronously and
 * map the returned DTOs back to REST models. GetCurrentUserInfo takes the identity from the
 * session context given to the constructor.
 */
using System.Linq;
using LanroLia.Common.Command;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Utils;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement
{
    internal class AccountService : DataServiceAdapterBase, IAccountService
    {
        public AccountService(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider) : base(sessionContext, pluginServiceProvider)
        {
        }

        public AsyncOperationResult CreateUser(UserCreationContext creationContext)
        {
            // Entity id is the enum name of User rather than a user id; the requested user name
            // goes into EntityName.
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = VSACommandEntityType.User.ToString(),
                EntityTypeInfo = VSACommandEntityType.User,
                EntityName = creationContext.Username
            };

            return ExecuteReferencedTaskCommand("CreateUser", "CREATE_USER", entityDescriptor, Mapper.Map<DtoUserCreationContext>(creationContext));
        }

        public AsyncOperationResult CreatePrivilegedUser(PrivilegedUserCreationContext creationContext)
        {
            // Here the name comes from the nested account creation context.
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = VSACommandEntityType.User.ToString(),
                EntityTypeInfo = VSACommandEntityType.User,
                EntityName = creationContext.AccountCreationContext.Username
            };

            // Both create methods use the CREATE_USER action key but send different command names
            // and DTO types.
            return ExecuteReferencedTaskCommand("CreatePrivilegedUser", "CREATE_USER", entityDescriptor, Mapper.Map<DtoPrivilegedUserCreationContext>(creationContext));
        }

        public System.Collections.Generic.IEnumerable<UserAccessData> GetUsers(string nodeId)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = string.Empty,
                EntityTypeInfo = VSACommandEntityType.User,
                EntityName = string.Empty
            };

            // nodeId is the only command argument; entity id and name are empty because the query
            // covers a list of users, not one user.
            var dtoObj = ExecuteGetCommand("GetUsers", entityDescriptor, nodeId);

            // The response holds a list of containers, each unwrapped to DtoUserAccessData before
            // the sequence is mapped to the REST model.
            var dtoUserAccessDataList = CommandHelper.GetOperationResultContainersList(dtoObj).Select(p => p.GetValue<DtoUserAccessData>());
            return VSAManagmentRestProvider._componentsModelMapper.Map<System.Collections.Generic.IEnumerable<UserAccessData>>(dtoUserAccessDataList);
        }
        
        public UserAccessData GetCurrentUserInfo()
        {
            // Identity comes from the session user, with NodeId left empty.
            var userIdentity = new UserNodeIdentity
            {
                Id = SessionContext.User.Id,
                Name = SessionContext.User.Name,
                OriginSystem = SessionContext.User.OriginSystem,
                NodeId = string.Empty
            };

            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = userIdentity.Id,
                EntityTypeInfo = VSACommandEntityType.User,
                EntityName = userIdentity.Name
            };
            
            var dtoUserIdentity = VSAManagmentRestProvider._componentsModelMapper.Map<DtoUserNodeIdentity>(userIdentity);
            // The typed get returns a DtoContainer whose value is then read as DtoUserAccessData.
            var dtoObj = ExecuteGetCommand<DtoContainer>("GetUser", entityDescriptor, dtoUserIdentity).GetValue<DtoUserAccessData>();
               
            return VSAManagmentRestProvider._componentsModelMapper.Map<UserAccessData>(dtoObj);
        }

        public AsyncOperationResult EditUser(UserEditContext editContext)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = editContext.UserIdentity.Id,
                EntityTypeInfo = VSACommandEntityType.User,
                EntityName = editContext.UserIdentity.Name
            };

            return ExecuteReferencedTaskCommand("EditUser", "EDIT_USER", entityDescriptor, Mapper.Map<DtoUserEditContext>(editContext));
        }

        public AsyncOperationResult EditPrivilegedUser(PrivilegedUserEditContext editContext)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = editContext.UserIdentity.Id,
                EntityTypeInfo = VSACommandEntityType.User,
                EntityName = editContext.UserIdentity.Name
            };

            // Both edit methods share the EDIT_USER action key and take the entity id and name
            // from the edited user's identity.
            return ExecuteReferencedTaskCommand("EditPrivilegedUser", "EDIT_USER", entityDescriptor, Mapper.Map<DtoPrivilegedUserEditContext>(editContext));
        }

        public AsyncOperationResult RemoveUsers(System.Collections.Generic.IEnumerable<UserNodeIdentity> users)
        {
            // EntityName joins the users' names with ", " through StringUtil.JoinFilter; the users
            // sequence is enumerated here and again when mapped below.
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = VSACommandEntityType.User.ToString(),
                EntityTypeInfo = VSACommandEntityType.User,
                EntityName = StringUtil.JoinFilter(", ", users.Select(p => p.Name))
            };

            return ExecuteReferencedTaskCommand("RemoveUsers", "REMOVE_USERS", entityDescriptor, Mapper.MapItems<DtoUserNodeIdentity>(users, true));
        }
    }
}
