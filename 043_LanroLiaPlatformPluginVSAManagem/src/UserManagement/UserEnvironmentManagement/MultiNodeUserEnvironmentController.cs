/*
 * Sends a request to change a user's SSH settings either to the local logic or to a partner node.
 * The node id in the request decides the path. A match with the node id given at construction runs
 * the inherited local logic. Any other id goes through a partner client resolved for that node and
 * for the current user context. A failed partner task is logged and turned into an operation error
 * that names the user.
 */
using System.Threading.Tasks;
using NLog;
using RemoteNodeClient.Exceptions;
using LanroLia.Common.Log;
using LanroLia.PlatformPlugins.VSAManagement.BaseEntities.Exceptions;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.SSH;
using LanroLia.Storage.Management.Helpers.CommandContext;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;
using LanroLia.Common.Command;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserEnvironmentManagement
{
    internal class MultiNodeUserEnvironmentController : UserEnvironmentController
    {
        private readonly IPartnerClientsCache _partnerClientsCache;
        /// <summary>
        /// Id of the node this process runs on. It is compared with the request's node id by plain
        /// string equality, so a null or differently cased id takes the remote path.
        /// </summary>
        private readonly string _localNodeId;

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public MultiNodeUserEnvironmentController(
            IPartnerClientsCache partnerClientsCache,
            ILocalUserController userController,
            ISshConfigurator sshManager, 
            string localNodeId) : base(userController, sshManager)
        {
            _partnerClientsCache = partnerClientsCache;
            _localNodeId = localNodeId;
        }

        public override Task ChangeUserSshConfigAsync(DtoSetUserSshParams userSshParams, ICommandContext commandContext)
        {
            if (userSshParams.UserIdentity.NodeId == _localNodeId)
            {
                return base.ChangeUserSshConfigAsync(userSshParams, commandContext);
            }

            return ChangeRemoteUserSshConfigAsync(userSshParams, commandContext);
        }

        private async Task ChangeRemoteUserSshConfigAsync(DtoSetUserSshParams userSshParams, ICommandContext commandContext)
        {
            _logger.Info($"Change remote user SSH configuration. " +
                $"[AllowSshConnetion: {userSshParams.AllowSshConnection}, " +
                $"User: {userSshParams.UserIdentity.Name}, " +
                $"NodeId: {userSshParams.UserIdentity.NodeId}, " +
                $"EnableSsh: {userSshParams.EnableSshService}]");

            // The client is resolved on each call from the target node id together with the user
            // context taken from the command context.
            var nodeClient = _partnerClientsCache.GetPartnerClientOrCreate(userSshParams.UserIdentity.NodeId, commandContext.GetUserContext());

            // The request DTO is copied field by field into the API model types that the partner
            // client accepts. A field added to the DTO is not forwarded unless it is also copied
            // here.
            var remoteUserIdentity = new UserNodeIdentity()
            {
                NodeId = userSshParams.UserIdentity.NodeId,
                OriginSystem = userSshParams.UserIdentity.OriginSystem,
                Name = userSshParams.UserIdentity.Name,
                Id = userSshParams.UserIdentity.Id
            };

            var setSshParams = new SetUserSshParams
            {
                UserIdentity = remoteUserIdentity,
                AllowSshConnection = userSshParams.AllowSshConnection,
                EnableSshService = userSshParams.EnableSshService
            };

            try
            {
                await nodeClient.ChangeUserSshConfigAsync(setSshParams);
            }
            catch (FailedPartnerTaskException ex)
            {
                // Only a failed partner task is translated. Its exception goes to the log, and the
                // thrown error carries just the localized message with the user name. Any other
                // exception from the call passes up unchanged.
                _logger.Error(ex, "The partner's task was completed with error.");
                throw new OperationException(string.Format(Error.ERR_MSG_ALLOW_CONNECT_USER_SSH_ERROR, userSshParams.UserIdentity.Name));
            }
        }

    }
}
