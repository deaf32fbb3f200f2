/*
 * Wraps an IAuthorizationProvider so that callers can check command access by plugin id and
 * command name, for either a user identity or a role name, and can register command access rules.
 * Instances come from CreateInstance, which takes the authorization provider and a user data
 * provider from the platform configuration; the constructor is protected.
 */
using LanroLia.Common.Configuration;
using LanroLia.Common.Services;
using LanroLia.Core.Common.Authorization;
using LanroLia.Core.Common.Authorization.DTO;

namespace LanroLia.Core.Services
{
    using AccountProvider;

    using LanroLia.Common.Authentication.DTO;

    using UserManagement.DTO;

    internal class PermissionAuthorizationService : IPermissionAuthorizationService, LanroLia.Common.Configuration.IPlatformService
    {
        private IAuthorizationProvider _authorizationProvider;

        private IUserDataProvider<DtoUserIdentity> _userDataProvider;


        protected PermissionAuthorizationService(IAuthorizationProvider authorizationProvider, IUserDataProvider<DtoUserIdentity> userDataProvider)
        {
            this._authorizationProvider = authorizationProvider;
            this._userDataProvider = userDataProvider;
        }

        /// <summary>
        /// Both dependencies are resolved once here and kept for the life of the instance.
        /// </summary>
        public static PermissionAuthorizationService CreateInstance(IPlatformConfiguration configuration)
        {
            var authorizationProvider = configuration.GetServiceInstance<IAuthorizationProvider>();
            var userDataProvider = configuration.GetServiceInstance<IUserDataProvider<DtoUserIdentity>>();
            return new PermissionAuthorizationService(authorizationProvider, userDataProvider);
        }

        public bool Authorize(IUserIdentity user, string pluginId, string commandName)
        {
            // Builds a ResourceIdentity in which the plugin id serves as the resource owner, then
            // leaves the decision to the provider.
            ResourceIdentity recourceIdentity = new ResourceIdentity()
            {
                ResourceOwnerId = pluginId,
                CommandName = commandName
            };
            return _authorizationProvider.Authorize( user, recourceIdentity);
        }

        /// <summary>
        /// Performs the same check as the identity overload, but the provider receives only the
        /// role name.
        /// </summary>
        public bool Authorize(string userRole,  string pluginId, string commandName)
        {
            ResourceIdentity recourceIdentity = new ResourceIdentity()
            {
                ResourceOwnerId = pluginId,
                CommandName = commandName
            };
            return _authorizationProvider.Authorize(userRole, recourceIdentity);
        }

        public void AddAccessRule(DtoCommandResourceDescription commandResourceDescription)
        {
            // Copies the four fields into a new DTO before registering it, so the provider does
            // not receive the caller's instance. ResourceNames is assigned as is, so if it is a
            // collection, both objects share it.
            DtoCommandResourceDescription tmp = new DtoCommandResourceDescription()
            {
                RecourceOwnerId = commandResourceDescription.RecourceOwnerId,
                ResourceNames = commandResourceDescription.ResourceNames,
                CommandName = commandResourceDescription.CommandName,
                RequestModifyMode = commandResourceDescription.RequestModifyMode
            };

            _authorizationProvider.RegisterResourceAccessRules(tmp);
        }
    }

}
