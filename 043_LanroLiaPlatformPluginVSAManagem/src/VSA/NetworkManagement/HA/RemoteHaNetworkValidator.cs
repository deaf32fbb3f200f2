/*
 * Runs HA network preparation, validation and rollback for one partner node by forwarding the work
 * over IPartnerNodeClient. Each public method first checks that the node takes part in the given
 * config or transactions, and returns early with a valid or empty outcome when it does not.
 * Otherwise the DTO config is converted to the client's model and sent, with a 120 second timeout
 * on the adapter-changing calls. The client's results are mapped back to DTO states by enum name.
 * Prepare and validate turn exceptions from the remote work into a NetworkMisconfigured result,
 * while rollback only logs failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using RemoteNodeClient;
using LanroLia.Common.Command;
using LanroLia.Common.Log;
using LanroLia.Common.Log.Extenssions;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Utils.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;
using HaNetworksConfig = RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA.HaNetworksConfig;
using Resources = LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using Transaction = LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha.DtoTransaction;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    /// <summary>
    /// Provide automated validation for remote node network on the vSA server.
    /// </summary>
    public class RemoteHaNetworkValidator : IHaNetworkValidator
    {
        private const int ChangeNetworkAdaptersTimeoutSec = 120;
        private readonly IPartnerNodeClient _partnerNodeClient;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// Id of the partner node this instance talks to, used both to match config entries and as
        /// the target of every client call.
        /// </summary>
        public string NodeId { get; }

        public RemoteHaNetworkValidator(string nodeId, IPartnerNodeClient partnerNodeClient)
        {
            NodeId = nodeId;
            _partnerNodeClient = partnerNodeClient;
        }

        /// <inheritdoc />
        public DtoNetworkValidationPreparingResult PrepareNetworks(DtoHaNetworksConfig networksConfig, ICommandContext context)
        {
            // A node not listed in the config gets a Valid result without being contacted.
            if (!NeedConfigValidation(networksConfig))
            {
                _logger.Info($"The node '{NodeId}' is missing in the configuration. The network was not prepared to the network config validation on the remote host.");
                return new DtoNetworkValidationPreparingResult(DtoNetworkValidationResult.Valid(), NodeId);
            }

            // Errors are turned into a NetworkMisconfigured result rather than thrown, so the caller always gets
            // a result tagged with this node id.
            try
            {
                // PrepareRemoteNetworks calls the single-argument private PrepareNetworks
                // overload, not this method, so there is no recursion.
                return PrepareRemoteNetworks(networksConfig);
            }
            catch (TimeoutException e)
            {
                _logger.ErrorContext(e, $"Remote network preparing timeout error. NodeId: {NodeId}");
                return DtoNetworkValidationPreparingResult.Misconfigured(
                    DtoNetworkValidationState.NetworkMisconfigured, 
                    Resources.Error.ERR_MSG_HA_NETWORK_VALIDATION_TIMEOUT,
                    NodeId);
            }
            catch (Exception e)
            {
                _logger.Error($"Remote network preparing error: {e.Message}");
                _logger.Debug($"Stack trace: {e.StackTrace}");
                return DtoNetworkValidationPreparingResult.Misconfigured(
                    DtoNetworkValidationState.NetworkMisconfigured,
                    Resources.Error.ERR_MSG_HA_NETWORK_MISCONFIGURED,
                    NodeId);
            }
        }

        /// <inheritdoc />
        public IEnumerable<DtoNetworkValidationResult> Validate(DtoHaNetworksConfig networksConfig)
        {
            // Same membership test as preparation. An absent node yields a single Valid entry, so
            // callers receive at least one result.
            if (!NeedConfigValidation(networksConfig))
            {
                _logger.Info($"The node '{NodeId}' is missing in the configuration. The network was not validated on the remote host.");
                return new[] {DtoNetworkValidationResult.Valid()};
            }
            
            try
            {
                return ValidateRemoteNetwork(networksConfig);
            }
            catch (TimeoutException e)
            {
                _logger.ErrorContext(e, $"Remote network validation timeout error. [NodeId: {NodeId}]");
                return new[]
                {
                    DtoNetworkValidationResult.Misconfigured(
                        DtoNetworkValidationState.NetworkMisconfigured, 
                        Resources.Error.ERR_MSG_HA_NETWORK_VALIDATION_TIMEOUT)
                };
            }
            catch (Exception e)
            {
                _logger.Error($"Remote network validation error: {e.Message}");
                _logger.Debug($"Stack trace: {e.StackTrace}");
                return new[]
                {
                    DtoNetworkValidationResult.Misconfigured(
                        DtoNetworkValidationState.NetworkMisconfigured,
                        Resources.Error.ERR_MSG_HA_NETWORK_MISCONFIGURED)
                };
            }
        }

        /// <inheritdoc />
        public void RollbackNetworks(IEnumerable<Transaction> allTransactions, ICommandContext context)
        {
            // Rollback is sent only when some transaction for this node carries a non-empty id;
            // otherwise the remote host is not contacted.
            if (!allTransactions.Where(p => p.NodeId == NodeId && !string.IsNullOrEmpty(p.TransactionId)).ToList().Any())
            {
                _logger.Info($"The node '{NodeId}' is missing in the configuration. The network was not rollback to the initial state on the remote host.");
                return;
            }
            
            // Errors from the remote call are logged and not rethrown.
            try
            {
                RollbackRemoteNetworks(allTransactions);
            }
            catch (Exception e)
            {
                _logger.Error($"Remote network rollback error: {e.Message}");
                _logger.Debug($"Stack trace: {e.StackTrace}");
            }
        }

        private bool NeedConfigValidation(DtoHaNetworksConfig networksConfig)
        {
            // Node ids are matched ignoring case, so "NODE1" matches "node1".
            return networksConfig.Nodes.Any(p => p.NodeId.Equals(NodeId, StringComparison.InvariantCultureIgnoreCase));
        }

        private DtoNetworkValidationPreparingResult PrepareRemoteNetworks(DtoHaNetworksConfig networksConfig)
        {
            _logger.Info($"Start remote networks preparing. [Node Id: {NodeId}]");
            return PrepareNetworks(networksConfig);
        }

        private DtoNetworkValidationPreparingResult PrepareNetworks(DtoHaNetworksConfig networksConfig)
        {
            _logger.Info($"Start preparing remote networks for validation. [Network config: {JsonSerializationHelper.ToJsonNew(networksConfig)}]");
            var clientNetworksConfig = ConvertToClientNetworksConfig(networksConfig);
            // The 120 second limit is handed to the client. A TimeoutException from it is reported
            // by the public method with the validation-timeout message.
            var clientPreparingValidationResult =
                _partnerNodeClient.PrepareLocalNetwork(NodeId, clientNetworksConfig, TimeSpan.FromSeconds(ChangeNetworkAdaptersTimeoutSec));
            _logger.Info($"Remote network validation was completed. [NodeId: {NodeId}, Result: {clientPreparingValidationResult.ValidationResult.Result}, Message: {clientPreparingValidationResult.ValidationResult.Message}, TRansaction: {clientPreparingValidationResult.TransactionId}]");
            return new DtoNetworkValidationPreparingResult(
                new DtoNetworkValidationResult
                {
                    Message = clientPreparingValidationResult.ValidationResult.Message,
                    Result = Enum.Parse<DtoNetworkValidationState>(clientPreparingValidationResult.ValidationResult.Result.ToString())
                },
                clientPreparingValidationResult.NodeId,
                clientPreparingValidationResult.TransactionId);
        }

        private List<DtoNetworkValidationResult> ValidateRemoteNetwork(DtoHaNetworksConfig networksConfig)
        {
            _logger.Info($"Validate remote network. [NodeId: {NodeId}]");
            var clientNetworksConfig = ConvertToClientNetworksConfig(networksConfig);
            var clientValidationResult = _partnerNodeClient.ValidateLocalNetwork(NodeId, clientNetworksConfig);
            LogRemoteValidationResult(clientValidationResult);
            // Uses the same name-based enum mapping, producing one DTO result per remote result in
            // the same order.
            return clientValidationResult.Select(p => new DtoNetworkValidationResult{Result = Enum.Parse<DtoNetworkValidationState>(p.Result.ToString()), Message = p.Message}).ToList();
        }

        private HaNetworksConfig ConvertToClientNetworksConfig(DtoHaNetworksConfig networksConfig)
        {
            // Nodes and Networks are assigned as unevaluated LINQ queries, so the projection runs
            // when they are enumerated.
            return new HaNetworksConfig
            {
                Nodes = networksConfig.Nodes.Select(p => new HaNodeNetworkConfig
                {
                    NodeId = p.NodeId,
                    Networks = p.Networks.Select(network => new HaNetworkConfig
                    {
                        Ip = network.Ip,
                        Mask = network.Mask,
                        AdapterName = network.AdapterName,
                        Role = (RENVITEC.InterfaceProvider.Rest.Api.Models.Network.NetworkAdapterRoleType)network.Role,
                        Mtu = network.Mtu
                    })
                })
            };
        }

        private void LogRemoteValidationResult(IEnumerable<NetworkValidationResult> clientValidationResult)
        {
            _logger.Info($"Remote network validation was completed. [NodeId: {NodeId}]");
            // The builder lambda runs only when debug logging is enabled for this logger.
            _logger.Debug(() =>
            {
                var builder = new System.Text.StringBuilder("Remote validation result:\n");
                foreach (var result in clientValidationResult)
                {
                    builder.Append($"Result: {result.Result}, Message: {result.Message}\n");
                }

                return builder.ToString();
            });
        }
        
        private void RollbackRemoteNetworks(IEnumerable<Transaction> allTransactions)
        {
            _logger.Info($"Start rollback remote networks after validation. [Network config: {JsonSerializationHelper.ToJsonNew(allTransactions)}]");
            // All transactions, including those of other nodes, are sent to this node; NodeId only
            // selects the call's target.
            var transactionData = allTransactions.Select(p => new global::RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA.Transaction
            {
                NodeId = p.NodeId,
                TransactionId = p.TransactionId
            }).ToList();
            _partnerNodeClient.RollbackLocalNetwork(NodeId, transactionData, TimeSpan.FromSeconds(ChangeNetworkAdaptersTimeoutSec));
            _logger.Info($"Remote network rollback was completed. [NodeId: {NodeId}]");
        }
    }
}
