/*
 * Validates the nodes of an HA configuration, either on this node or by forwarding the request to
 * another node. If the local appliance is among the requested nodes, the inherited validation runs
 * here. Otherwise the request is mapped to the REST model and sent to the first listed node
 * through a cached partner client. The reply is mapped back and wrapped in a successful operation
 * result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using RemoteNodeClient;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.PlatformPlugins.VSAManagement.BaseEntities.Exceptions;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.Helpers.CommandContext;
using LanroLia.Storage.Management.Storage.Services.Interfaces;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NodesValidation
{
    internal class MultinodeNodesValidator : NodesValidator
    {
        private IPartnerClientsCache _partnerClientsCache;
        private ComponentsModelMapper _mapper;
        private readonly IStorageManager _storageManager;

        /// <summary>
        /// Read from the storage manager on every access, so it follows whichever appliance is
        /// local at call time.
        /// </summary>
        private string _localNodeId => _storageManager.LocalStorageAppliance.Id;

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public MultinodeNodesValidator(IStorageManager storageManager,
            IPartnerClientsCache partnerClientsCache,
            ComponentsModelMapper mapper)
            : base(storageManager)
        {
            _storageManager = storageManager;
            _partnerClientsCache = partnerClientsCache;
            _mapper = mapper;
        }

        public override Task<DtoOperationResult> ValidateNodesAsync(DtoHaValidateConfigParams dtoHaValidateConfigParams,
            ICommandContext context)
        {
            // An empty Nodes collection fails this check, so it reaches the redirect path and
            // throws there.
            if (dtoHaValidateConfigParams.Nodes.Any(p => p.NodeId == _localNodeId))
            {
                _logger.Info("Use local nodes validation.");
                return base.ValidateNodesAsync(dtoHaValidateConfigParams, context);
            }

            return RedirectValidationNodesAsync(dtoHaValidateConfigParams, context);
        }

        private async Task<DtoOperationResult> RedirectValidationNodesAsync(DtoHaValidateConfigParams dtoHaValidateConfigParams, ICommandContext context)
        {
            /* We need to validate partner nodes. But in the case the partner node is unavailable and the replicated node is operable,
             * we can't validate the nodes using the partner node. So, we will verify using the preferred replicated nodes.
             */
            var validationNode = dtoHaValidateConfigParams.Nodes.FirstOrDefault();

            // FirstOrDefault yields null only when Nodes is empty.
            if (validationNode == null)
            {
                throw new ArgumentException("Nodes collection for validation are empty.");
            }


            // Only the first node is contacted. The cache returns an existing client for that node
            // id or creates one bound to the caller's user context.
            IPartnerNodeClient partnerNodeClient = _partnerClientsCache.GetPartnerClientOrCreate(validationNode.NodeId,
                context.GetUserContext());

            var validateConfigParams = _mapper.Map<global::RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.HaValidateConfigParams>(dtoHaValidateConfigParams);
            var validationResult =
                await partnerNodeClient.ValidateNodesAsync(validateConfigParams);

            // A null reply counts as a communication failure, and the message names the partner's
            // IP.
            if (validationResult == null)
            {
                throw new OperationException(string.Format(Error.ERR_MSG_PARTNER_COMMUNICATION_ERROR,
                    partnerNodeClient.Ip));
            }

            var res = _mapper.Map<LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoValidateNodesResult>(validationResult);
            // Any non-null reply becomes success: true, even though its own message is passed
            // through unchanged.
            return new DtoOperationResult(success: true, message: res.Message, payload: res, showInfo: true, onlyToast: true);
        }
    }
}
