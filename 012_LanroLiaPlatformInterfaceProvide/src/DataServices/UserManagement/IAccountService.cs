/*
 * Declares user account management: creating ordinary and privileged users, listing users per
 * node, reading the current user, editing both kinds, and removing users, with changes returned as
 * asynchronous results.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement
{
    public interface IAccountService
    {
        AsyncOperationResult CreateUser(UserCreationContext creationContext);
        AsyncOperationResult CreatePrivilegedUser(PrivilegedUserCreationContext creationContext);
        IEnumerable<UserAccessData> GetUsers(string nodeId);
        UserAccessData GetCurrentUserInfo();
        AsyncOperationResult EditUser(UserEditContext editContext);
        AsyncOperationResult EditPrivilegedUser(PrivilegedUserEditContext editContext);
        /// <summary>
        /// Takes several user-node identities, so one call can remove users on more than one node.
        /// </summary>
        AsyncOperationResult RemoveUsers(IEnumerable<UserNodeIdentity> user);
    }
}
