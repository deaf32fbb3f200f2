/*
 * Public protocol that adds local-node prepare, validate and rollback steps.
 */
using LanroLia.Common.Command;
using LanroLia.Storage.Management.NetworkManagement.HA.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.NetworkManagement
{
    /// <summary>
    /// Extends NetworkManagement.IHaNetworkValidator, the type in this same namespace, rather than
    /// the HA one.
    /// </summary>
    public interface IHaNetworkValidationProtocol : IHaNetworkValidator
    {
        Task<DtoNetworkValidationPreparingResult> PrepareLocalNetworksAsync(
            DtoHaNetworksConfig networksConfig, ICommandContext context);

        /// <summary>
        /// Validation takes DtoHaNetworksValidationConfig, while preparation takes
        /// DtoHaNetworksConfig.
        /// </summary>
        Task<IEnumerable<DtoNetworkValidationResult>> ValidateLocalNodeNetworkAsync(
            DtoHaNetworksValidationConfig networksConfig, ICommandContext context);

        Task RollbackLocalNetworkAsync(
            IEnumerable<DtoTransaction> transactions, ICommandContext context);
    }
}
