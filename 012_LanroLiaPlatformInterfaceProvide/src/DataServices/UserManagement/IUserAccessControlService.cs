/*
 * Contract for managing user access. It registers a user by name, origin system and role names,
 * unregisters a user, and changes a user's access or SSH settings, each returning an
 * AsyncOperationResult. Roles and permissions are read as plain sequences.
 */
using System.Collections.Generic;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.UserManagement {
  public interface IUserAccessControlService {
    AsyncOperationResult RegisterUser(string userName, string originSystem, IEnumerable<string> roleNames );
    AsyncOperationResult UnregisterUser( UserIdentity user );
    AsyncOperationResult ChangeUserAccess( UserAccessEditContext editContext );

    IEnumerable<AccessRole> GetRoles();
    IEnumerable<Permissions> GetPermissions();
    AsyncOperationResult ChangeUserSshConfig(SetUserSshParams userSshParams );
  }
}
