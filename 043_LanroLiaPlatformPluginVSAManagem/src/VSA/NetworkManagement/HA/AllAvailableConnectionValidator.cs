/*
 * Checks HA connectivity from each local network to a remote node by pairing it with remote
 * networks of the same role and subnet, then running the injected validators on each pairing. For
 * every local network, CheckSubnets reports DifferentSubnets when no remote network matches, and
 * that network is then skipped. Otherwise the local network is tagged with the local node id, the
 * matches are wrapped under the remote node id, and ConnectionValidatorBase.Validate runs. Results
 * from all networks go into one list, and any exception ends the loop with one
 * NetworkMisconfigured entry appended to what was already collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.ConnectionValidators.Validators;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using NLog;
using LanroLia.Utils.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    internal class AllAvailableConnectionValidator : ConnectionValidatorBase
    {
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public AllAvailableConnectionValidator(params INetworkValidator[] validators) : base(validators)
        {
        }

        public override List<DtoNetworkValidationResult> CheckConnectionToRemoteNode(
            DtoHaNodeNetworkConfig localNodeNetworksConfig, DtoHaNodeNetworkConfig nodeNetworkConfig)
        {
            var remoteNodesNetworks = nodeNetworkConfig.Networks;

            _logger.Info($"Check connection to remote nodes.");
            // The lambda overloads defer JSON serialization until Debug logging is enabled.
            _logger.Debug(() => $"Local networks config: {localNodeNetworksConfig.ToJsonNew()}");
            _logger.Debug(() => $"Remote networks config: {remoteNodesNetworks.ToJsonNew()}");

            var validationResults = new List<DtoNetworkValidationResult>();
            try
            {
                foreach (var localNetworkConfig in localNodeNetworksConfig.Networks.ToList())
                {
                    var remoteNetworksWithSameRole =
                        GetNetworksWithSameRoleAndSubnet(localNetworkConfig, remoteNodesNetworks).ToList();
                    
                    var subnetValidationResults = CheckSubnets(remoteNetworksWithSameRole);
                    validationResults.AddRange(subnetValidationResults);

                    // Skipping here means the validators never receive an empty remote network
                    // list for this local network.
                    if (subnetValidationResults.Any(p => p.Result == DtoNetworkValidationState.DifferentSubnets))
                    {
                        _logger.Info($"All specified network adapters are on different subnets. [" +
                                     $"{Environment.NewLine}Local network: {localNetworkConfig.ToJsonNew()}]");
                        continue;
                    }

                    // Pairing the network with its node id gives the validators the local side's
                    // identity alongside its address.
                    var networkForLocalNode = new NodeHaNetworkConfig(localNetworkConfig, localNodeNetworksConfig.NodeId);
                    var haNetworkConfig = CreateHaNodeNetworkConfig(remoteNetworksWithSameRole,
                         nodeNetworkConfig.NodeId);

                    var result = Validate(networkForLocalNode,
                        haNetworkConfig);

                    validationResults.AddRange(result);
                }
            }
            catch (Exception exception)
            {
                // A malformed IP or mask string (IPAddress.Parse throws) or a validator failure
                // lands here. Results gathered for earlier networks are kept, and the remaining
                // networks go unchecked.
                _logger.Info($"HA network validation not completed. Unknown error: {exception.Message}");
                validationResults.Add(new DtoNetworkValidationResult { Result = DtoNetworkValidationState.NetworkMisconfigured, 
                    Message = Error.ERR_MSG_HA_NETWORK_VALIDATION_ERROR} );
            }

            return validationResults;
        }
        
        protected List<DtoNetworkValidationResult> CheckSubnets(
            List<DtoHaNetworkConfig> remoteNetworksWithSameRoleAndSubnet)
        {
            var validationResults = new List<DtoNetworkValidationResult>();
            // A non-empty match list means there is no subnet problem, so an empty result list is
            // returned. Only zero matches produces a DifferentSubnets entry.
            if (remoteNetworksWithSameRoleAndSubnet.Count() != 0)
            {
                return validationResults;
            }

            _logger.Info("All specified network adapters are on different subnets.");
            validationResults.Add(DtoNetworkValidationResult.Misconfigured(
                DtoNetworkValidationState.DifferentSubnets, Error.ERR_MSG_HA_NETWORK_DIFFERENT_SUBNETS));
            return validationResults;
        }
        
        private IEnumerable<DtoHaNetworkConfig> GetNetworksWithSameRoleAndSubnet(
            DtoHaNetworkConfig sourceNetworkConfig, IEnumerable<DtoHaNetworkConfig> targetNodesNetworks)
        {    
            // Role is filtered first, so a remote network with a matching subnet but a different
            // role never counts.
            var remoteNodesNetworksWithSameRole =
                    targetNodesNetworks.Where(p => p.Role == sourceNetworkConfig.Role).ToList();
            return GetNetworksInSameSubnet(sourceNetworkConfig, remoteNodesNetworksWithSameRole).ToList();
        }

        private IEnumerable<DtoHaNetworkConfig> GetNetworksInSameSubnet(
            DtoHaNetworkConfig sourceNetworkConfig, IEnumerable<DtoHaNetworkConfig> targetNodesNetworks)
        {
            return targetNodesNetworks.Where(p => IsInSameSubnet(sourceNetworkConfig, p));
        }

        private bool IsInSameSubnet(DtoHaNetworkConfig sourceNetworkConfig, DtoHaNetworkConfig targetNetwork)
        {
            var sourceNetworkIp = IpV4ToUint32(sourceNetworkConfig.Ip);
            var sourceNetworkMask = IpV4ToUint32(sourceNetworkConfig.Mask);
            var targetNetworkIp = IpV4ToUint32(targetNetwork.Ip);
            var targetNetworkMask = IpV4ToUint32(targetNetwork.Mask); 

            return (sourceNetworkIp & sourceNetworkMask) == (targetNetworkIp & targetNetworkMask);
        }

        private uint IpV4ToUint32(string ip)
        {
           // BitConverter uses machine byte order. Because address and mask are converted the same
           // way, the bitwise AND still masks the matching octets.
           return BitConverter.ToUInt32(System.Net.IPAddress.Parse(ip).GetAddressBytes());
        }
        
        private DtoHaNodeNetworkConfig CreateHaNodeNetworkConfig(
            IEnumerable<DtoHaNetworkConfig> networks, string nodeId)
        {
            return new DtoHaNodeNetworkConfig { NodeId = nodeId, Networks = networks };
        }
    }
}
