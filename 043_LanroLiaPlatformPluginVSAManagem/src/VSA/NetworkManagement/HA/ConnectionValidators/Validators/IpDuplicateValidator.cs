/*
 * Checks that the IP planned for an HA network adapter is not already taken, first among the local
 * machine's other adapters and then on the network through a duplicate-detection ping. Validate
 * always returns a list with exactly one result, and the remote node's networks it receives play
 * no part. The local check runs first and a failure there returns immediately, so the ping is sent
 * only when no local adapter clashes. Both failures carry the same in-use message but different
 * states: AdaptersHaveSameIp for a local clash and IpAlreadyInUse for a ping clash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.ConnectionValidators.Validators
{
    internal class IpDuplicateValidator : INetworkValidator
    {
        /// <summary>
        /// Requests per detection run, sent every IntervalBetweenEachPacket, with
        /// TimeoutForResponse allowed for replies. All three are passed to DetectDuplicate
        /// unchanged.
        /// </summary>
        private const int PingRequestNumber = 4;
        private readonly global::LanroLia.Storage.Management.NetworkManagement.HA.Ping.IDuplicateDetector _duplicateDetector;
        private readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private readonly IVSANetworkManager _vsaNetworkManager;
        private readonly IStorageAppliance _localAppliance;
        private readonly TimeSpan IntervalBetweenEachPacket = TimeSpan.FromSeconds(0.5);
        private readonly TimeSpan TimeoutForResponse = TimeSpan.FromSeconds(2);

        public IpDuplicateValidator(global::LanroLia.Storage.Management.NetworkManagement.HA.Ping.IDuplicateDetector duplicateDetector,
            IVSANetworkManager vsaNetworkManager,
            IStorageAppliance localAppliance)
        {
            _duplicateDetector = duplicateDetector;
            _vsaNetworkManager = vsaNetworkManager;
            _localAppliance = localAppliance;
        }

        public List<DtoNetworkValidationResult> Validate(NodeHaNetworkConfig sourceNetwork, DtoHaNodeNetworkConfig remoteNodeNetworks)
        {
            var result = CheckDuplicates(sourceNetwork);

            return new List<DtoNetworkValidationResult> { result };
        }

        private DtoNetworkValidationResult CheckDuplicates(NodeHaNetworkConfig network)
        {
            var duplicateResult = CheckLocalDuplicates(network);
            // Any state other than Valid is returned as it is and skips the ping.
            if (duplicateResult.Result != DtoNetworkValidationState.Valid)
            {
                return duplicateResult;
            }

            return CheckDuplicatesWithPing(network);
        }

        private DtoNetworkValidationResult CheckLocalDuplicates(NodeHaNetworkConfig network)
        {
            _logger.Info($"Checking the duplicates of new IP address on the current machine. [IP: {network.Ip}, AdapterName: {network.AdapterName}]");

            var isIpAddressInUse = _vsaNetworkManager.GetNodeNetwork().Adapters.Any(p => p.IPv4Properties?.IpAddress == network.Ip && p.Name != network.AdapterName);
            if (isIpAddressInUse)
            {
                _logger.Warn($"IP address '{network.Ip}' has duplicates on the current machine. [NetworkAdapter: {network.AdapterName}]");
                return new DtoNetworkValidationResult()
                {
                    Result = DtoNetworkValidationState.AdaptersHaveSameIp,
                    Message = string.Format(Error.ERR_MSG_HA_ADAPTER_IP_IN_USE, network.Ip)
                };
            }

            _logger.Info($"Checking the duplicates of IP address on the current machine is successfully. [IP: {network.Ip}, AdapterName: {network.AdapterName}]");
            return DtoNetworkValidationResult.Valid();
        }

        private DtoNetworkValidationResult CheckDuplicatesWithPing(NodeHaNetworkConfig network)
        {
            // The address itself is probed, with the same count, interval and timeout values that
            // PingValidator uses.
            var pingStatistics = _duplicateDetector.DetectDuplicate(
                network.Ip,
                string.Empty,
                PingRequestNumber,
                IntervalBetweenEachPacket,
                TimeoutForResponse);

            // Any extra packet reported by the detector is treated as another machine using the
            // address; zero extras passes.
            if (pingStatistics.ExtraPacketsCount > 0)
            {
                _logger.Warn($"IP address '{network.Ip}' has duplicates on another machines. [NetworkAdapter: {network.AdapterName}]");
                return new DtoNetworkValidationResult()
                {
                    Result = DtoNetworkValidationState.IpAlreadyInUse,
                    Message = string.Format(Error.ERR_MSG_HA_ADAPTER_IP_IN_USE, network.Ip)
                };
            }

            _logger.Info($"Checking the duplicates of IP address is successfully. [IP: {network.Ip}, AdapterName: {network.AdapterName}]");
            return DtoNetworkValidationResult.Valid();
        }

        private bool IsLocalAdapter(NodeHaNetworkConfig network)
        {
            return _localAppliance.Id == network.NodeId;
        }
    }
}
