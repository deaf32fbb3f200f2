/*
 * Lets the access-control layer look up users in an account provider. Every lookup uses the fixed
 * origin linux, which is also reported as OriginSystem.
 */
using AccountProvider.Models;
using RoleBasedAccessControlProvider.AccountResolver;
using RoleBasedAccessControlProvider.Factory;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration.UserDataProviderAdapters
{
    internal class LinuxUserDataProviderAdapter : IUserDataProvider
    {
        private readonly string _linuxOriginName = "linux";
        private AccountProvider.IUserDataProvider _userProvider;

        public string OriginSystem => _linuxOriginName;

        public LinuxUserDataProviderAdapter(AccountProvider.IUserDataProvider userProvider)
        {
            _userProvider = userProvider;
        }

        public RoleBasedAccessControlProvider.UserIdentity GetUserIdentityByName(string name)
        {
            var user = _userProvider.GetUser(name, _linuxOriginName);
            // The identity takes its id, name and origin from the found user, not from the
            // adapter, and leaves the first field empty. No match gives null.
            return user != null ? new RoleBasedAccessControlProvider.UserIdentity(string.Empty, user.Id, user.Name, user.OriginSystem) : null;
        }
    }
}
