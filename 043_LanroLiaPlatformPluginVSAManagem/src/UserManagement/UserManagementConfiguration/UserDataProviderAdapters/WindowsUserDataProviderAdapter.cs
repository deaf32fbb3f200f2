/*
 * Lets the access-control layer look up users in an account provider for the fixed origin windows,
 * which is also reported as OriginSystem.
 */
using AccountProvider.Models;
using RoleBasedAccessControlProvider.AccountResolver;
using RoleBasedAccessControlProvider.Factory;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration.UserDataProviderAdapters
{
    internal class WindowsUserDataProviderAdapter : IUserDataProvider
    {
        private const string _windowsOriginName = "windows";
        private AccountProvider.IUserDataProvider _userProvider;

        public string OriginSystem => _windowsOriginName;

        public WindowsUserDataProviderAdapter(AccountProvider.IUserDataProvider userProvider)
        {
            _userProvider = userProvider;
        }

        public RoleBasedAccessControlProvider.UserIdentity GetUserIdentityByName(string name)
        {
            var user = _userProvider.GetUser(name, _windowsOriginName);
            // A null user from the provider is passed on as null. Otherwise the identity copies
            // the user's id, name and origin and leaves the first field empty.
            return user != null 
                ? new RoleBasedAccessControlProvider.UserIdentity(string.Empty, user.Id, user.Name, user.OriginSystem) 
                : null;
        }
    }
}
