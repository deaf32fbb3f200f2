/*
 * Flags HA networks whose MTU differs between the local adapter and each adapter of the remote
 * node. Validate delegates to CheckMtuSettings, which returns one MtuSizeInconsistencyDetected
 * result per mismatching remote network and an empty list when all match.
 */
using System.Collections.Generic;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.ConnectionValidators.Validators
{
    internal class MtuValidator : INetworkValidator
    {
        private readonly IStorageAppliance _appliance;
        private readonly GetStorageAppliance _getStorageApplianceCommand;

        /// <summary>
        /// The local host name, read from the appliance on every use for the error message.
        /// </summary>
        private string _nodeName => _appliance.HostName;

        private readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public MtuValidator(IStorageAppliance appliance, GetStorageAppliance getStorageApplianceCommand)
        {
            _appliance = appliance;
            _getStorageApplianceCommand = getStorageApplianceCommand;
        }

        public List<DtoNetworkValidationResult> Validate(
            NodeHaNetworkConfig sourceNetwork,
            DtoHaNodeNetworkConfig remoteNodeNetworks)
        {
            return CheckMtuSettings(sourceNetwork, remoteNodeNetworks);
        }

        private List<DtoNetworkValidationResult> CheckMtuSettings(NodeHaNetworkConfig sourceNetwork, DtoHaNodeNetworkConfig remoteNodeNetworks)
        {
            _logger.Info($"Check MTU settings.");
            var remoteNodeId = remoteNodeNetworks.NodeId;

            // Looked up once before the loop, even when no mismatch needs its host name.
            var remoteAppliance = _getStorageApplianceCommand(remoteNodeId);

            var result = new List<DtoNetworkValidationResult>();
            foreach (var networkConfig in remoteNodeNetworks.Networks)
            {
                // Example: a source MTU of 9000 against remote networks of 9000 and 1500 yields a
                // single result, for the 1500 adapter.
                if (networkConfig.Mtu != sourceNetwork.Mtu)
                {
                    result.Add(DtoNetworkValidationResult.Misconfigured(DtoNetworkValidationState.MtuSizeInconsistencyDetected,
                        string.Format(Error.ERR_MSG_HA_NETWORK_DIFFERENT_MTU, sourceNetwork.AdapterName, _nodeName,
                            networkConfig.AdapterName, remoteAppliance.HostName, sourceNetwork.Mtu)));
                }
            }

            return result;
        }
    }
}
