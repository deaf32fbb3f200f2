/*
 * Looks up the service user that is named in the partner connection configuration and returns it
 * as a UserContext. The constructor takes the configuration. Initialize must be called before
 * GetServiceUserAsync to supply the user controller. Without it, and whenever the user is not
 * found, the method logs and returns an empty UserContext instead of throwing.
 */
using System;
using System.Linq;
using RemoteNodeClient;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using LanroLia.Storage.Management.Storage.Remote;
using LanroLia.Utils;
using NLog;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.RemoteClients
{
    internal class PartnerServiceUserProvider: Singleton<PartnerConnectionConfigProvider>, IPartnerServiceUserProvider
    {
        private PartnerConnectionConfigProvider _partnerConnectionConfigProvider;
        private IUserController _userController;

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public PartnerServiceUserProvider(PartnerConnectionConfigProvider partnerConnectionConfigProvider)
        {
            _partnerConnectionConfigProvider = partnerConnectionConfigProvider;
        }

        public void Initialize(IUserController localUserController)
        {
            _userController = localUserController;
        }

        public async System.Threading.Tasks.Task<UserContext> GetServiceUserAsync()
        {
            if (_userController is null)
            {
                _logger.Warn($"The user local controller has not yet been initialized.");
                // An uninitialized provider yields an empty context, so callers must check the
                // result rather than expect an exception.
                return new UserContext();
            }
           
            var serviceUsername = _partnerConnectionConfigProvider.SystemUsername;

            var users = await _userController.GetUsersAccessDataAsync(string.Empty, null);
            // string.Equals is an exact, case-sensitive comparison, and the first user whose name
            // matches is taken.
            var serviceUser = users.FirstOrDefault(p => p.User.Name.Equals(serviceUsername));
            if (serviceUser == null)
            {
                _logger.Error($"Default service user '{serviceUsername}' for nodes communication was not found.");

                return new UserContext();
            }
            // Only the first linked role is used. A null role list or an empty one gives an empty
            // string.
            var role = serviceUser.RolesLinkedToUser?.FirstOrDefault()?.RoleName.ToString() ?? string.Empty;
            var originSystem = serviceUser.User.NodeName;
            // The user's OriginSystem is passed in the fourth position and NodeName last.
            return new UserContext(serviceUser.User.Id, serviceUser.User.Name, serviceUser.User.OriginSystem, role, originSystem);
        }
    }
}
