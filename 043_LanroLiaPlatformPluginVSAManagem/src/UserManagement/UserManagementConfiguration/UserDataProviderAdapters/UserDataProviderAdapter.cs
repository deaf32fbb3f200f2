/*
 * Works like the fixed-origin lookup adapters, except that the caller picks the origin at
 * construction. That origin is used for OriginSystem and for every GetUser call.
 */
using AccountProvider.Models;
using RoleBasedAccessControlProvider.AccountResolver;
using RoleBasedAccessControlProvider.Factory;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration.UserDataProviderAdapters
{
    internal class UserDataProviderAdapter : IUserDataProvider
    {
        private readonly string _originName;
        private AccountProvider.IUserDataProvider _userProvider;

        public string OriginSystem => _originName;

        public UserDataProviderAdapter(AccountProvider.IUserDataProvider userProvider, string originName)
        {
            _userProvider = userProvider;
            _originName = originName;
        }

        public RoleBasedAccessControlProvider.UserIdentity GetUserIdentityByName(string name)
        {
            var user = _userProvider.GetUser(name, _originName);
            // A null user yields null. Otherwise the identity copies the user's id, name and
            // origin and leaves the first field empty.
            return user != null ? new RoleBasedAccessControlProvider.UserIdentity(string.Empty, user.Id, user.Name, user.OriginSystem) : null;
        }
    }
}
