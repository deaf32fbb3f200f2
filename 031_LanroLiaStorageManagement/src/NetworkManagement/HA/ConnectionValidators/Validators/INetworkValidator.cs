/*
 * A single network validator takes one source network and the remote node's networks and returns
 * its results.
 */
using LanroLia.Storage.Management.NetworkManagement.HA.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.NetworkManagement.HA.ConnectionValidators.Validators
{
    interface INetworkValidator
    {
        Task<List<DtoNetworkValidationResult>> ValidateAsync(DtoNodeHaNetworkConfig sourceNetwork, DtoHaNodeNetworkConfig remoteNodeNetworks);
    }
}
