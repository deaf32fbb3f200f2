/*
 * Checks HA network connectivity from the local node to one remote node, one network role at a
 * time. Local networks are grouped by role, and each group is paired with the remote networks of
 * the same role. Within a role, the local networks are tried one by one, and the first whose
 * connection and MTU checks show no critical error supplies that role's results. If none passes,
 * the results of every attempt are returned together. Results from all roles are concatenated, and
 * an exception appends a single Unknown result after those gathered so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Enums;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.HA;
using LanroLia.Utils.Extensions;
using LanroLia.Utils.Serialization;
using ILogger = NLog.ILogger;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    internal class AnyAvailableConnectionValidator : ConnectionValidatorBase
    {
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public AnyAvailableConnectionValidator(string nodeId, GetStorageAppliance getStorageApplianceCommand, IPing ping, IMultiNodesNetworkManagement nodesNetworkManagement):
            base(nodeId, getStorageApplianceCommand, ping, nodesNetworkManagement) { }

        public override List<DtoNetworkValidationResult> CheckConnectionToRemoteNode(DtoHaNodeNetworkConfig sourceNetworksConfig, DtoHaNodeNetworkConfig nodeNetworkConfig)
        {
            var remoteNodesNetworks = nodeNetworkConfig.Networks.ToList();
            var remoteNodeId = nodeNetworkConfig.NodeId;
            _logger.Info($"Check connection to remote nodes.");

            // The lambdas delay building the JSON until the message is actually written at Debug
            // level.
            _logger.Debug(() => $"Source networks config: {sourceNetworksConfig.ToJsonNew()}");
            _logger.Debug(() => $"Remote networks config: {remoteNodesNetworks.ToJsonNew()}");

            var haVerificationResults = new List<DtoNetworkValidationResult>();

            try
            {
                // Only roles present on the local node are visited, so remote networks whose role
                // has no local match are never checked.
                foreach (var localNetworksWithSameRoleGroup in sourceNetworksConfig.Networks.GroupBy(p => p.Role))
                {
                    // Filtering by role here means each per-role config pairs only networks of the
                    // same role on both nodes.
                    var remoteNodesNetworksWithSameRole =
                        remoteNodesNetworks.Where(p => p.Role == localNetworksWithSameRoleGroup.Key);

                    var localNetworkConfig = CreateHaNodeNetworkConfig(localNetworksWithSameRoleGroup,
                        sourceNetworksConfig.NodeId);

                    var remoteNodeNetworkConfig = CreateHaNodeNetworkConfig(remoteNodesNetworksWithSameRole, remoteNodeId);

                    var connectionValidationResults =
                        CheckConnectionsWithSameRole(localNetworkConfig, remoteNodeNetworkConfig);

                    haVerificationResults.AddRange(connectionValidationResults);
                }
            }
            catch (Exception ex)
            {
                _logger.Info($"HA network validation not completed. Unknown error: {ex.Message}");
                haVerificationResults.Add(new DtoNetworkValidationResult
                {
                    Result = DtoNetworkValidationState.Unknown,
                    Message = LocalizationResources.Error.ERR_MSG_HA_NETWORK_VALIDATION_ERROR
                });
            }

            return haVerificationResults;
        }

        /// <summary>
        /// Tries each local network of one role in turn and stops at the first one without critical
        /// errors, returning only that network's results and dropping earlier failures. For
        /// example, with local networks A and B where A reports NoNetworkInterfaces and B has no
        /// critical errors, only B's results come back. If both are critical, A's results followed
        /// by B's are returned.
        /// </summary>
        private List<DtoNetworkValidationResult> CheckConnectionsWithSameRole(
            DtoHaNodeNetworkConfig localNodeNetworksWithSameRole,
            DtoHaNodeNetworkConfig remoteNodeNetworks)
        {
            var nodeId = localNodeNetworksWithSameRole.NodeId;
            var localNetworks = localNodeNetworksWithSameRole.Networks;

            var connectionValidationResults = new List<DtoNetworkValidationResult>();

            //If any local nodes passed validation, we consider the local network is correct
            foreach (var localHaNetworkConfig in localNetworks)
            {
                var networkConfig = new NodeHaNetworkConfig(localHaNetworkConfig, nodeId);

                var results = CheckConnectionFromLocalToRemoteNetworks(networkConfig, remoteNodeNetworks);

                if (!HasCriticalErrors(results))
                {
                    return results;
                }

                connectionValidationResults.AddRange(results);
            }

            return connectionValidationResults;
        }

        /// <summary>
        /// Only these four states make an attempt fail; any other state, even a negative one, still
        /// counts as passing when choosing a local network.
        /// </summary>
        private bool HasCriticalErrors(List<DtoNetworkValidationResult> validationResults)
        {
            return validationResults.Any(p =>
                p.Result == DtoNetworkValidationState.FailedUnknown //Failed to get remote node configuration
                || p.Result == DtoNetworkValidationState.NoNetworkInterfaces
                || p.Result == DtoNetworkValidationState.MtuMismatchWithinSameNetwork
                || p.Result == DtoNetworkValidationState.Unknown);
        }

        /// <summary>
        /// Runs the connectivity check and then the MTU check for one local network against the
        /// remote networks of its role. Both result lists are concatenated in that order.
        /// </summary>
        private List<DtoNetworkValidationResult> CheckConnectionFromLocalToRemoteNetworks(
            NodeHaNetworkConfig localNetworkConfig,
            DtoHaNodeNetworkConfig remoteNodeNetworks)
        {
            var remoteNetworkConfigs = remoteNodeNetworks.Networks;
            var remoteNodeId = remoteNodeNetworks.NodeId;

            var connectionValidationResults = new List<DtoNetworkValidationResult>();

            // Filtering again by the single local network's role keeps this method correct even if
            // it is given remote networks of mixed roles.
            var remoteNetworksWithSameRole = remoteNetworkConfigs.Where(p => p.Role == localNetworkConfig.Role).ToList();

            List<DtoNetworkValidationResult> results = CheckConnectionToRemoteNodes(
                localNetworkConfig, remoteNetworksWithSameRole, remoteNodeId);

            connectionValidationResults.AddRange(results);

            var remoteNodeNetworkConfig = CreateHaNodeNetworkConfig(remoteNetworksWithSameRole, remoteNodeId);
            List<DtoNetworkValidationResult> mtuVerificationResults =
                CheckMtuSettings(localNetworkConfig, remoteNodeNetworkConfig);
            connectionValidationResults.AddRange(mtuVerificationResults);

            return connectionValidationResults;
        }

        private DtoHaNodeNetworkConfig CreateHaNodeNetworkConfig(IEnumerable<DtoHaNetworkConfig> networks,
            string nodeId)
        {
            // Wraps the networks without copying them; a lazy Where sequence passed in stays lazy
            // and is re-evaluated each time it is enumerated.
            return new DtoHaNodeNetworkConfig {NodeId = nodeId, Networks = networks};
        }
    }
}
