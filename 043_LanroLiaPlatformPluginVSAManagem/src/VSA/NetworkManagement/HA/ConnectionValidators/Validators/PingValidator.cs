/*
 * Checks connectivity from one local HA adapter to every adapter of a remote node by pinging each
 * remote IP through the local adapter. Validate feeds each remote network, tagged with the remote
 * node id, into CheckConnection and concatenates the results. An empty list means every target
 * answered fully and quickly. A missing target IP or a ping with no replies yields one
 * role-specific error from CreatePingValidationError. Partial loss and high average latency are
 * reported separately and can both appear for one target. The remote appliance is looked up by
 * node id only when a message needs its host name.
 */
using LanroLia.Storage.Management.NetworkManagement.HA.Ping;
using System;
using System.Collections.Generic;
using LanroLia.Common.Log;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.ConnectionValidators.Validators
{
    internal class PingValidator : INetworkValidator
    {
        /// <summary>
        /// Requests per SystemPing call. Packet loss below is counted against what was actually
        /// transmitted.
        /// </summary>
        private const int PingRequestNumber = 4;
        private readonly IStorageAppliance _appliance;
        private readonly GetStorageAppliance _getStorageApplianceCommand;
        private readonly global::LanroLia.Storage.Management.NetworkManagement.HA.Ping.IPing _pingHelper;

        private string _nodeName => _appliance.HostName;

        private readonly TimeSpan IntervalBetweenEachPacket = TimeSpan.FromSeconds(0.5);
        private readonly TimeSpan TimeoutForResponse = TimeSpan.FromSeconds(2);

        private readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public PingValidator(IStorageAppliance appliance, GetStorageAppliance getStorageApplianceCommand, global::LanroLia.Storage.Management.NetworkManagement.HA.Ping.IPing pingHelper)
        {
            _appliance = appliance;
            _getStorageApplianceCommand = getStorageApplianceCommand;
            _pingHelper = pingHelper;
        }

        public List<DtoNetworkValidationResult> Validate(NodeHaNetworkConfig sourceNetwork, DtoHaNodeNetworkConfig remoteNodeNetworks)
        {
            return CheckConnectionToRemoteNodes(sourceNetwork, remoteNodeNetworks);
        }

        private List<DtoNetworkValidationResult> CheckConnectionToRemoteNodes(NodeHaNetworkConfig sourceNetwork, DtoHaNodeNetworkConfig remoteNetworks)
        {
            _logger.Info($"Check connection from the local network '{sourceNetwork.Ip}' to remote networks.");
            var results = new List<DtoNetworkValidationResult>();
            foreach (var remoteNetwork in remoteNetworks.Networks)
            {
                // The remote network is wrapped with the remote NodeId so that error messages can
                // resolve the partner appliance's host name.
                var networks = CheckConnection(sourceNetwork, new NodeHaNetworkConfig(remoteNetwork, remoteNetworks.NodeId));
                _logger.Info($"Check connection from the local network '{sourceNetwork.Ip}' to remote network {remoteNetwork.Ip} was successfull.");
                results.AddRange(networks);
            }

            return results;
        }

        private List<DtoNetworkValidationResult> CheckConnection(NodeHaNetworkConfig sourceNetwork, NodeHaNetworkConfig targetNetwork)
        {
            var results = new List<DtoNetworkValidationResult>();

            var targetNodeId = targetNetwork.NodeId;

            // With no address to ping, the error is reported at once instead of calling SystemPing
            // with an empty target.
            if (string.IsNullOrEmpty(targetNetwork.Ip))
            {
                _logger.Info($"Unable to ping network adapter on the partner appliance. The target IP is not set. [Source Adapter: {sourceNetwork.AdapterName}]");
                results.Add(CreatePingValidationError(sourceNetwork, targetNetwork, targetNodeId));
                return results;
            }

            // Sent out of the local adapter by name, with the target's MTU forwarded to
            // SystemPing.
            var pingResult = Ping(targetNetwork.Ip, sourceNetwork.AdapterName, targetNetwork.Mtu);

            // Example: 4 transmitted and 3 received gives a loss of 1.
            var packetLoss = pingResult.Transmitted - pingResult.Received;

            // Total loss returns only the ping error; the loss and latency checks are skipped.
            if (pingResult.Received == 0)
            {
                _logger.Info($"Unable to ping network adapter on the partner appliance.[Target IP: {targetNetwork.Ip}, Source Adapter: {sourceNetwork.AdapterName}]");
                results.Add(CreatePingValidationError(sourceNetwork, targetNetwork, targetNodeId));
                return results;
            }

            // Some but not all replies are missing: the connection is marked unstable and checking
            // continues.
            if (packetLoss > 0)
            {
                var remoteAppliance = _getStorageApplianceCommand(targetNodeId);
                var sourceNetworkName = _nodeName + ": " + sourceNetwork.AdapterName;
                var targetNetworkName = remoteAppliance.HostName + ": " + targetNetwork.AdapterName;
                _logger.Info($"Unstable network connection. Multiple pings failed: {sourceNetworkName} -> {targetNetworkName}.[Target IP: {targetNetwork.Ip}, Source Adapter: {sourceNetwork.AdapterName} Packet Loss: {packetLoss}]");
                results.Add(DtoNetworkValidationResult.Misconfigured(DtoNetworkValidationState.UnstableNetworkConnection,
                    string.Format(Error.ERR_MSG_HA_NETWORK_UNSTABLE_CONNECTION, sourceNetworkName, targetNetworkName, sourceNetwork.Ip, targetNetwork.Ip)));
            }

            // An average above one second counts as high latency. With 3 of 4 replies and a 1200
            // ms average, both the unstable and the latency results are returned.
            if (pingResult.AvgRoundtripTimeMs > 1000)
            {
                _logger.Info($"Replication network latency is very high: {pingResult.AvgRoundtripTimeMs}. [Target IP: {targetNetwork.Ip}, Source Adapter: {sourceNetwork.AdapterName} Packet Loss: {packetLoss}]");
                results.Add(DtoNetworkValidationResult.Misconfigured(DtoNetworkValidationState.HighReplicationNetworkLatency,
                    string.Format(Error.ERR_MSG_HA_HIGH_REPLICATION_NETWORK_LATENCY, sourceNetwork.AdapterName, pingResult.AvgRoundtripTimeMs, targetNetwork.Ip)));
            }
            
            return results;
        }

        /// <summary>
        /// Chooses the state and message by the target's role. Data (ISCSI) and replica adapters
        /// get their own ping errors; any other role falls back to NetworkMisconfigured with the
        /// unstable-connection message.
        /// </summary>
        private DtoNetworkValidationResult CreatePingValidationError(DtoHaNetworkConfig sourceNetwork, DtoHaNetworkConfig targetNetwork, string targetNodeId)
        {
            // Called for each ping error, so the remote appliance is fetched again for every
            // failing target.
            var remoteAppliance = _getStorageApplianceCommand(targetNodeId);
            var sourceNetworkName = _nodeName + ": " + sourceNetwork.AdapterName;
            var targetNetworkName = remoteAppliance.HostName + ": " + targetNetwork.AdapterName;
            if (targetNetwork.Role == DtoNetworkAdapterRoleType.ISCSI)
            {
                return DtoNetworkValidationResult.Misconfigured(DtoNetworkValidationState.UnablePingDataNetwork,
                    string.Format(Error.ERR_MSG_HA_NETWORK_PING_DATA_ERROR, sourceNetworkName, targetNetworkName));
            }

            if (targetNetwork.Role == DtoNetworkAdapterRoleType.Replica)
            {
                return DtoNetworkValidationResult.Misconfigured(DtoNetworkValidationState.UnablePingReplicationNetwork,
                    string.Format(Error.ERR_MSG_HA_NETWORK_PING_REPLICATION_ERROR, sourceNetworkName, targetNetworkName, targetNetwork.Ip));
            }

            return DtoNetworkValidationResult.Misconfigured(DtoNetworkValidationState.NetworkMisconfigured,
                string.Format(Error.ERR_MSG_HA_NETWORK_UNSTABLE_CONNECTION, sourceNetworkName, targetNetworkName, sourceNetwork.Ip, targetNetwork.Ip));
        }

        private PingStatistics Ping(string targetIp, string sourceAdapterName, int mtu)
        {
            // Uses the same fixed count, interval and timeout for every target.
            return _pingHelper.SystemPing(targetIp, sourceAdapterName, PingRequestNumber, IntervalBetweenEachPacket, TimeoutForResponse, mtu);
        }
    }
}
