/*
 * Internal check of connectivity from the local node's networks to a remote node's networks. It
 * returns a list of validation results.
 */
using LanroLia.Storage.Management.NetworkManagement.HA.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.NetworkManagement.HA.ConnectionValidators
{
    interface IConnectionValidator
    {
        Task<List<DtoNetworkValidationResult>> CheckConnectionToRemoteNodeAsync(DtoHaNodeNetworkConfig localNetworksConfig,
            DtoHaNodeNetworkConfig nodeNetworkConfig);
    }
}
