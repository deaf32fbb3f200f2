/*
 * Contract for checks that compare one local HA network with a remote node's network configuration
 * and return a list of validation results.
 */
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.ConnectionValidators.Validators
{
    interface INetworkValidator
    {
        System.Collections.Generic.List<DtoNetworkValidationResult> Validate(NodeHaNetworkConfig sourceNetwork, DtoHaNodeNetworkConfig remoteNodeNetworks);
    }
}
