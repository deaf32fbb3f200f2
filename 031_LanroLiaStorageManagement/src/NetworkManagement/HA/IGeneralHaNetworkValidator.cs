/*
 * Internal HA network validator that works in stages.
 */
using LanroLia.Common.Command;
using LanroLia.Storage.Management.NetworkManagement.HA.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.NetworkManagement.HA
{
    interface IGeneralHaNetworkValidator
    {
        /// <summary>
        /// Validates the whole networks config under a command context and returns the results as
        /// an enumerable.
        /// </summary>
        Task<IEnumerable<DtoNetworkValidationResult>> ValidateAsync(
            DtoHaNetworksConfig networksConfig, ICommandContext context);

        /// <summary>
        /// The local steps prepare, validate and roll back the local node's networks.
        /// </summary>
        Task<DtoNetworkValidationPreparingResult> PrepareLocalNetworksAsync(
            DtoHaNetworksConfig networksConfig, ICommandContext context);

        Task<IEnumerable<DtoNetworkValidationResult>> ValidateLocalNodeAsync(
            DtoHaNetworksConfig networksConfig, ICommandContext context);

        /// <summary>
        /// Rollback takes the DtoTransaction values to act on; the parameter name conrext is kept
        /// as written.
        /// </summary>
        Task RollbackLocalNetworksAsync(IEnumerable<DtoTransaction> transactions, ICommandContext conrext);

        /// <summary>
        /// ValidateNodesAsync takes no command context and returns a List.
        /// </summary>
        Task<List<DtoNetworkValidationResult>> ValidateNodesAsync(DtoHaNetworksConfig networksConfig);
    }
}
