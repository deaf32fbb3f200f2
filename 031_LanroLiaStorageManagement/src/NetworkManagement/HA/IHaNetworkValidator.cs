/*
 * Public per-node validator that prepares, validates and rolls back networks; NodeId names the
 * node it serves.
 */
using LanroLia.Common.Command;
using LanroLia.Storage.Management.NetworkManagement.HA.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.NetworkManagement.HA
{
    /// <summary>
    /// Shares its name with NetworkManagement.IHaNetworkValidator but lives in the HA namespace and
    /// has different members.
    /// </summary>
    public interface IHaNetworkValidator
    {
        string NodeId { get; }

        Task<DtoNetworkValidationPreparingResult> PrepareNetworksAsync(DtoHaNetworksConfig networksConfig,
            ICommandContext context);
        Task<IEnumerable<DtoNetworkValidationResult>> ValidateAsync(DtoHaNetworksConfig networksConfig);

        /// <summary>
        /// Takes allTransactions, a set of DtoTransaction values, together with a command context.
        /// </summary>
        Task RollbackNetworksAsync(IEnumerable<DtoTransaction> allTransactions, ICommandContext context);
    }
}
