/*
 * Validates an HA networks config in the NetworkManagement namespace.
 */
using LanroLia.Common.Command;
using System.Threading.Tasks;
using System.Collections.Generic;
using LanroLia.Storage.Management.NetworkManagement.HA.DTO;

namespace LanroLia.Storage.Management.NetworkManagement
{
    public interface IHaNetworkValidator
    {
        /// <summary>
        /// There are two config checks, one for all networks and one for any available network.
        /// </summary>
        Task<IEnumerable<DtoNetworkValidationResult>> ValidateNetworkConfigAsync(DtoHaNetworksConfig networksConfig, ICommandContext context);
        Task<IEnumerable<DtoNetworkValidationResult>> ValidateAnyAvailableNetworkConfigAsync(
            DtoHaNetworksConfig networksConfig, ICommandContext context);

        /// <summary>
        /// ValidateNodesAsync returns a List rather than an enumerable.
        /// </summary>
        Task<List<DtoNetworkValidationResult>> ValidateNodesAsync(
            DtoHaNetworksConfig networksConfig, ICommandContext context);
    }
}
