/*
 * Lets the access-control layer look up vCenter users through a provider of IUserIdentity values,
 * always asking for the origin vCenter.
 */
using AccountProvider;
using RoleBasedAccessControlProvider.AccountResolver;
using RoleBasedAccessControlProvider.Factory;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration.UserDataProviderAdapters
{
    internal class VCenterUserDataProviderAdapter : RoleBasedAccessControlProvider.AccountResolver.IUserDataProvider
    {
        private const string _vCenterOriginName = "vCenter";
        private IUserDataProvider<IUserIdentity> _userProvider;

        public string OriginSystem => _vCenterOriginName;

        public VCenterUserDataProviderAdapter(IUserDataProvider<IUserIdentity> userProvider)
        {
            _userProvider = userProvider;
        } 

        public RoleBasedAccessControlProvider.UserIdentity GetUserIdentityByName(string name)
        {
            IUserIdentity user = _userProvider.GetUser(name, _vCenterOriginName);
            // No match gives null. A match becomes an identity with an empty first field and with
            // the id, name and origin reported by the provider rather than the constant above.
            return user != null ? new RoleBasedAccessControlProvider.UserIdentity(string.Empty, user.Id, user.Name, user.OriginSystem) : null;
        }


    }
}
