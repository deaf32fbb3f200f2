/*
 * Declares where an account system's preconfigured user permissions come from, and a base
 * configurator that ties such a source to that system's user data provider. The configurator takes
 * its origin from the user data provider. It reads the preconfigured roles from the permissions
 * source on each call, and each derived class decides how member actions are checked.
 */
using System.Collections.Generic;
using RoleBasedAccessControlProvider.AccountResolver;

namespace RoleBasedAccessControlProvider.PermissionConfigProvider
{
    /// <summary>
    /// Reads the preconfigured permissions of the users of one account system.
    /// </summary>
    public interface IAccountPermissionsProvider
    {
        string ProviderOrigin { get; }

        IEnumerable<MemberInfo> GetUsersPermissions();
    }

    public interface IAccountPermissionsProvider<TConfig> : IAccountPermissionsProvider
    {
    }

    public abstract class AccountPermissionsConfiguratorBase : IAccountPermissionsConfigurator
    {
        private readonly IAccountPermissionsProvider _permissionsProvider;

        public string OriginSystem => UserDataProvider.OriginSystem;

        public IUserDataProvider UserDataProvider { get; }

        protected AccountPermissionsConfiguratorBase(IAccountPermissionsProvider permissionsProvider, IUserDataProvider userDataProvider)
        {
            _permissionsProvider = permissionsProvider;
            UserDataProvider = userDataProvider;
        }

        /// <summary>
        /// Not cached: every call asks the permissions provider again.
        /// </summary>
        public IEnumerable<MemberInfo> GetPreconfiguredUserRoles() => _permissionsProvider.GetUsersPermissions();

        /// <summary>
        /// Returns nothing, so a refusal can only surface as an exception.
        /// </summary>
        public abstract void ValidateAction(DtoMemberRole memberRole, MemberActionType action);
    }
}
