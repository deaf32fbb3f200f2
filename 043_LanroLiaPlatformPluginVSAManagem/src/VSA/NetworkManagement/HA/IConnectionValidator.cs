/*
 * Defines the contract for checking connectivity from local HA networks to a remote node, plus a
 * base class that holds an array of network validators. Subclasses decide how networks are paired
 * and call Validate for each pairing.
 */
using System.Collections.Generic;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.ConnectionValidators.Validators;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Common.Log;
using NLog;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    internal interface IConnectionValidator
    {
        List<DtoNetworkValidationResult> CheckConnectionToRemoteNode(DtoHaNodeNetworkConfig localNetworksConfig, DtoHaNodeNetworkConfig nodeNetworkConfig);
    }

    internal abstract class ConnectionValidatorBase : IConnectionValidator
    {
        private readonly INetworkValidator[] _validators;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        protected ConnectionValidatorBase(INetworkValidator[] validators)
        {
            _validators = validators;
        }

        public abstract List<DtoNetworkValidationResult> CheckConnectionToRemoteNode(DtoHaNodeNetworkConfig localNetworksConfig, DtoHaNodeNetworkConfig nodeNetworkConfig);

        /// <summary>
        /// Runs every validator in array order and concatenates their results. A failing result
        /// does not stop later validators, and an empty array yields an empty list.
        /// </summary>
        protected List<DtoNetworkValidationResult> Validate(NodeHaNetworkConfig sourceNetwork, DtoHaNodeNetworkConfig remoteNodeNetworks)
        {
            var result = new List<DtoNetworkValidationResult>();
            foreach (var validator in _validators)
            {
                var validate = validator.Validate(sourceNetwork, remoteNodeNetworks);
                result.AddRange(validate);
            }

            return result;
        }
    }
}
