/*
 * Checks that a local adapter and each partner adapter in an HA network report the same link
 * speed, and produces one misconfiguration result for each mismatch. Validate delegates to
 * CheckBandwidthSettings. That method resolves the partner appliance to get host names for
 * messages, reads the local speed once and then compares it with each remote adapter in turn.
 * GetNetworkAdapter supplies both sides by blocking on the node network query and picking the
 * named adapter, and throws ArgumentException when the adapter is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Utils.Serialization;
using Resources = LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.ConnectionValidators.Validators
{
    internal class BandwidthValidator : INetworkValidator
    {
        private readonly IStorageAppliance _appliance;
        private readonly GetStorageAppliance _getStorageApplianceCommand;
        private readonly IMultiNodesNetworkManagement _nodesNetworkManagement;
        private string _nodeName => _appliance.HostName;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public BandwidthValidator(IStorageAppliance appliance, GetStorageAppliance getStorageApplianceCommand, IMultiNodesNetworkManagement nodesNetworkManagement)
        {
            _appliance = appliance;
            _getStorageApplianceCommand = getStorageApplianceCommand;
            _nodesNetworkManagement = nodesNetworkManagement;
        }

        public List<DtoNetworkValidationResult> Validate(NodeHaNetworkConfig sourceNetwork, DtoHaNodeNetworkConfig remoteNodeNetworks)
        {
            return CheckBandwidthSettings(sourceNetwork, remoteNodeNetworks);
        }

        private List<DtoNetworkValidationResult> CheckBandwidthSettings(NodeHaNetworkConfig sourceNetwork, DtoHaNodeNetworkConfig remoteNodeNetworks)
        {
            _logger.Info("Validate bandwidth.");

            var remoteNodeId = remoteNodeNetworks.NodeId;
            var remoteAppliance = _getStorageApplianceCommand.Invoke(remoteNodeId);

            // This lookup sits outside the try, so a missing local adapter raises
            // ArgumentException to the caller instead of becoming a result. GetValueOrDefault
            // makes an unreported speed compare as its default value, so two adapters that report
            // no speed count as equal.
            var sourceNodeAdapterSpeed = GetNetworkAdapter(sourceNetwork.NodeId, sourceNetwork.AdapterName)
                .Speed.GetValueOrDefault();
            var result = new List<DtoNetworkValidationResult>();
            // An empty list of remote networks yields an empty result, which means no bandwidth
            // problem was found.
            foreach (var remoteNetwork in remoteNodeNetworks.Networks)
            {
                try
                {
                    var remoteNodeAdapterSpeed = GetNetworkAdapter(remoteNodeId, remoteNetwork.AdapterName).Speed
                        .GetValueOrDefault();
                    // Speeds are compared exactly: for example, 10000 against 1000 adds one
                    // DifferentBandwidths entry. Each mismatching remote adapter adds its own
                    // entry while the loop continues.
                    if (sourceNodeAdapterSpeed != remoteNodeAdapterSpeed)
                    {
                        _logger.Warn(
                            $"Adapters within the same network have different bandwidths ('{sourceNetwork.AdapterName}' on '{_nodeName}', '{remoteNetwork.AdapterName}' on '{remoteAppliance.HostName}'). The network performance will be limited by the least performing adapter.");
                        result.Add(
                            DtoNetworkValidationResult.Misconfigured(
                                DtoNetworkValidationState.DifferentBandwidths,
                                string.Format(
                                    Resources.Error.ERR_MSG_HA_NETWORK_DIFFERENT_BANDWIDTHS,
                                    sourceNetwork.AdapterName,
                                    _nodeName,
                                    remoteNetwork.AdapterName,
                                    remoteAppliance.HostName)
                            )
                        );
                    }
                }
                catch (ArgumentException)
                {
                    // Only the not-found error from GetNetworkAdapter is caught here. It turns a
                    // missing partner adapter into a NetworkMisconfigured entry naming the partner
                    // host, and the loop moves on to the next network.
                    result.Add(DtoNetworkValidationResult.Misconfigured(
                        DtoNetworkValidationState.NetworkMisconfigured,
                        string.Format(
                            Resources.Error.ERR_MSG_HA_NETWORK_GET_PARTNER_DATA_ERROR,
                            remoteAppliance.HostName)));
                }
            }

            return result;
        }

        private DtoNetworkAdapter GetNetworkAdapter(
            string nodeId, 
            string adapterName)
        {
            // .Result blocks the calling thread until the node network query finishes. Only the
            // first element of its result is used, and a null result or a null adapter list falls
            // through to the not-found branch below.
            var adapters = _nodesNetworkManagement
                .GetNodeNetworks(nodeId).Result
                ?.FirstOrDefault()
                ?.Adapters;

            // Names are matched with string equality, so the case must match exactly.
            var adapter = adapters?.FirstOrDefault(p => p.Name == adapterName);
            if (adapter == null)
            {
                _logger.Error($"Network adapter '{adapterName}' was not found. [NodeId: {nodeId}, Adapters: {JsonSerializationHelper.ToJsonNew(adapters)}]");
                throw new ArgumentException($"Network adapter '{adapterName}' was not found. [NodeId: {nodeId}]");
            }

            return adapter;
        }
    }
}
