/*
 * Pings each network of a remote HA node from one local adapter and turns the outcome into a list
 * of validation results, where an empty list means the pair passed. ValidateAsync hands off to
 * CheckConnectionToRemoteNodes, which wraps each remote network with the remote node id and passes
 * it to CheckConnection. CheckConnection turns an unset target IP, a failed ping call or zero
 * replies into a single error from CreatePingValidationError. It reports partial packet loss and
 * high average round trip as separate results. Exceptions from the ping helper are logged and
 * become null inside Ping, so they end as validation errors rather than escaping.
 */
using NLog;

using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Common.Log;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.NetworkManagement.HA.DTO;
using LanroLia.Storage.Management.NetworkManagement.HA.Ping;

namespace LanroLia.Storage.Management.NetworkManagement.HA.ConnectionValidators.Validators
{
   /// <summary>
   /// Ping validator.
   /// </summary>
   internal class PingValidator : INetworkValidator
   {
      /// <summary>
      /// Number of echo requests passed to SystemPing for each target address.
      /// </summary>
      private const int PingRequestNumber = 4;

      /// <summary>
      /// Half-second spacing between packets and a two-second reply timeout, passed with every
      /// ping.
      /// </summary>
      private readonly TimeSpan
         IntervalBetweenEachPacket = TimeSpan.FromSeconds(0.5),
         TimeoutForResponse = TimeSpan.FromSeconds(2);

      private readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

      private readonly IStorageAppliance _appliance;
      private readonly GetStorageAppliance _getStorageApplianceCommand;
      private readonly IPing _pingHelper;

      /// <summary>
      /// Host name of the local appliance, read on each use; it prefixes the source adapter label
      /// in messages.
      /// </summary>
      private string _nodeName => _appliance.HostName;

      public PingValidator(IStorageAppliance appliance, GetStorageAppliance getStorageApplianceCommand, IPing pingHelper)
      {
         _appliance = appliance;
         _getStorageApplianceCommand = getStorageApplianceCommand;
         _pingHelper = pingHelper;
      }

      /// <summary>
      /// Validate if we can ping the remote network
      /// </summary>
      public Task<List<DtoNetworkValidationResult>> ValidateAsync(DtoNodeHaNetworkConfig sourceNetwork, DtoHaNodeNetworkConfig remoteNodeNetworks)
      {
         // The check runs synchronously, so the returned task is already completed when the caller
         // gets it.
         return Task.FromResult(CheckConnectionToRemoteNodes(sourceNetwork, remoteNodeNetworks));
      }

      /// <summary>
      /// Check connection to remote nodes.
      /// </summary>
      /// <param name="sourceNetwork">Source network.</param>
      /// <param name="remoteNetworks">Remote network.</param>
      private List<DtoNetworkValidationResult> CheckConnectionToRemoteNodes(DtoNodeHaNetworkConfig sourceNetwork, DtoHaNodeNetworkConfig remoteNetworks)
      {
         _logger.Info($"Check connection from the local network '{sourceNetwork.Ip}' to remote networks.");

         var result = new List<DtoNetworkValidationResult>();
         // Results from all remote networks are appended in order; a node with no networks yields
         // an empty list, which reads as a pass.
         foreach (var remoteNetwork in remoteNetworks.Networks)
         {
            // The remote node id is attached so CreatePingValidationError and the loss branch can
            // look up the remote host name.
            var validationResult = CheckConnection(sourceNetwork, new DtoNodeHaNetworkConfig(remoteNetwork, remoteNetworks.NodeId));

            _logger.Info($"Check connection from the local network '{sourceNetwork.Ip}' to remote network {remoteNetwork.Ip} was successfull.");

            result.AddRange(validationResult);
         }

         return result;
      }

      private List<DtoNetworkValidationResult> CheckConnection(DtoNodeHaNetworkConfig sourceNetwork, DtoNodeHaNetworkConfig targetNetwork)
      {
         var result = new List<DtoNetworkValidationResult>();

         var nodeId = targetNetwork.NodeId;

         // No ping is attempted without a target address; one role-specific error is returned
         // instead.
         if (string.IsNullOrEmpty(targetNetwork.Ip))
         {
            _logger.Info($"Unable to ping network adapter on the partner appliance. The target IP is not set. [Source Adapter: {sourceNetwork.AdapterName}]");
            result.Add(CreatePingValidationError(sourceNetwork, targetNetwork, nodeId));

            return result;
         }

         var stat = Ping(targetNetwork.Ip, sourceNetwork.AdapterName, targetNetwork.Mtu);
         // Null means the ping helper threw (see Ping), reported the same way as an unreachable
         // target.
         if (stat == null)
         {
            return new List<DtoNetworkValidationResult>() { CreatePingValidationError(sourceNetwork, targetNetwork, nodeId) };
         }

         // Example: 4 transmitted and 3 received gives a loss of 1. Zero replies are handled
         // first, so total loss is reported as unreachable, not as unstable.
         var packetLoss = stat.Transmitted - stat.Received;
         if (stat.Received == 0)
         {
            _logger.Info($"Unable to ping network adapter on the partner appliance.[Target IP: {targetNetwork.Ip}, Source Adapter: {sourceNetwork.AdapterName}]");
            result.Add(CreatePingValidationError(sourceNetwork, targetNetwork, nodeId));

            return result;
         }

         // The loss and latency checks are independent, so one target can produce two results.
         if (packetLoss > 0)
         {
            // The remote appliance is looked up by node id only to put its host name in the
            // message.
            var targetAppliance = _getStorageApplianceCommand(nodeId);

            var sourceAdapter = $"{_nodeName}: {sourceNetwork.AdapterName}";
            var targetAdapter = $"{targetAppliance.HostName}: {targetNetwork.AdapterName}";

            _logger.Info($"Unstable network connection. Multiple pings failed: {sourceAdapter} -> {targetAdapter}.[Target IP: {targetNetwork.Ip}, Source Adapter: {sourceNetwork.AdapterName} Packet Loss: {packetLoss}]");
            var validationResult = DtoNetworkValidationResult.Misconfigured(
               DtoNetworkValidationState.UnstableNetworkConnection,
               string.Format(Error.ERR_MSG_HA_NETWORK_UNSTABLE_CONNECTION, sourceAdapter, targetAdapter, sourceNetwork.Ip, targetNetwork.Ip),
               sourceNetwork,
               targetNetwork);

            result.Add(validationResult);
         }

         // Example: an average of 1200 ms adds a HighReplicationNetworkLatency result even with no
         // loss, whatever the adapter role.
         if (stat.AvgRoundtripTimeMs > 1000)
         {
            _logger.Info($"Replication network latency is very high: {stat.AvgRoundtripTimeMs}. [Target IP: {targetNetwork.Ip}, Source Adapter: {sourceNetwork.AdapterName} Packet Loss: {packetLoss}]");
            var validationResult = DtoNetworkValidationResult.Misconfigured(
               DtoNetworkValidationState.HighReplicationNetworkLatency,
               string.Format(Error.ERR_MSG_HA_HIGH_REPLICATION_NETWORK_LATENCY),
               sourceNetwork,
               targetNetwork);

            result.Add(validationResult);
         }

         return result;
      }

      /// <summary>
      /// Picks the error state from the target adapter role: ISCSI gives UnablePingDataNetwork,
      /// Replica gives UnablePingReplicationNetwork, and any other role gives NetworkMisconfigured.
      /// Adapters are labelled "host: adapter".
      /// </summary>
      private DtoNetworkValidationResult CreatePingValidationError(
         DtoNodeHaNetworkConfig sourceNetwork,
         DtoNodeHaNetworkConfig targetNetwork,
         string targetNodeId)
      {
         var targetAppliance = _getStorageApplianceCommand(targetNodeId);

         var sourceAdapter = $"{_nodeName}: {sourceNetwork.AdapterName}";
         var targetAdapter = $"{targetAppliance.HostName}: {targetNetwork.AdapterName}";

         if (targetNetwork.Role == DtoNetworkAdapterRoleType.ISCSI)
         {
            _logger.Info("Generate the UnablePingDataNetwork validation error.");

            return DtoNetworkValidationResult.Misconfigured(
               DtoNetworkValidationState.UnablePingDataNetwork,
               string.Format(Error.ERR_MSG_HA_NETWORK_PING_DATA_ERROR, sourceAdapter, targetAdapter),
               sourceNetwork,
               targetNetwork);
         }

         if (targetNetwork.Role == DtoNetworkAdapterRoleType.Replica)
         {
            _logger.Info("Generate the UnablePingReplicationNetwork validation error.");

            return DtoNetworkValidationResult.Misconfigured(
               DtoNetworkValidationState.UnablePingReplicationNetwork,
               string.Format(Error.ERR_MSG_HA_NETWORK_PING_REPLICATION_ERROR, sourceAdapter, targetAdapter),
               sourceNetwork,
               targetNetwork);
         }

         _logger.Warn("Generate NetworkMisconfigured validatoin error: unable ping network.");

         return DtoNetworkValidationResult.Misconfigured(
            DtoNetworkValidationState.NetworkMisconfigured,
            string.Format(Error.ERR_MSG_HA_NETWORK_UNSTABLE_CONNECTION, sourceAdapter, targetAdapter, sourceNetwork.Ip, targetNetwork.Ip),
            sourceNetwork,
            targetNetwork);
      }

      /// <summary>
      /// Any exception from the ping helper is logged and turned into null, so one failing target
      /// does not stop the loop over the remaining networks.
      /// </summary>
      private PingStatistics Ping(string targetIp, string sourceAdapterName, int mtu)
      {
         try
         {
            return _pingHelper.SystemPing(targetIp, sourceAdapterName, PingRequestNumber, IntervalBetweenEachPacket, TimeoutForResponse, mtu);
         }
         catch (Exception ex)
         {
            _logger.Error($"Ping error: {ex.Message}");
            return null;
         }
      }
   }
}
